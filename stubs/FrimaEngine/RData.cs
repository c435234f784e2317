// Stand-in for the studio framework's resource handle (not its code): an asset named by folder,
// name and type, loaded through Resources, and the enum attribute that names one.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace FrimaEngine
{
	[Serializable]
	public class RData
	{
		public string m_Folder;
		public string m_Name;
		public string m_TypeName;
		internal string m_LayerName;
		UnityEngine.Object m_Target;

		public RData()
		{
		}

		public RData(string aFolder, string aName, Type aType)
		{
			m_Folder = aFolder;
			m_Name = aName;
			m_TypeName = aType == null ? null : aType.FullName;
		}

		public string name
		{
			get { return m_Name; }
		}

		public string Path
		{
			get { return string.IsNullOrEmpty(m_Folder) ? m_Name : m_Folder + "/" + m_Name; }
		}

		public Type AssetType
		{
			get
			{
				if (string.IsNullOrEmpty(m_TypeName))
				{
					return typeof(UnityEngine.Object);
				}
				foreach (Assembly lAssembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type lType = lAssembly.GetType(m_TypeName);
					if (lType != null)
					{
						return lType;
					}
				}
				return typeof(UnityEngine.Object);
			}
		}

		public UnityEngine.Object target
		{
			get
			{
				if (m_Target == null)
				{
					m_Target = Resources.Load(Path, AssetType);
				}
				return m_Target;
			}
		}

		public Coroutine Load()
		{
			return RDataLoader.Runner.StartCoroutine(LoadRoutine());
		}

		IEnumerator LoadRoutine()
		{
			UnityEngine.Object lTarget = target;
			yield break;
		}

		public void Dispose()
		{
			m_Target = null;
		}

		public static bool IsNullOrEmpty(RData aData)
		{
			return (object)aData == null || string.IsNullOrEmpty(aData.m_Name);
		}

		public override bool Equals(object aOther)
		{
			RData lOther = aOther as RData;
			return (object)lOther != null && lOther.m_Folder == m_Folder && lOther.m_Name == m_Name && lOther.m_TypeName == m_TypeName;
		}

		public override int GetHashCode()
		{
			return (m_Folder + "/" + m_Name + ":" + m_TypeName).GetHashCode();
		}

		public static bool operator ==(RData aLeft, RData aRight)
		{
			return (object)aLeft == null ? (object)aRight == null : aLeft.Equals(aRight);
		}

		public static bool operator !=(RData aLeft, RData aRight)
		{
			return !(aLeft == aRight);
		}

		public override string ToString()
		{
			return Path;
		}
	}

	/// <summary>Runs the loads of RData on a hidden object kept across levels.</summary>
	internal class RDataLoader : MonoBehaviour
	{
		static RDataLoader s_Runner;

		internal static RDataLoader Runner
		{
			get
			{
				if (s_Runner == null)
				{
					GameObject lObject = new GameObject("RDataLoader");
					UnityEngine.Object.DontDestroyOnLoad(lObject);
					s_Runner = lObject.AddComponent<RDataLoader>();
				}
				return s_Runner;
			}
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class ERDataAttribute : Attribute
	{
		public readonly string m_Folder;
		public readonly string m_Name;
		public readonly Type m_Type;

		public ERDataAttribute(string aFolder, string aName, Type aType)
		{
			m_Folder = aFolder;
			m_Name = aName;
			m_Type = aType;
		}
	}

	public static class ERDataUtil
	{
		/// <summary>The RData named by the enum member's [ERData], with the layer of its [EScreenLayer]; null without one.</summary>
		public static RData ToRData(this Enum aValue)
		{
			FieldInfo lField = aValue.GetType().GetField(aValue.ToString());
			ERDataAttribute lData = lField == null ? null : lField.GetCustomAttribute<ERDataAttribute>();
			if (lData == null)
			{
				return null;
			}
			RData lResult = new RData(lData.m_Folder, lData.m_Name, lData.m_Type);
			FrimaEngine.ScreenManager.EScreenLayerAttribute lLayer = lField.GetCustomAttribute<FrimaEngine.ScreenManager.EScreenLayerAttribute>();
			if (lLayer != null)
			{
				lResult.m_LayerName = lLayer.m_Layer;
			}
			return lResult;
		}
	}
}
