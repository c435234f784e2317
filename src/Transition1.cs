using UnityEngine;
using FrimaEngine;

/// <summary>
/// Empty screen with no behaviour of its own beyond what UIScreen gives it.
/// </summary>
public class Transition1 : UIScreen 
{
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
