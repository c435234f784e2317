/*
 * Settings, audio and analytics are checked against a simulated engine. Settings cover volume
 * changes, link buttons, the terms screen, saving on close, and going back to the pause menu or
 * not. Audio covers whether music and sounds play before and after the banks load. Analytics
 * covers the parameters of the level-complete, endless, customization and page-view events
 * recorded by the analytics stub. Another test checks that only one analytics listener survives a
 * level load. The analytics tests share PlayLevel, which fakes a timed level with fixed counters.
 */
using System.Collections.Generic;
using System.IO;
using FrimaEngine;
using UnityEngine;
using Xunit;

public class SettingsAudioAnalyticsTests : GameTest
{
	static readonly RData s_Setting = GameEnums.SCREEN.SETTING.ToRData();
	static readonly RData s_Pause = GameEnums.SCREEN.PAUSE.ToRData();

	/// <summary>The settings prefab: the page with its two sliders; the inspector's slider callbacks are wired on the shown copy.</summary>
	private static void AddSettingPrefab()
	{
		GameObject lRoot = new GameObject("SettingPage");
		SettingPage lPage = lRoot.AddComponent<SettingPage>();
		lPage.m_SettingScreen = s_Setting;
		lPage.m_SoundSlider = new GameObject("Sound").AddComponent<UISlider>();
		lPage.m_MusicSlider = new GameObject("Music").AddComponent<UISlider>();
		lPage.m_SoundSlider.transform.parent = lRoot.transform;
		lPage.m_MusicSlider.transform.parent = lRoot.transform;
		// Registered at the path the screen manager loads the settings screen from, so showing the
		// screen creates a copy of this object.
		EngineHost.AddAsset("Screens/SettingPage", lRoot);
	}

	private static SettingPage ShownSettingPage()
	{
		SettingPage lPage = (SettingPage)ScreenManager.Instance.GetScreen(s_Setting);
		// The sliders are wired on the shown copy, since the test prefab carries no inspector
		// wiring.
		lPage.m_SoundSlider.onChange.Add(new EventDelegate(lPage.OnSoundVolumeChange));
		lPage.m_MusicSlider.onChange.Add(new EventDelegate(lPage.OnMusicVolumeChange));
		return lPage;
	}

	[Fact]
	public void SettingsStoreVolumesOpenLinksAndReturnToPause()
	{
		// The locale is reflected in the opened links as the lowercase "es-es".
		EngineHost.DeviceLocale = "es-ES";
		LaunchManagers();
		AddSettingPrefab();
		GameObject lTermsPrefab = new GameObject("TermsOfUse");
		lTermsPrefab.AddComponent<TermsOfUse>();
		EngineHost.AddAsset("Screens/TermsOfUse", lTermsPrefab);
		ScreenManager.Instance.ShowScreen(s_Pause);
		GameObject lPauseObject = new GameObject("PauseMenu");
		// The pause menu object is inactive so that only OnSettingClicked runs and none of its
		// start-up code does.
		lPauseObject.SetActive(false);
		lPauseObject.AddComponent<PauseMenu>().OnSettingClicked();
		SettingPage lPage = ShownSettingPage();
		EngineHost.Step();

		lPage.OnSoundVolumeMinusPressed();
		// A music slider at 0 is stored as 0.01, per the asserts below.
		lPage.m_MusicSlider.value = 0f;
		// Between them, the three buttons open the two links and the terms screen, which is closed
		// again before the third press.
		lPage.OnButton1Click();
		lPage.OnButton2Click();
		RData lTerms = GameEnums.SCREEN.TERMS_OF_USE.ToRData();
		Assert.True(ScreenManager.Instance.ContainsScreen(lTerms));
		((TermsOfUse)ScreenManager.Instance.GetScreen(lTerms)).OnCloseCliqued();
		lPage.OnButton3Click();
		string lSave = ProfileManager.InstanceQuick.GetFilePath("PlayerProfile");
		// The save file is deleted so that its reappearance proves closing the settings wrote the
		// profile.
		File.Delete(lSave);
		lPage.OnCloseClick();
		EngineHost.Step();

		// One minus step takes the sound volume from 1 to 0.95.
		Assert.Equal(0.95f, AudioController.GetCategoryVolume("SON"), 3);
		Assert.Equal(0.01f, AudioController.GetCategoryVolume("MUSIC"));
		Assert.Equal(0.01f, PlayerProfileManager.Instance.GetMusicVolume());
		Assert.EndsWith("/es-es/go/7/cookie", EngineHost.OpenedUrls[0]);
		Assert.EndsWith("/es-es/go/7/privacy", EngineHost.OpenedUrls[1]);
		Assert.False(ScreenManager.Instance.ContainsScreen(lTerms));
		Assert.True(File.Exists(lSave));
		// Closed from the pause flow, the settings page hands back to the pause screen.
		Assert.True(ScreenManager.Instance.ContainsScreen(s_Pause));
		Assert.False(ScreenManager.Instance.ContainsScreen(s_Setting));
		Assert.Null(ApplicationManager.Instance.m_LastUIRData);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void SettingsOpenedFromTheMapCloseWithoutThePauseMenu()
	{
		LaunchManagers();
		AddSettingPrefab();
		ScreenManager.Instance.ShowScreen(s_Setting);
		SettingPage lPage = ShownSettingPage();
		EngineHost.Step();

		lPage.OnCloseClick();
		EngineHost.Step();

		Assert.False(ScreenManager.Instance.ContainsScreen(s_Pause));
		Assert.False(ScreenManager.Instance.ContainsScreen(s_Setting));
	}

	[Fact]
	public void MusicAndSoundsPlayOnceTheBanksAreLoaded()
	{
		CustomAudioManager lAudio = CustomAudioManager.Instance;
		// Before the first frame loads the banks, sounds return null and music does not start.
		Assert.Null(lAudio.PlaySFX("hit"));
		lAudio.PlayMusic("menu_music");
		Assert.Null(AudioController.CurrentMusic);

		EngineHost.Step();
		lAudio.PlayMusic("menu_music");
		Assert.Equal("menu_music", AudioController.CurrentMusic.audioID);
		ApplicationManager.Instance.m_IsInGame = true;
		// In game, a request for "menu_music" plays "level_music" instead.
		lAudio.PlayMusic("menu_music");
		AudioObject lHit = lAudio.PlaySFX("hit");

		// Music bank first, then SFX.
		Assert.Equal(new[] { "AudioControllerMusic", "AudioControllerSFX" }, AudioManager.Instance.LoadedBanks);
		Assert.Equal("level_music", AudioController.CurrentMusic.audioID);
		Assert.Equal("hit", lHit.audioID);
		Assert.Contains(lHit, AudioController.Playing);
	}

	/// <summary>A level of 119.6 s (which once read "01:60") with one KO, one screenshot, best combo 7 and score 123456.</summary>
	private static AnalycticManager PlayLevel()
	{
		LaunchManagers();
		GameObject lPlayer = new GameObject("Player");
		// Inactive, so the controller is only registered with the enemy manager and none of its
		// own start-up code runs.
		lPlayer.SetActive(false);
		EnemyManager.SetCurrentPlayer(lPlayer.AddComponent<PlayerController>());
		PlayerProfileManager.Instance.m_BestCombo = 7;
		PlayerProfileManager.Instance.m_HighScore = 123456;
		AnalycticManager lAnalytics = AnalycticManager.Instance;
		lAnalytics.SetLevelTimeStart();
		// Two frames of 59.8 s each give 119.6 s of level time.
		EngineHost.FrameDelta = 59.8f;
		EngineHost.Step(2);
		lAnalytics.IncrementNbTimeKO();
		lAnalytics.IncrementNbScreenShotTaken();
		return lAnalytics;
	}

	private static Dictionary<string, string> Event(string aId)
	{
		// The last event with this id, so a second send is read instead of the first.
		return FlurryAnalytics.Instance().Events.FindLast(aEvent => aEvent.id == aId).parameters;
	}

	[Fact]
	public void LevelCompleteSendsStatsAndBehaviourThenResetsCounters()
	{
		AnalycticManager lAnalytics = PlayLevel();
		lAnalytics.SetLevelEndCondition("Completed");
		lAnalytics.SetIsFirstTime(true);

		lAnalytics.SendLevelCompleteEvent(3, GameEnums.HEROES.KOPAKA_ICE, GameEnums.ELEMENTS.ICE);
		Dictionary<string, string> lStats = Event("LEVEL_3_COMPLETE");
		Dictionary<string, string> lBehavior = Event("LEVEL_3_COMPLETE_BEHAVIOR");

		// The score of 123456 is reported as "100000", and the level time is expected to read
		// "01:50".
		Assert.Equal(new[] { "7", "7", "100000", "1", "01:50" }, new[] { lStats["Max Combo"], lStats["Average Combo"], lStats["Score"], lStats["Number of time KO"], lStats["Time taken"] });
		Assert.Equal(new[] { "Kopaka", "Ice", "1", PlayerProfileManager.Instance.GetAmountOfUnlockedPiece().ToString(), "Yes", "Completed" },
			new[] { lBehavior["Hero Name"], lBehavior["Region Name"], lBehavior["Number of screenshot taken"], lBehavior["Number of customization piece owned"], lBehavior["Is first time"], lBehavior["End Condition"] });

		lAnalytics.SendLevelCompleteEvent(3, GameEnums.HEROES.KOPAKA_ICE, GameEnums.ELEMENTS.ICE);
		// After sending, the KO and screenshot counters, the first-time flag and the end condition
		// are reset, so a second send reports zeros, "No" and "Undefined".
		Assert.Equal(new[] { "0", "0", "No", "Undefined" }, new[] { Event("LEVEL_3_COMPLETE")["Number of time KO"], Event("LEVEL_3_COMPLETE_BEHAVIOR")["Number of screenshot taken"], Event("LEVEL_3_COMPLETE_BEHAVIOR")["Is first time"], Event("LEVEL_3_COMPLETE_BEHAVIOR")["End Condition"] });
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void EndlessAndCustomizationEventsCarryTheirCounts()
	{
		AnalycticManager lAnalytics = PlayLevel();
		lAnalytics.IncrementNbEnemyDestroyed();

		// The special fire hero is reported as "Tahu Exclusive".
		lAnalytics.SendLevelEndlessCompleteEvent(7, GameEnums.HEROES.TAHU_FIRE_SPECIAL, GameEnums.ELEMENTS.RUINED_CITY);
		lAnalytics.SendCustomizationEvent(4);

		Dictionary<string, string> lEndless = Event("LEVEL_ENDLESS_COMPLETE");
		Assert.Equal(new[] { "Tahu Exclusive", "Ruined City", "1", "1", "01:50" },
			new[] { lEndless["Hero Name"], lEndless["Region Name"], lEndless["Number of enemy destroyed"], lEndless["Number of screenshot taken"], lEndless["Time taken"] });
		Assert.Equal("4", Event("CUSTOMIZATION")["Number of customization piece not original"]);
	}

	[Theory]
	[InlineData(GameEnums.ELEMENTS.STONE, "PageView_MapDetailStone")]
	[InlineData(GameEnums.ELEMENTS.WATER, "PageView_MapDetailWater")]
	public void MapDetailPageViewsNameTheirRegion(GameEnums.ELEMENTS aRegion, string aPageView)
	{
		GameObject lView = new GameObject("MapDetail");
		// Inactive, so Awake does not run and only the reflected page-view call records an event,
		// making it event 0.
		lView.SetActive(false);
		MapDetailViewGeneric lDetail = lView.AddComponent<MapDetailViewGeneric>();
		lDetail.m_RegionElementId = aRegion;

		// The page view Awake sends last, after the level buttons a full map screen needs.
		typeof(MapDetailViewGeneric).GetMethod("SendFlurryAnalyctic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(lDetail, null);

		Assert.Equal(aPageView, FlurryAnalytics.Instance().Events[0].id);
	}

	[Fact]
	public void OneAnalyticsListenerIsKeptAcrossLevels()
	{
		GameObject lFirst = new GameObject("Flurry");
		lFirst.AddComponent<FlurryAnalyticsListener>();
		GameObject lSecond = new GameObject("Flurry");
		lSecond.AddComponent<FlurryAnalyticsListener>();
		// An empty scene for Application.LoadLevel to load.
		EngineHost.AddScene("Next", () => { });

		Application.LoadLevel("Next");
		EngineHost.Step();

		Assert.True(lFirst != null);
		// The listener created second is destroyed, and the first is kept across the load.
		Assert.True(lSecond == null);
	}
}
