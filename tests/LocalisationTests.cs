/*
 * Checks how LocalizationManager picks a language code from the device locale or a web config
 * file, loads that language's strings and falls back to English. Tests set
 * EngineHost.DeviceLocale, and for the web player a page URL pointing at a config file, before the
 * manager is first used. They then read m_Language and GetString results. The last test covers
 * glyph sprites that follow the current hero and labels that show the text for their key, using
 * two helpers that build the children those components need.
 */
using System.IO;
using FrimaEngine;
using UnityEngine;
using Xunit;

public class LocalisationTests : GameTest
{
	[Theory]
	[InlineData("fr-FR", "fr", "Tahu, maître du feu", 0)]
	[InlineData("zh_TW", "zh_tw", "塔胡，火之大師", 0)]
	[InlineData("pt-BR", "en_us", "Tahu, Master of Fire", 1)]
	public void DeviceLocalePicksTheLanguageFile(string aLocale, string aCode, string aFireTitle, int aErrors)
	{
		// An unsupported locale such as pt-BR falls back to en_us and records exactly one error. A
		// missing key comes back as the key itself.
		EngineHost.DeviceLocale = aLocale;
		LaunchManagers();

		LocalizationManager lLoc = LocalizationManager.Instance;
		Assert.Equal(aCode, lLoc.m_Language);
		Assert.Equal(aFireTitle, lLoc.GetString("title_fire"));
		Assert.Equal("no_such_key", lLoc.GetString("no_such_key"));
		Assert.Equal(aErrors, EngineHost.Errors.Count);
	}

	[Fact]
	public void EveryCodeTheDeviceCanGiveHasAFileWithEveryKey()
	{
		// Every key in the English file must resolve in each locale's file, because GetString
		// returning the key unchanged means the key is missing.
		string[] lLines = File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "Resources/Loc/loc_en_us.txt"));
		string[] lLocales = { "en-US", "en-GB", "zh-CN", "zh-TW", "cs", "da", "de", "es", "fi", "fr", "hu", "it", "ko", "nb", "nl", "pl", "ru", "sv" };
		foreach (string lLocale in lLocales)
		{
			// Resets between locales so the manager is created again and reads the new device
			// locale.
			EngineHost.Reset();
			EngineHost.DeviceLocale = lLocale;
			LocalizationManager lLoc = LocalizationManager.Instance;
			// The expected code is the locale in lower case with '-' turned into '_', so en-GB
			// gives en_gb and zh-TW gives zh_tw.
			Assert.Equal(lLocale.ToLower().Replace('-', '_'), lLoc.m_Language);
			foreach (string lLine in lLines)
			{
				string lKey = lLine.Split(';')[0];
				Assert.NotEqual(lKey, lLoc.GetString(lKey));
			}
		}
	}

	[Theory]
	[InlineData("en_CN", "en_us")]
	[InlineData("zh-US", "zh_cn")]
	[InlineData("zh_Hant_HK", "zh_tw")]
	[InlineData("de-AT", "de")]
	public void DeviceLocalesMapToShippedCodes(string aLocale, string aCode)
	{
		// Region and script choose the code: en_CN gives en_us, zh-US gives zh_cn, zh_Hant_HK
		// gives zh_tw and de-AT gives de.
		Assert.Equal(aCode, LocalizationManager.Instance.GetGameLocale(aLocale));
	}

	[Theory]
	[InlineData("fr-be", "Tahu, maître du feu")]
	[InlineData("xx-yy", "Tahu, Master of Fire")]
	public void ConfigCodesMapToLanguages(string aConfigCode, string aFireTitle)
	{
		EngineHost.DeviceLocale = "de-DE";
		// A config code that maps to a known language overrides the device, so fr-be gives French.
		// An unknown code gives English rather than the device's German.
		LocalizationManager.Instance.SetLanguage(aConfigCode);

		Assert.Equal(aFireTitle, LocalizationManager.Instance.GetString("title_fire"));
	}

	[Theory]
	[InlineData("<config><language>fr-fr</language></config>", "en-US", "fr", "Félicitations !")]
	[InlineData(null, "en-US", "en_us", "Congratulations!")]
	[InlineData(null, "fr-FR", "fr", "Félicitations !")]
	[InlineData("<config><language>fr-fr</language>", "de-DE", "de", "Herzlichen Glückwunsch!")]
	[InlineData("<config><lang>fr-fr</lang></config>", "en-US", "en_us", "Congratulations!")]
	public void WebPlayerSetsTheConfigLanguageBeforeTheFirstScreen(string aConfig, string aLocale, string aCode, string aTitle)
	{
		// The config file goes into the save folder, and its file URI is passed as the page URL's
		// config parameter.
		string lXml = Path.Combine(EngineHost.SaveFolder, "config.xml");
		if (aConfig != null)
		{
			File.WriteAllText(lXml, aConfig);
		}
		EngineHost.DeviceLocale = aLocale;
		EngineHost.PageUrl = "http://example.org/game.html?v=2&config=" + new System.Uri(lXml).AbsoluteUri;
		GameObject lTitle = new GameObject("TitleScreen");
		lTitle.AddComponent<UIScreen>();
		Child(lTitle, "Label").AddComponent<LocalizedLabel>().m_Text_ID = "firstend_title";
		EngineHost.AddAsset("Screens/TitleScreen", lTitle);
		// The title screen is queued as the first screen, so its label text shows which language
		// was active when it first appeared.
		new GameObject("ApplicationManager").AddComponent<ApplicationManager>().m_SceneToLoad.Add(GameEnums.SCREEN.TITLE_SCREEN.ToRData());
		new GameObject("Starter").AddComponent<Starter>();

		// Rows: a valid config overrides the device locale; with no file the device locale is
		// used; malformed XML falls back to the device locale; and a file without a language
		// element leaves the device's en_us.
		EngineHost.Step(4);

		Assert.Equal(aCode, LocalizationManager.Instance.m_Language);
		UIScreen lShown = ScreenManager.Instance.GetScreen(GameEnums.SCREEN.TITLE_SCREEN.ToRData());
		Assert.Equal(aTitle, lShown.gameObject.GetComponentInChildren<UILabel>().text);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void GlyphsFollowTheCurrentHeroAndLabelsShowTheirKey()
	{
		EngineHost.DeviceLocale = "en-US";
		LaunchManagers();
		PlayerProfileManager.Instance.SetCurrentHero(GameEnums.HEROES.KOPAKA_ICE_SPECIAL);
		GameObject lPanel = new GameObject("Panel");
		lPanel.SetActive(false);
		// Each localiser takes the short name Glyph and appends the element or hero.
		// KOPAKA_ICE_SPECIAL gives Glyph_Ice_UI and Glyph_Kopaka_UI, and with specials allowed it
		// gives Glyph_Kopaka_Exclusive_UI.
		UISprite lByElement = Glyph(Child(lPanel, "Element").AddComponent<GlyphsLocaliserByElement>());
		UISprite lByHero = Glyph(Child(lPanel, "Hero").AddComponent<GlyphsLocaliserByHero>());
		GlyphsLocaliserByHero lSpecial = Child(lPanel, "Special").AddComponent<GlyphsLocaliserByHero>();
		lSpecial.m_UseSpecialIFavailable = true;
		UISprite lBySpecial = Glyph(lSpecial);
		LocalizedLabel lLabel = Child(lPanel, "Label").AddComponent<LocalizedLabel>();
		lLabel.m_Text_ID = "campaign_title";

		lPanel.SetActive(true);
		EngineHost.Step();

		Assert.Equal(new[] { "Glyph_Ice_UI", "Glyph_Kopaka_UI", "Glyph_Kopaka_Exclusive_UI" }, new[] { lByElement.spriteName, lByHero.spriteName, lBySpecial.spriteName });
		Assert.Equal("Boss defeated!", lLabel.GetComponent<UILabel>().text);

		// Gali has no special glyph, so after LOCALIZED_CHANGED the special localiser falls back
		// to the plain hero glyph.
		PlayerProfileManager.Instance.SetCurrentHero(GameEnums.HEROES.GALI_WATER);
		Messenger.Broadcast(EventConstants.LOCALIZED_CHANGED);

		Assert.Equal(new[] { "Glyph_Water_UI", "Glyph_Gali_UI", "Glyph_Gali_UI" }, new[] { lByElement.spriteName, lByHero.spriteName, lBySpecial.spriteName });
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>A child carrying the sprite and label a localiser prefab holds.</summary>
	private static GameObject Child(GameObject aParent, string aName)
	{
		GameObject lChild = new GameObject(aName);
		lChild.transform.parent = aParent.transform;
		lChild.AddComponent<UISprite>();
		lChild.AddComponent<UILabel>();
		return lChild;
	}

	private static UISprite Glyph(MonoBehaviour aLocaliser)
	{
		// Sets m_ShortSpriteName by reflection, so one helper serves both localiser types, which
		// each expose a public field of that name.
		aLocaliser.GetType().GetField("m_ShortSpriteName").SetValue(aLocaliser, "Glyph");
		return aLocaliser.GetComponent<UISprite>();
	}
}
