// Stand-in for the Unity engine's GameObject (not the engine's code): components, active flags, tag, layer, Find and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_IsPrefab;
		internal bool m_Registered;
		private string m_Tag = "Untagged";
		private int m_Layer;

		public GameObject() : this("New Game Object")
		{
		}

		/// <summary>Creates the object with its Transform in the current scene.</summary>
		public GameObject(string aName)
		{
			m_Name = aName;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.Register(this);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public string tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		public int layer
		{
			get { return m_Layer; }
			set { m_Layer = value; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		/// <summary>True when this object and all its parents are active, it is alive and it is not a prefab asset.</summary>
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf)
				{
					return false;
				}
				Transform lParent = m_Transform.m_Parent;
				return lParent is null ? !m_IsPrefab : lParent.m_GameObject.activeInHierarchy;
			}
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		/// <summary>The parameter keeps the engine's name: the game passes it by name (value: true).</summary>
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
			{
				return;
			}
			m_ActiveSelf = value;
			Engine.RefreshActivation(this);
		}

		/// <summary>An active object by name; a name with '/' is a path of parent names ending with the object's ("/A/B" starts at a root).</summary>
		public static GameObject Find(string aName)
		{
			string[] lParts = aName.Trim('/').Split('/');
			foreach (GameObject lObject in Engine.m_Objects)
			{
				if (lObject.m_Name != lParts[lParts.Length - 1] || !lObject.activeInHierarchy)
				{
					continue;
				}
				Transform lCurrent = lObject.m_Transform;
				int lIndex = lParts.Length - 2;
				while (lIndex >= 0 && lCurrent.m_Parent is not null && lCurrent.m_Parent.m_GameObject.m_Name == lParts[lIndex])
				{
					lCurrent = lCurrent.m_Parent;
					lIndex--;
				}
				if (lIndex < 0 && (!aName.StartsWith("/") || lCurrent.m_Parent is null))
				{
					return lObject;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>Adds the component (and first any missing [RequireComponent] ones); Awake and OnEnable run now if the object is active.</summary>
		public Component AddComponent(Type aType)
		{
			foreach (RequireComponent lRequire in aType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (lRequire.m_Type != null && GetComponent(lRequire.m_Type) is null)
				{
					AddComponent(lRequire.m_Type);
				}
			}
			Component lComponent = (Component)Activator.CreateInstance(aType, true);
			Attach(lComponent);
			lComponent.RefreshState();
			return lComponent;
		}

		internal void Attach(Component aComponent)
		{
			aComponent.m_GameObject = this;
			m_Components.Add(aComponent);
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		internal Component GetComponent(Type aType)
		{
			foreach (Component lComponent in m_Components)
			{
				if (aType.IsInstanceOfType(lComponent))
				{
					return lComponent;
				}
			}
			return null;
		}

		/// <summary>Every component of the type on this object (used by the framework stand-in).</summary>
		public T[] GetComponents<T>() where T : Component
		{
			List<T> lFound = new List<T>();
			foreach (Component lComponent in m_Components)
			{
				if (lComponent is T lMatch)
				{
					lFound.Add(lMatch);
				}
			}
			return lFound.ToArray();
		}

		/// <summary>The first component whose class is named so (simple or full name).</summary>
		public Component GetComponent(string aType)
		{
			foreach (Component lComponent in m_Components)
			{
				if (lComponent.GetType().Name == aType || lComponent.GetType().FullName == aType)
				{
					return lComponent;
				}
			}
			return null;
		}

		/// <summary>Depth-first over this object and its children, active objects only.</summary>
		public T GetComponentInChildren<T>() where T : Component
		{
			List<T> lFound = new List<T>();
			Collect(lFound, true);
			return lFound.Count > 0 ? lFound[0] : null;
		}

		/// <summary>Every component of the type on this object and its descendants, active objects only.</summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> lFound = new List<T>();
			Collect(lFound, false);
			return lFound.ToArray();
		}

		private bool Collect<T>(List<T> aFound, bool aFirstOnly) where T : Component
		{
			if (!activeInHierarchy)
			{
				return false;
			}
			foreach (Component lComponent in m_Components)
			{
				if (lComponent is T lMatch)
				{
					aFound.Add(lMatch);
					if (aFirstOnly)
					{
						return true;
					}
				}
			}
			foreach (Transform lChild in m_Transform.m_Children)
			{
				if (lChild.m_GameObject.Collect(aFound, aFirstOnly))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>This object or the nearest parent carrying the type, active objects only.</summary>
		public T GetComponentInParent<T>() where T : Component
		{
			for (Transform lCurrent = m_Transform; lCurrent is not null; lCurrent = lCurrent.m_Parent)
			{
				T lFound = lCurrent.m_GameObject.GetComponent<T>();
				if (lFound is not null && lCurrent.m_GameObject.activeInHierarchy)
				{
					return lFound;
				}
			}
			return null;
		}

		/// <summary>Calls the named method (private too) on every MonoBehaviour of this object, passing the value when it takes one.</summary>
		public void SendMessage(string aMethodName, object aValue = null)
		{
			bool lReceived = false;
			foreach (Component lComponent in m_Components.ToArray())
			{
				if (lComponent is MonoBehaviour lBehaviour && !lBehaviour.m_Destroyed)
				{
					lReceived |= lBehaviour.CallByName(aMethodName, aValue, true, out _);
				}
			}
			if (!lReceived)
			{
				Debug.LogError("SendMessage " + aMethodName + " has no receiver!");
			}
		}
	}
}
