using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroBatching : MonoBehaviour
{
	// Nested class used to assign mesh specific information back to the benefit of Unity
	public class CombinedMeshInfo
	{
		/// <summary>
		/// Maps a source mesh's local bone index to its index in the combined bone list; null for
		/// static meshes, which are bound by mBoneName instead.
		/// </summary>
		public Dictionary<int, int>	mBoneIndexer;
		public int				mBoneStartingIndex;
		public Texture2D		mLinkedTexture;
		public Rect				mNewUV;
		/// <summary>
		/// Vertex range in the combined mesh, first inclusive and last exclusive; e.g. a 300-vertex
		/// mesh added after 500 vertices covers 500 to 800.
		/// </summary>
		public int				mFirstIndex;
		public int              mLastIndex;
		public string			mBoneName;
	};
	
	// Slot structure that holds the atlas's positions
	public class Slot
	{
		public CombinedMeshInfo mCombinedMeshInfo;
		public int				mSize;
		public Vector2			mPosition;
		public Rect				mUV;
		public bool				mUsed;
	};
	
	public class StaticMeshAttachment
	{
		public GameObject	mGameObject;
		public string		mBoneToAttachTo;
		public Vector3		mPositionOffset;
		public Vector3		mRotationEuler;
	}
	
	// private references that hold the root object on which this script has been applied, aswell as the list of meshes to combine
	private GameObject					mMainObject;
	private List<GameObject>			mObjectMeshToCombine;
	private List<StaticMeshAttachment>	mStaticMeshAttachments;
	private bool						mOutputTimeInformation = false;
	
	SkinnedMeshRenderer				mMainSkelRenderer;
	private List<Transform>			mAllBonesTransform;
	private List<Matrix4x4>			mAllBonesBindPoses;
	
	CombineInstance[]				mMeshToCombine;
	private List<CombinedMeshInfo>	mInfoList;
	
	private Texture2D				mResultingAtlas;
	public Mesh						mResultingMesh;
	public List<Slot>				mSlots = new List<Slot>();
	private int						mMaxAtlasSize = 1024;
	private List<Rect>              m_RemainingRect;
	
	private List<String> mDebugDump = new List<String>();
		
	public void ComputeBatching()
	{
		StartCoroutine(BatchMeshAndTexture());
	}
	
	/// <summary>
	/// Runs in three steps with a frame end between each; a failed first step stops it before the
	/// atlas or UVs are touched.
	/// </summary>
	IEnumerator BatchMeshAndTexture()
	{
		// Prepare the list that will serve as the baseline for the mesh combine process
		mObjectMeshToCombine = new List<GameObject>();
		
		// Cumulate information for each mesh and store them into the CombinedMeshInfo structures.
		// This will in turn build the bone structure and assign the combined mesh the correct bindposes.
		if (!CumulateMeshInfoAndCombineMesh()) yield break;
		
		yield return new WaitForEndOfFrame();
		
		// Atlas creation
		AtlasCreation();
		
		yield return new WaitForEndOfFrame();
		
		// Apply new UVs and bone weights for each meshes held in CombinedMeshInfo structs
		SetUVAndBoneWeight();
	}
	
	/// <summary>
	/// Builds the CombineInstance array, the shared bone list and one CombinedMeshInfo per mesh;
	/// returns false only when no child with children of its own is found.
	/// </summary>
	bool CumulateMeshInfoAndCombineMesh()
	{
		mMainObject = gameObject;
		
		float lStartTime = Time.realtimeSinceStartup;
		
		mMainSkelRenderer = mMainObject.GetComponentInChildren<SkinnedMeshRenderer>();
		
		// we find the object holding the bone, assuming it is the root of the hierarchy
		GameObject lRootBoneObj = null;
		// The last direct child that has children wins, so a second such child takes the place of
		// the skeleton root.
		for (int i = 0; i < mMainObject.transform.childCount; ++i) 
		{
			if (mMainObject.transform.GetChild(i).childCount > 0)
			{
				lRootBoneObj = mMainObject.transform.GetChild(i).gameObject;
			}
		}
		
		if (lRootBoneObj == null)
		{
			Debug.LogError("Could not find Root Bone on the Main Object!");
			return false;
		}
		
		mMainSkelRenderer.rootBone = lRootBoneObj.transform;
		
		Vector3			ModelStartPos = lRootBoneObj.transform.position;
		Quaternion		ModelStartRot = lRootBoneObj.transform.rotation;
		int	VertexCount = 0;
		int	BoneCount = 0;
		
		mAllBonesBindPoses 	= new List<Matrix4x4>();
		mAllBonesTransform 	= new List<Transform>();
		
		// The root is moved to the origin while matrices are read so the combined mesh is built in
		// model space; it is put back after CombineMeshes.
		lRootBoneObj.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		lRootBoneObj.transform.rotation = Quaternion.identity;
		
		mStaticMeshAttachments = new List<StaticMeshAttachment>();
		
		CombinedMeshInfo 	lCombinedInfo;
		// The attachment list was just created empty, so this is always zero here.
		int lStaticMeshSize = mStaticMeshAttachments != null ? mStaticMeshAttachments.Count : 0;
		
		RecursiveAddChildMeshesToCombineList(mMainObject.transform);
		
		MonoBehaviour.print("Gonna parse " + mObjectMeshToCombine.Count + " meshes");
		
		// Static attachments take the slots after the hierarchy meshes, indexed from
		// mObjectMeshToCombine.Count.
		mMeshToCombine	= new CombineInstance[mObjectMeshToCombine.Count  + lStaticMeshSize];
		mInfoList 		= new List<CombinedMeshInfo>();
		
		for (int i = 0; i < mObjectMeshToCombine.Count; ++i)
		{
			if (!mObjectMeshToCombine[i].activeInHierarchy)
			{
				mObjectMeshToCombine[i].SetActive(true);
			}
			
			MeshFilter 			lMeshFilter 	= mObjectMeshToCombine[i].GetComponent<MeshFilter>();
			MeshRenderer 		lMeshRenderer 	= mObjectMeshToCombine[i].GetComponent<MeshRenderer>();
			SkinnedMeshRenderer	lSkelMesh		= mObjectMeshToCombine[i].GetComponent<SkinnedMeshRenderer>();
				
			if (!lSkelMesh)
			{
				lSkelMesh = mObjectMeshToCombine[i].GetComponentInChildren<SkinnedMeshRenderer>();
			}
			
			if (lMeshFilter != null)
			{
				Vector3	lStartPos = new Vector3(0.0f, 0.0f, 0.0f);
				// Position and scale are divided by the root's local scale, so a root scale of
				// zero on any axis gives infinite or NaN values.
				lStartPos.x = mObjectMeshToCombine[i].transform.position.x / mObjectMeshToCombine[i].transform.root.localScale.x;
				lStartPos.y = mObjectMeshToCombine[i].transform.position.y / mObjectMeshToCombine[i].transform.root.localScale.y;
				lStartPos.z = mObjectMeshToCombine[i].transform.position.z / mObjectMeshToCombine[i].transform.root.localScale.z;
				
				mObjectMeshToCombine[i].transform.position = lStartPos;
				
				Vector3	lScale = new Vector3(0.0f, 0.0f, 0.0f);
				lScale.x = mObjectMeshToCombine[i].transform.localScale.x / mObjectMeshToCombine[i].transform.root.localScale.x;
				lScale.y = mObjectMeshToCombine[i].transform.localScale.y / mObjectMeshToCombine[i].transform.root.localScale.y;
				lScale.z = mObjectMeshToCombine[i].transform.localScale.z / mObjectMeshToCombine[i].transform.root.localScale.z;
				
				mObjectMeshToCombine[i].transform.localScale = lScale;
				
				// Populate the CombineInstance array
				mMeshToCombine[i].mesh			= 	lMeshFilter.mesh;	
				mMeshToCombine[i].subMeshIndex	= 	0;
				// We give the object a matrix to transform it in space in relation to the skinned mesh bone it is supposed to be attached to
				// This for instance helps put a hand object in the palm of the right position.
				mMeshToCombine[i].transform		= 	mObjectMeshToCombine[i].transform.localToWorldMatrix;
				
				// Begin populating the CombinedMeshInfo struct to then store that information on the combined mesh
				lCombinedInfo 					= 	new CombinedMeshInfo();
				lCombinedInfo.mBoneIndexer		=	null;
				lCombinedInfo.mBoneStartingIndex=	0;
				// The parent name is later matched against bone names to bind every vertex of this
				// mesh to one bone.
				lCombinedInfo.mBoneName			=	mObjectMeshToCombine[i].transform.parent.name;
				
				// We look for the texture on the mesh and try to fetch it as both a common Texture2D AND ProceduralTexture
				Texture2D	lLinkedTexData = lMeshRenderer.material.mainTexture as Texture2D;
				// If it is not a texture 2D, we assume it should be a proceduralTexture
				if (lLinkedTexData == null)
				{
					ProceduralTexture lProcTexData = lMeshRenderer.material.mainTexture as ProceduralTexture;
					
					if (lProcTexData == null)
					{
						// Skipping empties this slot of mMeshToCombine and adds no info entry, and
						// the object is not deactivated.
						mMeshToCombine[i].mesh = null;
						continue;
					}
					// Procedural textures cannot be rendered by the atlas creator, so we have to create a new dummy texture2D object which will hold the picture information
					// we then try to pack this while on the mesh, chances are high that it will work.
					lLinkedTexData = new Texture2D(lProcTexData.width, lProcTexData.height);
					lLinkedTexData.SetPixels32(lProcTexData.GetPixels32(0, 0, lProcTexData.width, lProcTexData.height));
				}
				lCombinedInfo.mLinkedTexture	= lLinkedTexData;
			
				lCombinedInfo.mFirstIndex		= VertexCount;		
				// Vertex count is read from the mesh, so it must match what CombineMeshes appends
				// for sub-mesh 0.
				lCombinedInfo.mLastIndex		= VertexCount + lMeshFilter.mesh.vertices.Length;
				
				// Push the popuoated structure onto the InfoList
				mInfoList.Add(lCombinedInfo);
				// When adding a new mesh, we have a handle on its vertices array size.
				// The new mesh will start at the global VertexCount, but will finish at VertexCount + NewMesh's Vertices array length.
				// Adding NewMesh's Vertices array length to the original position thus gives us the starting point of the next mesh we will add to the array.
				VertexCount 					+= lMeshFilter.mesh.vertices.Length;
			}
			else if (lSkelMesh != null)
			{
				Debug.Log("Bone count:" + lSkelMesh.bones.Length);
				
				mMeshToCombine[i].mesh			= lSkelMesh.sharedMesh;
				mMeshToCombine[i].subMeshIndex	= 0;
				mMeshToCombine[i].transform		= Matrix4x4.identity;
				
				lCombinedInfo 					= new CombinedMeshInfo();
				lCombinedInfo.mBoneIndexer		= new Dictionary<int, int>();
				// BoneCount grows by every bone of each skinned mesh, shared or not, matching how
				// combined bone indices are offset per source mesh.
				lCombinedInfo.mBoneStartingIndex= BoneCount;
				
				for(int j = 0; j < lSkelMesh.bones.Length; ++j)
				{
					// A bone already added by an earlier mesh is reused by name, keeping the first
					// mesh's bind pose.
					if (!mAllBonesTransform.Contains(lSkelMesh.bones[j]))
					{
						mAllBonesBindPoses.Add(lSkelMesh.sharedMesh.bindposes[j]);
						// The bone is re-resolved by name under the root, so a name absent there
						// stores null in the bone list.
						mAllBonesTransform.Add(FindBone(lRootBoneObj.transform, lSkelMesh.bones[j].name));

						// We index the old bone index versus the new index of the bone in the newly combined mesh
						lCombinedInfo.mBoneIndexer.Add(j, mAllBonesTransform.Count - 1);
					}
					else
					{
						int k = mAllBonesTransform.FindIndex(aBone => aBone != null && aBone.name == lSkelMesh.bones[j].name);
												
						// We index the old bone index versus the new index of the bone in the newly combined mesh
						lCombinedInfo.mBoneIndexer.Add(j, k);
					}
				}
				
				// We do not need the bone name here, since it is a skin mesh, so its vertices are already associated to a single bone mathematically each.
				lCombinedInfo.mBoneName	= string.Empty;
				
				if (lSkelMesh.material.mainTexture == null)
				{
					Debug.LogError(lSkelMesh.name + " does not have a texture...");
				}

				// We look for the texture on the mesh and try to fetch it as both a common Texture2D AND ProceduralTexture
				Texture2D	lLinkedTexData = lSkelMesh.material.mainTexture as Texture2D;
				
				// If it is not a texture 2D, we assume it should be a proceduralTexture
				if (lLinkedTexData == null)
				{
					ProceduralTexture lProcTexData = lSkelMesh.material.mainTexture as ProceduralTexture;
					
					if (lProcTexData == null)
					{
						mMeshToCombine[i].mesh = null;
						continue;
					}
					// Procedural textures cannot be rendered by the atlas creator, so we have to create a new dummy texture2D object which will hold the picture information
					// we then try to pack this while on the mesh, chances are high that it will work.
					lLinkedTexData = new Texture2D(lProcTexData.width, lProcTexData.height);
					lLinkedTexData.SetPixels32(lProcTexData.GetPixels32(0, 0, lProcTexData.width, lProcTexData.height));
				}
				lCombinedInfo.mLinkedTexture	= lLinkedTexData;
			
				lCombinedInfo.mFirstIndex		= VertexCount;		
				lCombinedInfo.mLastIndex		= VertexCount + lSkelMesh.sharedMesh.vertices.Length;
				
				// Push the popuoated structure onto the InfoList
				mInfoList.Add(lCombinedInfo);
				
				VertexCount 					+= lSkelMesh.sharedMesh.vertices.Length;
				BoneCount 						+= lSkelMesh.bones.Length;
			}
			else
			{
				Debug.LogError("One of the objects to combine does not have a mesh! : " + mObjectMeshToCombine[i].name);
			}
			
			// Kind of a hack, clearing out references so that we don't have a memory leak. 
			// Unity is pretty bad at cleaning its own memory, so we do that ourselves if constructing stuff by hand.
			if (lSkelMesh != null && lSkelMesh != mMainSkelRenderer && lSkelMesh.materials != null && lSkelMesh.materials.Length > 0)
			{
				// Reading materials gives instanced copies; the first is emptied and destroyed
				// here, except the main renderer's, which later takes the atlas.
				lSkelMesh.materials[0].mainTexture = null;
				UnityEngine.Object.Destroy(lSkelMesh.materials[0]);
			}
			// deactivate the object so that it does not influence the combine mesh
			mObjectMeshToCombine[i].SetActive(false);
		}
		
		for(int i = 0; i < lStaticMeshSize; ++i)
		{
			if (!mStaticMeshAttachments[i].mGameObject.activeInHierarchy)
			{
				mStaticMeshAttachments[i].mGameObject = (GameObject)(Instantiate(mStaticMeshAttachments[i].mGameObject));
			}
			
			MeshFilter 			lMeshFilter 	= 	mStaticMeshAttachments[i].mGameObject.GetComponent<MeshFilter>();
			MeshRenderer 		lMeshRenderer 	= 	mStaticMeshAttachments[i].mGameObject.GetComponent<MeshRenderer>();
			
			if (lMeshFilter != null)
			{
				// An attachment with no bone name falls back to the root bone.
				if (mStaticMeshAttachments[i].mBoneToAttachTo == string.Empty)
				{
					Debug.LogError(mStaticMeshAttachments[i].mGameObject.name + " Attachment does not have a specified bone, setting root bone instead.");
					mStaticMeshAttachments[i].mBoneToAttachTo = lRootBoneObj.name;
				}
				
				Transform	lAttachTransform = FindBone(lRootBoneObj.transform, mStaticMeshAttachments[i].mBoneToAttachTo);
				// The offset is added to the bone itself, so it accumulates each time this runs on
				// the same skeleton.
				lAttachTransform.transform.localPosition += mStaticMeshAttachments[i].mPositionOffset;
				lAttachTransform.transform.rotation = Quaternion.Euler(mStaticMeshAttachments[i].mRotationEuler);
				
				mMeshToCombine[mObjectMeshToCombine.Count + i].mesh			= lMeshFilter.mesh;
				mMeshToCombine[mObjectMeshToCombine.Count + i].subMeshIndex	= 0;
				mMeshToCombine[mObjectMeshToCombine.Count + i].transform 	= lAttachTransform.localToWorldMatrix;
				
				lCombinedInfo 				= new CombinedMeshInfo();
				lCombinedInfo.mBoneIndexer	= null;
				lCombinedInfo.mBoneStartingIndex=0;
				lCombinedInfo.mBoneName		= mStaticMeshAttachments[i].mBoneToAttachTo;
				
				lCombinedInfo.mLinkedTexture	= (Texture2D)lMeshRenderer.material.mainTexture;
				
				lCombinedInfo.mFirstIndex	= VertexCount;		
				lCombinedInfo.mLastIndex	= VertexCount + lMeshFilter.mesh.vertices.Length;
				
				mInfoList.Add(lCombinedInfo);
						
				VertexCount 				+= lMeshFilter.mesh.vertices.Length;
				
				if (mStaticMeshAttachments[i].mGameObject.activeInHierarchy)
				{
					UnityEngine.Object.DestroyImmediate(mStaticMeshAttachments[i].mGameObject);
				}
			}
		}
		
		if (mOutputTimeInformation) 
		{
			mDebugDump.Add("Cumulating MeshI nfo : " + (int)((Time.realtimeSinceStartup - lStartTime)*1000.0f) + " MS");
		}
		
		float lStartTime2 = Time.realtimeSinceStartup;
		
		// We finally combine the Mesh
		mResultingMesh = new Mesh();
		mResultingMesh.name = "CombinedMesh";
		mResultingMesh.CombineMeshes(mMeshToCombine);
		// Bind poses must line up index for index with mAllBonesTransform, which is assigned as
		// the renderer's bones later.
		mResultingMesh.bindposes = mAllBonesBindPoses.ToArray();
		
		lRootBoneObj.transform.position = ModelStartPos;
		lRootBoneObj.transform.rotation = ModelStartRot;
		
		if (mOutputTimeInformation)
		{
			mDebugDump.Add("Combine Meshes took " + (int)((Time.realtimeSinceStartup - lStartTime2)*1000.0f) + " MS");
		}

		return true;
	}
	
	/// <summary>
	/// Rewrites each source mesh's vertices by its recorded range: bone indices are remapped and
	/// UVs squeezed into the mesh's atlas rect.
	/// </summary>
	void SetUVAndBoneWeight()
	{
		// Retrieve the mesh's UVs and bone weight
		BoneWeight[]	lBoneWeightArray 	= mResultingMesh.boneWeights;
		Vector2[]		lUVs 				= mResultingMesh.uv;
		
		float lStartTime = Time.realtimeSinceStartup;
		
		// We iterate each textures:originalmesh we are combining
		for(int i = 0; i < mInfoList.Count; ++i)
		{
			// From the bottom boundary to the top boundary of the original mesh
			for(int j = mInfoList[i].mFirstIndex; j < mInfoList[i].mLastIndex; ++j)
			{
				// When the combined mesh had a skin mesh originally assigned to it, we should have local bone information back
				if (mInfoList[i].mBoneIndexer != null)
				{
					int		lTestIndex0 = 0;
					int		lTestIndex1 = 0;
					int		lTestIndex2 = 0;
					int		lTestIndex3 = 0;
					
					// The stored index minus this mesh's bone start gives its local index; an
					// index not found in the map is left unchanged.
					if (mInfoList[i].mBoneIndexer.TryGetValue(lBoneWeightArray[j].boneIndex0 - mInfoList[i].mBoneStartingIndex, out lTestIndex0))
					{
						lBoneWeightArray[j].boneIndex0 = lTestIndex0;
					}
					if (mInfoList[i].mBoneIndexer.TryGetValue(lBoneWeightArray[j].boneIndex1 - mInfoList[i].mBoneStartingIndex, out lTestIndex1))
					{
						lBoneWeightArray[j].boneIndex1 = lTestIndex1;
					}
					if (mInfoList[i].mBoneIndexer.TryGetValue(lBoneWeightArray[j].boneIndex2 - mInfoList[i].mBoneStartingIndex, out lTestIndex2))
					{
						lBoneWeightArray[j].boneIndex2 = lTestIndex2;
					}
					if (mInfoList[i].mBoneIndexer.TryGetValue(lBoneWeightArray[j].boneIndex3 - mInfoList[i].mBoneStartingIndex, out lTestIndex3))
					{
						lBoneWeightArray[j].boneIndex3 = lTestIndex3;
					}
				}
				// Otherwise the mesh we now info on actually belonged to a static mesh, which we snapped and attached to a bone at first.
				else if (mInfoList[i].mBoneName != string.Empty)
				{
					// FindIndex returns -1 when no bone has that name, which is written as the
					// bone index.
					lBoneWeightArray[j].boneIndex0 = mAllBonesTransform.FindIndex(aBone => aBone != null && aBone.name == mInfoList[i].mBoneName);
					lBoneWeightArray[j].weight0 = 1.0f;
				}
				
				// Scales UVs into the packed rect; e.g. u 0.5 in a rect at x 0.25 with width 0.5
				// becomes 0.5.
				lUVs[j].x = mInfoList[i].mNewUV.x + ((lUVs[j].x * mInfoList[i].mNewUV.width));
				lUVs[j].y = mInfoList[i].mNewUV.y + ((lUVs[j].y * mInfoList[i].mNewUV.height));
			}
		}
		
		mResultingMesh.boneWeights = lBoneWeightArray;
		mResultingMesh.uv = lUVs;
		
		if (mOutputTimeInformation)
		{
			Debug.Log("Setting correct UVs and bone weight took " + (int)((Time.realtimeSinceStartup - lStartTime)*1000.0f) + " MS");
		}
		
		// Keeps the atlas alive across scene loads since the renderer keeps using it.
		DontDestroyOnLoad(mResultingAtlas);
		mMainSkelRenderer.material.mainTexture	= mResultingAtlas;
		mMainSkelRenderer.material.color = new Color(0.75f, 0.75f, 0.75f, 1.0f);
		mMainSkelRenderer.sharedMesh						= mResultingMesh;
		mMainSkelRenderer.bones								= mAllBonesTransform.ToArray();
		
		for (int i = 0; i < mObjectMeshToCombine.Count; ++i)
		{
			// Every combined object but the one holding the main renderer is destroyed.
			if (mObjectMeshToCombine[i] != mMainSkelRenderer.gameObject) 
			{
				if (mObjectMeshToCombine[i].GetComponent<SkinnedMeshRenderer>() != null)
				{
					// For a skinned child, its active parent is destroyed with it, unless that parent
					// is the hero or one of its bones.
					if (mObjectMeshToCombine[i].transform.parent != null && mObjectMeshToCombine[i].transform.parent.gameObject.activeInHierarchy && !mObjectMeshToCombine[i].transform.parent.IsChildOf(mMainObject.transform))
					{
						UnityEngine.Object.DestroyImmediate(mObjectMeshToCombine[i].transform.parent.gameObject);
					}
					else
					{
						UnityEngine.Object.DestroyImmediate(mObjectMeshToCombine[i]);
					}
				}
				else
				{
					UnityEngine.Object.DestroyImmediate(mObjectMeshToCombine[i]);
				}
			}
		}
		
		mMainSkelRenderer.gameObject.SetActive(true);
		
		mInfoList.Clear();
		mAllBonesTransform.Clear();
		mAllBonesBindPoses.Clear();
	}
	
	/// <summary>
	/// Depth-first search by exact name; returns the first match, or null if none exists.
	/// </summary>
	Transform FindBone(Transform aParent, string aBoneName)
	{
		// First : is it me?
		if (aParent.name == aBoneName) // Assume proper case is respected
		{
			return aParent;
		}
		
		// Second : is it one of my children
		for (int i = 0; i < aParent.transform.childCount; ++i)
		{
			Transform lTransform = FindBone(aParent.GetChild(i), aBoneName);
			if (lTransform != null)
			{
				return lTransform;
			}
		}
		return null;
	}
	
	void AtlasCreation()
	{
		float lStartTime = Time.realtimeSinceStartup;
		
		// First we create an empty texture which will serve as the future atlas
		mResultingAtlas = new Texture2D(mMaxAtlasSize, mMaxAtlasSize);
		mResultingAtlas.wrapMode = TextureWrapMode.Clamp;
		
		// We create a texture array, meshInfo open the values of mInfoList for each texture to then pack the textures into the empty atlas
		// The call to PackTextures also returns the resulting rect where each texture will now sit in the resulting atlas
		// The rects are stored in the same order as textures sit in the source array. It is using this that we re-associate
		// the new rects into each mInfoList entry.
		Texture2D[] lAllTextures = new Texture2D[mInfoList.Count];
		int lInfoCount = mInfoList.Count;
		for (int i = 0; i < lInfoCount; ++i)
		{
			lAllTextures[i] = mInfoList[i].mLinkedTexture;
			
			if (mOutputTimeInformation)
			{
				mDebugDump.Add("Texture size to pack :" + lAllTextures[i].height);
			}
		}
		
		// Rects come back in the same order as lAllTextures, which follows mInfoList, so index i
		// matches entry i.
		Rect[] lPackRects = mResultingAtlas.PackTextures(lAllTextures, 0, mMaxAtlasSize, true);
		
		for (int i = 0; i < lInfoCount; ++i)
		{
			CombinedMeshInfo lUpdatedInfo = mInfoList[i];
			lUpdatedInfo.mNewUV = lPackRects[i];
			mInfoList[i] = lUpdatedInfo;
		}
		
		lAllTextures = null;
		lPackRects = null;
		
		if (mOutputTimeInformation)
		{
			mDebugDump.Add("Atlas Creation took " + (int)((Time.realtimeSinceStartup - lStartTime)*1000.0f) + " MS");
		}
	}
	
	/// <summary>
	/// Adds the given object and every object under it that carries a mesh filter or a skinned
	/// mesh, depth first; bones and other empty nodes are only searched.
	/// </summary>
	void RecursiveAddChildMeshesToCombineList(Transform aParent)
	{		
		if (aParent.GetComponent<MeshFilter>() != null || aParent.GetComponent<SkinnedMeshRenderer>() != null)
		{
			// we store our object in our array
			mObjectMeshToCombine.Add(aParent.gameObject);
		}
		
		for(int i = 0; i < aParent.childCount; ++i)
		{
			// recursive
			RecursiveAddChildMeshesToCombineList(aParent.GetChild(i));
		}
	}
}
