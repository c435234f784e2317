/*
 * Loads the named scene as soon as this object starts.
 */
using UnityEngine;

public class Launcher : MonoBehaviour 
{
	public string	m_LevelToStart = "Proto";
	void Start () 
	{
		Application.LoadLevel(m_LevelToStart);
	}
}
