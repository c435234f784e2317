// Stand-in for the Unity engine's Input, KeyCode and Time (not the engine's code): input answered from what the host set, simulated time.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape,
		LeftControl,
		Space
	}

	public sealed class Input
	{
		internal static bool[] m_HostButtons = new bool[7];
		private static bool[] m_Buttons = new bool[7];
		private static bool[] m_PreviousButtons = new bool[7];
		internal static HashSet<KeyCode> m_PendingKeys = new HashSet<KeyCode>();
		private static HashSet<KeyCode> m_KeysDown = new HashSet<KeyCode>();

		/// <summary>Takes the host's state for the new frame; Down and Up hold for the frame in which the state changed.</summary>
		internal static void BeginFrame()
		{
			for (int i = 0; i < m_Buttons.Length; i++)
			{
				m_PreviousButtons[i] = m_Buttons[i];
				m_Buttons[i] = m_HostButtons[i];
			}
			m_KeysDown = m_PendingKeys;
			m_PendingKeys = new HashSet<KeyCode>();
		}

		internal static void Reset()
		{
			m_HostButtons = new bool[7];
			m_Buttons = new bool[7];
			m_PreviousButtons = new bool[7];
			m_PendingKeys.Clear();
			m_KeysDown.Clear();
		}

		public static bool GetKeyDown(KeyCode aKey)
		{
			return m_KeysDown.Contains(aKey);
		}

		public static bool GetMouseButton(int aButton)
		{
			return m_Buttons[aButton];
		}

		public static bool GetMouseButtonDown(int aButton)
		{
			return m_Buttons[aButton] && !m_PreviousButtons[aButton];
		}

		public static bool GetMouseButtonUp(int aButton)
		{
			return !m_Buttons[aButton] && m_PreviousButtons[aButton];
		}

		public static Vector3 mousePosition
		{
			get { return EngineHost.MousePosition; }
		}
	}

	public static class Time
	{
		private static float m_DeltaTime;
		private static float m_UnscaledDeltaTime;
		private static float m_Time;
		private static float m_Realtime;
		private static float m_TimeScale = 1f;
		private static float m_FixedDeltaTime = 0.02f;

		internal static void Advance(float aDelta)
		{
			m_UnscaledDeltaTime = aDelta;
			m_DeltaTime = aDelta * m_TimeScale;
			m_Time += m_DeltaTime;
			m_Realtime += aDelta;
		}

		internal static void Reset()
		{
			m_DeltaTime = 0f;
			m_UnscaledDeltaTime = 0f;
			m_Time = 0f;
			m_Realtime = 0f;
			m_TimeScale = 1f;
			m_FixedDeltaTime = 0.02f;
		}

		/// <summary>The frame's delta times timeScale.</summary>
		public static float deltaTime
		{
			get { return m_DeltaTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return m_UnscaledDeltaTime; }
		}

		/// <summary>Scaled seconds since the start (or the last reset), summed frame by frame.</summary>
		public static float time
		{
			get { return m_Time; }
		}

		/// <summary>Unscaled seconds since the start (or the last reset), summed frame by frame.</summary>
		public static float realtimeSinceStartup
		{
			get { return m_Realtime; }
		}

		public static float timeScale
		{
			get { return m_TimeScale; }
			set { m_TimeScale = value < 0f ? 0f : value; }
		}

		public static float fixedDeltaTime
		{
			get { return m_FixedDeltaTime; }
			set { m_FixedDeltaTime = value; }
		}
	}
}
