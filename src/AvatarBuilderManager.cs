/*
 * Merges a character's separate mesh parts into one skinned mesh with a single texture atlas, all
 * through the shared singleton. InitAvatarBuilder fills an AvatarBuilder with the main object, the
 * parts and the static attachments. BuildAvatar then runs as a coroutine in three stages, waiting
 * for the end of a frame between them. CumulatingMeshInfoAndCombineMesh records each part's vertex
 * range, texture and bone mapping in mInfoList and combines the meshes. AtlasCreation packs the
 * recorded textures and stores each part's atlas rectangle back into that list. SetUVAndBoneWeight
 * uses those ranges and rectangles to remap UVs and bone indices, installs the result on the main
 * renderer and destroys the other parts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AvatarBuilderManager
{
	/// <summary>
	/// Created when the type loads and reached only through Instance, so mDebugDump below is shared
	/// by every build.
	/// </summary>
	private static readonly AvatarBuilderManager mInstance = new AvatarBuilderManager();
	public static AvatarBuilderManager Instance { get { return mInstance; } }

	public List<AvatarBuilder> mAvatarBuilder;

	public List<Slot> mSlots = new List<Slot>();

	/// <summary>
	/// Bookkeeping for one part of the combined mesh. sFirstIndex to sLastIndex is its half-open
	/// range of vertex indices in the combined mesh, sLinkedTexture is the texture to pack and
	/// sNewUV is the rectangle that texture got in the atlas. Skinned parts map their own bone
	/// indices to indices in mAllBonesTransform through sBoneIndexer, offset by sBoneStartingIndex.
	/// Static parts have a null indexer, and sBoneName names the bone that all their vertices
	/// follow.
	/// </summary>
	public class CombinedMeshInfo
	{
		public Dictionary<int,int> sBoneIndexer;
		public int sBoneStartingIndex;
		public Texture2D sLinkedTexture;
		public Rect sNewUV;
		public int sFirstIndex;
		public int sLastIndex;
		public string sBoneName;
	}
	
	public class Slot
	{
		public CombinedMeshInfo combinedMeshInfo;
		public int size;
		public Vector2 position;
		public Rect uv;
		public bool used;

	}

	/// <summary>
	/// A rigid mesh pinned to a named bone. Before the mesh is baked at that bone's transform, the
	/// bone is moved by s_PositionOffset in local space and turned to s_Rotation, given as Euler
	/// angles in world space.
	/// </summary>
	[System.Serializable]
	public class StaticMeshAttachment
	{
		public GameObject s_GameObject;
		public string s_BoneToAttachTo;
		public Vector3 s_PositionOffset;
		public Vector3 s_Rotation;
	}
	
	/// <summary>
	/// Per-avatar state passed between the build stages. The fields from mMainSkelRenderer on are
	/// filled during the build, not by InitAvatarBuilder.
	/// </summary>
	public class AvatarBuilder
	{
		public GameObject mMainObject;
		
		public List<GameObject> mObjectMeshToCombine;
		public List<StaticMeshAttachment> mStaticMeshAttachments; //also take solo meshes and supress their bones (the must be sub obj of the root)
		public bool mOutputTimeInformation;
		/// <summary>
		/// Used as both the width and the height of the new atlas texture, and as the size limit
		/// passed to PackTextures.
		/// </summary>
		public int mMaxAtlasSize = 1024;
		
		public SkinnedMeshRenderer mMainSkelRenderer;
		public List<Transform> mAllBonesTransform;
		public List<Matrix4x4> mAllBonesBindPoses; 
		public CombineInstance[] mMeshToCombine;
		public List<CombinedMeshInfo> mInfoList;
		
		public Texture2D mResultingAtlas;
		public Mesh mResultingMesh;
		
		public List<Rect> m_RemainingRect;

		/// <summary>
		/// Seconds from the start of BuildAvatar to the end of the last stage, including the
		/// end-of-frame waits.
		/// </summary>
		public float mTotalTime;
		
	}
	public bool m_DEBUGCreateAtlas = true;
	public bool m_DEBUGDefaultAtlas = true;


	/// <summary>
	/// Stages append timing lines here. BuildAvatar prints and clears them only when the builder
	/// asks for time output; otherwise they stay and are printed by a later build that does.
	/// </summary>
	private List<string> mDebugDump = new List<string>();
	
	
	/// <summary>
	/// Only stores the arguments. The lists are kept by reference: the build later appends the main
	/// skinned renderer's object to aRendererToCombine, and it may replace attachment objects with
	/// instantiated copies.
	/// </summary>
	public AvatarBuilder InitAvatarBuilder( GameObject aMainObject, List<GameObject> aRendererToCombine, List<StaticMeshAttachment> aSpecialAttachment, int aMaxAtlasSize, bool aOutputTimeInfo )
	{
		AvatarBuilder lNewBuilder    = new AvatarBuilder();
		lNewBuilder.mMainObject      = aMainObject;
		lNewBuilder.mObjectMeshToCombine    = aRendererToCombine;
		
		lNewBuilder.mStaticMeshAttachments = aSpecialAttachment;
		lNewBuilder.mOutputTimeInformation = aOutputTimeInfo;
		lNewBuilder.mMaxAtlasSize = aMaxAtlasSize;		
		
		return lNewBuilder;
	}
	
	
	/// <summary>
	/// Must be started as a coroutine. With no main object, it destroys every part and stops.
	/// Otherwise the three stages run in this order, each needing the one before. Combining fills
	/// mInfoList, atlas creation adds each entry's sNewUV, and remapping reads both. If no root
	/// bone is found, it stops before any atlas is made.
	/// </summary>
	public IEnumerator BuildAvatar( AvatarBuilder aAvatarBuilder, string aAvatarName, Vector3 aPosition, Quaternion aOrientation)
	{
		float lTotalTime = Time.realtimeSinceStartup;
		

		if( aAvatarBuilder.mMainObject == null )
		{
			foreach( GameObject lMeshToCombine in aAvatarBuilder.mObjectMeshToCombine )
			{
				GameObject.Destroy( lMeshToCombine );
			}
			yield break;
		}
		
		if( !aAvatarBuilder.mMainObject.activeInHierarchy )
		{
			aAvatarBuilder.mMainObject.SetActive( true );
		}
		
		aAvatarBuilder.mMainObject.name = aAvatarName;
		
		
		float lTimeCumulatinMeshInfoAndCombineMesh = Time.realtimeSinceStartup;
		if( !CumulatingMeshInfoAndCombineMesh( aAvatarBuilder ) ) yield break;
		lTimeCumulatinMeshInfoAndCombineMesh = Time.realtimeSinceStartup - lTimeCumulatinMeshInfoAndCombineMesh;
		
		yield return new WaitForEndOfFrame ();
		
		float lTimeAtlasCreation = Time.realtimeSinceStartup;
		AtlasCreation( aAvatarBuilder );
		lTimeAtlasCreation = Time.realtimeSinceStartup - lTimeAtlasCreation;
		
		yield return new WaitForEndOfFrame ();
		
		float lTimeSetUVAndBoneWeight = Time.realtimeSinceStartup;
		SetUVAndBoneWeight( aAvatarBuilder );
		lTimeSetUVAndBoneWeight = Time.realtimeSinceStartup - lTimeSetUVAndBoneWeight;
		aAvatarBuilder.mTotalTime = Time.realtimeSinceStartup - lTotalTime;
		
		// Buffered stage lines are printed first, then the summary of the three stages and the
		// total.
		if( aAvatarBuilder.mOutputTimeInformation )
		{
			foreach( string lDebugString in mDebugDump )
			{
				Debug.Log( lDebugString );
			}
			mDebugDump.Clear();
			
			Debug.Log( "Cumulating Mesh Info + Combine Meshes : " + (int)(lTimeCumulatinMeshInfoAndCombineMesh * 1000) + " MS" );
			Debug.Log( "Atlas Creation : " + (int) ( lTimeAtlasCreation * 1000) + " MS" );
			Debug.Log( "Setting Correct UVs and Bone Weight  : " + (int) ( lTimeSetUVAndBoneWeight * 1000 ) + " MS" );
			Debug.Log( "TOTAL TIME: " + (int) ( aAvatarBuilder.mTotalTime * 1000 ) + " MS" );
		}
		
		yield return 0;
	}
	
	/// <summary>
	/// Vertices are numbered in part order: mObjectMeshToCombine first, then the attachments. This
	/// matches the order in which CombineMeshes concatenates the array, so each info's range points
	/// at that part's vertices in the result. Returns false only when no root bone exists.
	/// </summary>
	bool CumulatingMeshInfoAndCombineMesh( AvatarBuilder aAvatarBuilder )
	{
		float lDebugTimer = Time.realtimeSinceStartup;
		
		aAvatarBuilder.mMainSkelRenderer = aAvatarBuilder.mMainObject.GetComponentInChildren<SkinnedMeshRenderer>();
		
		GameObject lRootBone = null;
		
		// The root bone is the last direct child of the main object that has children of its own.
		// For example, with children Body (no children) and Hips (with children), Hips is chosen.
		for( int i = 0; i < aAvatarBuilder.mMainObject.transform.childCount; ++i )
		{
			if( aAvatarBuilder.mMainObject.transform.GetChild(i).childCount > 0 )
			{
				lRootBone = aAvatarBuilder.mMainObject.transform.GetChild(i).gameObject;
			}
		}
		
		if( lRootBone == null )
		{
			Debug.LogError("Could not find Root Bone on the Main Object!");
			return false;
		}

		aAvatarBuilder.mMainSkelRenderer.rootBone = lRootBone.transform;
		
		Vector3 lMainRootBonePos = lRootBone.transform.position;
		Quaternion lMainRootBoneOrientation = lRootBone.transform.rotation;
		
		int lVertexStartingIndex = 0;
		int lSkelBoneStartingIndex = 0;
		
		aAvatarBuilder.mAllBonesBindPoses = new List<Matrix4x4>();
		aAvatarBuilder.mAllBonesTransform = new List<Transform>();
		
		// The root bone sits at the origin with no rotation while meshes are baked, so
		// bone-derived transforms for attachments are taken in that pose. The original pose is
		// restored after combining.
		lRootBone.transform.position = new Vector3(0f, 0f, 0f);
		lRootBone.transform.rotation = Quaternion.identity;
		
		int lStaticAttachmentCount = aAvatarBuilder.mStaticMeshAttachments == null ? 0 : aAvatarBuilder.mStaticMeshAttachments.Count;
		
		// The main skinned renderer joins the parts as the last entry, so its own mesh and bones
		// are combined too; the result is later placed on this renderer.
		aAvatarBuilder.mObjectMeshToCombine.Add( aAvatarBuilder.mMainSkelRenderer.gameObject );
		
		// One slot for each part and each attachment; attachments start at offset
		// mObjectMeshToCombine.Count.
		aAvatarBuilder.mMeshToCombine = new CombineInstance[ aAvatarBuilder.mObjectMeshToCombine.Count + lStaticAttachmentCount ];
		aAvatarBuilder.mInfoList = new List<CombinedMeshInfo>();		
		
		for(int j = 0; j < aAvatarBuilder.mObjectMeshToCombine.Count; ++j )
		{
			// Each part is activated so its components can be read, and deactivated at the end of
			// its iteration.
			if( !aAvatarBuilder.mObjectMeshToCombine[j].activeInHierarchy )
			{
				aAvatarBuilder.mObjectMeshToCombine[j].SetActive( true );
			}
			
			MeshFilter lFilter = aAvatarBuilder.mObjectMeshToCombine[j].GetComponent<MeshFilter>();
			MeshRenderer lRenderer = aAvatarBuilder.mObjectMeshToCombine[j].GetComponent<MeshRenderer>();
			
			SkinnedMeshRenderer lSkelMesh = aAvatarBuilder.mObjectMeshToCombine[j].GetComponent<SkinnedMeshRenderer>();
			if( !lSkelMesh )
			{
				lSkelMesh = aAvatarBuilder.mObjectMeshToCombine[j].GetComponentInChildren<SkinnedMeshRenderer>();
			}
			
			// A MeshFilter takes precedence, so an object with both kinds of component is handled
			// as a static part.
			if( lFilter != null )
			{
				// Make sure to use world coordinates.
				Vector3 lTempPos = new Vector3( 0,0,0);
				// Position and local scale are divided component-wise by the root's local scale.
				// For example, with a root scale of 2 and a world x of 4, x becomes 2.
				lTempPos.x = aAvatarBuilder.mObjectMeshToCombine[j].transform.position.x / aAvatarBuilder.mObjectMeshToCombine[j].transform.root.localScale.x;
				lTempPos.y = aAvatarBuilder.mObjectMeshToCombine[j].transform.position.y / aAvatarBuilder.mObjectMeshToCombine[j].transform.root.localScale.y;
				lTempPos.z = aAvatarBuilder.mObjectMeshToCombine[j].transform.position.z / aAvatarBuilder.mObjectMeshToCombine[j].transform.root.localScale.z;
				
				aAvatarBuilder.mObjectMeshToCombine[j].transform.position = lTempPos;

				
				
				Vector3 lTempScale = new Vector3( 0,0,0);
				lTempScale.x = aAvatarBuilder.mObjectMeshToCombine[j].transform.localScale.x / aAvatarBuilder.mObjectMeshToCombine[j].transform.root.localScale.x;
				lTempScale.y = aAvatarBuilder.mObjectMeshToCombine[j].transform.localScale.y / aAvatarBuilder.mObjectMeshToCombine[j].transform.root.localScale.y;
				lTempScale.z = aAvatarBuilder.mObjectMeshToCombine[j].transform.localScale.z / aAvatarBuilder.mObjectMeshToCombine[j].transform.root.localScale.z;
				
				aAvatarBuilder.mObjectMeshToCombine[j].transform.localScale = lTempScale;
				
				aAvatarBuilder.mMeshToCombine[j].mesh = lFilter.mesh;
				aAvatarBuilder.mMeshToCombine[j].subMeshIndex = 0;
				
				aAvatarBuilder.mMeshToCombine[j].transform = aAvatarBuilder.mObjectMeshToCombine[j].transform.localToWorldMatrix;
				
				CombinedMeshInfo lInfo = new CombinedMeshInfo();
				lInfo.sBoneIndexer = null;
				lInfo.sBoneStartingIndex = 0;
				
				// Every vertex of this static part will be weighted fully to the bone named like
				// its parent, so the object must have a parent.
				lInfo.sBoneName = aAvatarBuilder.mObjectMeshToCombine[j].transform.parent.name;
				
				lInfo.sLinkedTexture = (Texture2D)lRenderer.material.mainTexture;
				
				lInfo.sFirstIndex = lVertexStartingIndex;
				// The range is half-open: a first part of 100 vertices gets 0 to 100, and the next
				// part starts at 100.
				lInfo.sLastIndex = lVertexStartingIndex + lFilter.mesh.vertices.Length;
				
				aAvatarBuilder.mInfoList.Add( lInfo );
				
				lVertexStartingIndex += lFilter.mesh.vertices.Length;
			}
			
			else if( lSkelMesh != null )
			{
				// Skinned vertices are taken as they are, with an identity transform.
				aAvatarBuilder.mMeshToCombine[j].mesh = lSkelMesh.sharedMesh;
				aAvatarBuilder.mMeshToCombine[j].subMeshIndex = 0;
				aAvatarBuilder.mMeshToCombine[j].transform = Matrix4x4.identity;
				
				
				CombinedMeshInfo lInfo = new CombinedMeshInfo();
				lInfo.sBoneIndexer = new Dictionary<int, int>();
				// This is the running total of bone counts of earlier skinned parts. For example,
				// after a 20-bone part, the next part starts at 20. SetUVAndBoneWeight subtracts
				// it from each weight's bone index before the lookup.
				lInfo.sBoneStartingIndex = lSkelBoneStartingIndex;
				
				
				for( int i = 0; i < lSkelMesh.bones.Length; ++i )
				{
					// A bone not yet listed is appended with its bind pose. The transform stored
					// is the one found by name under the root bone, so parts with their own
					// skeleton end up driven by the main skeleton.
					if( !aAvatarBuilder.mAllBonesTransform.Contains( lSkelMesh.bones[i] ) )
					{
						aAvatarBuilder.mAllBonesBindPoses.Add( lSkelMesh.sharedMesh.bindposes[i] );
						aAvatarBuilder.mAllBonesTransform.Add( FindBone( lRootBone.transform, lSkelMesh.bones[i].name ) );
						lInfo.sBoneIndexer.Add( i, aAvatarBuilder.mAllBonesTransform.Count - 1 );
					}
					
					else
					{
						// The bone is already listed, so its existing index is reused, matched by
						// name.
						int lIndex = aAvatarBuilder.mAllBonesTransform.FindIndex(
							delegate( Transform aBone )
							{
								return (aBone != null && aBone.name == lSkelMesh.bones[i].name );
							}
						);
						
						
						lInfo.sBoneIndexer.Add( i, lIndex );
					}
				}
				
				lInfo.sBoneName = string.Empty;
						
				// A missing texture is only logged; the null is still recorded and passed to
				// packing.
				if( lSkelMesh.material.mainTexture == null )
				{
					Debug.LogError( lSkelMesh.name + " does not have a texture...");
				}
				lInfo.sLinkedTexture = (Texture2D)lSkelMesh.material.mainTexture;
				
				lInfo.sFirstIndex = lVertexStartingIndex;
				lInfo.sLastIndex = lVertexStartingIndex + lSkelMesh.sharedMesh.vertices.Length;
				
				aAvatarBuilder.mInfoList.Add( lInfo );
				
				lVertexStartingIndex += lSkelMesh.sharedMesh.vertices.Length;
				lSkelBoneStartingIndex += lSkelMesh.bones.Length;
			}
			
			else
			{
				Debug.LogError( "One of the objects to combine does not have a mesh! : " + aAvatarBuilder.mObjectMeshToCombine[j].name );
			}
			
			// This runs after the texture reference was saved in the part's info. For skinned
			// parts other than the main renderer, the first material loses its texture and is
			// destroyed.
			if( lSkelMesh != null && lSkelMesh != aAvatarBuilder.mMainSkelRenderer && lSkelMesh.materials != null && lSkelMesh.materials.Length > 0 )
			{
				lSkelMesh.materials[0].mainTexture = null;
				GameObject.Destroy( lSkelMesh.materials[0] );
			}
			
			
			aAvatarBuilder.mObjectMeshToCombine[j].SetActive( false );			
		}
		
		for( int i = 0; i < lStaticAttachmentCount; ++i )
		{
			
			// An inactive attachment object is replaced by an instantiated copy. Any active
			// attachment object, copy or original, is destroyed once its mesh is recorded.
			if( !aAvatarBuilder.mStaticMeshAttachments[i].s_GameObject.activeInHierarchy )
			{
				aAvatarBuilder.mStaticMeshAttachments[i].s_GameObject = (GameObject) GameObject.Instantiate( aAvatarBuilder.mStaticMeshAttachments[i].s_GameObject );
			}
			
			MeshFilter    lFilter   = aAvatarBuilder.mStaticMeshAttachments[i].s_GameObject.GetComponent<MeshFilter>();
			MeshRenderer  lRenderer = aAvatarBuilder.mStaticMeshAttachments[i].s_GameObject.GetComponent<MeshRenderer>();
			
			if( lFilter != null )
			{
				// An empty bone name falls back to the root bone.
				if( aAvatarBuilder.mStaticMeshAttachments[i].s_BoneToAttachTo == string.Empty )
				{
					Debug.LogError( aAvatarBuilder.mStaticMeshAttachments[i].s_GameObject.name + " Attachment does not have a specified bone, setting root bone instead.");
					aAvatarBuilder.mStaticMeshAttachments[i].s_BoneToAttachTo = lRootBone.name;
				}
				
				Transform lBone = FindBone( lRootBone.transform, aAvatarBuilder.mStaticMeshAttachments[i].s_BoneToAttachTo );
				// These bone changes are not undone after the build.
				lBone.transform.localPosition += aAvatarBuilder.mStaticMeshAttachments[i].s_PositionOffset;
				lBone.transform.rotation = Quaternion.Euler( aAvatarBuilder.mStaticMeshAttachments[i].s_Rotation );
				
				aAvatarBuilder.mMeshToCombine[ aAvatarBuilder.mObjectMeshToCombine.Count + i ].mesh = lFilter.mesh;
				aAvatarBuilder.mMeshToCombine[ aAvatarBuilder.mObjectMeshToCombine.Count + i ].subMeshIndex = 0;
				aAvatarBuilder.mMeshToCombine[ aAvatarBuilder.mObjectMeshToCombine.Count + i ].transform = lBone.localToWorldMatrix;
					
				CombinedMeshInfo lInfo = new CombinedMeshInfo();
				lInfo.sBoneIndexer = null;
				lInfo.sBoneStartingIndex = 0;
				
				lInfo.sBoneName = aAvatarBuilder.mStaticMeshAttachments[i].s_BoneToAttachTo;
				
				lInfo.sLinkedTexture = (Texture2D)lRenderer.material.mainTexture;
				
				lInfo.sFirstIndex = lVertexStartingIndex;
				lInfo.sLastIndex = lVertexStartingIndex + lFilter.mesh.vertices.Length;
				
				aAvatarBuilder.mInfoList.Add( lInfo );
				lVertexStartingIndex += lFilter.mesh.vertices.Length;
				
				if( aAvatarBuilder.mStaticMeshAttachments[i].s_GameObject.activeInHierarchy )
				{
					GameObject.DestroyImmediate( aAvatarBuilder.mStaticMeshAttachments[i].s_GameObject );
				}
			}
		}
		
		if( aAvatarBuilder.mOutputTimeInformation )
		{
			mDebugDump.Add("Cumulating MeshI nfo : " + (int) (( Time.realtimeSinceStartup - lDebugTimer ) * 1000) + " MS" );
		}
		
		lDebugTimer = Time.realtimeSinceStartup;
		
		aAvatarBuilder.mResultingMesh = new Mesh();
		aAvatarBuilder.mResultingMesh.name = "CombinedMesh";
		
		// With the default arguments, all parts merge into one submesh and their transforms are
		// applied to the vertices.
		aAvatarBuilder.mResultingMesh.CombineMeshes( aAvatarBuilder.mMeshToCombine );
		
		// Bind poses are in mAllBonesTransform order, so pose k matches bone k and the remapped
		// indices.
		aAvatarBuilder.mResultingMesh.bindposes = aAvatarBuilder.mAllBonesBindPoses.ToArray();
		
		lRootBone.transform.position = lMainRootBonePos;
		lRootBone.transform.rotation = lMainRootBoneOrientation;
		
		if( aAvatarBuilder.mOutputTimeInformation )
		{
			mDebugDump.Add("Combine Meshes took " + (int) ( ( Time.realtimeSinceStartup - lDebugTimer ) * 1000 )+ " MS" );
		}
		
		return true;
		
	}
	
	/// <summary>
	/// Needs AtlasCreation to have set sNewUV first. It walks each info's vertex range, rewrites
	/// bone indices and UVs, then installs the mesh, atlas and bones on the main renderer and
	/// destroys every other part. Afterwards it clears the bookkeeping lists but keeps
	/// mResultingMesh and mResultingAtlas.
	/// </summary>
	void SetUVAndBoneWeight( AvatarBuilder aAvatarBuilder )
	{
		BoneWeight[] lBoneWeights = aAvatarBuilder.mResultingMesh.boneWeights;
		Vector2[] lNewUVs = aAvatarBuilder.mResultingMesh.uv;
		
		float lDebugTimer = Time.realtimeSinceStartup;
		
		for( int i = 0; i < aAvatarBuilder.mInfoList.Count; ++i )
		{			
			for( int j = aAvatarBuilder.mInfoList[i].sFirstIndex; j < aAvatarBuilder.mInfoList[i].sLastIndex; ++j )
			{
				if( aAvatarBuilder.mInfoList[i].sBoneIndexer != null )
				{
					int lBone0, lBone1, lBone2, lBone3;
					lBone0 = lBone1 = lBone2 = lBone3 = 0;
					
					// Example: in a part starting at 20, a boneIndex0 of 23 becomes local index 3,
					// which is replaced by its index in mAllBonesTransform. An index with no entry
					// in the indexer is left unchanged.
					if( aAvatarBuilder.mInfoList[i].sBoneIndexer.TryGetValue( lBoneWeights[j].boneIndex0 - aAvatarBuilder.mInfoList[i].sBoneStartingIndex, out lBone0 ) )
					{
						lBoneWeights[j].boneIndex0 = lBone0;
					}
					if( aAvatarBuilder.mInfoList[i].sBoneIndexer.TryGetValue( lBoneWeights[j].boneIndex1 - aAvatarBuilder.mInfoList[i].sBoneStartingIndex, out lBone1 ) )
					{								
						lBoneWeights[j].boneIndex1 = lBone1;
					}
					if( aAvatarBuilder.mInfoList[i].sBoneIndexer.TryGetValue( lBoneWeights[j].boneIndex2 - aAvatarBuilder.mInfoList[i].sBoneStartingIndex, out lBone2 ) )
					{
						lBoneWeights[j].boneIndex2 = lBone2;
					}
					if( aAvatarBuilder.mInfoList[i].sBoneIndexer.TryGetValue( lBoneWeights[j].boneIndex3 - aAvatarBuilder.mInfoList[i].sBoneStartingIndex, out lBone3 ) )
					{
						lBoneWeights[j].boneIndex3 =  lBone3;
					}
				}
				
				else if( !string.Equals(aAvatarBuilder.mInfoList[i].sBoneName, string.Empty ) )
				{
					lBoneWeights[j].boneIndex0 = aAvatarBuilder.mAllBonesTransform.FindIndex(
						delegate( Transform aBone )
						{
							return ( aBone != null && aBone.name == aAvatarBuilder.mInfoList[i].sBoneName );
						}
					);
					
					lBoneWeights[j].weight0 = 1;
				}
				
				// Fits the original UV into the part's atlas rectangle. For example, with an x of
				// 0.5 and a width of 0.25, an original u of 0.4 becomes 0.5 + 0.4 × 0.25 = 0.6.
				lNewUVs[j].x = aAvatarBuilder.mInfoList[i].sNewUV.x + lNewUVs[j].x * aAvatarBuilder.mInfoList[i].sNewUV.width;
				lNewUVs[j].y = aAvatarBuilder.mInfoList[i].sNewUV.y + lNewUVs[j].y * aAvatarBuilder.mInfoList[i].sNewUV.height;
				
			}

		}
		
		// Mesh.boneWeights and Mesh.uv return copies, so the edited arrays must be assigned back.
		aAvatarBuilder.mResultingMesh.boneWeights = lBoneWeights;
		aAvatarBuilder.mResultingMesh.uv = lNewUVs;
		
		if( aAvatarBuilder.mOutputTimeInformation )
		{
			Debug.Log("Setting correct UVs and bone weight took " + (int) ( ( Time.realtimeSinceStartup - lDebugTimer ) * 1000 ) + " MS" );
		}
		

		// Keeps the atlas alive across scene loads.
		GameObject.DontDestroyOnLoad( aAvatarBuilder.mResultingAtlas );
		

		aAvatarBuilder.mMainSkelRenderer.material.mainTexture = aAvatarBuilder.mResultingAtlas;
		aAvatarBuilder.mMainSkelRenderer.material.color = new Color(0.75f, 0.75f, 0.75f);
		
		
		aAvatarBuilder.mMainSkelRenderer.sharedMesh = aAvatarBuilder.mResultingMesh;
		
		// The bones array uses the same order as the bind poses set during combining.
		aAvatarBuilder.mMainSkelRenderer.bones = aAvatarBuilder.mAllBonesTransform.ToArray();
		
		for( int i = 0; i < aAvatarBuilder.mObjectMeshToCombine.Count; ++i )
		{
			// The main renderer's object is kept; every other part is destroyed.
			if( aAvatarBuilder.mObjectMeshToCombine[i] != aAvatarBuilder.mMainSkelRenderer.gameObject )
			{
				if( aAvatarBuilder.mObjectMeshToCombine[i].GetComponent<SkinnedMeshRenderer>() != null )
				{
					// For a skinned part, its active parent is removed too, taking its own
					// skeleton with it, unless that parent is the main object or under it.
					if( aAvatarBuilder.mObjectMeshToCombine[i].transform.parent != null && aAvatarBuilder.mObjectMeshToCombine[i].transform.parent.gameObject.activeInHierarchy && !aAvatarBuilder.mObjectMeshToCombine[i].transform.parent.IsChildOf( aAvatarBuilder.mMainObject.transform ) )
					{
						GameObject.DestroyImmediate( aAvatarBuilder.mObjectMeshToCombine[i].transform.parent.gameObject );
					}
					
					else
					{
						GameObject.DestroyImmediate( aAvatarBuilder.mObjectMeshToCombine[i] );
					}
				}
				
				else
				{
					GameObject.DestroyImmediate( aAvatarBuilder.mObjectMeshToCombine[i] );
				}
				
			}
		}
		// The main renderer was deactivated with the other parts during combining and is shown
		// again here.
		aAvatarBuilder.mMainSkelRenderer.gameObject.SetActive( true );
		aAvatarBuilder.mInfoList.Clear();
		aAvatarBuilder.mAllBonesTransform.Clear();
		aAvatarBuilder.mAllBonesBindPoses.Clear();
		
	}
	
	/// <summary>
	/// Depth-first search that checks the node itself before its children and returns the first
	/// name match, or null if no match is found.
	/// </summary>
	Transform FindBone( Transform aParent, string aBoneName )
	{
		if( aParent.name == aBoneName )
		{
			return aParent;
		}
		
		//for every child recurcive
		for( int i = 0; i < aParent.transform.childCount; ++i )
		{
			Transform lBone = FindBone( aParent.GetChild(i), aBoneName );		
			
			if( lBone != null )
			{
				return lBone;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Packs each part's texture into one atlas with no padding, no larger than mMaxAtlasSize, and
	/// marks the atlas no longer readable afterwards. PackTextures returns one rectangle per input,
	/// in input order and in 0-to-1 texture coordinates, so rectangle i belongs to mInfoList[i].
	/// </summary>
	void AtlasCreation( AvatarBuilder aAvatarBuilder )
	{
		float lDebugTimer   = Time.realtimeSinceStartup;
		
		aAvatarBuilder.mResultingAtlas = new Texture2D(aAvatarBuilder.mMaxAtlasSize, aAvatarBuilder.mMaxAtlasSize);
		aAvatarBuilder.mResultingAtlas.wrapMode = TextureWrapMode.Clamp;
		
		Texture2D[] lTextureToPack = new Texture2D[aAvatarBuilder.mInfoList.Count];
		
		int lListSize = aAvatarBuilder.mInfoList.Count;
		for( int i = 0; i < lListSize; ++i )
		{
			lTextureToPack[i] = aAvatarBuilder.mInfoList[i].sLinkedTexture;
			
			if( aAvatarBuilder.mOutputTimeInformation )
			{
				mDebugDump.Add( "Texture size to pack :" + lTextureToPack[i].height );
			}
		}
		
		Rect[] lNewUV = aAvatarBuilder.mResultingAtlas.PackTextures( lTextureToPack, 0, aAvatarBuilder.mMaxAtlasSize, true );		
		
		for( int i = 0; i < lListSize; ++i )
		{
			CombinedMeshInfo lInfo = aAvatarBuilder.mInfoList[i];
			
			lInfo.sNewUV = lNewUV[i];
			
			aAvatarBuilder.mInfoList[i] = lInfo;
		}
		
		lTextureToPack = null;
		lNewUV = null;
		
		if( aAvatarBuilder.mOutputTimeInformation )
		{
			mDebugDump.Add("Atlas Creation took " + (int) ( ( Time.realtimeSinceStartup - lDebugTimer ) * 1000 ) + " MS" );
		}
		
	}
}
