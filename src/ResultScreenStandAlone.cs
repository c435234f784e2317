/*
 * A UI screen type whose Start and Update are empty, adding no behavior.
 */
using FrimaEngine;
using UnityEngine;

public class ResultScreenStandAlone : UIScreen 
{
	private void Start () 
	{
	}
	
	private void Update () 
	{
	}
}
