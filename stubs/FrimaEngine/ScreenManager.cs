// Stand-in for the studio framework's screen manager (not its code): named layers, screens shown
// from their prefab on a layer and kept across levels, level changes behind a loading screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FrimaEngine;
using FrimaEngine.ScreenManager;
using UnityEngine;

public class ScreenManager
{
	class ShownScreen
	{
		public RData m_Data;
		public ScreenLayer m_Layer;
		public UIScreen m_Screen;
	}

	static ScreenManager s_Instance;

	readonly Dictionary<string, ScreenLayer> m_Layers = new Dictionary<string, ScreenLayer>();
	readonly List<ShownScreen> m_Screens = new List<ShownScreen>();
	RData m_LoadingScreen;

	static ScreenManager()
	{
		EngineHost.OnReset += () => s_Instance = null;
	}

	public static ScreenManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new ScreenManager();
			}
			return s_Instance;
		}
	}

	public ScreenLayer GetLayerByName(string aName)
	{
		ScreenLayer lLayer;
		if (!m_Layers.TryGetValue(aName, out lLayer))
		{
			lLayer = new ScreenLayer(aName);
			m_Layers[aName] = lLayer;
		}
		return lLayer;
	}

	public void ShowScreen(RData aScreen)
	{
		ShowScreen(aScreen, GetLayerByName(aScreen.m_LayerName ?? "MainMenu"));
	}

	public void ShowScreen(RData aScreen, Action<UIScreen> aOnLoaded)
	{
		ShowScreen(aScreen);
		aOnLoaded(GetScreen(aScreen));
	}

	/// <summary>Instantiates the screen's prefab on the layer (a blank screen when it has none); a screen already shown stays as it is.</summary>
	public void ShowScreen(RData aScreen, ScreenLayer aLayer)
	{
		if (ContainsScreen(aScreen))
		{
			return;
		}
		GameObject lPrefab = aScreen.target as GameObject;
		GameObject lObject = lPrefab != null ? (GameObject)UnityEngine.Object.Instantiate(lPrefab) : new GameObject();
		lObject.name = aScreen.name;
		UnityEngine.Object.DontDestroyOnLoad(lObject);
		ShownScreen lShown = new ShownScreen { m_Data = aScreen, m_Layer = aLayer };
		m_Screens.Add(lShown);
		lObject.SetActive(true);
		lShown.m_Screen = lObject.GetComponent<UIScreen>() ?? lObject.AddComponent<UIScreen>();
		Debug.Log("ScreenManager: showing " + aScreen.name + " on " + aLayer.m_Name);
	}

	public void HideScreen(RData aScreen)
	{
		HideWhere(aShown => aShown.m_Data == aScreen);
	}

	internal void HideScreen(UIScreen aScreen)
	{
		HideWhere(aShown => aShown.m_Screen == aScreen);
	}

	void HideWhere(Func<ShownScreen, bool> aMatch)
	{
		foreach (ShownScreen lShown in m_Screens.Where(aMatch).ToList())
		{
			m_Screens.Remove(lShown);
			if (lShown.m_Screen != null)
			{
				UnityEngine.Object.Destroy(lShown.m_Screen.gameObject);
			}
			Debug.Log("ScreenManager: hiding " + lShown.m_Data.name);
		}
	}

	/// <summary>Called by a screen that is destroyed without being hidden.</summary>
	internal void Forget(UIScreen aScreen)
	{
		m_Screens.RemoveAll(aShown => aShown.m_Screen == aScreen);
	}

	public void HideScreenLayer(ScreenLayer aLayer)
	{
		HideWhere(aShown => aShown.m_Layer == aLayer);
	}

	public bool ContainsScreen(RData aScreen)
	{
		return m_Screens.Any(aShown => aShown.m_Data == aScreen);
	}

	public UIScreen GetScreen(RData aScreen)
	{
		ShownScreen lShown = m_Screens.FirstOrDefault(aShown => aShown.m_Data == aScreen);
		return lShown == null ? null : lShown.m_Screen;
	}

	/// <summary>Replaces the screens of the new screen's layer with it.</summary>
	public void ChangeScreen(RData aScreen)
	{
		HideScreenLayer(GetLayerByName(aScreen.m_LayerName ?? "MainMenu"));
		ShowScreen(aScreen);
	}

	/// <summary>Same as ChangeScreen: the stand-in plays no transitions.</summary>
	public void ChangeScreenWithoutTransition(RData aScreen)
	{
		ChangeScreen(aScreen);
	}

	public void LoadingScreen_SetLoading(RData aLoadingScreen)
	{
		m_LoadingScreen = aLoadingScreen;
	}

	/// <summary>
	/// Loads the level behind the loading screen set last: a loading screen does its work (its intro
	/// ends a frame later) and the level loads when it ends; without one the level loads at once.
	/// </summary>
	public void ChangeLevel(string aLevelName)
	{
		Debug.Log("ScreenManager: changing level to " + aLevelName);
		UIScreenLoading lLoading = null;
		if (m_LoadingScreen != null)
		{
			ShowScreen(m_LoadingScreen);
			lLoading = GetScreen(m_LoadingScreen) as UIScreenLoading;
		}
		if (lLoading == null)
		{
			Application.LoadLevel(aLevelName);
			return;
		}
		lLoading.m_LevelToLoad = aLevelName;
		lLoading.StartCoroutine(lLoading.PlayIntro());
	}

	public void AddCamera(UIScreen aScreen, ScreenLayer aLayer)
	{
		aLayer.m_Cameras.AddRange(aScreen.m_ScreenCameras);
	}
}

namespace FrimaEngine.ScreenManager
{
	/// <summary>A named layer of screens (the framework's own type name is not known).</summary>
	public class ScreenLayer
	{
		public readonly string m_Name;
		public readonly List<Camera> m_Cameras = new List<Camera>();

		public ScreenLayer(string aName)
		{
			m_Name = aName;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class EScreenLayerAttribute : Attribute
	{
		public readonly string m_Layer;

		public EScreenLayerAttribute(string aLayer)
		{
			m_Layer = aLayer;
		}
	}
}

namespace FrimaEngine
{
	public class UIScreen : MonoBehaviour
	{
		public List<Camera> m_ScreenCameras = new List<Camera>();

		public virtual void InitInfos(object a_Infos)
		{
		}

		protected virtual void OnDestroy()
		{
			global::ScreenManager.Instance.Forget(this);
		}
	}

	/// <summary>A screen shown during a level change: its intro ends a frame after it shows; EndLoading loads the level and hides it.</summary>
	public class UIScreenLoading : UIScreen
	{
		internal string m_LevelToLoad;

		internal IEnumerator PlayIntro()
		{
			yield return null;
			OnAnimationDoneCall(true);
		}

		protected virtual void OnAnimationDoneCall(bool a_IsIntro)
		{
		}

		protected void EndLoading()
		{
			if (m_LevelToLoad != null)
			{
				Application.LoadLevel(m_LevelToLoad);
			}
			OnAnimationDoneCall(false);
			global::ScreenManager.Instance.HideScreen(this);
		}
	}
}

namespace AppContext
{
	/// <summary>The game imports this namespace without using anything from it.</summary>
	internal static class NamespaceMarker
	{
	}
}
