// Stand-in for the Unity engine's renderers, Material, Shader and ProceduralMaterial (not the engine's code): materials keep named properties, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] m_Materials = new Material[0];
		private bool[] m_Owned = new bool[0];
		private bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		/// <summary>The first material as assigned, possibly shared with other renderers.</summary>
		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				EnsureSlot();
				m_Materials[0] = value;
				m_Owned[0] = false;
			}
		}

		/// <summary>The first material as this renderer's own copy: a shared one is copied on first read, as the engine does.</summary>
		public Material material
		{
			get { return m_Materials.Length > 0 ? Own(0) : null; }
			set
			{
				EnsureSlot();
				m_Materials[0] = value;
				m_Owned[0] = true;
			}
		}

		/// <summary>All materials as this renderer's own copies (a new array each time).</summary>
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++)
				{
					Own(i);
				}
				return (Material[])m_Materials.Clone();
			}
			set
			{
				m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
				m_Owned = new bool[m_Materials.Length];
				for (int i = 0; i < m_Owned.Length; i++)
				{
					m_Owned[i] = true;
				}
			}
		}

		private void EnsureSlot()
		{
			if (m_Materials.Length == 0)
			{
				m_Materials = new Material[1];
				m_Owned = new bool[1];
			}
		}

		private Material Own(int aIndex)
		{
			if (!m_Owned[aIndex] && m_Materials[aIndex])
			{
				Material lCopy = (Material)m_Materials[aIndex].CloneObject();
				lCopy.m_Name = m_Materials[aIndex].m_Name + " (Instance)";
				m_Materials[aIndex] = lCopy;
			}
			m_Owned[aIndex] = true;
			return m_Materials[aIndex];
		}

		internal override void OnCloned()
		{
			m_Owned = new bool[m_Materials.Length];
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		private Transform[] m_Bones = new Transform[0];
		private Transform m_RootBone;
		private Mesh m_SharedMesh;

		/// <summary>A copy of the bone array.</summary>
		public Transform[] bones
		{
			get { return (Transform[])m_Bones.Clone(); }
			set { m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
		}

		public Transform rootBone
		{
			get { return m_RootBone; }
			set { m_RootBone = value; }
		}

		public Mesh sharedMesh
		{
			get { return m_SharedMesh; }
			set { m_SharedMesh = value; }
		}
	}

	public class Material : Object
	{
		private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		private Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		private Shader m_Shader;

		internal Material()
		{
		}

		public Material(Shader aShader)
		{
			m_Shader = aShader;
		}

		/// <summary>A copy of the material's shader, name and properties.</summary>
		public Material(Material aSource)
		{
			m_Name = aSource.m_Name;
			m_Shader = aSource.m_Shader;
			CopyProperties(aSource);
		}

		private void CopyProperties(Material aSource)
		{
			m_Colors = new Dictionary<string, Color>(aSource.m_Colors);
			m_Floats = new Dictionary<string, float>(aSource.m_Floats);
			m_Textures = new Dictionary<string, Texture>(aSource.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(aSource.m_Offsets);
		}

		internal override Object CloneObject()
		{
			Material lClone = (Material)base.CloneObject();
			lClone.CopyProperties(this);
			return lClone;
		}

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		/// <summary>The "_Color" property.</summary>
		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		/// <summary>The "_MainTex" property.</summary>
		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		/// <summary>The colour set under that name; (0, 0, 0, 0) if none was.</summary>
		public Color GetColor(string aPropertyName)
		{
			Color lColor;
			return m_Colors.TryGetValue(aPropertyName, out lColor) ? lColor : new Color(0f, 0f, 0f, 0f);
		}

		public void SetColor(string aPropertyName, Color aColor)
		{
			m_Colors[aPropertyName] = aColor;
		}

		public float GetFloat(string aPropertyName)
		{
			float lValue;
			return m_Floats.TryGetValue(aPropertyName, out lValue) ? lValue : 0f;
		}

		public void SetFloat(string aPropertyName, float aValue)
		{
			m_Floats[aPropertyName] = aValue;
		}

		public Texture GetTexture(string aPropertyName)
		{
			Texture lTexture;
			return m_Textures.TryGetValue(aPropertyName, out lTexture) ? lTexture : null;
		}

		public void SetTexture(string aPropertyName, Texture aTexture)
		{
			m_Textures[aPropertyName] = aTexture;
		}

		public Vector2 GetTextureOffset(string aPropertyName)
		{
			Vector2 lOffset;
			return m_Offsets.TryGetValue(aPropertyName, out lOffset) ? lOffset : Vector2.zero;
		}

		public void SetTextureOffset(string aPropertyName, Vector2 aOffset)
		{
			m_Offsets[aPropertyName] = aOffset;
		}
	}

	public sealed class Shader : Object
	{
		private static Dictionary<string, Shader> m_Shaders = new Dictionary<string, Shader>();

		private Shader()
		{
		}

		/// <summary>The shader of that name (one object per name).</summary>
		public static Shader Find(string aName)
		{
			Shader lShader;
			if (!m_Shaders.TryGetValue(aName, out lShader))
			{
				lShader = new Shader();
				lShader.m_Name = aName;
				m_Shaders[aName] = lShader;
			}
			return lShader;
		}
	}

	/// <summary>A substance material: procedural colours are kept; a rebuild is processing until the end of the frame.</summary>
	public sealed class ProceduralMaterial : Material
	{
		private Dictionary<string, Color> m_ProceduralColors = new Dictionary<string, Color>();
		internal bool m_Processing;

		internal ProceduralMaterial()
		{
		}

		/// <summary>Stand-in addition (the engine only loads these as assets).</summary>
		public ProceduralMaterial(Shader aShader) : base(aShader)
		{
		}

		internal override Object CloneObject()
		{
			ProceduralMaterial lClone = (ProceduralMaterial)base.CloneObject();
			lClone.m_ProceduralColors = new Dictionary<string, Color>(m_ProceduralColors);
			lClone.m_Processing = false;
			return lClone;
		}

		/// <summary>True from RebuildTextures until the end of the frame in which the rebuild completes.</summary>
		public bool isProcessing
		{
			get { return m_Processing; }
		}

		/// <summary>Frees the generated textures' cache; the stand-in generates none, so only the procedural inputs remain.</summary>
		public void ClearCache()
		{
		}

		public void RebuildTextures()
		{
			if (!m_Processing)
			{
				m_Processing = true;
				Engine.m_Processing.Add(this);
			}
		}

		public void SetProceduralColor(string aInputName, Color aValue)
		{
			m_ProceduralColors[aInputName] = aValue;
		}

		/// <summary>The colour set for that input; (0, 0, 0, 0) if none was.</summary>
		public Color GetProceduralColor(string aInputName)
		{
			Color lColor;
			return m_ProceduralColors.TryGetValue(aInputName, out lColor) ? lColor : new Color(0f, 0f, 0f, 0f);
		}
	}
}
