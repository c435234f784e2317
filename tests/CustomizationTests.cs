/*
 * Tests the customization screen against a hand-built hero and screen prefab. BuildHero makes the
 * hero with an object under each part anchor and lists it in a disabled HeroSelectorLevel.
 * RegisterScreen builds the object tree the screen works with and registers it as the
 * Screens/Customization asset, and Open shows that screen on the Hud layer for Tahu. The equip
 * tests call LaunchManagers, then BuildHero, then Open. Button and Only read the resulting tree to
 * check which part model sits where.
 */
using System.Collections.Generic;
using System.Linq;
using FrimaEngine;
using UnityEngine;
using Xunit;
using PART = GameEnums.CUSTOMIZATION_PART;

public class CustomizationTests : GameTest
{
	/// <summary>
	/// RegisterScreen reads each name by reflection as the fields m&lt;slot&gt; and
	/// m&lt;slot&gt;Selected, so a name must match a CustomizationScreen field, or GetField gives
	/// null and SetValue throws.
	/// </summary>
	static readonly string[] s_Slots = { "LeftUpperArm", "LeftForeArm", "LeftThigh", "LeftLeg", "RightUpperArm", "RightForeArm", "RightThigh", "RightLeg" };

	/// <summary>
	/// Button and the asserts find objects by these names and paths, so the names are part of the
	/// setup.
	/// </summary>
	static GameObject Child(GameObject aParent, string aName)
	{
		GameObject lChild = new GameObject(aName);
		lChild.transform.parent = aParent.transform;
		return lChild;
	}

	/// <summary>The hero selector scene's hero (Tahu, with its twelve anchors) and its "Script" object.</summary>
	static CustomizationHandler BuildHero()
	{
		GameObject lHero = new GameObject("Tahu");
		lHero.AddComponent<ToaFXHandler>();
		CustomizationHandler lHandler = lHero.AddComponent<CustomizationHandler>();
		// Each anchor gets its own child, named by its m_PartAppend, to hold the part model;
		// anchor 0 ends up with FootBack_L and anchor 4 with HighArm_L in the first test.
		foreach (CustoAnchor lAnchor in lHandler.m_CustoAnchorList)
		{
			lAnchor.m_Anchor = Child(lHero, lAnchor.m_PartAppend).transform;
		}
		HeroSelectorLevel lLevel = new GameObject("Script").AddComponent<HeroSelectorLevel>();
		// Disabled, so it gets no update calls and only holds mAllHeroes.
		lLevel.enabled = false;
		lLevel.mAllHeroes = new List<GameObject> { lHero };
		return lHandler;
	}

	/// <summary>What the customization screen prefab holds: slot widgets, their markers, six tracks of 1 to 6 buttons.</summary>
	static void RegisterScreen()
	{
		GameObject lRoot = new GameObject("Customization");
		CustomizationScreen lScreen = lRoot.AddComponent<CustomizationScreen>();
		foreach (string lSlot in s_Slots)
		{
			// Each slot holder has a Daily marker, an Icon set as m<slot> and a Selected marker
			// set as m<slot>Selected; the test reaches Daily through the icon's parent.
			GameObject lHolder = Child(lRoot, lSlot);
			Child(lHolder, "Daily");
			typeof(CustomizationScreen).GetField("m" + lSlot).SetValue(lScreen, Child(lHolder, "Icon"));
			typeof(CustomizationScreen).GetField("m" + lSlot + "Selected").SetValue(lScreen, Child(lHolder, "Selected"));
		}
		lScreen.m_InventoryTrackList = new List<GameObject>();
		// Track k has k buttons, so m_InventoryTrackList[k - 1] serves a part with k choices: the
		// upper arm's four (fire, water, stone, jungle) open index 3, the left leg's five index 4.
		for (int k = 1; k <= 6; k++)
		{
			GameObject lTrack = Child(lRoot, "Track" + k);
			for (int i = 1; i <= k; i++)
			{
				GameObject lButton = Child(lTrack, i.ToString());
				// Each button has a btn with a UIButton and the Object, Daily, Locked and Selected
				// children that Button looks up.
				Child(lButton, "btn").AddComponent<UIButton>();
				foreach (string lName in new[] { "Object", "Daily", "Locked", "Selected" })
				{
					Child(lButton, lName);
				}
			}
			lScreen.m_InventoryTrackList.Add(lTrack);
		}
		lScreen.m_TxtTotalPieces = Child(lRoot, "Total").AddComponent<UILabel>();
		lScreen.m_SmokePoof = Child(lRoot, "SmokePoof");
		// Registered under this path so ShowScreen can build the screen from it.
		EngineHost.AddAsset("Screens/Customization", lRoot);
	}

	static CustomizationScreen Open()
	{
		PlayerProfileManager.Instance.SetCurrentHero(GameEnums.HEROES.TAHU_FIRE);
		RegisterScreen();
		// One step after showing lets the screen start before it is fetched.
		ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.CUSTOMIZATION.ToRData(), ScreenManager.Instance.GetLayerByName("Hud"));
		EngineHost.Step();
		return (CustomizationScreen)ScreenManager.Instance.GetScreen(GameEnums.SCREEN.CUSTOMIZATION.ToRData());
	}

	/// <summary>
	/// Finds the child aPart of button aButton in the track with aButtons buttons: Button(s, 4, 3,
	/// "Object") looks up "3/Object" under m_InventoryTrackList[3].
	/// </summary>
	static Transform Button(CustomizationScreen aScreen, int aButtons, int aButton, string aPart)
	{
		return aScreen.m_InventoryTrackList[aButtons - 1].transform.Find(aButton + "/" + aPart);
	}

	/// <summary>
	/// Fails unless there is exactly one child, so an equip that leaves the old model beside the
	/// new one fails here.
	/// </summary>
	static string Only(Transform aParent)
	{
		Assert.Equal(1, aParent.childCount);
		return aParent.GetChild(0).name;
	}

	[Fact]
	public void EquippingAPartSavesItSwapsTheHeroPartAndBackReports()
	{
		LaunchManagers();
		// Tahu's left upper arm can take water, stone and jungle parts (the CSV); stone is won.
		PlayerProfileManager.Instance.UnlockPart(GameEnums.ELEMENTS.FIRE, PART.LEFT_UPPER_ARM, GameEnums.ELEMENTS.STONE);
		CustomizationHandler lHero = BuildHero();
		// Opened from the region map, which hides the hero selector's hero.
		GameObject lMap = new GameObject("MapRegion");
		lMap.SetActive(false);
		lMap.AddComponent<MapRegion>().ShowProperHero();
		CustomizationScreen lScreen = Open();
		// Anchor 4 holds the left upper arm, the part unlocked above.
		Transform lArm = lHero.m_CustoAnchorList[4].m_Anchor;

		// The hero is active once the screen is open, after the map's ShowProperHero.
		Assert.True(lHero.gameObject.activeSelf);

		Assert.Equal("Master_Fire_HighArm_L(Clone)", Only(lArm));
		Assert.Equal("Master_Fire_FootBack_L(Clone)", Only(lHero.m_CustoAnchorList[0].m_Anchor));
		// The screen's right slots show the hero's left parts and the reverse: mRightUpperArm
		// shows HighArm_L and mLeftLeg LowLeg_R, so OnRightUpperArmClick below acts on
		// LEFT_UPPER_ARM.
		Assert.Equal("Master_Fire_HighArm_L_UI(Clone)", Only(lScreen.mRightUpperArm.transform));
		Assert.Equal("Master_Fire_LowLeg_R_UI(Clone)", Only(lScreen.mLeftLeg.transform));
		// The Daily marker is on for the right upper arm slot, the one whose part was unlocked
		// above, and off for the left.
		Assert.True(lScreen.mRightUpperArm.transform.parent.Find("Daily").gameObject.activeSelf);
		Assert.False(lScreen.mLeftUpperArm.transform.parent.Find("Daily").gameObject.activeSelf);
		// Only the total after the slash is checked.
		Assert.EndsWith(" / 189", lScreen.m_TxtTotalPieces.text);
		Assert.Contains(FlurryAnalytics.Instance().Events, e => e.id == "PageView_Customization");

		// The first click on a slot opens its track: fire, water, stone, jungle are unlockable.
		lScreen.OnRightUpperArmClick();
		Assert.True(lScreen.m_InventoryTrackList[3].activeSelf);
		Assert.True(lScreen.mRightUpperArmSelected.activeSelf);
		// Button 1 (fire) is marked selected, button 2 (water) is locked with its UIButton
		// disabled, button 3 (stone) has the Daily marker and the stone preview.
		Assert.True(Button(lScreen, 4, 1, "Selected").gameObject.activeSelf);
		Assert.True(Button(lScreen, 4, 2, "Locked").gameObject.activeSelf);
		Assert.False(Button(lScreen, 4, 2, "btn").GetComponent<UIButton>().isEnabled);
		Assert.True(Button(lScreen, 4, 3, "Daily").gameObject.activeSelf);
		Assert.Equal("Master_Stone_HighArm_L_UI(Clone)", Only(Button(lScreen, 4, 3, "Object")));

		Assert.True(Button(lScreen, 4, 3, "btn").GetComponent<UIButton>().Click());
		// One step lets the equip finish before the checks.
		EngineHost.Step();

		// Equipping saves stone for Tahu's left upper arm, swaps the hero's arm model, puts the
		// smoke puff at the arm's z minus 0.5 (to 4 decimals), updates the slot icon and moves
		// Selected from button 1 to 3.
		Assert.Equal((int)GameEnums.ELEMENTS.STONE, PlayerProfileManager.Instance.GetEquippedPart(GameEnums.ELEMENTS.FIRE, PART.LEFT_UPPER_ARM));
		Assert.Equal("Master_Stone_HighArm_L(Clone)", Only(lArm));
		Assert.Equal(lArm.position.z - 0.5f, lScreen.m_SmokePoof.transform.position.z, 4);
		Assert.Equal("Master_Stone_HighArm_L_UI(Clone)", Only(lScreen.mRightUpperArm.transform));
		Assert.True(Button(lScreen, 4, 3, "Selected").gameObject.activeSelf);
		Assert.False(Button(lScreen, 4, 1, "Selected").gameObject.activeSelf);

		// Back closes the screen and returns to the region map; the CUSTOMIZATION event counts one
		// non-original piece, the stone arm, and nothing is left queued for the hero selector.
		lScreen.OnBackClick();
		EngineHost.Step();

		FlurryAnalytics.LoggedEvent lEvent = FlurryAnalytics.Instance().Events.Last(e => e.id == "CUSTOMIZATION");
		Assert.Equal("1", lEvent.parameters["Number of customization piece not original"]);
		Assert.True(ScreenManager.Instance.ContainsScreen(GameEnums.SCREEN.MAP_REGION.ToRData()));
		Assert.False(ScreenManager.Instance.ContainsScreen(GameEnums.SCREEN.CUSTOMIZATION.ToRData()));
		Assert.Null(ApplicationManager.Instance.m_UIToShowInHeroSelector);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ClickingTheOpenSlotAgainClosesItsTrackAndAThirdClickReopens()
	{
		LaunchManagers();
		BuildHero();
		CustomizationScreen lScreen = Open();

		// A second click on the open slot closes every track and hides the slot's marker; a third
		// opens track index 4 again.
		lScreen.OnLeftLegClick();
		Assert.True(lScreen.m_InventoryTrackList[4].activeSelf);
		lScreen.OnLeftLegClick();
		Assert.All(lScreen.m_InventoryTrackList, t => Assert.False(t.activeSelf));
		Assert.False(lScreen.mLeftLegSelected.activeSelf);
		lScreen.OnLeftLegClick();
		Assert.True(lScreen.m_InventoryTrackList[4].activeSelf);
		Assert.True(lScreen.mLeftLegSelected.activeSelf);
	}

	[Theory]
	[InlineData(GameEnums.SCREEN.CUSTOMIZATION, true)]
	[InlineData(GameEnums.SCREEN.HERO_SELECTOR, true)]
	[InlineData(GameEnums.SCREEN.HUD, false)]
	public void PosingScreensStripTheGameplayComponents(GameEnums.SCREEN aScreen, bool aStripped)
	{
		// The screen is shown before the hero exists; one step later the customization and hero
		// selector screens have stripped all four components, the remover included, while under
		// the HUD all four stay.
		ScreenManager.Instance.ShowScreen(aScreen.ToRData());
		GameObject lHero = new GameObject("Tahu");
		lHero.AddComponent<Rigidbody>();
		lHero.AddComponent<CapsuleCollider>();
		lHero.AddComponent<ToaFXHandler>();
		lHero.AddComponent<CustomizationScriptRemover>();

		EngineHost.Step();

		Assert.Equal(aStripped, lHero.GetComponent<Rigidbody>() == null);
		Assert.Equal(aStripped, lHero.GetComponent<CapsuleCollider>() == null);
		Assert.Equal(aStripped, lHero.GetComponent<ToaFXHandler>() == null);
		Assert.Equal(aStripped, lHero.GetComponent<CustomizationScriptRemover>() == null);
	}
}
