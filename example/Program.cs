// The start: does the engine's part of booting the game and no more. It builds the boot scene (the
// ApplicationManager object holding the title screen to show, and the Starter), steps frames for a
// few seconds (first argument, default 3) and lets the game print what it does.
using System;
using System.Globalization;
using FrimaEngine;
using UnityEngine;

static class Program
{
	static void Main(string[] aArgs)
	{
		float lSeconds = aArgs.Length > 0 ? float.Parse(aArgs[0], CultureInfo.InvariantCulture) : 3f;
		EngineHost.Reset();
		GameObject lApplication = new GameObject("ApplicationManager");
		lApplication.AddComponent<ApplicationManager>().m_SceneToLoad.Add(GameEnums.SCREEN.TITLE_SCREEN.ToRData());
		new GameObject("Starter").AddComponent<Starter>();
		EngineHost.StepSeconds(lSeconds);
		Console.WriteLine("Language: " + LocalizationManager.Instance.m_Language);
		Console.WriteLine("Profile: hero " + PlayerProfileManager.Instance.GetCurrentHero() + ", saved in " + Application.persistentDataPath);
		Console.WriteLine("Stopped after " + lSeconds.ToString(CultureInfo.InvariantCulture) + " s.");
	}
}
