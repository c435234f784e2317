/*
 * Drives the front-end screens through the hosted engine loop. Tests usually boot the managers
 * with Boot, then build a screen's prefab in code. Root makes an inactive object carrying the
 * screen script, Wire fills its public fields by reflection with named children, and Show or Scene
 * register the prefab at the screen's asset path and bring it up. The tests then step frames or
 * seconds and assert on the profile, the shown screens, audio, camera and loaded scene. Boot must
 * come before anything that reads or writes the profile. Several tests end by requiring that the
 * host logged no errors.
 */
using System.Collections.Generic;
using System.Linq;
using FrimaEngine;
using UnityEngine;
using Xunit;
using S = GameEnums.SCREEN;
using H = GameEnums.HEROES;

public class FrontEndTests : GameTest
{
	/// <summary>
	/// The six base heroes, used where every hero must have beaten the boss or unlocked its levels.
	/// </summary>
	static readonly H[] BaseHeroes = { H.TAHU_FIRE, H.KOPAKA_ICE, H.ONUA_EARTH, H.GALI_WATER, H.POHATU_STONE, H.LEWA_JUNGLE };
	/// <summary>
	/// BuildHeroScene gives the name at index i the hero value (H)i, so this order must follow the
	/// enum. The three Exclusive names take the values (H)6 to (H)8.
	/// </summary>
	static readonly string[] HeroNames = { "Tahu", "Kopaka", "Onua", "Gali", "Pohatu", "Lewa", "Tahu_Exclusive", "Kopaka_Exclusive", "Onua_Exclusive" };

	static PlayerProfileManager Profile { get { return PlayerProfileManager.Instance; } }

	/// <summary>
	/// True while the screen manager holds the screen's resource data; once a screen is hidden it
	/// turns false, which the navigation asserts rely on.
	/// </summary>
	static bool Shown(S aScreen)
	{
		return ScreenManager.Instance.ContainsScreen(aScreen.ToRData());
	}

	/// <summary>Managers launched on an English device, the profile loaded, aHero chosen.</summary>
	static void Boot(H aHero)
	{
		// The locale is set before the managers launch, so the localized texts checked later come
		// out in English.
		EngineHost.DeviceLocale = "en_US";
		LaunchManagers();
		// One step lets the launched managers finish starting before the hero is chosen.
		EngineHost.Step();
		Profile.SetCurrentHero(aHero);
	}

	/// <summary>
	/// Later lookups use transform.Find by name (for example "Daily"), so the name given here is
	/// what the screens and asserts search for.
	/// </summary>
	static GameObject Obj(GameObject aParent, string aName)
	{
		GameObject lObject = new GameObject(aName);
		lObject.transform.parent = aParent.transform;
		return lObject;
	}

	/// <summary>A prefab root, inactive until shown, carrying the screen's script.</summary>
	static T Root<T>() where T : Component
	{
		// Unity defers Awake on an inactive object, so the script's set-up only runs once the
		// screen is shown, by which time Wire has filled its fields.
		GameObject lRoot = new GameObject(typeof(T).Name);
		lRoot.SetActive(false);
		return lRoot.AddComponent<T>();
	}

	/// <summary>Gives each named field a child named after it, holding the field's component (or the bare object).</summary>
	static void Wire(Component aScript, params string[] aFields)
	{
		// GetField without flags finds public fields only. A name matching no public field leaves
		// lField null, and the line after the child is created then throws.
		foreach (string lName in aFields)
		{
			System.Reflection.FieldInfo lField = aScript.GetType().GetField(lName);
			GameObject lChild = Obj(aScript.gameObject, lName);
			// A GameObject field gets the child itself; any other field type is treated as a
			// component type and added to the child. For example, "m_BG" on a UISprite field
			// yields a child m_BG carrying a new UISprite.
			lField.SetValue(aScript, lField.FieldType == typeof(GameObject) ? lChild : (object)lChild.AddComponent(lField.FieldType));
		}
	}

	/// <summary>Registers the script's object as the screen's prefab, shows it, returns the shown script.</summary>
	static T Show<T>(S aScreen, T aPrefab) where T : UIScreen
	{
		return Show(aScreen.ToRData(), aPrefab);
	}

	static T Show<T>(RData aScreen, T aPrefab) where T : UIScreen
	{
		// The registered object is what ShowScreen loads for that path. The script returned by
		// GetScreen belongs to the shown screen, so tests keep that result rather than aPrefab.
		EngineHost.AddAsset(aScreen.Path, aPrefab.gameObject);
		ScreenManager.Instance.ShowScreen(aScreen);
		return (T)ScreenManager.Instance.GetScreen(aScreen);
	}

	/// <summary>The hero-selector scene: the 3D camera (a screen of the Gameplay layer) and "Script" with one hero per hero value.</summary>
	static HeroSelectorLevel BuildHeroScene()
	{
		// The MainCamera tag makes Camera.main resolve to this object; the camera tests read its
		// local x to follow the carousel.
		GameObject lCamera = new GameObject("Camera");
		lCamera.tag = "MainCamera";
		lCamera.AddComponent<Camera>();
		lCamera.AddComponent<UIScreen>();
		HeroSelectorLevel lLevel = new GameObject("Script").AddComponent<HeroSelectorLevel>();
		// The scene test finds no "CustoUI" after the level starts, so the level disposes of these
		// parts.
		lLevel.mAllCustoUIParts = new List<GameObject> { new GameObject("CustoUI") };
		// The index overload of Select pairs each name with its position, which becomes the hero
		// value. This is why choosing GALI_WATER leaves only "Gali" active in the scene test.
		lLevel.mAllHeroes = HeroNames.Select((aName, aIndex) =>
		{
			GameObject lHero = new GameObject(aName);
			lHero.AddComponent<ToaFXHandler>().m_HeroType = (H)aIndex;
			CustomizationHandler lParts = lHero.AddComponent<CustomizationHandler>();
			// With the anchors cleared and the handler disabled, no parts get attached, yet the
			// scene test still expects the current hero's handler to report mDoneAddingParts.
			lParts.m_CustoAnchorList.Clear();
			lParts.enabled = false;
			return lParts.gameObject;
		}).ToList();
		return lLevel;
	}

	static HeroSelectorLevel Scene(S aSavedScreen)
	{
		// The level reads the saved screen when it starts, so it must be set before the scene
		// objects exist. The two steps give them their first frames, during which that screen is
		// shown.
		ApplicationManager.Instance.m_UIToShowInHeroSelector = aSavedScreen.ToRData();
		HeroSelectorLevel lLevel = BuildHeroScene();
		EngineHost.Step(2);
		return lLevel;
	}

	/// <summary>
	/// The mouse presses at (aFromX, 300), is held aHeldFrames frames, then is released at (aToX,
	/// aToY) one frame later. In the carousel test, 400→100 moves like the right button and 100→400
	/// like the left.
	/// </summary>
	static void Swipe(float aFromX, float aToX, float aToY = 300, int aHeldFrames = 1)
	{
		EngineHost.MousePosition = new Vector3(aFromX, 300, 0);
		EngineHost.SetMouseButton(0, true);
		EngineHost.Step(aHeldFrames);
		EngineHost.MousePosition = new Vector3(aToX, aToY, 0);
		EngineHost.SetMouseButton(0, false);
		EngineHost.Step();
	}

	/// <summary>The hero-selector scene showing its screen, aHero chosen and the boss beaten with aBossWinners.</summary>
	static HeroSelector2 HeroSelector(H aHero, params H[] aBossWinners)
	{
		// Boss kills are tagged before the screen is built, so the selector sees them on its first
		// frames; that is what opens the trophy pop-up.
		Boot(aHero);
		foreach (H lHero in aBossWinners)
		{
			Profile.TagLordSpiderKill(lHero);
		}
		HeroSelector2 lPrefab = Root<HeroSelector2>();
		// The SwipeDetector sits on the selector's root, so the mouse drags made by Swipe reach
		// the selector.
		lPrefab.gameObject.AddComponent<SwipeDetector>();
		Wire(lPrefab, "mDescriptionGroup", "mFullScreenGroup", "m_ScreenCamera", "m_SwapHeroButton", "m_CustomizationButton",
			"m_TitleDescription", "m_DescriptionDescription", "m_BossSpiderToken", "m_BossSpiderTokenDisabled", "m_UnseenPartsIcon", "m_TxtTotalPieces");
		// The prefab is only registered here. Scene sets HERO_SELECTOR as the saved screen, and
		// the level shows it itself.
		EngineHost.AddAsset(S.HERO_SELECTOR.ToRData().Path, lPrefab.gameObject);
		Scene(S.HERO_SELECTOR);
		return (HeroSelector2)ScreenManager.Instance.GetScreen(S.HERO_SELECTOR.ToRData());
	}

	[Fact]
	public void SplashShowsTheSecondLogoThenLoadsTheHeroSelectorOnTheTitle()
	{
		// SETTING is shown first so the test can see it stay up until the scene change and vanish
		// after it.
		ScreenManager.Instance.ShowScreen(S.SETTING.ToRData());
		SplashScreen lSplash = new GameObject("Splash").AddComponent<SplashScreen>();
		// With a 2 s delay, one step swaps the first logo for the second. After 1.9 s the scene
		// has not changed yet; 0.2 s later (2.1 s in all) "HeroSelector" is loaded with the title
		// saved as its screen.
		lSplash.m_Delay = 2f;
		lSplash.m_LegoLogo = new GameObject("Logo1");
		lSplash.m_AllalorLogo = new GameObject("Logo2");
		lSplash.m_AllalorLogo.SetActive(false);

		EngineHost.Step();
		Assert.False(lSplash.m_LegoLogo.activeSelf);
		Assert.True(lSplash.m_AllalorLogo.activeSelf);
		EngineHost.StepSeconds(1.9f);
		Assert.True(Shown(S.SETTING));
		EngineHost.StepSeconds(0.2f);

		Assert.Equal("HeroSelector", Application.loadedLevelName);
		Assert.False(Shown(S.SETTING));
		Assert.Equal(S.TITLE_SCREEN.ToRData(), ApplicationManager.Instance.m_UIToShowInHeroSelector);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TitlePlaysTheMenuMusicAndItsFirstClickOpensTheHeroSelector()
	{
		Boot(H.TAHU_FIRE);
		Show(S.TITLE_SCREEN, Root<TitleScreen>());
		EngineHost.Step();
		Assert.Equal("menu_music", AudioController.CurrentMusic.audioID);

		// No mouse position is set, so any press counts as the title's first click.
		EngineHost.SetMouseButton(0, true);
		EngineHost.Step();

		Assert.Contains(AudioController.Playing, aSound => aSound.audioID == "menu_click_major");
		Assert.False(Shown(S.TITLE_SCREEN));
		Assert.True(Shown(S.HERO_SELECTOR));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void HeroSelectorStepsSwipesKeepsTheSpecialEditionAndOpensTheHerosMap()
	{
		HeroSelector2 lSelector = HeroSelector(H.TAHU_FIRE);
		// Both events count into lChanges. The six hero changes below (left, swipe, right, swap,
		// two swipes) each raise both, giving 12.
		int lChanges = 0;
		Messenger.AddListener(EventConstants.LOCALIZED_CHANGED, () => lChanges++);
		Messenger.AddListener(EventConstants.HERO_SELECTOR_HERO_CHANGED, () => lChanges++);

		lSelector.OnLeftButtonClicked();
		Assert.Equal(H.LEWA_JUNGLE, Profile.GetCurrentHero());
		Swipe(400, 100);
		Assert.Equal(H.TAHU_FIRE, Profile.GetCurrentHero());
		lSelector.OnRightButtonClicked();
		Assert.True(lSelector.m_SwapHeroButton.isEnabled);
		// Swapping from Kopaka gives his special edition and disables customization. Swiping away
		// and back returns to the special edition, not the base hero.
		lSelector.OnSwapSuperHeroButtonClicked();
		Assert.Equal(H.KOPAKA_ICE_SPECIAL, Profile.GetCurrentHero());
		Assert.False(lSelector.m_CustomizationButton.isEnabled);
		Swipe(100, 400);
		Swipe(400, 100);
		Assert.Equal(H.KOPAKA_ICE_SPECIAL, Profile.GetCurrentHero());
		Assert.Equal(12, lChanges);

		// Selecting opens the map of the hero's element, ice for Kopaka, and stores that element
		// in the profile.
		lSelector.OnHeroSelected();

		Assert.False(Shown(S.HERO_SELECTOR));
		Assert.True(Shown(S.MAP_ICE));
		Assert.Equal(GameEnums.ELEMENTS.ICE, Profile.m_CurrentMapElement);
		Assert.Empty(EngineHost.Errors);
	}

	[Theory]
	[InlineData(130, 300, 1)]
	[InlineData(300, 300, 20)]
	[InlineData(160, 500, 1)]
	public void TooShortTooSlowOrUpwardDragsDoNotSwipe(float aToX, float aToY, int aHeldFrames)
	{
		// Each drag starts at x=100. The three cases are a 30-pixel drag in one frame, a 200-pixel
		// drag held 20 frames, and a 60-pixel drag ending 200 pixels higher; none may change the
		// hero from Gali.
		HeroSelector(H.GALI_WATER);

		Swipe(100, aToX, aToY, aHeldFrames);

		Assert.Equal(H.GALI_WATER, Profile.GetCurrentHero());
	}

	[Theory]
	[InlineData(false, "campaign_title")]
	[InlineData(true, "firstend_title")]
	public void FirstSightOfABossTrophyOpensItsPopUpOnce(bool aAllHeroesWon, string aTitle)
	{
		// Kopaka alone beating the boss gives the campaign title; all six base heroes give the
		// first-ending title.
		HeroSelector2 lSelector = HeroSelector(H.KOPAKA_ICE, aAllHeroesWon ? BaseHeroes : new[] { H.KOPAKA_ICE });

		Assert.True(Shown(S.POP_UP));
		Assert.Equal(aTitle, ApplicationManager.Instance.m_FinalPopupTitle);
		Assert.True(lSelector.m_BossSpiderToken.activeSelf);
		// After the pop-up is hidden, swapping the hero must not bring it back, because it opens
		// only on first sight.
		ScreenManager.Instance.HideScreen(S.POP_UP.ToRData());
		lSelector.OnSwapSuperHeroButtonClicked();
		Assert.False(Shown(S.POP_UP));
	}

	[Fact]
	public void DescriptionPanelHoldsTheCarouselAndCustomizationTakesOver()
	{
		HeroSelector2 lSelector = HeroSelector(H.GALI_WATER);
		// Half a second lets the camera settle on Gali before its x is recorded.
		EngineHost.StepSeconds(0.5f);
		float lCameraX = Camera.main.transform.localPosition.x;

		// While the description is open, the right button leaves the hero unchanged and the camera
		// sits 2.25 left of its slot. Closing restores both.
		lSelector.OnDescriptionClicked();
		lSelector.OnRightButtonClicked();

		Assert.Equal("Gali, Master of Water", lSelector.m_TitleDescription.text);
		Assert.Equal("Gali fights with the power of water.", lSelector.m_DescriptionDescription.text);
		Assert.True(lSelector.mDescriptionGroup.activeSelf);
		Assert.Equal(H.GALI_WATER, Profile.GetCurrentHero());
		Assert.Equal(lCameraX - 2.25f, Camera.main.transform.localPosition.x);
		lSelector.OnDescriptionCloseClicked();
		Assert.Equal(lCameraX, Camera.main.transform.localPosition.x);
		Assert.False(lSelector.mDescriptionGroup.activeSelf);

		lSelector.OnCustomizationClicked();
		Assert.False(Shown(S.HERO_SELECTOR));
		Assert.True(Shown(S.CUSTOMIZATION));
	}

	[Fact]
	public void BackgroundCrossfadesToTheNewHerosElement()
	{
		Boot(H.TAHU_FIRE);
		HeroSelectorBackground lBackground = Root<HeroSelectorBackground>();
		Wire(lBackground, "m_Background1", "m_Background2");
		// Show replaces lBackground with the shown screen's script, so the sprites read next
		// belong to the live screen.
		lBackground = Show(S.HERO_SELECTOR_BACKGROUND, lBackground);
		EngineHost.Step();
		UISprite lOld = lBackground.m_Background1, lNew = lBackground.m_Background2;
		Assert.Equal("Fire_Background", lNew.spriteName);

		Profile.SetCurrentHero(H.KOPAKA_ICE);
		Messenger.Broadcast(EventConstants.HERO_SELECTOR_HERO_CHANGED);
		// After 50 frames the crossfade is midway: the old sprite keeps the fire atlas, and the
		// new one shows ice at an alpha between 0.3 and 0.7. 60 more frames end it at 0 and 1.
		EngineHost.Step(50);

		Assert.Equal("HeroSelector_Fire_Background_Atlas", lOld.atlasName);
		Assert.Equal("HeroSelector_Ice_Background_Atlas", lNew.atlasName);
		Assert.Equal("Ice_Background", lNew.spriteName);
		Assert.InRange(lNew.alpha, 0.3f, 0.7f);
		EngineHost.Step(60);
		Assert.Equal(0f, lOld.alpha);
		Assert.Equal(1f, lNew.alpha);
	}

	[Fact]
	public void HeroSelectorSceneShowsTheSavedScreenAndTurnsToTheHero()
	{
		Boot(H.GALI_WATER);
		ApplicationManager.Instance.m_UIToShowInHeroSelector = S.TITLE_SCREEN.ToRData();
		HeroSelectorLevel lLevel = null;
		// The builder runs only when ChangeLevel loads "HeroSelector", so lLevel stays null until
		// the steps below.
		EngineHost.AddScene("HeroSelector", () => lLevel = BuildHeroScene());

		ScreenManager.Instance.ChangeLevel("HeroSelector");
		EngineHost.Step(2);
		// Two steps in, the level is still in its transition; half a second more finishes it.
		Assert.True(lLevel.m_IsInTransition);
		EngineHost.StepSeconds(0.5f);

		Assert.True(Shown(S.HERO_SELECTOR_BACKGROUND));
		Assert.True(Shown(S.TITLE_SCREEN));
		Assert.Null(GameObject.Find("CustoUI"));
		// Slots are 60 apart going negative: Gali, the fourth base hero, sits at -180, and Lewa,
		// the sixth, at -300 in the wrap test.
		Assert.Equal(-180f, Camera.main.transform.localPosition.x);
		Assert.Equal(new[] { "Gali" }, lLevel.mAllHeroes.Where(aHero => aHero.activeSelf).Select(aHero => aHero.name));
		Assert.True(lLevel.GetCurrentHero().GetComponent<CustomizationHandler>().mDoneAddingParts);
		Assert.Empty(EngineHost.Errors);
	}

	[Theory]
	[InlineData(H.TAHU_FIRE, H.LEWA_JUNGLE, 1f, 60f, -300f)]
	[InlineData(H.LEWA_JUNGLE, H.TAHU_FIRE, -360f, -301f, 0f)]
	public void CameraWrapsAroundBetweenTheFirstAndLastSlot(H aFrom, H aTo, float aOutMin, float aOutMax, float aX)
	{
		// Tahu→Lewa goes the short way: 0.1 s in, the camera is right of Tahu's 0 (1 to 60) before
		// it lands on -300. Lewa→Tahu goes left past -300 (-360 to -301) before it lands on 0.
		Boot(aFrom);
		Scene(S.TITLE_SCREEN);
		EngineHost.StepSeconds(0.5f);

		Profile.SetCurrentHero(aTo);
		Messenger.Broadcast(EventConstants.HERO_SELECTOR_HERO_CHANGED);
		EngineHost.StepSeconds(0.1f);
		Assert.InRange(Camera.main.transform.localPosition.x, aOutMin, aOutMax);
		EngineHost.StepSeconds(0.4f);

		Assert.Equal(aX, Camera.main.transform.localPosition.x);
	}

	[Fact]
	public void RegionMapOpensTheHerosRegionAndTheBossOnceItsLastLevelIsDone()
	{
		Boot(H.TAHU_FIRE);
		// Unlocking fire levels 1 to 4 marks Tahu's region as finished, which enables the
		// ruined-city button.
		for (int i = 1; i <= 4; i++)
		{
			Profile.UnlockLevel(GameEnums.ELEMENTS.FIRE, i);
		}
		HeroSelectorLevel lScene = Scene(S.TITLE_SCREEN);
		MapRegion lMap = Root<MapRegion>();
		Wire(lMap, "m_IceButton", "m_FireButton", "m_EarthButton", "m_WaterButton", "m_StoneButton", "m_JungleButton", "m_RuinedCityButton", "m_CustomizationBtn");
		// Daily markers are found by the child name "Daily", as the asserts below do.
		Obj(lMap.m_CustomizationBtn.gameObject, "Daily");
		// The inner Obj builds GroupN and the outer one its "Daily" child; transform.parent takes
		// back the group, so the list holds the six groups.
		lMap.m_ElementButtonGroup = Enumerable.Range(0, 6).Select(i => Obj(Obj(lMap.gameObject, "Group" + i), "Daily").transform.parent.gameObject).ToList();
		lMap = Show(S.MAP_REGION, lMap);
		EngineHost.Step();

		Assert.True(lMap.m_FireButton.isEnabled);
		Assert.False(lMap.m_IceButton.isEnabled);
		Assert.True(lMap.m_RuinedCityButton.isEnabled);
		Assert.Equal(new[] { true, false }, lMap.m_ElementButtonGroup.Take(2).Select(aGroup => aGroup.transform.Find("Daily").gameObject.activeSelf));
		// While a map is up, the selector's hero model is hidden and the map becomes the screen
		// the selector scene will reopen.
		Assert.False(lScene.GetCurrentHero().activeSelf);
		Assert.Equal(S.MAP_REGION.ToRData(), ApplicationManager.Instance.m_UIToShowInHeroSelector);

		lMap.OnRuinedCityClick();
		EngineHost.Step();

		Assert.Equal("RuinBridge", Application.loadedLevelName);
		Assert.False(Shown(S.MAP_REGION));
		Assert.True(Shown(S.HUD));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Builds four level slots, LevelN, each with "Daily", "Arena" (carrying a UIButton) and
	/// "Completed" children. Arena i sits at index i-1, the same index as its Completed marker. The
	/// endless group's Daily marker starts hidden, so the daily test can see the map turn it on.
	/// </summary>
	static MapDetailViewGeneric MapDetail()
	{
		MapDetailViewGeneric lMap = Root<MapDetailViewGeneric>();
		Wire(lMap, "m_EndlessMode", "m_EndlessButtonGroup", "m_CustomizationBtn");
		lMap.m_EndlessMode.AddComponent<UIButton>();
		Obj(lMap.m_EndlessButtonGroup, "Daily").SetActive(false);
		Obj(lMap.m_CustomizationBtn.gameObject, "Daily");
		lMap.m_ArenaButtons = new List<GameObject>();
		lMap.m_ArenaButtonsCompleted = new List<GameObject>();
		for (int i = 1; i <= 4; i++)
		{
			GameObject lLevel = Obj(lMap.gameObject, "Level" + i);
			Obj(lLevel, "Daily");
			lMap.m_ArenaButtons.Add(Obj(lLevel, "Arena"));
			lMap.m_ArenaButtons[i - 1].AddComponent<UIButton>();
			lMap.m_ArenaButtonsCompleted.Add(Obj(lLevel, "Completed"));
		}
		return lMap;
	}

	[Fact]
	public void MapDetailOffersTheFirstOpenLevelAndStartsIt()
	{
		Boot(H.TAHU_FIRE);
		Profile.UnlockLevel(GameEnums.ELEMENTS.FIRE, 1);
		Profile.m_CurrentMapElement = GameEnums.ELEMENTS.FIRE;
		HeroSelectorLevel lScene = Scene(S.TITLE_SCREEN);
		// With fire level 1 done, slot 1 shows completed with no arena, and slot 2 is the one
		// enabled and marked daily. Slots 3 and 4 show disabled arenas, and endless stays off.
		MapDetailViewGeneric lMap = Show(S.MAP_FIRE, MapDetail());

		Assert.Equal(new[] { false, true, true, true }, lMap.m_ArenaButtons.Select(aButton => aButton.activeSelf));
		Assert.Equal(new[] { false, true, false, false }, lMap.m_ArenaButtons.Select(aButton => aButton.GetComponent<UIButton>().isEnabled));
		Assert.Equal(new[] { true, false, false, false }, lMap.m_ArenaButtonsCompleted.Select(aMarker => aMarker.activeSelf));
		Assert.Equal(new[] { false, true, false, false }, lMap.m_ArenaButtons.Select(aButton => aButton.transform.parent.Find("Daily").gameObject.activeSelf));
		Assert.False(lMap.m_EndlessMode.GetComponent<UIButton>().isEnabled);
		Assert.False(lScene.GetCurrentHero().activeSelf);
		Assert.Equal(S.MAP_FIRE.ToRData(), ApplicationManager.Instance.m_UIToShowInHeroSelector);

		// Level 2 loads "Fire02" and, after one step, replaces the map with the HUD.
		lMap.OnLevel2Click();
		EngineHost.Step();

		Assert.Equal("Fire02", Application.loadedLevelName);
		Assert.False(Shown(S.MAP_FIRE));
		Assert.True(Shown(S.HUD));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void HowToPlayPagesThroughSixTipsThenReturnsToThePause()
	{
		Boot(H.TAHU_FIRE);
		HowToPlay lHelp = Root<HowToPlay>();
		Wire(lHelp, "m_ImageContainer", "m_LeftButton", "m_RightButton");
		lHelp = Show(S.HOW_TO_PLAY, lHelp);
		Assert.Equal("TutorialMove_UI", lHelp.m_ImageContainer.spriteName);
		Assert.False(lHelp.m_LeftButton.isEnabled);

		// Six next clicks reach the mask-recovery tip, where the right button is disabled. The
		// left button is disabled only on the first tip.
		for (int i = 0; i < 6; i++)
		{
			lHelp.OnNextClick();
		}

		Assert.Equal("HowToPlay_MaskRecovery_Atlas", lHelp.m_ImageContainer.atlasName);
		Assert.Equal("TutorialMaskRecovery_UI", lHelp.m_ImageContainer.spriteName);
		Assert.False(lHelp.m_RightButton.isEnabled);
		Assert.True(lHelp.m_LeftButton.isEnabled);
		// Back returns to the screen stored in m_LastUIRData and clears it.
		ApplicationManager.Instance.m_LastUIRData = S.PAUSE.ToRData();
		lHelp.OnBackClick();
		Assert.True(Shown(S.PAUSE));
		Assert.False(Shown(S.HOW_TO_PLAY));
		Assert.Null(ApplicationManager.Instance.m_LastUIRData);
	}

	[Fact]
	public void PopUpShowsItsKeysInTheLanguageAndTermsOfUseClose()
	{
		Boot(H.TAHU_FIRE);
		// The pop-up reads these keys from the application manager and shows their English text,
		// the title also on its shadow label.
		ApplicationManager.Instance.m_FinalPopupTitle = "campaign_title";
		ApplicationManager.Instance.m_FinalPopupDescription = "campaign_description";
		PopUp lPopUp = Root<PopUp>();
		Wire(lPopUp, "m_Title", "m_TitleShadow", "m_Description");
		lPopUp = Show(S.POP_UP, lPopUp);
		TermsOfUse lTerms = Show(S.TERMS_OF_USE, Root<TermsOfUse>());
		EngineHost.Step();

		Assert.Equal("Boss defeated!", lPopUp.m_Title.text);
		Assert.Equal("Boss defeated!", lPopUp.m_TitleShadow.text);
		Assert.Equal("Defeat the Lord of Skull Spiders with every hero.", lPopUp.m_Description.text);
		lPopUp.OnOkOneButtonClicked();
		lTerms.OnCloseCliqued();
		Assert.False(Shown(S.POP_UP));
		Assert.False(Shown(S.TERMS_OF_USE));
	}

	/// <summary>
	/// Each case maps element and level to a comic, a scene and a pan target. For example, ruined
	/// city level 1 shows "RuinedCity01", pans to (0, 200) and loads "RuinBridge".
	/// </summary>
	[Theory]
	[InlineData(GameEnums.ELEMENTS.FIRE, 3, "Fire03", "Fire03", -350, -200)]
	[InlineData(GameEnums.ELEMENTS.ICE, 5, "IceEndless", "IceEndless", 350, 0)]
	[InlineData(GameEnums.ELEMENTS.RUINED_CITY, 1, "RuinedCity01", "RuinBridge", 0, 200)]
	public void LoadingScreenPansTheLevelsComicAndEndsAfterFourSeconds(GameEnums.ELEMENTS aElement, int aLevel, string aComic, string aScene, float aToX, float aToY)
	{
		Boot(H.TAHU_FIRE);
		// Playing a level preloads from this generic data behind the loading screen before the
		// scene loads.
		EngineHost.AddAsset("ScenePreloading/Generic", new GameObject("Generic").AddComponent<PreloaderData>().gameObject);
		LoadingGeneric lLoading = Root<LoadingGeneric>();
		lLoading.m_KenBurnsMapper = new RData("Prefabs", "KenBurnsMapper", typeof(KenBurnsMapper));
		Wire(lLoading, "m_BG");
		EngineHost.AddAsset(S.LOADING_GENERIC.ToRData().Path, lLoading.gameObject);

		LegoScreenManager.Instance.PlayLevel(aElement, aLevel);
		EngineHost.Step();
		UISprite lComic = ((LoadingGeneric)ScreenManager.Instance.GetScreen(S.LOADING_GENERIC.ToRData())).m_BG;
		// At 3.8 s the loading screen is still up; 0.4 s later (4.2 s) it is gone and the scene is
		// loaded.
		EngineHost.StepSeconds(3.8f);

		Assert.Equal("Loading_Comic_" + aComic + "_Atlas", lComic.atlasName);
		Assert.Equal("Loading_Comic_" + aComic + "_UI", lComic.spriteName);
		Assert.Equal(new Vector3(aToX, aToY, 0), lComic.GetComponent<TweenPosition>().to);
		Assert.True(Shown(S.LOADING_GENERIC));
		EngineHost.StepSeconds(0.4f);
		Assert.False(Shown(S.LOADING_GENERIC));
		Assert.Equal(aScene, Application.loadedLevelName);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void EveryRegionHasTheLevelNameOfItsData()
	{
		// The check runs over every enum value: each element's resource data name must equal its
		// level name.
		foreach (GameEnums.ELEMENTS lElement in System.Enum.GetValues(typeof(GameEnums.ELEMENTS)))
		{
			Assert.Equal(lElement.ToRData().name, GameEnums.GetLevelName(lElement));
		}
	}

	[Fact]
	public void PreGameLoadingShowsTheHeroSelectorAfterTwoSeconds()
	{
		// There is no Boot, since this screen needs no profile. At 1.9 s the selector is not up;
		// at 2.1 s it is, and the loading screen is gone.
		Show(S.LOADING_PREGAME, Root<LoadingPreGame>());
		EngineHost.StepSeconds(1.9f);
		Assert.False(Shown(S.HERO_SELECTOR));
		EngineHost.StepSeconds(0.2f);
		Assert.True(Shown(S.HERO_SELECTOR));
		Assert.False(Shown(S.LOADING_PREGAME));
	}

	[Fact]
	public void EndlessInTheDailyRegionStartsWithTheDailyLoot()
	{
		Boot(H.TAHU_FIRE);
		// Every base hero beats the boss and finishes its fourth level, so the element the profile
		// names for the daily endless has endless open.
		foreach (H lHero in BaseHeroes)
		{
			Profile.TagLordSpiderKill(lHero);
			Profile.UnlockLevel(Profile.GetHeroElement(lHero), 4);
		}
		GameEnums.ELEMENTS lDaily = Profile.GetElementDailyEndless();
		Profile.m_CurrentMapElement = lDaily;
		Scene(S.TITLE_SCREEN);
		MapDetailViewGeneric lMap = Show(Profile.GetMapScreenFromElement(lDaily), MapDetail());

		Assert.True(lMap.m_EndlessButtonGroup.transform.Find("Daily").gameObject.activeSelf);
		Assert.True(lMap.m_EndlessMode.GetComponent<UIButton>().isEnabled);
		lMap.OnEndlessClick();
		EngineHost.Step();

		Assert.True(ApplicationManager.Instance.m_StartedEndlessWithDailyLoot);
		// Starting endless there sets the daily-loot flag and loads the level name with "Endless"
		// appended.
		Assert.Equal(GameEnums.GetLevelName(lDaily) + "Endless", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(4, S.MAP_REGION)]
	[InlineData(3, S.HERO_SELECTOR)]
	public void MapDetailBackGoesToTheRegionMapOnceTheHerosLastLevelIsDone(int aLevelDone, S aBackTo)
	{
		// Fire level 4 done sends Back to the region map; level 3 only sends it to the hero
		// selector.
		Boot(H.TAHU_FIRE);
		Profile.UnlockLevel(GameEnums.ELEMENTS.FIRE, aLevelDone);
		Scene(S.TITLE_SCREEN);
		MapDetailViewGeneric lMap = Show(S.MAP_FIRE, MapDetail());

		lMap.OnBackClick();

		Assert.False(Shown(S.MAP_FIRE));
		Assert.True(Shown(aBackTo));
	}
}
