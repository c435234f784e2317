// Stand-in for the Unity engine's Camera, Animator and Animation (not the engine's code): a perspective camera for rays; animation parameters kept, clips not played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		private float m_FieldOfView = 60f;

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject lObject in Engine.m_Objects)
				{
					if (lObject.tag == "MainCamera" && lObject.activeInHierarchy)
					{
						Camera lCamera = lObject.GetComponent<Camera>();
						if (lCamera is not null && lCamera.m_Enabled)
						{
							return lCamera;
						}
					}
				}
				return null;
			}
		}

		/// <summary>Vertical field of view in degrees (default 60).</summary>
		public float fieldOfView
		{
			get { return m_FieldOfView; }
			set { m_FieldOfView = value; }
		}

		/// <summary>The ray from the camera's position through the screen point (pixels, origin at the bottom left of the host's screen).</summary>
		public Ray ScreenPointToRay(Vector3 aPosition)
		{
			float lWidth = Math.Max(1, Screen.width);
			float lHeight = Math.Max(1, Screen.height);
			float lTan = (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad * 0.5f);
			Vector3 lLocal = new Vector3((2f * aPosition.x / lWidth - 1f) * lTan * lWidth / lHeight, (2f * aPosition.y / lHeight - 1f) * lTan, 1f);
			return new Ray(transform.position, transform.rotation * lLocal);
		}
	}

	/// <summary>Keeps its parameters; with no state machine running, a trigger stays set until ResetTrigger.</summary>
	public sealed class Animator : Behaviour
	{
		private Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		private Dictionary<string, bool> m_Triggers = new Dictionary<string, bool>();

		public bool GetBool(string aName)
		{
			bool lValue;
			return m_Bools.TryGetValue(aName, out lValue) && lValue;
		}

		/// <summary>The parameters keep the engine's names: the game passes the value by name (value: true).</summary>
		public void SetBool(string name, bool value)
		{
			m_Bools[name] = value;
		}

		public float GetFloat(string aName)
		{
			float lValue;
			return m_Floats.TryGetValue(aName, out lValue) ? lValue : 0f;
		}

		public void SetFloat(string aName, float aValue)
		{
			m_Floats[aName] = aValue;
		}

		public void SetTrigger(string aName)
		{
			m_Triggers[aName] = true;
		}

		public void ResetTrigger(string aName)
		{
			m_Triggers.Remove(aName);
		}

		/// <summary>Stand-in addition (not in the engine's API): whether the trigger is set.</summary>
		public bool IsTriggerSet(string aName)
		{
			return m_Triggers.ContainsKey(aName);
		}
	}

	/// <summary>Records plays; clips do not run, so the host delivers animation events with SendMessage.</summary>
	public class Animation : Behaviour
	{
		private int m_PlayCount;

		/// <summary>Stand-in addition (not in the engine's API): how many times Play was called.</summary>
		public int playCount
		{
			get { return m_PlayCount; }
		}

		public bool Play()
		{
			m_PlayCount++;
			return true;
		}
	}
}
