/*
 * Sets up a region's level-selection screen for the current map element. Awake works in order:
 * lock buttons and their enabled flags per level, completed markers, the endless and customization
 * buttons, daily-loot badges that read those enabled flags, hiding the hero, and a page-view log.
 * The click handlers hide the menu and background layers before starting a level or endless run,
 * or route to help, settings, customization, the region map or the hero selector.
 */
using UnityEngine;
using FrimaEngine;
using ExtensionsMethods;

using System.Collections.Generic;

public class MapDetailViewGeneric : UIScreen
{
	public List<GameObject> m_CharacterImages;
	public GameEnums.ELEMENTS m_RegionElementId;
	public List<GameObject> m_ArenaButtons;
	public List<GameObject> m_ArenaButtonsCompleted;
	public GameObject m_EndlessMode;
	public GameObject m_EndlessButtonGroup;
	public UIButton m_CustomizationBtn;
	
	void Awake()
	{	
		// This is set once the first locked level in button order is found, and only that level's
		// button stays clickable.
		bool foundFirstLevelUnlocked = false;

		// Handle level lock unlock icon
		m_RegionElementId = PlayerProfileManager.Instance.m_CurrentMapElement;
		for(int i = 0; i < m_ArenaButtons.Count; i++)
		{
			// Levels are numbered from 1, so button i stands for level i+1; these buttons are
			// active only while their level is locked.
			bool isUnlocked = PlayerProfileManager.Instance.IsLevelUnlocked(m_RegionElementId, (i+1));
			m_ArenaButtons[i].SetActive(!isUnlocked);

			// Only the first locked level gets an enabled button; with levels 1 and 2 unlocked and
			// 3 to 5 locked, only index 2 (level 3) is enabled.
			if(!isUnlocked && !foundFirstLevelUnlocked)
			{
				// Keep only the first level unlock to be the only one to be clickable
				m_ArenaButtons[i].GetComponent<UIButton>().isEnabled = true;
				foundFirstLevelUnlocked = true;
			}
			else
			{
				m_ArenaButtons[i].GetComponent<UIButton>().isEnabled = false;
			}
		}

		// Handle level complete
		for(int i = 0; i < m_ArenaButtonsCompleted.Count; i++)
		{
			bool isUnlocked = PlayerProfileManager.Instance.IsLevelUnlocked(m_RegionElementId, (i+1));
			// Completed markers show for every unlocked level, the inverse of the lock buttons
			// above.
			m_ArenaButtonsCompleted[i].SetActive(isUnlocked);
		}

		// Handle Endless mode
		m_EndlessMode.SetActive(true);
		m_EndlessMode.GetComponent<UIButton>().isEnabled = PlayerProfileManager.Instance.CanPlayEndless();

		// Handle character button
		m_CustomizationBtn.isEnabled = !PlayerProfileManager.Instance.IsCurrentHeroSpecialEdition();
		// The Daily badge reflects unseen hero parts only when the button is enabled; for
		// special-edition heroes the badge is left unchanged.
		if(m_CustomizationBtn.isEnabled)
		{
			if(PlayerProfileManager.Instance.HasUnseenPartsForHero(PlayerProfileManager.Instance.GetCurrentHero()))
			{
				m_CustomizationBtn.transform.Find("Daily").gameObject.SetActive(true);
			}
			else
			{
				m_CustomizationBtn.transform.Find("Daily").gameObject.SetActive(false);
			}
		}
		
		// Handle daily loot
		HandleUnlockPieceIcon();

		// Handle hero
		ShowProperHero();
		
		SendFlurryAnalyctic();
	}
	
	void HandleUnlockPieceIcon()
	{
		// The fire region's highest level sets the loop count for every region, and each index
		// needs a LevelN child and an arena button. This must run after Awake sets the enabled
		// flags.
		int totalLevel = GameEnums.GetHighestMapLevel(GameEnums.ELEMENTS.FIRE);
		
		for(int i = 0; i < totalLevel; i++)
		{
			Transform parent = this.gameObject.transform.FindChildRecursively("Level" + (i+1).ToString());
			Transform dailyImage = parent.FindChild("Daily");
			bool shouldGiveLoot = PlayerProfileManager.Instance.ShouldGiveLoot(m_RegionElementId, i+1);
			bool active = m_ArenaButtons[i].GetComponent<UIButton>().isEnabled;
			// A loot badge can show only on the single enabled level, level 3 in the case above,
			// and only when loot is due there.
			dailyImage.gameObject.SetActive(shouldGiveLoot && active);
		}
		
		// Set the daily endless
		GameEnums.ELEMENTS endlessDaily = PlayerProfileManager.Instance.GetElementDailyEndless();
		// The endless badge is only ever turned on here, when this region matches the daily
		// endless element and the daily endless is available.
		if(m_RegionElementId == endlessDaily)
		{
			if(PlayerProfileManager.Instance.IsEndlessDailyAvailable())
			{
				m_EndlessButtonGroup.transform.FindChild("Daily").gameObject.SetActive(true);
			}
		}
	}
	
	void SendFlurryAnalyctic()
	{
		switch(m_RegionElementId)
		{
		case GameEnums.ELEMENTS.EARTH:
			AnalycticManager.Instance.LogPageView("MapDetailEarth");
			break;
		case GameEnums.ELEMENTS.FIRE:
			AnalycticManager.Instance.LogPageView("MapDetailFire");
			break;
		case GameEnums.ELEMENTS.ICE:
			AnalycticManager.Instance.LogPageView("MapDetailIce");
			break;
		case GameEnums.ELEMENTS.JUNGLE:
			AnalycticManager.Instance.LogPageView("MapDetailJungle");
			break;
		case GameEnums.ELEMENTS.RUINED_CITY:
			AnalycticManager.Instance.LogPageView("MapDetailRuinedCity");
			break;
		case GameEnums.ELEMENTS.STONE:
			AnalycticManager.Instance.LogPageView("MapDetailStone");
			break;
		case GameEnums.ELEMENTS.WATER:
			AnalycticManager.Instance.LogPageView("MapDetailWater");
			break;
		}
	}

	public void ShowProperHero()
	{
		// Records this region's map screen for the hero selector, then hides the current hero
		// object found through the scene's "Script" object.
		ApplicationManager.Instance.m_UIToShowInHeroSelector  = PlayerProfileManager.Instance.GetMapScreenFromElement(PlayerProfileManager.Instance.m_CurrentMapElement);
		GameObject script = GameObject.Find("Script");
		HeroSelectorLevel heroSelector = (HeroSelectorLevel)script.GetComponent("HeroSelectorLevel");
		GameObject mainChar = heroSelector.GetCurrentHero();
		mainChar.SetActive(false);
	}
	
	public void OnBackClick()
	{
		// With level 4 complete, back goes to the region map; otherwise the HUD layer is hidden
		// too and the hero selector is shown.
		if(PlayerProfileManager.Instance.IsMyLevel4Complete())
		{			
			ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("MainMenu"));
			ScreenManager.Instance.ShowScreen(ERDataUtil.ToRData(GameEnums.SCREEN.MAP_REGION));
		}
		else
		{
			// In HUD
			ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("Hud"));
			ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("MainMenu"));
			
			ScreenManager.Instance.ShowScreen(ERDataUtil.ToRData(GameEnums.SCREEN.HERO_SELECTOR));
		}
	}
	
	public void OnHelpClick()
	{
		ScreenManager.Instance.ShowScreen(ERDataUtil.ToRData(GameEnums.SCREEN.HOW_TO_PLAY));
	}
	
	public void OnSettingClick()
	{
		ScreenManager.Instance.ShowScreen(ERDataUtil.ToRData(GameEnums.SCREEN.SETTING), OnSettingPageLoaded);
	}
	
	public void OnCustomizationClick()
	{
		// In HUD
		ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("Hud"));
		ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("MainMenu"));

		ScreenManager.Instance.ShowScreen(ERDataUtil.ToRData(GameEnums.SCREEN.CUSTOMIZATION), ScreenManager.Instance.GetLayerByName("Hud"));
	}
	
	private void OnSettingPageLoaded(UIScreen obj)
	{
	}
	
	/// <summary>
	/// Each level handler hides the MainMenu and Background layers before PlayLevel; they differ
	/// only in the level number passed.
	/// </summary>
	public void OnLevel1Click()
	{
		ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("MainMenu"));
		ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("Background"));
		
		LegoScreenManager.Instance.PlayLevel(m_RegionElementId, 1);
	}
	
	public void OnLevel2Click()
	{
		ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("MainMenu"));
		ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("Background"));
		
		LegoScreenManager.Instance.PlayLevel(m_RegionElementId, 2);
	}
	
	public void OnLevel3Click()
	{
		ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("MainMenu"));
		ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("Background"));
		
		LegoScreenManager.Instance.PlayLevel(m_RegionElementId, 3);
	}
	
	public void OnLevel4Click()
	{
		ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("MainMenu"));
		ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("Background"));
		
		LegoScreenManager.Instance.PlayLevel(m_RegionElementId, 4);
	}
	
	public void OnLevel5Click()
	{
		ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("MainMenu"));
		ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("Background"));
		
		LegoScreenManager.Instance.PlayLevel(m_RegionElementId, 5);
	}
	
	public void OnEndlessClick()
	{
		// handle daily chest
		GameEnums.ELEMENTS endlessDaily = PlayerProfileManager.Instance.GetElementDailyEndless();
		// The daily-loot flag is set before PlayEndless runs, and only when the region matches the
		// daily endless element and the daily endless is still available.
		if(m_RegionElementId == endlessDaily && PlayerProfileManager.Instance.IsEndlessDailyAvailable())
		{
			ApplicationManager.Instance.m_StartedEndlessWithDailyLoot = true;
		}

		ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("MainMenu"));
		ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("Background"));
		
		LegoScreenManager.Instance.PlayEndless(m_RegionElementId);
	}
}
