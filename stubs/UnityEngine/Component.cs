// Stand-in for the Unity engine's Component and Behaviour (not the engine's code): the link to the GameObject, shortcuts and the enabled flag.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject?.m_Transform; }
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Rigidbody rigidbody
		{
			get { return GetComponent<Rigidbody>(); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		internal override string GetName()
		{
			return m_GameObject is null ? m_Name : m_GameObject.m_Name;
		}

		internal override void SetName(string aName)
		{
			if (m_GameObject is null)
			{
				m_Name = aName;
			}
			else
			{
				m_GameObject.m_Name = aName;
			}
		}

		public T GetComponent<T>() where T : Component
		{
			return m_GameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return m_GameObject.GetComponentsInChildren<T>();
		}

		public void SendMessage(string aMethodName, object aValue = null)
		{
			m_GameObject.SendMessage(aMethodName, aValue);
		}

		/// <summary>Brings the lifecycle state in line with the object's activity (MonoBehaviour does the work).</summary>
		internal virtual void RefreshState()
		{
		}

		/// <summary>Called on a fresh clone after its fields were copied from the original.</summary>
		internal virtual void OnCloned()
		{
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		/// <summary>Disabling a MonoBehaviour calls its OnDisable and stops its Update calls; enabling calls OnEnable.</summary>
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled != value)
				{
					m_Enabled = value;
					RefreshState();
				}
			}
		}
	}
}
