// Stand-in for the Flurry analytics plug-in (not its code): records and prints each event; nothing is sent anywhere.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FlurryAnalytics
{
	/// <summary>One logged event: its id, a copy of its parameters (null when none) and whether it was timed.</summary>
	public class LoggedEvent
	{
		public string id;
		public Dictionary<string, string> parameters;
		public bool timed;
	}

	private static readonly FlurryAnalytics s_Instance = new FlurryAnalytics();

	/// <summary>Stand-in read-back: every event logged since the last reset, oldest first.</summary>
	public readonly List<LoggedEvent> Events = new List<LoggedEvent>();

	static FlurryAnalytics()
	{
		EngineHost.OnReset += () => s_Instance.Events.Clear();
	}

	public static FlurryAnalytics Instance()
	{
		return s_Instance;
	}

	public void LogEvent(string aEventId)
	{
		LogEvent(aEventId, null, false);
	}

	public void LogEvent(string aEventId, Dictionary<string, string> aParameters, bool aTimed)
	{
		LoggedEvent lEvent = new LoggedEvent { id = aEventId, timed = aTimed };
		string lText = "";
		if (aParameters != null)
		{
			lEvent.parameters = new Dictionary<string, string>(aParameters);
			List<string> lPairs = new List<string>();
			foreach (KeyValuePair<string, string> lPair in aParameters)
			{
				lPairs.Add(lPair.Key + "=" + lPair.Value);
			}
			lText = " {" + string.Join(", ", lPairs) + "}";
		}
		Events.Add(lEvent);
		Console.WriteLine("[Flurry] " + aEventId + lText + (aTimed ? " (timed)" : ""));
	}
}

public class FlurryAnalyticsAgent
{
	private static GameObject s_Retained;

	/// <summary>Keeps the first agent object across loads and destroys later duplicates. The caller's flag
	/// only counts while the object it stands for is alive, since a reset world destroys it.</summary>
	public static void RetainGameObject(ref bool aInstanceFound, GameObject aGameObject)
	{
		if (aInstanceFound && s_Retained != null && s_Retained != aGameObject)
		{
			UnityEngine.Object.Destroy(aGameObject);
			return;
		}
		aInstanceFound = true;
		s_Retained = aGameObject;
		UnityEngine.Object.DontDestroyOnLoad(aGameObject);
	}
}

namespace FlurryAnalyticsLib
{
	// Imported by AnalycticManager.cs, which uses nothing from it: a namespace exists only through a type.
	internal static class NamespaceMarker
	{
	}
}
