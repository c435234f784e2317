using UnityEngine;

public class AnimateMaterialOffset : MonoBehaviour {
	public Vector2 axisSpeed;
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		// The offset grows with Time.time and never wraps; the texture tiling handles the repeat.
		renderer.material.SetTextureOffset("_MainTex", Time.time * axisSpeed );

	}
}
