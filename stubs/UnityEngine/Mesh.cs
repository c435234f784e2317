// Stand-in for the Unity engine's Mesh, MeshFilter, CombineInstance and BoneWeight (not the engine's code): vertex data and mesh combining.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct BoneWeight
	{
		public int boneIndex0 { get; set; }
		public int boneIndex1 { get; set; }
		public int boneIndex2 { get; set; }
		public int boneIndex3 { get; set; }
		public float weight0 { get; set; }
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	/// <summary>The arrays are copied in and out, as in the engine.</summary>
	public sealed class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];
		private Vector2[] m_Uv = new Vector2[0];
		private Color[] m_Colors = new Color[0];
		private BoneWeight[] m_BoneWeights = new BoneWeight[0];
		private Matrix4x4[] m_Bindposes = new Matrix4x4[0];

		public Mesh()
		{
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_Uv.Clone(); }
			set { m_Uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); }
		}

		public BoneWeight[] boneWeights
		{
			get { return (BoneWeight[])m_BoneWeights.Clone(); }
			set { m_BoneWeights = value == null ? new BoneWeight[0] : (BoneWeight[])value.Clone(); }
		}

		public Matrix4x4[] bindposes
		{
			get { return (Matrix4x4[])m_Bindposes.Clone(); }
			set { m_Bindposes = value == null ? new Matrix4x4[0] : (Matrix4x4[])value.Clone(); }
		}

		/// <summary>
		/// Replaces this mesh's data by the instances' one after the other: vertices moved by each
		/// instance's matrix; uvs, colours and bone weights (bone indices shifted by the bind poses
		/// of the meshes before) filled with defaults for a mesh lacking them; bind poses joined.
		/// Instances without a mesh are skipped.
		/// </summary>
		public void CombineMeshes(CombineInstance[] aCombine)
		{
			bool lAnyUv = false;
			bool lAnyColors = false;
			bool lAnyWeights = false;
			foreach (CombineInstance lInstance in aCombine)
			{
				if (lInstance.mesh)
				{
					lAnyUv |= lInstance.mesh.m_Uv.Length > 0;
					lAnyColors |= lInstance.mesh.m_Colors.Length > 0;
					lAnyWeights |= lInstance.mesh.m_BoneWeights.Length > 0;
				}
			}
			List<Vector3> lVertices = new List<Vector3>();
			List<Vector2> lUv = new List<Vector2>();
			List<Color> lColors = new List<Color>();
			List<BoneWeight> lWeights = new List<BoneWeight>();
			List<Matrix4x4> lBindposes = new List<Matrix4x4>();
			foreach (CombineInstance lInstance in aCombine)
			{
				Mesh lMesh = lInstance.mesh;
				if (!lMesh)
				{
					continue;
				}
				int lCount = lMesh.m_Vertices.Length;
				for (int i = 0; i < lCount; i++)
				{
					lVertices.Add(lInstance.transform.MultiplyPoint3x4(lMesh.m_Vertices[i]));
					if (lAnyUv)
					{
						lUv.Add(i < lMesh.m_Uv.Length ? lMesh.m_Uv[i] : Vector2.zero);
					}
					if (lAnyColors)
					{
						lColors.Add(i < lMesh.m_Colors.Length ? lMesh.m_Colors[i] : Color.white);
					}
					if (lAnyWeights)
					{
						BoneWeight lWeight = i < lMesh.m_BoneWeights.Length ? lMesh.m_BoneWeights[i] : new BoneWeight();
						lWeight.boneIndex0 += lBindposes.Count;
						lWeight.boneIndex1 += lBindposes.Count;
						lWeight.boneIndex2 += lBindposes.Count;
						lWeight.boneIndex3 += lBindposes.Count;
						lWeights.Add(lWeight);
					}
				}
				lBindposes.AddRange(lMesh.m_Bindposes);
			}
			m_Vertices = lVertices.ToArray();
			m_Uv = lUv.ToArray();
			m_Colors = lColors.ToArray();
			m_BoneWeights = lWeights.ToArray();
			m_Bindposes = lBindposes.ToArray();
		}
	}

	public sealed class MeshFilter : Component
	{
		private Mesh m_Mesh;
		private bool m_Owned;

		/// <summary>This filter's own mesh: a mesh it shares (e.g. with the prefab it was cloned from) is copied on first read, as in the engine.</summary>
		public Mesh mesh
		{
			get
			{
				if (!m_Owned && m_Mesh)
				{
					Mesh lCopy = (Mesh)m_Mesh.CloneObject();
					lCopy.m_Name = m_Mesh.m_Name + " Instance";
					m_Mesh = lCopy;
				}
				m_Owned = true;
				return m_Mesh;
			}
			set
			{
				m_Mesh = value;
				m_Owned = true;
			}
		}

		internal override void OnCloned()
		{
			m_Owned = false;
		}
	}
}
