/*
 * Picks a language code at start, from the Android locale or else the engine's system language,
 * and loads the text asset "Loc/loc_<code>" into a dictionary. The asset holds one "key;value"
 * entry per line. GetString looks keys up, and SetLanguage switches to another code derived from a
 * config value and reloads.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;

[FrimaManager]
public class LocalizationManager : MonoSingleton<LocalizationManager>
{
	/// <summary>
	/// Placeholder until Init replaces it with the detected code.
	/// </summary>
	public string m_Language = "zz";

	string m_LocData;
	Dictionary<string, string> m_Localization;

	protected override void Init()
	{
		m_Language = GetLanguage();
		UpdateLanguageAsset();
	}

	private void UpdateLanguageAsset()
	{
		TextAsset asset = (TextAsset)Resources.Load("Loc/loc_" + m_Language.ToLower(), typeof(TextAsset));
		m_LocData = asset.text;
		m_Localization = new Dictionary<string, string> ();
		
		// Splits on the platform's newline sequence. The first field is the key and the second the
		// value, so text after a second ';' is dropped, lines with no ';' are skipped, and a
		// repeated key keeps its last value.
		string[] lines = m_LocData.Split(new string[] { System.Environment.NewLine }, System.StringSplitOptions.None);

		for (int i=0; i<lines.Length; i++)
		{
			string[] keyValue = lines[i].Split(new string[] { ";" }, System.StringSplitOptions.None);
			if (keyValue.Length > 1)
			{
				m_Localization[keyValue[0]] = keyValue[1];
			}
		}
	}

	/// <summary>
	/// Asks the Android default locale; where that call fails, as off Android, the engine's system
	/// language gives the code.
	/// </summary>
	public string GetLanguage(){
		try
		{
			AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale");
			AndroidJavaObject localeDefault = localeClass.CallStatic<AndroidJavaObject>("getDefault");
			string language = localeDefault.Call<string>("getLanguage");
			string country = localeDefault.Call<string>("getCountry");

			// Language and country are joined with "_", so "en" and "GB" give "en_GB", which
			// GetGameLocale turns into "en_gb".
			return GetGameLocale(language + "_" + country);
		} catch (System.Exception)
		{
			return GetUnitySystemLanguage();
		}
	}

	public void SetLanguage(string aLangCode) {
		m_Language = GetLangCodeFromConfigFile (aLangCode);
		UpdateLanguageAsset ();
	}

	/// <summary>
	/// Maps a config code such as "fr-be" or "fr-fr" to the asset suffix "fr". English keeps its
	/// country, and any code not listed falls back to "en_us".
	/// </summary>
	private string GetLangCodeFromConfigFile(string aLangCode){
		switch (aLangCode) {
		case "en-us":
			return "en_us";
		case "en-gb":
			return "en_gb";
		case "de-de":
			return "de";
		case "es-es":
			return "es";
		case "es-ar":
			return "es";
		case "nl-be":
			return "nl";
		case "nl-nl":
			return "nl";
		case "ko-kr":
			return "ko";
		case "fr-be":
			return "fr";
		case "fr-fr":
			return "fr";
		case "da-dk":
			return "da";
		case "fi-fi":
			return "fi";
		case "sv-se":
			return "sv";
		case "nb-no":
			return "nb";
		case "zh-cn":
			return "zh_cn";
		case "cs-cz":
			return "cs";
		case "hu-hu":
			return "hu";
		case "it-it":
			return "it";
		case "pl-pl":
			return "pl";
		case "ru-ru":
			return "ru";
		default: 
			return "en_us";
		}
	}

	/// <summary>
	/// Uses the same suffixes as the config mapping, picked from the engine's language enum;
	/// unlisted languages give "en_us".
	/// </summary>
	private string GetUnitySystemLanguage(){
		switch (Application.systemLanguage) {
		case SystemLanguage.English:
			return "en_us";
		case SystemLanguage.German:
			return "de";
		case SystemLanguage.Spanish:
			return "es";
		case SystemLanguage.Dutch:
			return "nl";
		case SystemLanguage.Korean:
			return "ko";
		case SystemLanguage.French:
			return "fr";
		case SystemLanguage.Danish:
			return "da";
		case SystemLanguage.Finnish:
			return "fi";
		case SystemLanguage.Swedish:
			return "sv";
		case SystemLanguage.Norwegian:
			return "nb";
		case SystemLanguage.Chinese:
			return "zh_cn";
		case SystemLanguage.Czech:
			return "cs";
		case SystemLanguage.Hungarian:
			return "hu";
		case SystemLanguage.Italian:
			return "it";
		case SystemLanguage.Polish:
			return "pl";
		case SystemLanguage.Russian:
			return "ru";
		default: 
			return "en_us";
		}
	}

	/**
		Convert the Android locale (ex. en-EN) to the game locale ( en-US)
	**/
	public string GetGameLocale(string aDeviceLocale)
	{
		// Separators and case are normalised first, so "en-GB" and "en_gb" are handled alike.
		aDeviceLocale = aDeviceLocale.Replace("-", "_");
		aDeviceLocale = aDeviceLocale.ToLower();
		string[] lLocaleParts = aDeviceLocale.Split(new string[] { "_" }, System.StringSplitOptions.None);
		string lLanguage = lLocaleParts[0];
		string lCountry = string.Empty;

		if (lLocaleParts.Length > 1)
			lCountry = lLocaleParts[1];

		//If we have language with country code (ex. English - US)
		if(lLanguage == "en" || lLanguage == "zh")
		{
			// Only English and Chinese keep a country. For example, "en_au" becomes the default
			// "en_us", "zh_hant" becomes "zh_tw", and other Chinese variants become "zh_cn".
			if((lLanguage == "en" && (lCountry == "us" || lCountry == "gb"))
			   || (lLanguage == "zh" && (lCountry == "cn" || lCountry == "tw")))
			{
				return lLanguage + "_" + lCountry;
			}
			else 
			{
				if(lLanguage == "en")
					return "en_us"; //Defaut english
				else if(lLanguage == "zh")
				{
					if(lCountry == "hant")
						return "zh_tw";
					else
						return "zh_cn";
				}
			}
		}
		//If we do not have country code
		else {
			// Other languages drop the country, so "fr_ca" gives "fr". A language outside this
			// list, such as "pt", logs an error and falls back to "en_us".
			if(lLanguage == "cs" || lLanguage == "da" || lLanguage == "de" || lLanguage == "es" || lLanguage == "fi" || lLanguage == "fr" 
			   || lLanguage == "hu" || lLanguage == "it" || lLanguage == "ko" || lLanguage == "nb" || lLanguage == "nl" 
			   || lLanguage == "pl" || lLanguage == "ru" || lLanguage == "sv"){

				return lLanguage;
			}
		}

		Debug.LogError("Language not supported (" + lLanguage + "_" + lCountry + ")");

		return "en_us";
	}

	/// <summary>
	/// An unknown id comes back unchanged, so a missing entry yields its key instead of failing.
	/// </summary>
	public string GetString(string aId)
	{
		if(m_Localization != null && m_Localization.ContainsKey(aId))
			return m_Localization[aId];
		
		return aId;
	}
}
