// Stand-in for the studio framework's singletons and manager start-up (not its code): the one
// instance of a component, found or created and kept across levels, and the launcher that creates
// every [FrimaManager] class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace FrimaEngine
{
	public class MonoSingleton<T> : MonoBehaviour
	{
		static MonoBehaviour s_Instance;

		/// <summary>The live instance: one already in the world, or a new object carrying it; Init runs once per instance.</summary>
		public static T Instance
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = EngineHost.AllObjects.Select(aObject => aObject.GetComponent(typeof(T))).FirstOrDefault(aComponent => aComponent != null) as MonoBehaviour;
					if (s_Instance == null)
					{
						s_Instance = (MonoBehaviour)new GameObject(typeof(T).Name).AddComponent(typeof(T));
					}
					DontDestroyOnLoad(s_Instance.gameObject);
					((MonoSingleton<T>)s_Instance).Init();
				}
				return (T)(object)s_Instance;
			}
		}

		protected virtual void Init()
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class FrimaManagerAttribute : Attribute
	{
	}

	/// <summary>Creates every class marked [FrimaManager] on its first frame, then raises OnManagersLaunched.</summary>
	public class ManagerLauncher : MonoBehaviour
	{
		static ManagerLauncher s_Instance;

		public static event Action OnManagersLaunched;

		static ManagerLauncher()
		{
			EngineHost.OnReset += () => OnManagersLaunched = null;
		}

		public static ManagerLauncher Instance
		{
			get
			{
				if (s_Instance == null)
				{
					GameObject lObject = new GameObject("ManagerLauncher");
					DontDestroyOnLoad(lObject);
					s_Instance = lObject.AddComponent<ManagerLauncher>();
				}
				return s_Instance;
			}
		}

		public bool IsInit { get; private set; }

		void Start()
		{
			IEnumerable<Type> lManagers = AppDomain.CurrentDomain.GetAssemblies()
				.SelectMany(aAssembly => aAssembly.GetTypes())
				.Where(aType => aType.GetCustomAttribute<FrimaManagerAttribute>() != null)
				.OrderBy(aType => aType.Name);
			foreach (Type lType in lManagers)
			{
				Type lSingleton = typeof(MonoSingleton<>).MakeGenericType(lType);
				if (lSingleton.IsAssignableFrom(lType))
				{
					lSingleton.GetProperty("Instance").GetValue(null);
				}
				else
				{
					GameObject lObject = new GameObject(lType.Name);
					DontDestroyOnLoad(lObject);
					lObject.AddComponent(lType);
				}
				Debug.Log("ManagerLauncher: launched " + lType.Name);
			}
			IsInit = true;
			if (OnManagersLaunched != null)
			{
				OnManagersLaunched();
			}
		}
	}
}
