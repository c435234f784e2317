/*
 * Exercises the in-level screens (HUD, pause menu, result screen and tutorial) by building fake
 * screen prefabs from their widget fields, showing them through ScreenManager and broadcasting
 * gameplay events over Messenger. Profile launches the managers and sets the current map, and
 * every test here calls it first. LevelScene adds the main camera and current player, and Prefab
 * or Show registers and opens a screen. Assertions then read widget state, the global time scale,
 * the loaded scene, saved profile data and logged analytics events.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FrimaEngine;
using UnityEngine;
using Xunit;

public class LevelScreensTests : GameTest
{
	// What a screen prefab holds: the script, one child per widget field (named after it), a camera with its UICamera.
	static T Prefab<T>(GameEnums.SCREEN aScreen) where T : UIScreen
	{
		// The root stays inactive while its fields are wired, so the screen component does not
		// wake half built.
		GameObject lRoot = new GameObject(aScreen.ToString());
		lRoot.SetActive(false);
		T lScreen = lRoot.AddComponent<T>();
		// Only fields declared on T itself are wired. Inherited UIScreen fields such as
		// m_ScreenCameras are not touched here, so the camera is added by hand below.
		foreach (FieldInfo lField in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			bool lIsObject = lField.FieldType == typeof(GameObject);
			if (lIsObject || typeof(Component).IsAssignableFrom(lField.FieldType))
			{
				GameObject lChild = new GameObject(lField.Name);
				lChild.transform.parent = lRoot.transform;
				// A GameObject field gets a child carrying a UIButton, so code that asks it for a
				// button finds one. A component field gets a child with exactly that component
				// type.
				Component lWidget = lChild.AddComponent(lIsObject ? typeof(UIButton) : lField.FieldType);
				lField.SetValue(lScreen, lIsObject ? lChild : (object)lWidget);
			}
		}
		GameObject lCamera = new GameObject("Camera");
		lCamera.transform.parent = lRoot.transform;
		lScreen.m_ScreenCameras.Add(lCamera.AddComponent<Camera>());
		lCamera.AddComponent<UICamera>();
		// Registered under the screen's RData name, so ShowScreen on the same enum value finds
		// this prefab.
		EngineHost.AddAsset("Screens/" + aScreen.ToRData().name, lRoot);
		return lScreen;
	}

	/// <summary>
	/// aPrefab can change the prefab before it is shown. The result is whatever the manager holds
	/// for that screen one frame after ShowScreen.
	/// </summary>
	static T Show<T>(GameEnums.SCREEN aScreen, System.Action<T> aPrefab = null) where T : UIScreen
	{
		T lPrefab = Prefab<T>(aScreen);
		aPrefab?.Invoke(lPrefab);
		ScreenManager.Instance.ShowScreen(aScreen.ToRData());
		EngineHost.Step();
		return (T)ScreenManager.Instance.GetScreen(aScreen.ToRData());
	}

	static bool Shown(GameEnums.SCREEN aScreen)
	{
		return ScreenManager.Instance.ContainsScreen(aScreen.ToRData());
	}

	// The level's main camera with its GameCamera, and the hero the analytics read.
	static GameCamera LevelScene()
	{
		// Kept inactive while the dummy cameras are assigned, so both are in place when GameCamera
		// wakes on activation.
		GameObject lObject = new GameObject("Main Camera");
		lObject.SetActive(false);
		lObject.tag = "MainCamera";
		lObject.AddComponent<Camera>();
		GameCamera lCamera = lObject.AddComponent<GameCamera>();
		lCamera.m_CloseUpDummy = new GameObject("CloseUp").AddComponent<Camera>();
		lCamera.m_GameplayDummy = new GameObject("Gameplay").AddComponent<Camera>();
		lObject.SetActive(true);
		EnemyManager.SetCurrentPlayer(new GameObject("Hero").AddComponent<PlayerController>());
		return lCamera;
	}

	static PlayerProfileManager Profile(GameEnums.ELEMENTS aElement, int aLevel)
	{
		LaunchManagers();
		PlayerProfileManager lProfile = PlayerProfileManager.Instance;
		lProfile.m_CurrentMapElement = aElement;
		lProfile.m_CurrentMapId = aLevel;
		return lProfile;
	}

	static Dictionary<string, string> Event(string aId)
	{
		// Takes the latest event with that id, so a repeated event reports its most recent
		// parameters. LINQ's Last throws if no such event was logged.
		return FlurryAnalytics.Instance().Events.Last(aEvent => aEvent.id == aId).parameters;
	}

	[Fact]
	public void HudShowsGaugesMasksScoreComboAndOverlaysAndPauses()
	{
		// Fire level 4, with levels 1 to 3 unlocked and both ability tutorials done, so the HUD is
		// expected to show the protector and signature controls. HudLeavesLockedAbilitiesOut
		// checks the locked case.
		PlayerProfileManager lProfile = Profile(GameEnums.ELEMENTS.FIRE, 4);
		for (int i = 1; i <= 3; i++)
		{
			lProfile.UnlockLevel(GameEnums.ELEMENTS.FIRE, i);
		}
		lProfile.SetTutorialPartDone(GameEnums.TUTORIAL.PROTECTOR);
		lProfile.SetTutorialPartDone(GameEnums.TUTORIAL.SIGNATURE_MOVE);
		GameCamera lCamera = LevelScene();
		HUDScreen lHud = Show<HUDScreen>(GameEnums.SCREEN.HUD);
		List<string> lClicks = new List<string>();
		Messenger.AddListener(EventConstants.UI_SIGNATURE_BTN_CLICK, () => lClicks.Add("signature"));
		Messenger.AddListener(EventConstants.UI_PROTECTOR_BTN_CLICK, () => lClicks.Add("protector"));

		Messenger.Broadcast(EventConstants.LEVEL_START);
		// A score of 1234567 is expected as "1 234 567", with thousands grouped by spaces.
		Messenger.Broadcast(EventConstants.SCORE_CHANGED, 1234567);
		Messenger.Broadcast(EventConstants.COMBO_COUNT_CHANGED, 7);
		// HP 1 shows only the first mask. The golden-mask energy of 0.05 is expected on the life
		// bar slider, drawn at half alpha.
		Messenger.Broadcast(EventConstants.HP_CHANGED, 1);
		// Combo 1.4 is expected to enable the first combo button, hide the second, leave 0.4 on
		// the cooldown slider and set the second tank to 0.25 alpha.
		Messenger.Broadcast(EventConstants.COMBO_CHANGED, 1.4f);
		// Full protector energy enables the protector button and brings its cooldown slider to 0.
		Messenger.Broadcast(EventConstants.PROTECTOR_ENERGY_CHANGED, 1f);
		Messenger.Broadcast(EventConstants.GOLDEN_MASK_ENERY, 0.05f);
		Messenger.Broadcast(EventConstants.ON_ENTER_KO);
		Messenger.Broadcast(EventConstants.ON_KO_SPASM);
		Messenger.Broadcast(EventConstants.BOSS_START);
		Messenger.Broadcast(EventConstants.BOSS_LORD_SKULL_SPIDER_HP_CHANGED, 0.25f);
		Messenger.Broadcast(EventConstants.SHOW_IN_LEVEL_LOADING_OVERLAY);
		EngineHost.Step();

		Assert.Equal("1 234 567", lHud.m_Points.text);
		Assert.Equal("x7", lHud.m_ComboLabel.text);
		Assert.True(lHud.m_ComboLabel.enabled);
		Assert.True(lHud.m_Mask1.gameObject.activeSelf && !lHud.m_Mask2.gameObject.activeSelf && !lHud.m_Mask3.gameObject.activeSelf);
		Assert.True(lHud.m_LifeBarProgressBar.activeSelf);
		Assert.Equal(0.05f, lHud.m_LifeBarSlider.value);
		Assert.Equal(0.5f, lHud.m_LifeBarSlider.alpha, 3);
		Assert.Equal(0.4f, lHud.m_ComboCooldownSlider.value, 3);
		Assert.True(lHud.m_ComboBtn1.GetComponent<UIButton>().isEnabled);
		Assert.False(lHud.m_ComboBtn2.activeSelf);
		Assert.Equal(0.25f, lHud.m_Tank2.alpha);
		Assert.True(lHud.m_ProtectorButton.isEnabled);
		Assert.Equal(0f, lHud.m_ProtectorCooldownSlider.value);
		Assert.Equal(0.5f, lHud.m_KO_Overlay.alpha, 3);
		Assert.True(lHud.m_KO_Hud.activeSelf && lHud.m_BossHealth.activeSelf && lHud.m_InLevelLoadingOverlay.activeSelf);
		Assert.Equal(0.25f, lHud.m_UISliderBossHealth.value);
		// The HUD's own camera is expected to be handed to the GameCamera as its HUD camera.
		Assert.Same(lHud.m_ScreenCameras[0], lCamera.mHudCamera);
		List<float> lLights = new List<float>();
		// Samples the dimmer of the two blue lights over 60 frames. They are expected to pulse,
		// dipping to 0.5 or below and ending above 0.6.
		for (int i = 0; i < 60; i++)
		{
			EngineHost.Step();
			lLights.Add(System.Math.Min(lHud.m_ProtectorBlueLight.alpha, lHud.m_ComboBlueLight.alpha));
		}
		Assert.True(lHud.m_ProtectorBlueLight.gameObject.activeSelf && lHud.m_ComboBlueLight.gameObject.activeSelf);
		Assert.True(lLights.Min() <= 0.5f && lLights.Last() > 0.6f);

		// The second protector click comes after pause and is expected to be ignored, so only two
		// clicks are recorded. Pausing also sets time to 0, shows PAUSE and disables the HUD
		// camera.
		lHud.OnSigMoveClick();
		lHud.OnProtectorClick();
		lHud.OnPauseClick();
		lHud.OnProtectorClick();
		Assert.Equal(new[] { "signature", "protector" }, lClicks);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Shown(GameEnums.SCREEN.PAUSE));
		Assert.False(lHud.m_ScreenCameras[0].enabled);

		// GAME_RESUME by itself, with no frame step, restores time scale 1 and turns the HUD
		// camera back on.
		Messenger.Broadcast(EventConstants.GAME_RESUME);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(lHud.m_ScreenCameras[0].enabled);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void PauseScreenshotSavesTheCaptureThenMapAbandonsTheLevel()
	{
		Profile(GameEnums.ELEMENTS.ICE, 2);
		LevelScene();
		ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.HUD.ToRData());
		// Time is paused as it is when the pause menu opens over the HUD.
		TimeScaleManager.Instance.SetTimeScale(0f, GameEnums.TIME_SCALE_SETTER.PAUSE_MENU);
		PauseMenu lPause = Show<PauseMenu>(GameEnums.SCREEN.PAUSE);

		// A screenshot shows the white fade for one frame, writes one PNG into the save folder and
		// hides the pause camera. After 1.6 s the camera is back on and the camera button stays
		// disabled.
		lPause.OnCameraClicked();
		Assert.True(Shown(GameEnums.SCREEN.WHITE_FADE));
		EngineHost.Step();
		Assert.False(Shown(GameEnums.SCREEN.WHITE_FADE));
		Assert.False(lPause.m_ScreenCameras[0].enabled);
		Assert.Single(Directory.GetFiles(EngineHost.SaveFolder, "*.png"));
		EngineHost.StepSeconds(1.6f);
		Assert.False(lPause.m_CameraButton.isEnabled);
		Assert.True(lPause.m_ScreenCameras[0].enabled);

		// Map leaves the level. Two frames later time is back at 1, HUD and pause are gone, the
		// hero selector scene is loaded and it is set to open the ice map, matching the ICE
		// profile.
		lPause.OnMapClicked();
		EngineHost.Step(2);

		Assert.Equal(1f, Time.timeScale);
		Assert.False(Shown(GameEnums.SCREEN.PAUSE) || Shown(GameEnums.SCREEN.HUD));
		Assert.False(ApplicationManager.Instance.m_IsInGame);
		Assert.Equal("HeroSelector", Application.loadedLevelName);
		Assert.Equal(GameEnums.SCREEN.MAP_ICE.ToRData(), ApplicationManager.Instance.m_UIToShowInHeroSelector);
		// Level id 2 appears in the event name. The behaviour event marks the level abandoned and
		// counts the one screenshot taken above.
		Assert.Equal("Abandonned", Event("LEVEL_2_COMPLETE_BEHAVIOR")["End Condition"]);
		Assert.Equal("1", Event("LEVEL_2_COMPLETE_BEHAVIOR")["Number of screenshot taken"]);
		Assert.Contains(FlurryAnalytics.Instance().Events, aEvent => aEvent.id == "PageView_Pause");
		Assert.Empty(EngineHost.Errors);
	}

	[Theory]
	[InlineData("HowToPlay")]
	[InlineData("Setting")]
	[InlineData("Resume")]
	[InlineData("Replay")]
	[InlineData("HeroSelector")]
	public void PauseButtonsLeadWhereTheyShould(string aButton)
	{
		Profile(GameEnums.ELEMENTS.WATER, 3);
		LevelScene();
		TimeScaleManager.Instance.SetTimeScale(0f, GameEnums.TIME_SCALE_SETTER.PAUSE_MENU);
		PauseMenu lPause = Show<PauseMenu>(GameEnums.SCREEN.PAUSE);
		bool lResumed = false;
		Messenger.AddListener(EventConstants.GAME_RESUME, () => lResumed = true);

		// Each button is checked against every outcome. Only HowToPlay and Setting keep time at 0
		// and record PAUSE as the screen to go back to. Only Resume broadcasts GAME_RESUME. Replay
		// and HeroSelector load a scene and log the level-complete event.
		switch (aButton)
		{
		case "HowToPlay": lPause.OnHowToPlayClicked(); break;
		case "Setting": lPause.OnSettingClicked(); break;
		case "Resume": lPause.OnResumeClicked(); break;
		case "Replay": lPause.OnReplayLevelClicked(); break;
		case "HeroSelector": lPause.OnHeroSelectorClicked(); break;
		}
		EngineHost.Step(2);

		Assert.False(Shown(GameEnums.SCREEN.PAUSE));
		Assert.Equal(aButton == "HowToPlay", Shown(GameEnums.SCREEN.HOW_TO_PLAY));
		Assert.Equal(aButton == "Setting", Shown(GameEnums.SCREEN.SETTING));
		Assert.Equal(aButton == "HowToPlay" || aButton == "Setting", GameEnums.SCREEN.PAUSE.ToRData() == ApplicationManager.Instance.m_LastUIRData);
		Assert.Equal(aButton == "Resume", lResumed);
		Assert.Equal(aButton == "HowToPlay" || aButton == "Setting" ? 0f : 1f, Time.timeScale);
		// Scene names follow the WATER 3 profile: Replay reloads Water03, and an empty name means
		// no scene was loaded.
		Assert.Equal(aButton == "Replay" ? "Water03" : aButton == "HeroSelector" ? "HeroSelector" : "", Application.loadedLevelName ?? "");
		Assert.Equal(aButton == "Replay" || aButton == "HeroSelector", FlurryAnalytics.Instance().Events.Any(aEvent => aEvent.id == "LEVEL_3_COMPLETE"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void HudLeavesLockedAbilitiesOut()
	{
		// Fire level 1 with nothing unlocked, so full protector energy leaves the protector
		// container hidden and its button disabled, and combo 1.9 leaves the cooldown slider and
		// second tank at 0.
		Profile(GameEnums.ELEMENTS.FIRE, 1);
		LevelScene();
		HUDScreen lHud = Show<HUDScreen>(GameEnums.SCREEN.HUD);

		Messenger.Broadcast(EventConstants.PROTECTOR_ENERGY_CHANGED, 1f);
		Messenger.Broadcast(EventConstants.COMBO_CHANGED, 1.9f);
		// HP 0 is expected to hide the life bar and show the second mask.
		Messenger.Broadcast(EventConstants.HP_CHANGED, 0);
		EngineHost.Step();

		Assert.False(lHud.m_ProtectorContainer.activeSelf);
		Assert.False(lHud.m_ProtectorButton.isEnabled);
		Assert.False(lHud.m_LifeBarProgressBar.activeSelf);
		Assert.True(lHud.m_Mask2.gameObject.activeSelf);
		Assert.Equal(0f, lHud.m_ComboCooldownSlider.value);
		Assert.Equal(0f, lHud.m_Tank2.alpha);
		// The signature-move tutorial is the one expected to be queued and shown.
		Assert.Equal(GameEnums.TUTORIAL.SIGNATURE_MOVE, TutorialManager.Instance.m_TutorialToShow);
		Assert.True(Shown(GameEnums.SCREEN.TUTORIAL));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ResultScreenSavesTheBestScoreGivesFirstClearLootAndGoesOn()
	{
		PlayerProfileManager lProfile = Profile(GameEnums.ELEMENTS.FIRE, 2);
		GameCamera lCamera = LevelScene();
		// Giving the camera a target lets the test see the result screen move it to (-6, 0, 0) and
		// leaving reset it to the origin.
		lCamera.Initialize(new GameObject("Target").transform, true);
		// The stored best of 1000 is beaten by the score of 1500 below, so 1500 is shown as both
		// score and high score and saved for fire level 2.
		lProfile.SetHighScoreData(new SaveHighScoreData { mBestScore = 1000 });
		ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.HUD.ToRData());
		ApplicationManager.Instance.m_IsInGame = true;
		// Count taken before the result. A first clear of fire level 2 is expected to add exactly
		// one piece and then stop giving loot for that level.
		int lUnlocked = lProfile.GetAmountOfUnlockedPiece();
		List<string> lSequences = new List<string>();
		Messenger.AddListener<string>(EventConstants.PLAY_OUT_SEQUENCE, lSequences.Add);

		Messenger.Broadcast(EventConstants.SCORE_CHANGED, 1500);
		Messenger.Broadcast(EventConstants.BEST_COMBO_COUNT_CHANGED, 12);
		ResultScreen lResult = Show<ResultScreen>(GameEnums.SCREEN.RESULT_SCREEN);
		EngineHost.Step(2);

		Assert.False(ApplicationManager.Instance.m_IsInGame);
		Assert.False(Shown(GameEnums.SCREEN.HUD));
		Assert.Equal(new Vector3(-6, 0, 0), lCamera.transform.position);
		Assert.Equal("x12", lResult.m_BestCombo.text);
		Assert.Equal("1 500", lResult.m_BestScore.text);
		Assert.Equal("1 500", lResult.m_HighScore.text);
		Assert.Equal(1500, lProfile.GetHighScoreData(GameEnums.ELEMENTS.FIRE, 2).mBestScore);
		Assert.True(lResult.m_RewardLootPopup.activeSelf);
		Assert.Equal(1, lResult.m_RewardLootParent.transform.childCount);
		Assert.Equal(lUnlocked + 1, lProfile.GetAmountOfUnlockedPiece());
		Assert.False(lProfile.ShouldGiveLoot(GameEnums.ELEMENTS.FIRE, 2));
		Assert.True(lResult.m_NextLevel.isEnabled);
		Assert.Equal("Completed", Event("LEVEL_2_COMPLETE_BEHAVIOR")["End Condition"]);
		Assert.Equal("Yes", Event("LEVEL_2_COMPLETE_BEHAVIOR")["Is first time"]);

		// Next level loads no scene itself. It broadcasts the WaitAndGotoNextLevel out sequence,
		// hides the result screen and puts the camera back at the origin.
		lResult.OnNextLevelClicked();
		EngineHost.Step();
		Assert.Equal(new[] { "WaitAndGotoNextLevel" }, lSequences);
		Assert.Equal(Vector3.zero, lCamera.transform.position);
		Assert.False(Shown(GameEnums.SCREEN.RESULT_SCREEN));
		Assert.Empty(EngineHost.Errors);
	}

	[Theory]
	[InlineData(GameEnums.ELEMENTS.FIRE, 5, true, true, false)]
	[InlineData(GameEnums.ELEMENTS.FIRE, 5, false, false, false)]
	[InlineData(GameEnums.ELEMENTS.RUINED_CITY, 1, false, true, true)]
	public void ResultScreenButtonsAndLootFollowTheLevelKind(GameEnums.ELEMENTS aElement, int aLevel, bool aDaily, bool aLoot, bool aOneButton)
	{
		PlayerProfileManager lProfile = Profile(aElement, aLevel);
		LevelScene();
		// Unlocks level 4 in each hero's element and tags a spider kill for every hero before the
		// endless result is shown.
		foreach (GameEnums.HEROES lHero in new[] { GameEnums.HEROES.GALI_WATER, GameEnums.HEROES.KOPAKA_ICE, GameEnums.HEROES.LEWA_JUNGLE, GameEnums.HEROES.ONUA_EARTH, GameEnums.HEROES.POHATU_STONE, GameEnums.HEROES.TAHU_FIRE })
		{
			lProfile.UnlockLevel(lProfile.GetHeroElement(lHero), 4);
			lProfile.TagLordSpiderKill(lHero);
		}
		lProfile.GetElementDailyEndless();
		lProfile.SetHighScoreData(new SaveHighScoreData { mBestScore = 5000 });
		ApplicationManager.Instance.m_StartedEndlessWithDailyLoot = aDaily;

		Messenger.Broadcast(EventConstants.SCORE_CHANGED, 6000);
		// The one-button container starts hidden in the prefab, so each row shows whether the
		// screen turns it on. Only RUINED_CITY does, and the three-button container is always its
		// opposite.
		ResultScreen lResult = Show<ResultScreen>(GameEnums.SCREEN.RESULT_SCREEN, aPrefab => aPrefab.m_1ButtonContainer.SetActive(false));
		// Reloads the saved profile, so the best score of 6000 checked next is the one that was
		// persisted.
		ProfileManager.InstanceQuick.LoadDataFromFile("PlayerProfile");

		Assert.Equal(6000, lProfile.GetHighScoreData(aElement, aLevel).mBestScore);
		Assert.Equal(aLoot, lResult.m_RewardLootPopup.activeSelf);
		Assert.Equal(!aDaily, lProfile.IsEndlessDailyAvailable());
		// Every row expects the daily-loot flag to be cleared by the result screen.
		Assert.False(ApplicationManager.Instance.m_StartedEndlessWithDailyLoot);
		Assert.False(lResult.m_NextLevel.isEnabled);
		Assert.Equal(aOneButton, lResult.m_1ButtonContainer.activeSelf);
		Assert.Equal(!aOneButton, lResult.m_3ButtonContainer.activeSelf);
		Assert.Contains(FlurryAnalytics.Instance().Events, aEvent => aEvent.id == "LEVEL_ENDLESS_COMPLETE");
		Assert.Empty(EngineHost.Errors);
	}

	[Theory]
	[InlineData(3, "WaitAndGotoNextLevel")]
	[InlineData(4, "WaitAndGotoSpiderBoss")]
	public void NextLevelAfterTheLastLevelGoesToTheSpiderBoss(int aLevel, string aSequence)
	{
		// Stone level 3 goes on to the next level, and level 4 leads to the spider boss sequence
		// instead.
		Profile(GameEnums.ELEMENTS.STONE, aLevel);
		LevelScene();
		string lSequence = null;
		Messenger.AddListener<string>(EventConstants.PLAY_OUT_SEQUENCE, aName => lSequence = aName);
		ResultScreen lResult = Show<ResultScreen>(GameEnums.SCREEN.RESULT_SCREEN);

		lResult.OnNextLevelClicked();

		Assert.Equal(aSequence, lSequence);
	}

	[Fact]
	public void TutorialShowsOnceWithTimePausedAtItsPriority()
	{
		PlayerProfileManager lProfile = Profile(GameEnums.ELEMENTS.FIRE, 1);
		// Lets the launched managers run one frame before any tutorial is triggered.
		EngineHost.Step();
		Prefab<Tutorial>(GameEnums.SCREEN.TUTORIAL);

		// The first TUTO_MASK marks the mask part done, shows the tutorial with the mask-recovery
		// art and pauses time at a priority GAMEPLAY cannot override. Back restores 1, and a
		// second TUTO_MASK shows nothing.
		Messenger.Broadcast(EventConstants.TUTO_MASK);
		EngineHost.Step();
		Tutorial lTutorial = (Tutorial)ScreenManager.Instance.GetScreen(GameEnums.SCREEN.TUTORIAL.ToRData());

		Assert.True(lProfile.IsTutorialPartDone(GameEnums.TUTORIAL.MASK));
		Assert.Equal("HowToPlay_MaskRecovery_Atlas", lTutorial.m_ImageContainer.atlasName);
		Assert.Equal("TutorialMaskRecovery_UI", lTutorial.m_ImageContainer.spriteName);
		Assert.Equal(0f, Time.timeScale);
		TimeScaleManager.Instance.SetTimeScale(1f, GameEnums.TIME_SCALE_SETTER.GAMEPLAY);
		Assert.Equal(0f, Time.timeScale);

		lTutorial.OnBackClick();
		EngineHost.Step();
		Assert.False(Shown(GameEnums.SCREEN.TUTORIAL));
		Assert.Equal(1f, Time.timeScale);

		Messenger.Broadcast(EventConstants.TUTO_MASK);
		Assert.False(Shown(GameEnums.SCREEN.TUTORIAL));
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ComboTutorialComesOnTheFifthKillOfAnArenaLevel()
	{
		Profile(GameEnums.ELEMENTS.FIRE, 1);
		EngineHost.Step();
		// Four kills before ARENA_LEVEL_COMPLETE do not count. After it, only the fifth kill
		// brings up COMBO_STREAK.
		for (int i = 0; i < 4; i++)
		{
			Messenger.Broadcast(EventConstants.TUTO_ENNEMY_KILLED);
		}
		Messenger.Broadcast(EventConstants.ARENA_LEVEL_COMPLETE);
		for (int i = 0; i < 4; i++)
		{
			Messenger.Broadcast(EventConstants.TUTO_ENNEMY_KILLED);
		}
		Assert.False(Shown(GameEnums.SCREEN.TUTORIAL));

		Messenger.Broadcast(EventConstants.TUTO_ENNEMY_KILLED);

		Assert.True(Shown(GameEnums.SCREEN.TUTORIAL));
		Assert.Equal(GameEnums.TUTORIAL.COMBO_STREAK, TutorialManager.Instance.m_TutorialToShow);
	}
}
