// Stand-in for the Unity engine's Application, Screen, SystemLanguage, Java bridge and WWW (not the engine's code): answered from the host's settings.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Chinese,
		Czech,
		Danish,
		Dutch,
		English,
		Finnish,
		French,
		German,
		Hungarian,
		Italian,
		Korean,
		Norwegian,
		Polish,
		Russian,
		Spanish,
		Swedish,
		Unknown
	}

	public sealed class Application
	{
		private static int m_TargetFrameRate = -1;

		/// <summary>At the end of the current frame: destroys the scene's objects not kept with DontDestroyOnLoad, sets loadedLevelName, runs the host's builder for the name.</summary>
		public static void LoadLevel(string aName)
		{
			Engine.m_PendingLevel = aName;
		}

		/// <summary>Prints "OpenURL: url" and records it in EngineHost.OpenedUrls.</summary>
		public static void OpenURL(string aUrl)
		{
			Console.WriteLine("OpenURL: " + aUrl);
			EngineHost.OpenedUrls.Add(aUrl);
		}

		/// <summary>Nothing is rendered: the capture is an empty placeholder file at the path.</summary>
		public static void CaptureScreenshot(string aFileName)
		{
			File.WriteAllBytes(aFileName, new byte[0]);
		}

		/// <summary>The host's page URL, empty outside a web page.</summary>
		public static string absoluteURL
		{
			get { return EngineHost.PageUrl ?? ""; }
		}

		public static bool isWebPlayer
		{
			get { return !string.IsNullOrEmpty(EngineHost.PageUrl); }
		}

		public static string loadedLevelName
		{
			get { return Engine.m_LoadedLevel; }
		}

		/// <summary>The host's save folder.</summary>
		public static string persistentDataPath
		{
			get { return EngineHost.SaveFolder; }
		}

		/// <summary>The language of the host's device locale.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				switch (Locale.Language())
				{
					case "zh": return SystemLanguage.Chinese;
					case "cs": return SystemLanguage.Czech;
					case "da": return SystemLanguage.Danish;
					case "nl": return SystemLanguage.Dutch;
					case "en": return SystemLanguage.English;
					case "fi": return SystemLanguage.Finnish;
					case "fr": return SystemLanguage.French;
					case "de": return SystemLanguage.German;
					case "hu": return SystemLanguage.Hungarian;
					case "it": return SystemLanguage.Italian;
					case "ko": return SystemLanguage.Korean;
					case "nb":
					case "nn":
					case "no": return SystemLanguage.Norwegian;
					case "pl": return SystemLanguage.Polish;
					case "ru": return SystemLanguage.Russian;
					case "es": return SystemLanguage.Spanish;
					case "sv": return SystemLanguage.Swedish;
					default: return SystemLanguage.Unknown;
				}
			}
		}

		public static int targetFrameRate
		{
			get { return m_TargetFrameRate; }
			set { m_TargetFrameRate = value; }
		}
	}

	public sealed class Screen
	{
		public static int width
		{
			get { return EngineHost.ScreenWidth; }
		}

		public static int height
		{
			get { return EngineHost.ScreenHeight; }
		}
	}

	/// <summary>The host's device locale split into language and country ("fr-CA" gives "fr" and "CA"; "zh-Hant-TW" gives "zh" and "TW").</summary>
	internal static class Locale
	{
		private static string[] Parts()
		{
			string lLocale = EngineHost.DeviceLocale;
			if (string.IsNullOrEmpty(lLocale))
			{
				lLocale = CultureInfo.CurrentCulture.Name;
			}
			if (string.IsNullOrEmpty(lLocale))
			{
				lLocale = "en";
			}
			return lLocale.Split('-', '_');
		}

		internal static string Language()
		{
			return Parts()[0].ToLowerInvariant();
		}

		internal static string Country()
		{
			string[] lParts = Parts();
			string lLast = lParts[lParts.Length - 1];
			return lParts.Length > 1 && (lLast.Length == 2 || lLast.Length == 3) ? lLast.ToUpperInvariant() : "";
		}
	}

	/// <summary>Only java.util.Locale's getDefault, getLanguage and getCountry exist; anything else throws as a missing Java class or method would. A web player has no Java: there every class throws, as off Android.</summary>
	public class AndroidJavaObject
	{
		internal string m_ClassName;

		internal AndroidJavaObject(string aClassName)
		{
			m_ClassName = aClassName;
		}

		public T Call<T>(string aMethodName, params object[] aArgs)
		{
			if (m_ClassName == "java.util.Locale" && typeof(T) == typeof(string) && aArgs.Length == 0)
			{
				if (aMethodName == "getLanguage")
				{
					return (T)(object)Locale.Language();
				}
				if (aMethodName == "getCountry")
				{
					return (T)(object)Locale.Country();
				}
			}
			throw new Exception("java.lang.NoSuchMethodError: no method " + aMethodName + " in " + m_ClassName);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string aClassName) : base(aClassName)
		{
			if (aClassName != "java.util.Locale" || Application.isWebPlayer)
			{
				throw new Exception("java.lang.ClassNotFoundException: " + aClassName);
			}
		}

		public T CallStatic<T>(string aMethodName, params object[] aArgs)
		{
			if (aMethodName == "getDefault" && typeof(T) == typeof(AndroidJavaObject) && aArgs.Length == 0)
			{
				return (T)(object)new AndroidJavaObject(m_ClassName);
			}
			throw new Exception("java.lang.NoSuchMethodError: no static method " + aMethodName + " in " + m_ClassName);
		}
	}

	/// <summary>Done at once: a file:// URL is read now; any other URL fails (no network).</summary>
	public sealed class WWW
	{
		private string m_Text;
		private string m_Error;

		public WWW(string aUrl)
		{
			try
			{
				Uri lUri = new Uri(aUrl);
				if (!lUri.IsFile)
				{
					m_Error = "Cannot connect to destination host (no network here): " + aUrl;
					return;
				}
				m_Text = File.ReadAllText(lUri.LocalPath);
			}
			catch (Exception lException)
			{
				m_Error = lException.Message;
			}
		}

		/// <summary>Null when the request failed.</summary>
		public string error
		{
			get { return m_Error; }
		}

		/// <summary>Null when the request failed.</summary>
		public string text
		{
			get { return m_Text; }
		}
	}
}
