// Stand-in for the Unity engine's player loop (not the engine's code): the live objects, the frame order, destruction, level loads, cloning and calls by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Holds the simulated world's shared state: live objects, coroutines, pending Invokes and
	/// queued destroys. RunFrame walks that state in a fixed order each frame: Starts, FixedUpdate,
	/// physics, Update, coroutines, Invokes, LateUpdate, then the end-of-frame work. Destroy
	/// requests wait in a queue until the end of the frame, and a requested level loads only after
	/// that queue is drained.
	/// </summary>
	internal static class Engine
	{
		internal sealed class PendingInvoke
		{
			internal MonoBehaviour m_Owner;
			internal string m_MethodName;
			internal float m_Time;
			internal int m_Frame;

			internal PendingInvoke(MonoBehaviour aOwner, string aMethodName, float aTime)
			{
				m_Owner = aOwner;
				m_MethodName = aMethodName;
				m_Time = aTime;
				m_Frame = Engine.m_Frame;
			}
		}

		internal static List<GameObject> m_Objects = new List<GameObject>();
		internal static List<Coroutine> m_Coroutines = new List<Coroutine>();
		internal static List<PendingInvoke> m_Invokes = new List<PendingInvoke>();
		internal static List<Object> m_PendingDestroy = new List<Object>();
		internal static List<ProceduralMaterial> m_Processing = new List<ProceduralMaterial>();
		internal static string m_PendingLevel;
		internal static string m_LoadedLevel = "";
		internal static int m_Frame;
		private static Dictionary<(Type, string), MethodInfo[]> m_MethodCache = new Dictionary<(Type, string), MethodInfo[]>();

		internal static void Register(GameObject aObject)
		{
			if (!aObject.m_Registered)
			{
				aObject.m_Registered = true;
				m_Objects.Add(aObject);
			}
		}

		private static void Unregister(GameObject aObject)
		{
			if (aObject.m_Registered)
			{
				aObject.m_Registered = false;
				m_Objects.RemoveAll(aOther => ReferenceEquals(aOther, aObject));
			}
		}

		/// <summary>An object is in the live world unless it is destroyed or part of a prefab asset.</summary>
		internal static void SyncRegistration(GameObject aObject)
		{
			bool lPrefab = aObject.m_Transform.root.m_GameObject.m_IsPrefab;
			foreach (GameObject lObject in Subtree(aObject))
			{
				if (lPrefab || lObject.m_Destroyed)
				{
					Unregister(lObject);
				}
				else
				{
					Register(lObject);
				}
			}
		}

		/// <summary>Turns a hierarchy into a prefab asset: out of the scene, never updated or found; its behaviours go quiet without OnDisable.</summary>
		internal static void MakePrefab(GameObject aObject)
		{
			aObject.m_IsPrefab = true;
			SyncRegistration(aObject);
			foreach (GameObject lObject in Subtree(aObject))
			{
				foreach (Component lComponent in lObject.m_Components)
				{
					if (lComponent is MonoBehaviour lBehaviour)
					{
						lBehaviour.m_Live = false;
						StopCoroutines(lBehaviour, null);
					}
				}
			}
		}

		internal static List<GameObject> Subtree(GameObject aRoot)
		{
			List<GameObject> lList = new List<GameObject>();
			AddSubtree(aRoot.m_Transform, lList);
			return lList;
		}

		private static void AddSubtree(Transform aTransform, List<GameObject> aList)
		{
			aList.Add(aTransform.m_GameObject);
			foreach (Transform lChild in aTransform.m_Children)
			{
				AddSubtree(lChild, aList);
			}
		}

		internal static void RefreshActivation(GameObject aRoot)
		{
			foreach (GameObject lObject in Subtree(aRoot))
			{
				foreach (Component lComponent in lObject.m_Components.ToArray())
				{
					lComponent.RefreshState();
				}
			}
		}

		internal static bool IsRunnable(MonoBehaviour aOwner)
		{
			return aOwner is not null && !aOwner.m_Destroyed && aOwner.m_GameObject is not null && aOwner.m_GameObject.activeInHierarchy;
		}

		// ---------------------------------------------------------------- the frame

		internal static void RunFrame(float aDelta)
		{
			m_Frame++;
			Input.BeginFrame();
			Time.Advance(aDelta);
			RunStarts();
			// Unlike Unity, which calls FixedUpdate zero or more times a frame on a
			// Time.fixedDeltaTime step, this stub calls it exactly once per frame. It then steps
			// physics by the frame's scaled delta, and fixedDeltaTime is not read here.
			CallOnLive("FixedUpdate");
			Physics.Step(Time.deltaTime);
			CallOnLive("Update");
			foreach (Coroutine lRoutine in m_Coroutines.ToArray())
			{
				if (!IsRunnable(lRoutine.m_Owner))
				{
					lRoutine.Stop();
				}
				else if (lRoutine.IsDue(m_Frame))
				{
					lRoutine.Resume();
				}
			}
			foreach (PendingInvoke lInvoke in m_Invokes.ToArray())
			{
				if (lInvoke.m_Owner.m_Destroyed)
				{
					m_Invokes.Remove(lInvoke);
				}
				else if (Time.time >= lInvoke.m_Time && lInvoke.m_Frame < m_Frame)
				{
					m_Invokes.Remove(lInvoke);
					lInvoke.m_Owner.CallByName(lInvoke.m_MethodName, null, false, out _);
				}
			}
			CallOnLive("LateUpdate");
			EndOfFrame();
		}

		private static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> lList = new List<MonoBehaviour>();
			foreach (GameObject lObject in m_Objects.ToArray())
			{
				foreach (Component lComponent in lObject.m_Components.ToArray())
				{
					if (lComponent is MonoBehaviour lBehaviour && lBehaviour.m_Live)
					{
						lList.Add(lBehaviour);
					}
				}
			}
			return lList;
		}

		/// <summary>Start for every live behaviour not started yet, again for those that the Starts themselves created.</summary>
		private static void RunStarts()
		{
			for (int lPass = 0; lPass < 16; lPass++)
			{
				List<MonoBehaviour> lPending = LiveBehaviours().FindAll(aBehaviour => !aBehaviour.m_Started);
				if (lPending.Count == 0)
				{
					return;
				}
				foreach (MonoBehaviour lBehaviour in lPending)
				{
					if (lBehaviour.m_Live && !lBehaviour.m_Started)
					{
						lBehaviour.m_Started = true;
						lBehaviour.CallByName("Start", null, false, out _);
					}
				}
			}
		}

		private static void CallOnLive(string aMethodName)
		{
			foreach (MonoBehaviour lBehaviour in LiveBehaviours())
			{
				if (lBehaviour.m_Live && lBehaviour.m_Started)
				{
					CallMethod(lBehaviour, aMethodName);
				}
			}
		}

		private static void EndOfFrame()
		{
			foreach (Coroutine lRoutine in m_Coroutines.ToArray())
			{
				if (lRoutine.m_Wait != Coroutine.Wait.EndOfFrame || lRoutine.isDone)
				{
					continue;
				}
				if (IsRunnable(lRoutine.m_Owner))
				{
					lRoutine.Resume();
				}
				else
				{
					lRoutine.Stop();
				}
			}
			foreach (ProceduralMaterial lMaterial in m_Processing)
			{
				lMaterial.m_Processing = false;
			}
			m_Processing.Clear();
			while (m_PendingDestroy.Count > 0)
			{
				Object[] lBatch = m_PendingDestroy.ToArray();
				m_PendingDestroy.Clear();
				foreach (Object lObject in lBatch)
				{
					DestroyNow(lObject);
				}
			}
			if (m_PendingLevel != null)
			{
				string lLevel = m_PendingLevel;
				m_PendingLevel = null;
				LoadLevelNow(lLevel);
			}
		}

		/// <summary>Destroys the scene's objects that are not kept across loads, names the level and runs its builder.</summary>
		internal static void LoadLevelNow(string aName)
		{
			foreach (GameObject lObject in m_Objects.ToArray())
			{
				if (lObject.m_Transform.m_Parent is null && !lObject.m_KeepOnLoad)
				{
					DestroyNow(lObject);
				}
			}
			m_LoadedLevel = aName;
			Action lBuilder;
			if (EngineHost.m_Scenes.TryGetValue(aName, out lBuilder))
			{
				lBuilder();
			}
		}

		// ---------------------------------------------------------------- destruction

		internal static void QueueDestroy(Object aObject)
		{
			if (!m_PendingDestroy.Contains(aObject))
			{
				m_PendingDestroy.Add(aObject);
			}
		}

		/// <summary>OnDisable then OnDestroy on the behaviours concerned, then the objects count as null.</summary>
		internal static void DestroyNow(Object aObject)
		{
			if (aObject.m_Destroyed)
			{
				return;
			}
			if (aObject is GameObject lRoot)
			{
				List<GameObject> lObjects = Subtree(lRoot);
				foreach (GameObject lObject in lObjects)
				{
					foreach (Component lComponent in lObject.m_Components.ToArray())
					{
						if (lComponent is MonoBehaviour lBehaviour && lBehaviour.m_Live)
						{
							lBehaviour.m_Live = false;
							CallMethod(lBehaviour, "OnDisable");
						}
					}
				}
				foreach (GameObject lObject in lObjects)
				{
					foreach (Component lComponent in lObject.m_Components.ToArray())
					{
						EndBehaviour(lComponent as MonoBehaviour);
						lComponent.m_Destroyed = true;
					}
					lObject.m_Destroyed = true;
					Unregister(lObject);
				}
				lRoot.m_Transform.m_Parent?.m_Children.Remove(lRoot.m_Transform);
			}
			else if (aObject is Transform)
			{
				Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (aObject is Component lComponent)
			{
				if (lComponent is MonoBehaviour lBehaviour && lBehaviour.m_Live)
				{
					lBehaviour.m_Live = false;
					CallMethod(lBehaviour, "OnDisable");
				}
				EndBehaviour(lComponent as MonoBehaviour);
				lComponent.m_Destroyed = true;
				lComponent.m_GameObject?.m_Components.RemoveAll(aOther => ReferenceEquals(aOther, lComponent));
			}
			else
			{
				if (aObject is ScriptableObject)
				{
					CallMethod(aObject, "OnDisable");
					CallMethod(aObject, "OnDestroy");
				}
				aObject.m_Destroyed = true;
			}
		}

		private static void EndBehaviour(MonoBehaviour aBehaviour)
		{
			if (aBehaviour is null || aBehaviour.m_Destroyed)
			{
				return;
			}
			StopCoroutines(aBehaviour, null);
			m_Invokes.RemoveAll(aInvoke => ReferenceEquals(aInvoke.m_Owner, aBehaviour));
			if (aBehaviour.m_Awoken)
			{
				CallMethod(aBehaviour, "OnDestroy");
			}
		}

		/// <summary>Destroys everything, kept objects included, and clears all pending work.</summary>
		internal static void DestroyAll()
		{
			for (int lPass = 0; lPass < 8 && m_Objects.Count > 0; lPass++)
			{
				foreach (GameObject lObject in m_Objects.ToArray())
				{
					if (lObject.m_Transform.m_Parent is null)
					{
						DestroyNow(lObject);
					}
				}
			}
			foreach (GameObject lObject in m_Objects)
			{
				lObject.m_Registered = false;
			}
			m_Objects.Clear();
			m_Coroutines.Clear();
			m_Invokes.Clear();
			m_PendingDestroy.Clear();
			m_Processing.Clear();
			m_PendingLevel = null;
			m_LoadedLevel = "";
			m_Frame = 0;
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour aOwner, IEnumerator aRoutine, string aMethodName)
		{
			Coroutine lRoutine = new Coroutine(aOwner, aRoutine, aMethodName, false);
			if (aRoutine == null || !IsRunnable(aOwner))
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + aOwner.name + "' is inactive or the routine is null!");
				lRoutine.Stop();
				return lRoutine;
			}
			m_Coroutines.Add(lRoutine);
			lRoutine.Resume();
			return lRoutine;
		}

		/// <summary>Stops the owner's coroutines, all of them or those started with the method name.</summary>
		internal static void StopCoroutines(MonoBehaviour aOwner, string aMethodName)
		{
			foreach (Coroutine lRoutine in m_Coroutines.ToArray())
			{
				if (ReferenceEquals(lRoutine.m_Owner, aOwner) && (aMethodName == null || lRoutine.m_MethodName == aMethodName))
				{
					lRoutine.Stop();
				}
			}
		}

		// ---------------------------------------------------------------- calls by name

		/// <summary>An instance method of that name (private too, searched up the class hierarchy) that takes the value, or no argument.</summary>
		internal static MethodInfo FindMethod(Type aType, string aName, object aValue, bool aHasValue)
		{
			MethodInfo[] lMethods;
			if (!m_MethodCache.TryGetValue((aType, aName), out lMethods))
			{
				List<MethodInfo> lList = new List<MethodInfo>();
				for (Type lType = aType; lType != null; lType = lType.BaseType)
				{
					foreach (MethodInfo lMethod in lType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (lMethod.Name == aName && lMethod.GetParameters().Length <= 1 && !lMethod.ContainsGenericParameters)
						{
							lList.Add(lMethod);
						}
					}
				}
				lMethods = lList.ToArray();
				m_MethodCache[(aType, aName)] = lMethods;
			}
			if (aHasValue)
			{
				foreach (MethodInfo lMethod in lMethods)
				{
					ParameterInfo[] lParameters = lMethod.GetParameters();
					if (lParameters.Length == 1 && (aValue == null ? !lParameters[0].ParameterType.IsValueType : lParameters[0].ParameterType.IsInstanceOfType(aValue)))
					{
						return lMethod;
					}
				}
			}
			foreach (MethodInfo lMethod in lMethods)
			{
				if (lMethod.GetParameters().Length == 0)
				{
					return lMethod;
				}
			}
			return null;
		}

		/// <summary>Invokes the method; an exception is logged, as the engine does, and the frame goes on.</summary>
		internal static object Invoke(object aTarget, MethodInfo aMethod, object aValue)
		{
			try
			{
				return aMethod.Invoke(aTarget, aMethod.GetParameters().Length == 1 ? new object[] { aValue } : null);
			}
			catch (TargetInvocationException lException)
			{
				Debug.LogError("Exception in " + aTarget.GetType().Name + "." + aMethod.Name + ": " + lException.InnerException);
				return null;
			}
		}

		internal static object CallMethod(object aTarget, string aName)
		{
			MethodInfo lMethod = FindMethod(aTarget.GetType(), aName, null, false);
			return lMethod == null ? null : Invoke(aTarget, lMethod, null);
		}

		// ---------------------------------------------------------------- cloning

		/// <summary>Copies the hierarchy and its components; references into the copied hierarchy point at the copy. Awake/OnEnable run on the active ones.</summary>
		internal static GameObject CloneGameObject(GameObject aOriginal, Dictionary<object, object> aMap)
		{
			Dictionary<object, object> lMap = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> lSources = new List<Component>();
			GameObject lClone = CloneNode(aOriginal, lMap, lSources);
			lClone.m_Name = aOriginal.m_Name + "(Clone)";
			lClone.m_Transform.m_LocalPosition = aOriginal.m_Transform.position;
			lClone.m_Transform.m_LocalRotation = aOriginal.m_Transform.rotation;
			foreach (Component lSource in lSources)
			{
				Component lTarget = (Component)lMap[lSource];
				for (Type lType = lSource.GetType(); lType != typeof(MonoBehaviour) && lType != typeof(Behaviour) && lType != typeof(Component); lType = lType.BaseType)
				{
					foreach (FieldInfo lField in lType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						lField.SetValue(lTarget, Remap(lField.GetValue(lSource), lMap));
					}
				}
				if (lSource is Behaviour lBehaviour)
				{
					((Behaviour)lTarget).m_Enabled = lBehaviour.m_Enabled;
				}
				lTarget.OnCloned();
			}
			if (aMap != null)
			{
				foreach (KeyValuePair<object, object> lPair in lMap)
				{
					aMap[lPair.Key] = lPair.Value;
				}
			}
			RefreshActivation(lClone);
			return lClone;
		}

		private static GameObject CloneNode(GameObject aSource, Dictionary<object, object> aMap, List<Component> aSources)
		{
			GameObject lClone = new GameObject(aSource.m_Name);
			lClone.m_ActiveSelf = aSource.m_ActiveSelf;
			lClone.tag = aSource.tag;
			lClone.layer = aSource.layer;
			Transform lTransform = lClone.m_Transform;
			lTransform.m_LocalPosition = aSource.m_Transform.m_LocalPosition;
			lTransform.m_LocalRotation = aSource.m_Transform.m_LocalRotation;
			lTransform.m_LocalScale = aSource.m_Transform.m_LocalScale;
			aMap[aSource] = lClone;
			aMap[aSource.m_Transform] = lTransform;
			foreach (Component lComponent in aSource.m_Components)
			{
				if (!(lComponent is Transform))
				{
					Component lCopy = (Component)Activator.CreateInstance(lComponent.GetType(), true);
					lClone.Attach(lCopy);
					aMap[lComponent] = lCopy;
					aSources.Add(lComponent);
				}
			}
			foreach (Transform lChild in aSource.m_Transform.m_Children)
			{
				GameObject lChildClone = CloneNode(lChild.m_GameObject, aMap, aSources);
				lChildClone.m_Transform.m_Parent = lTransform;
				lTransform.m_Children.Add(lChildClone.m_Transform);
			}
			return lClone;
		}

		private static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>A field value for the clone: engine objects of the copied hierarchy are swapped, arrays, lists and dictionaries are new containers.</summary>
		private static object Remap(object aValue, Dictionary<object, object> aMap)
		{
			if (aValue is null)
			{
				return null;
			}
			object lMapped;
			if (aValue is Object)
			{
				return aMap.TryGetValue(aValue, out lMapped) ? lMapped : aValue;
			}
			Type lType = aValue.GetType();
			if (aValue is Array lArray)
			{
				Array lCopy = (Array)lArray.Clone();
				if (!lType.GetElementType().IsValueType)
				{
					for (int i = 0; i < lCopy.Length; i++)
					{
						lCopy.SetValue(Remap(lArray.GetValue(i), aMap), i);
					}
				}
				return lCopy;
			}
			if (lType.IsGenericType && lType.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList lCopy = (IList)Activator.CreateInstance(lType);
				foreach (object lItem in (IList)aValue)
				{
					lCopy.Add(Remap(lItem, aMap));
				}
				return lCopy;
			}
			if (aValue is Delegate lDelegate)
			{
				return lDelegate.Target != null && aMap.TryGetValue(lDelegate.Target, out lMapped) ? Delegate.CreateDelegate(lType, lMapped, lDelegate.Method) : aValue;
			}
			if (lType.IsClass && Attribute.IsDefined(lType, typeof(SerializableAttribute)) && lType.Assembly != typeof(object).Assembly)
			{
				// A serializable plain object is copied with the component, as the engine serializes it.
				object lCopy = s_MemberwiseClone.Invoke(aValue, null);
				for (Type lLevel = lType; lLevel != typeof(object); lLevel = lLevel.BaseType)
				{
					foreach (FieldInfo lField in lLevel.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						lField.SetValue(lCopy, Remap(lField.GetValue(aValue), aMap));
					}
				}
				return lCopy;
			}
			if (lType.IsGenericType && lType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				IDictionary lCopy = (IDictionary)Activator.CreateInstance(lType);
				foreach (DictionaryEntry lEntry in (IDictionary)aValue)
				{
					lCopy[lEntry.Key] = Remap(lEntry.Value, aMap);
				}
				return lCopy;
			}
			return aValue;
		}
	}
}
