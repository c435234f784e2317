using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;

/// <summary>
/// Game state shared between screens and levels. One lives on the boot scene's object named
/// "ApplicationManager" and is kept across levels.
/// </summary>
public class ApplicationManager : MonoSingleton<ApplicationManager>
{
	public enum DeviceType
	{
		IPHONE_35,
		OTHER
	}

	/// <summary>
	/// Set once a starter has shown the first screen or played the loaded level.
	/// </summary>
	public static bool StarterDone;

	/// <summary>
	/// Screens still to show at boot; Starter takes and removes the first one.
	/// </summary>
	public List<RData> m_SceneToLoad = new List<RData>();
	public bool m_IsInGame;
	public bool m_StartedEndlessWithDailyLoot;
	/// <summary>
	/// Screen shown on the MainMenu layer when the hero selector level starts.
	/// </summary>
	public RData m_UIToShowInHeroSelector;
	/// <summary>
	/// Screen that opened the current one (the pause menu), to return to it on close.
	/// </summary>
	public RData m_LastUIRData;
	public string m_FinalPopupTitle;
	public string m_FinalPopupDescription;

	/// <summary>
	/// A 3:2 screen (480x320, 960x640) is the 3.5 inch iPhone.
	/// </summary>
	public static DeviceType GetDeviceType()
	{
		int lLong = Mathf.Max(Screen.width, Screen.height);
		int lShort = Mathf.Min(Screen.width, Screen.height);
		if (lLong * 2 == lShort * 3)
		{
			return DeviceType.IPHONE_35;
		}
		return DeviceType.OTHER;
	}
}
