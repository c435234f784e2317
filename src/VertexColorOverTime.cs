using UnityEngine;

[RequireComponent(typeof (MeshFilter))]
public class VertexColorOverTime : MonoBehaviour {
	
	public Gradient colorOverLife;
	public float delay = 0f;
	public float life = 1f;
	
	private float spawnTime;
	
	// Use this for initialization
	void OnEnable() {
		spawnTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		if(Time.time - spawnTime > delay){
			// Reading .mesh gives this renderer its own mesh instance, so shared meshes stay
			// unchanged.
			Mesh mesh = GetComponent<MeshFilter>().mesh;
			Vector3[] verts = mesh.vertices;
			Color[] newVertsColor = new Color[verts.Length];
			
			Color currentAlpha = colorOverLife.Evaluate( (Time.time - delay - spawnTime) / life );
			
			for (int i = 0; i < verts.Length; i++) {
				// Keeps each vertex's RGB and takes only the alpha from the gradient. The mesh
				// must have colours for every vertex.
				newVertsColor[i] = new Vector4(mesh.colors[i].r , mesh.colors[i].g, mesh.colors[i].b, currentAlpha.a );
			}
			
			mesh.colors = newVertsColor;
		}
	}
	
	// Frees this renderer's own mesh instance with the object.
	void OnDestroy() {
		Destroy(GetComponent<MeshFilter>().mesh);
	}
}
