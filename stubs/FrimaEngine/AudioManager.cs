// Stand-in for the studio framework's sound-bank manager (not its code): keeps the loaded bank objects and sets volume categories on the audio library stand-in.
using System;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class AudioManager
{
	private static AudioManager s_Instance;
	private readonly Dictionary<string, GameObject> m_Banks = new Dictionary<string, GameObject>();

	static AudioManager()
	{
		EngineHost.OnReset += () => s_Instance = null;
	}

	public static AudioManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new AudioManager();
			}
			return s_Instance;
		}
	}

	/// <summary>Stand-in read-back: the names of the banks loaded now.</summary>
	public List<string> LoadedBanks
	{
		get
		{
			List<string> lNames = new List<string>();
			foreach (KeyValuePair<string, GameObject> lBank in m_Banks)
			{
				if (lBank.Value != null)
				{
					lNames.Add(lBank.Key);
				}
			}
			return lNames;
		}
	}

	/// <summary>Loads aBank and aOtherBank (each kept across loads, once per name); unless aAdditive, first unloads
	/// the other banks. Then reports aBank, when it is loaded.</summary>
	public void LoadSoundcontroller(RData aBank, Action<RData> aOnLoaded, bool aAdditive, RData aOtherBank)
	{
		if (!aAdditive)
		{
			foreach (string lName in new List<string>(m_Banks.Keys))
			{
				if (!IsNamed(aBank, lName) && !IsNamed(aOtherBank, lName))
				{
					UnityEngine.Object.Destroy(m_Banks[lName]);
					m_Banks.Remove(lName);
				}
			}
		}
		bool lLoaded = LoadBank(aBank);
		LoadBank(aOtherBank);
		if (lLoaded && aOnLoaded != null)
		{
			aOnLoaded(aBank);
		}
	}

	public void SetVolumeCategory(string aCategory, float aVolume)
	{
		AudioController.SetCategoryVolume(aCategory, aVolume);
	}

	private bool LoadBank(RData aBank)
	{
		if ((object)aBank == null)
		{
			return false;
		}
		GameObject lBank;
		if (m_Banks.TryGetValue(aBank.name, out lBank) && lBank != null)
		{
			return true;
		}
		GameObject lPrefab = aBank.target as GameObject;
		if (lPrefab == null)
		{
			Debug.LogError("AudioManager: no sound bank " + aBank.name);
			return false;
		}
		lBank = UnityEngine.Object.Instantiate(lPrefab) as GameObject;
		lBank.name = aBank.name;
		UnityEngine.Object.DontDestroyOnLoad(lBank);
		m_Banks[aBank.name] = lBank;
		return true;
	}

	private static bool IsNamed(RData aBank, string aName)
	{
		return (object)aBank != null && aBank.name == aName;
	}
}

namespace FrimaEngine.AudioManager
{
	// Imported by AnimationEventHandler.cs, which uses nothing from it: a namespace exists only through a type.
	internal static class NamespaceMarker
	{
	}
}
