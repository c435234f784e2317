using UnityEngine;

public class SetFloatOverTime : MonoBehaviour {

	public string nameOfFloat = "_";
	public Vector2 minMaxRange = new Vector2(0,1);
	public float transitionTime = 1f;

	public float startDelay = 0f;
	
	private float startTime = 0f;
	
	// Use this for initialization
	void OnEnable() {
		// The ramp begins startDelay seconds after enable, starting from minMaxRange.x.
		startTime = Time.time + startDelay;
		renderer.material.SetFloat(nameOfFloat, minMaxRange.x);
	}
	
	// Update is called once per frame
	void Update () {
		if(Time.time >= startTime)
		{
			// Stops at y once transitionTime has passed; with range (0,1) and time 1, 0.5 s in gives
			// 0.5.
			float position = Mathf.Min( (Time.time - startTime ) / transitionTime, 1f ) * (minMaxRange.y - minMaxRange.x ) + minMaxRange.x;
			renderer.material.SetFloat(nameOfFloat, position);
		}
	}
}
