/*
 * Builds an avatar when the scene starts. It hands the inspector-configured main object, the
 * meshes to combine, the static attachments and the atlas size to the avatar builder manager. It
 * then runs the manager's build coroutine, placing the result at (0, 0, -5) with no rotation.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;

public class AvatarBuilder : MonoBehaviour
{
	public string m_CreatedAvatarName = "Avatar";
	public GameObject m_MainObject = null;
	public List<GameObject> m_ObjectMeshToCombine;
	public List<AvatarBuilderManager.StaticMeshAttachment> m_StaticMeshAttachments;
	public int m_MaxAtlasSize = 1024;
	public bool m_OutputTimeInformation = false;
	
	void Start ()
	{
		AvatarBuilderManager.AvatarBuilder tAvatarBuilder = AvatarBuilderManager.Instance.
			                                 InitAvatarBuilder(m_MainObject, m_ObjectMeshToCombine,
			                m_StaticMeshAttachments, m_MaxAtlasSize, m_OutputTimeInformation);
		
		StartCoroutine(AvatarBuilderManager.Instance.BuildAvatar(tAvatarBuilder, m_CreatedAvatarName, new Vector3(0f, 0f, -5f), Quaternion.identity));
	}
	
	void OnGUI()
	{
	}
}
