/*
 * Runs the world-selection screen. On start it hides the hero model shown by the hero selector,
 * enables each world button from the player profile, and turns "Daily" badges on or off for the
 * element buttons and the customization button. A world click writes the chosen element into the
 * profile's m_CurrentMapElement, hides this screen and shows that world's map screen. The ruined
 * city instead hides the menu and background layers and starts its level 1 directly. Help and
 * settings open on top of this screen without hiding it.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;

public class MapRegion : UIScreen {
    
    public List<GameObject> m_CharacterImages;
    /// <summary>
    /// Indexed by element number 0 to 5 in HandleUnlockPieceIcon, so it needs at least six entries,
    /// ordered like the first six ELEMENTS values, each with a child named "Daily".
    /// </summary>
    public List<GameObject> m_ElementButtonGroup;
    public UIButton m_IceButton;
    public UIButton m_FireButton;
    public UIButton m_EarthButton;
    public UIButton m_WaterButton;
    public UIButton m_StoneButton;
    public UIButton m_JungleButton;
    public UIButton m_RuinedCityButton;

    public UIButton m_CustomizationBtn;


    void Start() {
        // Runs first, so the hero selector is told to return to this screen and the current hero's
        // model is hidden before the buttons are set up.
        ShowProperHero();

        // A world button is usable when it matches the current hero's element or once every zone
        // is done; the ruined city button follows its own rule below.
        m_IceButton.isEnabled  = IsWorldAccessible(GameEnums.ELEMENTS.ICE);
        m_FireButton.isEnabled = IsWorldAccessible(GameEnums.ELEMENTS.FIRE);
        m_EarthButton.isEnabled = IsWorldAccessible(GameEnums.ELEMENTS.EARTH);
        m_WaterButton.isEnabled = IsWorldAccessible(GameEnums.ELEMENTS.WATER);
        m_StoneButton.isEnabled = IsWorldAccessible(GameEnums.ELEMENTS.STONE);
        m_JungleButton.isEnabled = IsWorldAccessible(GameEnums.ELEMENTS.JUNGLE);

        // Special-edition heroes cannot be customized. The badge is only updated while the button
        // is enabled, so a disabled button keeps the badge state its prefab had.
        m_CustomizationBtn.isEnabled = !MonoSingleton<PlayerProfileManager>.Instance.IsCurrentHeroSpecialEdition();
        if (m_CustomizationBtn.isEnabled) {
            if (MonoSingleton<PlayerProfileManager>.Instance.HasUnseenPartsForHero(MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHero())) {
                m_CustomizationBtn.transform.Find("Daily").gameObject.SetActive(true);
            } else {
                m_CustomizationBtn.transform.Find("Daily").gameObject.SetActive(false);
            }
        }
        // Ruined city access depends only on boss availability for the current hero, not on
        // IsWorldAccessible.
        m_RuinedCityButton.isEnabled = MonoSingleton<PlayerProfileManager>.Instance.IsBossAvailableWithCurrentHero();

        MonoSingleton<AnalycticManager>.Instance.LogPageView("MapRegion");

        HandleUnlockPieceIcon();
    }

    /// <summary>
    /// The badge stays on only when the world is accessible and ShouldGiveLoot is true for every
    /// level from 1 to the world's highest. For example, with a highest level of 3, a false result
    /// for level 2 clears the flag and ends the inner loop.
    /// </summary>
    private void HandleUnlockPieceIcon() {
        GameEnums.ELEMENTS dailyEndlessElement = MonoSingleton<PlayerProfileManager>.Instance.GetElementDailyEndless();

        for (int i = 0; i < 6; ++i) {
            bool hasNewPieces = IsWorldAccessible((GameEnums.ELEMENTS)i);

            // Level ids passed to the profile are 1-based, hence levelidx + 1.
            for (int levelidx = 0; levelidx < GameEnums.GetHighestMapLevel((GameEnums.ELEMENTS)i); ++levelidx) {
                if (!MonoSingleton<PlayerProfileManager>.Instance.ShouldGiveLoot((GameEnums.ELEMENTS)i, levelidx + 1)) {
                    hasNewPieces = false;
                    break;
                }
            }

            // For the element of the daily endless run, an available run lights the badge even if
            // the loot check failed.
            if ((int)dailyEndlessElement == i) {
                hasNewPieces = hasNewPieces || MonoSingleton<PlayerProfileManager>.Instance.IsEndlessDailyAvailable();
            }

            m_ElementButtonGroup[i].transform.Find("Daily").gameObject.SetActive(hasNewPieces);
        }
    }

    /// <summary>
    /// True when aElementId is the current hero's element, or for any element once AllZoneAreDone
    /// reports true.
    /// </summary>
    private bool IsWorldAccessible(GameEnums.ELEMENTS aElementId) {
        GameEnums.HEROES currentHero = MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHero();
        return MonoSingleton<PlayerProfileManager>.Instance.GetHeroElement(currentHero) == aElementId || MonoSingleton<PlayerProfileManager>.Instance.AllZoneAreDone();
    }
    public void OnBackClick() {
        MonoSingleton<LegoScreenManager>.Instance.HideScreen(GameEnums.SCREEN.MAP_REGION.ToRData());
        ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.HERO_SELECTOR.ToRData());
    }

    public void OnHelpClick() {
        ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.HOW_TO_PLAY.ToRData());        
    }

    public void OnSettingClick() {
        ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.SETTING.ToRData(), OnSettingPageLoaded);
    }

    public void OnCustomizationClick() {
        MonoSingleton<LegoScreenManager>.Instance.HideScreen(GameEnums.SCREEN.MAP_REGION.ToRData());
        ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.CUSTOMIZATION.ToRData(), ScreenManager.Instance.GetLayerByName("Hud"));        
    }

    private void OnSettingPageLoaded(UIScreen obj) {
        
    }

    /// <summary>
    /// Each world handler sets the profile's current element before switching screens, so code that
    /// runs afterwards sees the selected world.
    /// </summary>
    public void OnIceClick() {
        MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement = GameEnums.ELEMENTS.ICE;
        MonoSingleton<LegoScreenManager>.Instance.HideScreen(GameEnums.SCREEN.MAP_REGION.ToRData());
        ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.MAP_ICE.ToRData());        
    }

    public void OnWaterClick() {
        MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement = GameEnums.ELEMENTS.WATER;
        MonoSingleton<LegoScreenManager>.Instance.HideScreen(GameEnums.SCREEN.MAP_REGION.ToRData());
        ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.MAP_WATER.ToRData());        
    }

    public void OnJungleClick() {
        MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement = GameEnums.ELEMENTS.JUNGLE;
        MonoSingleton<LegoScreenManager>.Instance.HideScreen(GameEnums.SCREEN.MAP_REGION.ToRData());
        ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.MAP_JUNGLE.ToRData());        
    }

    public void OnFireClick() {
        MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement = GameEnums.ELEMENTS.FIRE;
        MonoSingleton<LegoScreenManager>.Instance.HideScreen(GameEnums.SCREEN.MAP_REGION.ToRData());
        ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.MAP_FIRE.ToRData());        
    }

    public void OnEarthClick() {
        MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement = GameEnums.ELEMENTS.EARTH;
        MonoSingleton<LegoScreenManager>.Instance.HideScreen(GameEnums.SCREEN.MAP_REGION.ToRData());
        ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.MAP_EARTH.ToRData());        
    }

    public void OnStoneClick() {
        MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement = GameEnums.ELEMENTS.STONE;
        MonoSingleton<LegoScreenManager>.Instance.HideScreen(GameEnums.SCREEN.MAP_REGION.ToRData());
        ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.MAP_STONE.ToRData());        
    }

    /// <summary>
    /// Skips any map screen: hides the main menu and background layers and launches level 1 of the
    /// ruined city.
    /// </summary>
    public void OnRuinedCityClick() {
        MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement = GameEnums.ELEMENTS.RUINED_CITY;
        ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("MainMenu"));
        ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("Background"));
        MonoSingleton<LegoScreenManager>.Instance.PlayLevel(GameEnums.ELEMENTS.RUINED_CITY, 1);
      }


    /// <summary>
    /// Finds the scene object named "Script" and hides the hero model its HeroSelectorLevel reports
    /// as current; it throws if that object or component is absent.
    /// </summary>
    public void ShowProperHero() {
        MonoSingleton<ApplicationManager>.Instance.m_UIToShowInHeroSelector = GameEnums.SCREEN.MAP_REGION.ToRData();

        GameObject heroSelectorLevel = GameObject.Find("Script");
        HeroSelectorLevel heroSelector = heroSelectorLevel.GetComponent<HeroSelectorLevel>();
        
        GameObject currentHero = heroSelector.GetCurrentHero();
        currentHero.SetActive(false);
    }
}
