/*
 * Empty behaviour component with only a parameterless constructor.
 */
using UnityEngine;

public class LevelLoader : MonoBehaviour {

	public LevelLoader()
    {
    }
}
