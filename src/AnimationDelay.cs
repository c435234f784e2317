/*
 * Plays this object's animation once, delay seconds after Start runs.
 */
using UnityEngine;

public class AnimationDelay : MonoBehaviour {

	public float delay;


	void Start () {
		Invoke("PlayAnimation", delay);
	}

	void PlayAnimation(){
		animation.Play();
	}
}
