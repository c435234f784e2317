// Stand-in for the Unity engine's Debug, Gizmos, LayerMask and script attributes (not the engine's code): console logging, layer names, markers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object aMessage)
		{
			Console.WriteLine(aMessage);
		}

		public static void LogError(object aMessage)
		{
			Console.WriteLine("Error: " + aMessage);
			EngineHost.Errors.Add(aMessage.ToString());
		}

		public static void LogWarning(object aMessage)
		{
			Console.WriteLine("Warning: " + aMessage);
		}
	}

	/// <summary>Nothing is drawn; the colour is kept.</summary>
	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawSphere(Vector3 aCenter, float aRadius)
		{
		}

		public static void DrawWireSphere(Vector3 aCenter, float aRadius)
		{
		}
	}

	public struct LayerMask
	{
		internal static Dictionary<int, string> m_Names = new Dictionary<int, string>();

		static LayerMask()
		{
			Reset();
		}

		/// <summary>Back to the engine's built-in layer names.</summary>
		internal static void Reset()
		{
			m_Names.Clear();
			m_Names[0] = "Default";
			m_Names[1] = "TransparentFX";
			m_Names[2] = "Ignore Raycast";
			m_Names[4] = "Water";
			m_Names[5] = "UI";
		}

		/// <summary>The layer with that name (built-in or set by the host), -1 if none.</summary>
		public static int NameToLayer(string aLayerName)
		{
			foreach (KeyValuePair<int, string> lPair in m_Names)
			{
				if (lPair.Value == aLayerName)
				{
					return lPair.Key;
				}
			}
			return -1;
		}
	}

	public sealed class HideInInspector : Attribute
	{
	}

	public sealed class ExecuteInEditMode : Attribute
	{
	}

	public sealed class RangeAttribute : Attribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float aMin, float aMax)
		{
			min = aMin;
			max = aMax;
		}
	}

	/// <summary>AddComponent adds the required component first when the object lacks it.</summary>
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type;

		public RequireComponent(Type aType)
		{
			m_Type = aType;
		}
	}
}
