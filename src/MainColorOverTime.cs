using UnityEngine;

public class MainColorOverTime : MonoBehaviour {

	public Gradient colorOverLife;
	public float delay = 0f;
	public float life = 1f;

	private float spawnTime;
	
	private Color initialColor;

	// Use this for initialization
	void OnEnable() {
		spawnTime = Time.time;
		renderer.material.SetColor("_Color", Color.white);

	
	}
	
	// Update is called once per frame
	void Update () {
		if(Time.time - spawnTime > delay){
			// The gradient position is (elapsed minus delay) / life, e.g. delay 0.5 and life 2 at
			// 1.5 s gives 0.5; beyond 1 it holds the end colour.
			Color currentColor = colorOverLife.Evaluate( (Time.time - delay - spawnTime) / life );
			//now apply
			renderer.material.SetColor("_Color", currentColor);
		}
	
	}
}
