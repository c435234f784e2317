/*
 * Drives level loading, screen hiding and time-scale control through a simulated engine host, then
 * checks scene names, shown screens, the global time scale and recorded errors. Each test
 * registers assets or scenes with EngineHost, makes one call, and advances frames with Step or
 * StepSeconds before asserting, so only effects that land within those frames are seen. The last
 * two tests check that TimeScaleManager holds the scale by setter priority and that
 * BulletTimeController eases it over real time.
 */
using System;
using FrimaEngine;
using UnityEngine;
using Xunit;
using E = GameEnums.ELEMENTS;
using T = GameEnums.TIME_SCALE_SETTER;

public class LevelNavigationTests : GameTest
{
	[Fact]
	public void AStandaloneStarterPlaysTheLoadedLevelOnceWithTheSavedHero()
	{
		// The starter's RData below names this same folder and asset, so its prefab reference
		// resolves to this registered object.
		EngineHost.AddAsset("Prefabs/ApplicationManager", new GameObject("AM").AddComponent<ApplicationManager>().gameObject);
		int lBuilds = 0;
		// The builder counts how often Fire02 is built. The starter is created inactive so its
		// prefab reference is set before its component wakes on SetActive(true).
		EngineHost.AddScene("Fire02", () =>
		{
			lBuilds++;
			GameObject lObject = new GameObject("StandaloneStarter");
			lObject.SetActive(false);
			lObject.AddComponent<StandaloneStarter>().m_ApplicationManagerPrefab = new RData("Prefabs", "ApplicationManager", typeof(GameObject));
			lObject.SetActive(true);
		});
		Application.LoadLevel("Fire02");

		EngineHost.Step(8);

		// Two builds within eight frames, with the starter flag set, means the starter replays the
		// level once rather than reloading it again and again.
		Assert.Equal(2, lBuilds);
		Assert.True(ApplicationManager.StarterDone);
		Assert.NotNull(GameObject.Find("ApplicationManager").GetComponent<ApplicationManager>());
		Assert.True(ScreenManager.Instance.ContainsScreen(GameEnums.SCREEN.LOADING_GENERIC.ToRData()));
		Assert.Equal("Tahu", PlayerProfileManager.Instance.GetCurrentHeroRData().name);
		Assert.Equal("Protector_Fire", PlayerProfileManager.Instance.GetCurrentProtectorRData().name);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void PlayingALevelLoadsItsSceneBehindTheLoadingScreenAndThenTheNextOnes()
	{
		LaunchManagers();
		int lSelected = 0;
		Messenger.AddListener(EventConstants.LEVEL_SELECTED, () => lSelected++);
		// Pausing first lets the test show that starting a level puts the time scale back to 1.
		TimeScaleManager.Instance.SetTimeScale(0f, T.PAUSE_MENU);

		// Element WATER with id 3 resolves to scene Water03. PlayNextLevel then walks to Water04
		// and, after that, to WaterEndless.
		LegoScreenManager.Instance.PlayLevel(E.WATER, 3);
		EngineHost.Step();

		Assert.Equal("Water03", Application.loadedLevelName);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1, lSelected);
		Assert.True(ScreenManager.Instance.ContainsScreen(GameEnums.SCREEN.LOADING_GENERIC.ToRData()));
		Assert.True(ScreenManager.Instance.ContainsScreen(GameEnums.SCREEN.HUD.ToRData()));
		Assert.True(ApplicationManager.Instance.m_IsInGame);

		LegoScreenManager.Instance.PlayNextLevel();
		EngineHost.Step();
		Assert.Equal("Water04", Application.loadedLevelName);
		LegoScreenManager.Instance.PlayNextLevel();
		EngineHost.Step();
		Assert.Equal("WaterEndless", Application.loadedLevelName);
		// Three selections, one for each PlayLevel or PlayNextLevel call, so each start broadcasts
		// LEVEL_SELECTED exactly once.
		Assert.Equal(3, lSelected);
		Assert.Empty(EngineHost.Errors);
	}

	[Theory]
	[InlineData("endless", E.FIRE, 0, "FireEndless")]
	[InlineData("level", E.RUINED_CITY, 2, "RuinBridge")]
	[InlineData("replay", E.STONE, 1, "Stone01")]
	public void EachWayInNamesItsScene(string aWay, E aElement, int aId, string aScene)
	{
		LaunchManagers();
		PlayerProfileManager.Instance.m_CurrentMapElement = aElement;
		PlayerProfileManager.Instance.m_CurrentMapId = aId;
		// Picks the entry point from the data row. Replay takes no arguments and reads the element
		// and id set on the profile above, so STONE with id 1 gives Stone01. RUINED_CITY with id 2
		// maps to a named scene rather than an element-plus-number one.
		Action lPlay = aWay == "endless" ? () => LegoScreenManager.Instance.PlayEndless(aElement)
			: aWay == "level" ? () => LegoScreenManager.Instance.PlayLevel(aElement, aId)
			: LegoScreenManager.Instance.ReplayLevel;

		lPlay();
		EngineHost.Step();

		Assert.Equal(aScene, Application.loadedLevelName);
	}

	[Fact]
	public void HidingAScreenStopsItsInputFirstAndIgnoresScreensNotShown()
	{
		GameObject lPrefab = new GameObject("Pause");
		UIScreen lScreen = lPrefab.AddComponent<UIScreen>();
		lScreen.m_ScreenCameras.Add(new GameObject("PauseCamera").AddComponent<Camera>());
		lScreen.m_ScreenCameras[0].gameObject.AddComponent<UICamera>();
		EngineHost.AddAsset("Screens/PauseMenu", lPrefab);
		RData lPause = new RData("Screens", "PauseMenu", typeof(GameObject));
		ScreenManager.Instance.ShowScreen(lPause);
		// The camera is looked up on the shown instance before hiding, because the screen is no
		// longer held by the manager afterwards.
		UICamera lCamera = ScreenManager.Instance.GetScreen(lPause).m_ScreenCameras[0].GetComponent<UICamera>();

		// HUD was never shown here, so hiding it has to pass without errors. Hiding the pause
		// screen is expected to switch off its camera input as well as remove it.
		LegoScreenManager.Instance.HideScreen(GameEnums.SCREEN.HUD.ToRData());
		LegoScreenManager.Instance.HideScreen(lPause);
		EngineHost.Step();

		Assert.False(lCamera.AllowInputs);
		Assert.False(ScreenManager.Instance.ContainsScreen(lPause));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Each row sets a scale under one setter and then tries another. A lower-priority setter
	/// cannot replace a held 0, the same setter may replace its own value, and setting exactly 1
	/// frees the hold, so the next setter's value applies.
	/// </summary>
	[Theory]
	[InlineData(T.TUTORIAL, 0f, T.GAMEPLAY, 0.5f, 0f)]   // a lower setter is ignored
	[InlineData(T.GAMEPLAY, 0.5f, T.GAMEPLAY, 0.3f, 0.3f)] // the same one may change it
	[InlineData(T.TUTORIAL, 1f, T.GAMEPLAY, 0.5f, 0.5f)] // exactly 1 releases the hold
	public void TheTimeScaleIsHeldByPriorityUntilSetBackToOne(T aFirst, float aFirstScale, T aSecond, float aSecondScale, float aExpected)
	{
		TimeScaleManager.Instance.SetTimeScale(aFirstScale, aFirst);
		TimeScaleManager.Instance.SetTimeScale(aSecondScale, aSecond);

		Assert.Equal(aExpected, Time.timeScale);
	}

	[Fact]
	public void BulletTimeEasesTheScaleOverRealTimeAndEndsOnTheTarget()
	{
		BulletTimeController lBulletTime = new GameObject("Hero").AddComponent<BulletTimeController>();

		// Eases from 1 toward 0.2 over one second. At 0.5 s the scale should be near 0.6, the
		// midpoint of 1 and 0.2, and after 1.1 s in total it must sit exactly on 0.2.
		lBulletTime.SetTimeScale(0.2f, 1f);
		EngineHost.StepSeconds(0.5f);
		Assert.InRange(Time.timeScale, 0.55f, 0.65f);
		EngineHost.StepSeconds(0.6f);
		Assert.Equal(0.2f, Time.timeScale);

		// A zero duration applies the target by the next frame.
		lBulletTime.SetTimeScale(1f, 0f);
		EngineHost.Step();
		Assert.Equal(1f, Time.timeScale);
	}
}
