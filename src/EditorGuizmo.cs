using UnityEngine;

public class EditorGuizmo : MonoBehaviour {

	public bool m_WireGizmo = false;
	
	/// <summary>
	/// This value is used just to give the alpha to the wired/full color. Only used to create some kind of ghost gizmos.
	/// </summary>
	public float m_GizmoAlpha = 0.95f;

    /// <summary>
    /// The color that will be used to draw the gizmo sphere;
    /// </summary>
    public Color m_GizmoColor = new Color();

	public float m_Radius = 1.0f;

    /// <summary>
    /// Wire mode always draws fully opaque; m_GizmoAlpha applies only to the solid sphere.
    /// </summary>
    void OnDrawGizmos()
    {
		if(m_WireGizmo) {
			Gizmos.color = new Color(m_GizmoColor.r, m_GizmoColor.g, m_GizmoColor.b, 1);
			Gizmos.DrawWireSphere(transform.position, m_Radius);
		}
		else {
			Gizmos.color = new Color(m_GizmoColor.r, m_GizmoColor.g, m_GizmoColor.b, m_GizmoAlpha);
			Gizmos.DrawSphere(transform.position, m_Radius);
		}
    }
}
