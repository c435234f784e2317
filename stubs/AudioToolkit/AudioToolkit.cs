// Stand-in for the Audio Toolkit sound library (not its code): plays nothing, but tracks what is playing, the music, the categories and their volumes.
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
	/// <summary>Categories of what Play and PlayMusic start: the game's sound and music categories.</summary>
	public static string SoundCategory = "SON";
	public static string MusicCategory = "MUSIC";

	private static readonly List<AudioObject> s_Playing = new List<AudioObject>();
	private static readonly Dictionary<string, float> s_CategoryVolumes = new Dictionary<string, float>();
	private static AudioObject s_Music;

	static AudioController()
	{
		EngineHost.OnReset += () => { s_Playing.Clear(); s_CategoryVolumes.Clear(); s_Music = null; };
	}

	/// <summary>Stand-in read-back: the audio objects playing now (paused ones included).</summary>
	public static IList<AudioObject> Playing
	{
		get
		{
			s_Playing.RemoveAll(a => a == null);
			return s_Playing.AsReadOnly();
		}
	}

	/// <summary>The music PlayMusic started last, while it plays.</summary>
	public static AudioObject CurrentMusic
	{
		get { return s_Music != null && s_Playing.Contains(s_Music) ? s_Music : null; }
	}

	public static AudioObject Play(string aAudioID)
	{
		return Create(aAudioID, SoundCategory, Vector3.zero, null, 1f);
	}

	public static AudioObject PlayMusic(string aAudioID)
	{
		return PlayMusic(aAudioID, Vector3.zero, null, 1f, 0f, 0f);
	}

	/// <summary>Replaces the current music. Nothing is heard, so the delay and start time change nothing.</summary>
	public static AudioObject PlayMusic(string aAudioID, Vector3 aWorldPosition, Transform aParentObj, float aVolume, float aDelay, float aStartTime)
	{
		AudioObject lMusic = CurrentMusic;
		if (lMusic != null)
		{
			lMusic.DestroyAudioObject();
		}
		s_Music = Create(aAudioID, MusicCategory, aWorldPosition, aParentObj, aVolume);
		return s_Music;
	}

	/// <summary>Stops everything playing in the category, after aFadeOut seconds when positive.</summary>
	public static void StopCategory(string aCategoryName, float aFadeOut)
	{
		foreach (AudioObject lAudio in new List<AudioObject>(Playing))
		{
			if (lAudio.category == aCategoryName)
			{
				lAudio.Stop(aFadeOut);
			}
		}
	}

	public static void SetCategoryVolume(string aCategoryName, float aVolume)
	{
		s_CategoryVolumes[aCategoryName] = aVolume;
	}

	/// <summary>The volume set for the category, 1 when none was set.</summary>
	public static float GetCategoryVolume(string aCategoryName)
	{
		float lVolume;
		return s_CategoryVolumes.TryGetValue(aCategoryName, out lVolume) ? lVolume : 1f;
	}

	internal static void Remove(AudioObject aAudio)
	{
		s_Playing.Remove(aAudio);
	}

	/// <summary>An audio object lives on its own object, kept across loads unless it has a parent.</summary>
	private static AudioObject Create(string aAudioID, string aCategory, Vector3 aPosition, Transform aParent, float aVolume)
	{
		GameObject lObject = new GameObject("AudioObject " + aAudioID);
		if (aParent != null)
		{
			lObject.transform.parent = aParent;
		}
		else
		{
			DontDestroyOnLoad(lObject);
		}
		lObject.transform.position = aPosition;
		AudioObject lAudio = lObject.AddComponent<AudioObject>();
		lAudio.audioID = aAudioID;
		lAudio.category = aCategory;
		lAudio.volume = aVolume;
		s_Playing.Add(lAudio);
		return lAudio;
	}
}

public class AudioObject : MonoBehaviour
{
	public string audioID { get; internal set; }
	public string category { get; internal set; }
	public float volume { get; internal set; }
	public bool isPaused { get; private set; }
	private float m_StopDelay = -1f;
	private bool m_IsDestroyed;

	public void Pause()
	{
		isPaused = true;
	}

	public void Unpause()
	{
		isPaused = false;
	}

	/// <summary>Stops it: it leaves the playing list at once and its object is destroyed.</summary>
	public void DestroyAudioObject()
	{
		AudioController.Remove(this);
		if (!m_IsDestroyed)
		{
			m_IsDestroyed = true;
			Destroy(gameObject);
		}
	}

	internal void Stop(float aFadeOut)
	{
		if (aFadeOut > 0f)
		{
			m_StopDelay = aFadeOut;
		}
		else
		{
			DestroyAudioObject();
		}
	}

	void Update()
	{
		if (m_StopDelay >= 0f)
		{
			m_StopDelay -= Time.unscaledDeltaTime;
			if (m_StopDelay <= 0f)
			{
				DestroyAudioObject();
			}
		}
	}

	void OnDestroy()
	{
		AudioController.Remove(this);
	}
}
