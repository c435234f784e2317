// Stand-in only, not an engine API: the host's handle on the simulated engine (frames, input, assets, scenes, device, reset) for tests and the start program.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();
		internal static Dictionary<string, Action> m_Scenes = new Dictionary<string, Action>();
		private static List<string> m_OpenedUrls = new List<string>();
		private static float m_FrameDelta = 1f / 30f;
		private static string m_OwnSaveFolder;

		public static event Action OnReset;

		/// <summary>Every error logged since the last Reset (exceptions in game code are logged, not thrown, as in the engine).</summary>
		public static List<string> Errors { get; } = new List<string>();

		/// <summary>Unscaled seconds of one frame (default 1/30).</summary>
		public static float FrameDelta
		{
			get { return m_FrameDelta; }
			set { m_FrameDelta = value; }
		}

		public static string SaveFolder { get; set; } = NewSaveFolder();

		public static int ScreenWidth { get; set; } = 1024;

		public static int ScreenHeight { get; set; } = 768;

		/// <summary>The device's locale, e.g. "fr-FR" or "en_GB"; null or empty means the machine's culture.</summary>
		public static string DeviceLocale { get; set; }

		/// <summary>The web page the game runs in; set, it makes Application.isWebPlayer true.</summary>
		public static string PageUrl { get; set; }

		public static Vector3 MousePosition { get; set; }

		public static List<string> OpenedUrls
		{
			get { return m_OpenedUrls; }
		}

		/// <summary>The live objects: the scene's and those kept across loads, inactive ones too (not prefab assets).</summary>
		public static IEnumerable<GameObject> AllObjects
		{
			get { return Engine.m_Objects.ToArray(); }
		}

		/// <summary>Runs whole frames: input, time, Start, FixedUpdate, physics, Update, coroutines, Invokes, LateUpdate, then the end of the frame (WaitForEndOfFrame, Destroy, LoadLevel).</summary>
		public static void Step(int aFrames = 1)
		{
			for (int i = 0; i < aFrames; i++)
			{
				Engine.RunFrame(m_FrameDelta);
			}
		}

		public static void StepSeconds(float aSeconds)
		{
			Step((int)Math.Ceiling(aSeconds / m_FrameDelta - 1e-4));
		}

		/// <summary>Destroys every object, clears all pending work and host settings, then raises OnReset.</summary>
		public static void Reset()
		{
			Engine.DestroyAll();
			m_FrameDelta = 1f / 30f;
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			Random.Reset();
			LayerMask.Reset();
			m_Assets.Clear();
			m_Scenes.Clear();
			m_OpenedUrls.Clear();
			Errors.Clear();
			ScreenWidth = 1024;
			ScreenHeight = 768;
			DeviceLocale = null;
			PageUrl = null;
			MousePosition = Vector3.zero;
			Application.targetFrameRate = -1;
			Gizmos.color = Color.white;
			if (SaveFolder == m_OwnSaveFolder && Directory.Exists(m_OwnSaveFolder))
			{
				Directory.Delete(m_OwnSaveFolder, true);
			}
			SaveFolder = NewSaveFolder();
			OnReset?.Invoke();
		}

		/// <summary>A new empty folder under the temp folder; the previous one the host made is deleted on the next Reset.</summary>
		private static string NewSaveFolder()
		{
			m_OwnSaveFolder = Path.Combine(Path.GetTempPath(), "engine-save-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_OwnSaveFolder);
			return m_OwnSaveFolder;
		}

		/// <summary>Registers an asset for Resources.Load; a GameObject becomes a prefab (out of the scene, not updated, not found by Find).</summary>
		public static void AddAsset(string aPath, Object aAsset)
		{
			m_Assets[aPath.Replace('\\', '/').Trim('/')] = aAsset;
			if (aAsset is GameObject lObject && lObject.m_Transform.m_Parent is null)
			{
				Engine.MakePrefab(lObject);
			}
		}

		/// <summary>The builder Application.LoadLevel runs for that level name.</summary>
		public static void AddScene(string aName, Action aBuilder)
		{
			m_Scenes[aName] = aBuilder;
		}

		/// <summary>Holds a mouse button down or up from the next frame on.</summary>
		public static void SetMouseButton(int aButton, bool aDown)
		{
			Input.m_HostButtons[aButton] = aDown;
		}

		/// <summary>The key counts as pressed (GetKeyDown) during the next frame only.</summary>
		public static void PressKey(KeyCode aKey)
		{
			Input.m_PendingKeys.Add(aKey);
		}

		public static void SetLayerName(int aLayer, string aName)
		{
			LayerMask.m_Names[aLayer] = aName;
		}
	}
}
