// Stand-in for the Unity engine's Object and ScriptableObject (not the engine's code): names, destruction, cloning, null-equality of destroyed objects.
using System;

namespace UnityEngine
{
	public class Object
	{
		internal string m_Name = "";
		internal bool m_Destroyed;
		internal bool m_KeepOnLoad;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return m_Name;
		}

		internal virtual void SetName(string aName)
		{
			m_Name = aName;
		}

		/// <summary>Destroyed at the end of the current frame (the next frame stepped when called outside one).</summary>
		public static void Destroy(Object aObj)
		{
			if (aObj)
			{
				Engine.QueueDestroy(aObj);
			}
		}

		public static void DestroyImmediate(Object aObj)
		{
			if (aObj)
			{
				Engine.DestroyNow(aObj);
			}
		}

		/// <summary>Keeps the object (for a GameObject or Component: its whole root hierarchy) across Application.LoadLevel.</summary>
		public static void DontDestroyOnLoad(Object aTarget)
		{
			if (aTarget is null)
			{
				return;
			}
			if (aTarget is Component lComponent && lComponent.m_GameObject is not null)
			{
				aTarget = lComponent.m_GameObject;
			}
			if (aTarget is GameObject lGameObject)
			{
				aTarget = lGameObject.m_Transform.root.m_GameObject;
			}
			aTarget.m_KeepOnLoad = true;
		}

		/// <summary>A GameObject (or a Component's GameObject) is cloned with its hierarchy and components; other objects are memberwise clones.</summary>
		public static Object Instantiate(Object aOriginal)
		{
			if (!aOriginal)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			if (aOriginal is GameObject lGameObject)
			{
				return Engine.CloneGameObject(lGameObject, null);
			}
			if (aOriginal is Component lComponent)
			{
				System.Collections.Generic.Dictionary<object, object> lMap = new System.Collections.Generic.Dictionary<object, object>();
				Engine.CloneGameObject(lComponent.m_GameObject, lMap);
				return (Object)lMap[lComponent];
			}
			Object lClone = aOriginal.CloneObject();
			lClone.m_Name = aOriginal.m_Name + "(Clone)";
			return lClone;
		}

		internal virtual Object CloneObject()
		{
			Object lClone = (Object)MemberwiseClone();
			lClone.m_Destroyed = false;
			lClone.m_KeepOnLoad = false;
			return lClone;
		}

		internal static bool IsNull(Object aObj)
		{
			return aObj is null || aObj.m_Destroyed;
		}

		public static implicit operator bool(Object aExists)
		{
			return !IsNull(aExists);
		}

		public static bool operator ==(Object aLeft, Object aRight)
		{
			bool lLeftNull = IsNull(aLeft);
			bool lRightNull = IsNull(aRight);
			if (lLeftNull || lRightNull)
			{
				return lLeftNull && lRightNull;
			}
			return ReferenceEquals(aLeft, aRight);
		}

		public static bool operator !=(Object aLeft, Object aRight)
		{
			return !(aLeft == aRight);
		}

		public override bool Equals(object aOther)
		{
			if (aOther is null)
			{
				return m_Destroyed;
			}
			return aOther is Object lOther && this == lOther;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		/// <summary>Creates the asset object and calls its Awake and OnEnable, as the engine does.</summary>
		public static ScriptableObject CreateInstance(Type aType)
		{
			ScriptableObject lObject = (ScriptableObject)Activator.CreateInstance(aType, true);
			lObject.Enable();
			return lObject;
		}

		internal void Enable()
		{
			Engine.CallMethod(this, "Awake");
			Engine.CallMethod(this, "OnEnable");
		}
	}
}
