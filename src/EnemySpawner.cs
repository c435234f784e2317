using UnityEngine;
using FrimaEngine;


public class EnemySpawner : MonoBehaviour {

	[HideInInspector]
	public float mLastSpawnTime = 0f;

	public bool m_WireGizmo = false;
	
	/// <summary>
	/// This value is used just to give the alpha to the wired/full color. Only used to create some kind of ghost gizmos.
	/// </summary>
	public float m_GizmoAlpha = 0.95f;

    /// <summary>
    /// The color that will be used to draw the spawn area gizmo;
    /// </summary>
    public Color m_GizmoColor = new Color();

	public float m_SpawnRadius = 1.0f;

	/// <summary>
	/// Takes a pooled instance by RData name, places it at a random point within m_SpawnRadius on
	/// the XZ plane around the spawner, and gives it a random yaw.
	/// </summary>
	public void SpawnEnemy(RData aEnemy)
	{
		GameObject newEnemy = PoolManager.Instance.GetObjectForType(aEnemy.name);

		Vector2 spawnPosition = Random.insideUnitCircle * m_SpawnRadius;

		newEnemy.transform.position = new Vector3(spawnPosition.x, 0, spawnPosition.y) + transform.position;

		// Rotate adds to the pooled object's current rotation rather than setting it.
		newEnemy.transform.Rotate(0f, Random.value * 360f, 0f);

		// A child named "SmokePoof" must exist; the toggle restarts its effect at the spawn point.
		Transform smokePoof = transform.FindChild("SmokePoof");
		smokePoof.gameObject.SetActive(false);
		smokePoof.transform.position = newEnemy.transform.position;
		smokePoof.gameObject.SetActive(true);
		CustomAudioManager.Instance.PlaySFX("target");

		mLastSpawnTime = Time.time;
	}

    void OnDrawGizmos()
    {
		if(m_WireGizmo) {
			Gizmos.color = new Color(m_GizmoColor.r, m_GizmoColor.g, m_GizmoColor.b, 1);
			Gizmos.DrawWireSphere(transform.position, m_SpawnRadius);
		}
		else {
			Gizmos.color = new Color(m_GizmoColor.r, m_GizmoColor.g, m_GizmoColor.b, m_GizmoAlpha);
			Gizmos.DrawSphere(transform.position, m_SpawnRadius);
		}
    }
}
