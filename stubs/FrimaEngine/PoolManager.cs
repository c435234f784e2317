// Stand-in for the studio framework's object pool (not its code): inactive copies of prefabs kept across loads, handed out and taken back by type name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FrimaEngine
{
	/// <summary>Told when its object goes back to the pool and when it leaves it.</summary>
	public interface IPoolObject
	{
		void OnPool();
		void OnUnpool();
	}

	public class PoolManager
	{
		private class Pool
		{
			public GameObject m_Prefab;
			public List<GameObject> m_Free = new List<GameObject>();
		}

		private static PoolManager s_Instance;
		private readonly Dictionary<string, Pool> m_Pools = new Dictionary<string, Pool>();
		private readonly Dictionary<GameObject, string> m_TypeOfCopy = new Dictionary<GameObject, string>(ReferenceEqualityComparer.Instance);
		private GameObject m_Root;

		static PoolManager()
		{
			EngineHost.OnReset += () => s_Instance = null;
		}

		public static PoolManager Instance
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = new PoolManager();
				}
				return s_Instance;
			}
		}

		/// <summary>Stand-in read-back: how many inactive copies of the type wait in the pool.</summary>
		public int CountPooled(string aType)
		{
			Pool lPool;
			return aType != null && m_Pools.TryGetValue(aType, out lPool) ? lPool.m_Free.FindAll(a => a != null).Count : 0;
		}

		/// <summary>Loads the prefab and makes sure aCount inactive copies of it wait in the pool (a prefab pooled
		/// again at each level does not pile up), keyed by the prefab's name; then reports that name.</summary>
		public void AddPrefabToPool(RData aPrefab, Action<string> aOnLoadFinished, int aCount)
		{
			string lType = (object)aPrefab == null ? null : aPrefab.name;
			GameObject lPrefab = lType == null ? null : aPrefab.target as GameObject;
			if (lPrefab == null)
			{
				Debug.LogError("PoolManager: no prefab to pool for " + (lType ?? "a null RData"));
			}
			else
			{
				PruneDestroyed();
				Pool lPool;
				if (!m_Pools.TryGetValue(lType, out lPool))
				{
					lPool = new Pool();
					m_Pools[lType] = lPool;
				}
				lPool.m_Prefab = lPrefab;
				lPool.m_Free.RemoveAll(a => a == null);
				while (lPool.m_Free.Count < aCount)
				{
					Store(CreateCopy(lType, lPool), lPool);
				}
			}
			if (aOnLoadFinished != null)
			{
				aOnLoadFinished(lType);
			}
		}

		/// <summary>Same as GetObjectForType(aType, false): the game never checks the result for null.</summary>
		public GameObject GetObjectForType(string aType)
		{
			return GetObjectForType(aType, false);
		}

		/// <summary>Takes a pooled copy out (active, at the scene root, told OnUnpool). With none left, makes another
		/// unless aOnlyPooled. Null for an unknown type or when aOnlyPooled finds none.</summary>
		public GameObject GetObjectForType(string aType, bool aOnlyPooled)
		{
			Pool lPool;
			if (aType == null || !m_Pools.TryGetValue(aType, out lPool))
			{
				return null;
			}
			GameObject lObject = null;
			while (lObject == null && lPool.m_Free.Count > 0)
			{
				lObject = lPool.m_Free[lPool.m_Free.Count - 1];
				lPool.m_Free.RemoveAt(lPool.m_Free.Count - 1);
			}
			if (lObject == null)
			{
				if (aOnlyPooled)
				{
					return null;
				}
				lObject = CreateCopy(aType, lPool);
			}
			lObject.transform.parent = null;
			lObject.SetActive(true);
			foreach (IPoolObject lPoolObject in PoolObjectsOf(lObject))
			{
				lPoolObject.OnUnpool();
			}
			return lObject;
		}

		/// <summary>Tells the copy OnPool, deactivates it and puts it back in its pool. An object no pool knows
		/// (or whose pool was removed) is destroyed.</summary>
		public void PoolObject(GameObject aObject)
		{
			if (aObject == null)
			{
				return;
			}
			string lType;
			Pool lPool = null;
			bool lKnown = m_TypeOfCopy.TryGetValue(aObject, out lType) && m_Pools.TryGetValue(lType, out lPool);
			if (lKnown && lPool.m_Free.Contains(aObject))
			{
				return;
			}
			foreach (IPoolObject lPoolObject in PoolObjectsOf(aObject))
			{
				lPoolObject.OnPool();
			}
			if (lKnown)
			{
				Store(aObject, lPool);
			}
			else
			{
				Debug.LogWarning("PoolManager: " + aObject.name + " belongs to no pool; destroyed");
				m_TypeOfCopy.Remove(aObject);
				UnityEngine.Object.Destroy(aObject);
			}
		}

		/// <summary>Drops the type's pool; its waiting copies are destroyed, or left inactive at the scene root
		/// (no longer kept across loads) when !aDestroy.</summary>
		public void RemovePrefabFromPool(string aType, bool aDestroy)
		{
			Pool lPool;
			if (aType == null || !m_Pools.TryGetValue(aType, out lPool))
			{
				return;
			}
			m_Pools.Remove(aType);
			foreach (GameObject lObject in lPool.m_Free)
			{
				if (lObject == null)
				{
					continue;
				}
				m_TypeOfCopy.Remove(lObject);
				if (aDestroy)
				{
					UnityEngine.Object.Destroy(lObject);
				}
				else
				{
					lObject.transform.parent = null;
				}
			}
		}

		private GameObject CreateCopy(string aType, Pool aPool)
		{
			GameObject lObject = UnityEngine.Object.Instantiate(aPool.m_Prefab) as GameObject;
			m_TypeOfCopy[lObject] = aType;
			return lObject;
		}

		/// <summary>Waiting copies sit inactive under one root object kept across loads.</summary>
		private void Store(GameObject aObject, Pool aPool)
		{
			if (m_Root == null)
			{
				m_Root = new GameObject("PoolManager");
				UnityEngine.Object.DontDestroyOnLoad(m_Root);
			}
			aObject.SetActive(false);
			aObject.transform.parent = m_Root.transform;
			aPool.m_Free.Add(aObject);
		}

		/// <summary>Forgets the copies destroyed meanwhile (by a level load, say).</summary>
		private void PruneDestroyed()
		{
			List<GameObject> lDead = new List<GameObject>();
			foreach (GameObject lCopy in m_TypeOfCopy.Keys)
			{
				if (lCopy == null)
				{
					lDead.Add(lCopy);
				}
			}
			foreach (GameObject lCopy in lDead)
			{
				m_TypeOfCopy.Remove(lCopy);
			}
		}

		private static List<IPoolObject> PoolObjectsOf(GameObject aObject)
		{
			List<IPoolObject> lList = new List<IPoolObject>();
			foreach (MonoBehaviour lBehaviour in aObject.GetComponents<MonoBehaviour>())
			{
				IPoolObject lPoolObject = lBehaviour as IPoolObject;
				if (lPoolObject != null)
				{
					lList.Add(lPoolObject);
				}
			}
			return lList;
		}
	}
}
