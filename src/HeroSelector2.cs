/*
 * Runs the hero selection screen. It keeps the selected hero, moves it with the arrow buttons or
 * swipe messages, and switches Tahu, Kopaka and Onua between their base and special variants.
 * Every change goes through ShowCurrentHero, which saves the hero to the player profile and then
 * broadcasts the hero-changed and localization-changed messages that the background and 3D scene
 * listen for. Three per-hero flags remember which variant was picked, so cycling back to that hero
 * restores it. An open description panel shifts both cameras sideways and blocks cycling.
 * Selecting a hero leads to the region map or to the hero's element map.
 */
using FrimaEngine;
using System.Collections.Generic;
using UnityEngine;

public class HeroSelector2 : FrimaEngine.UIScreen
{
    /// <summary>
    /// The selected hero. ShowCurrentHero writes it into the player profile, and other components
    /// read it from there.
    /// </summary>
    GameEnums.HEROES m_CurrentHeroSelected;
    
    public GameObject mDescriptionGroup ;
    public GameObject mFullScreenGroup;
    public Camera m_ScreenCamera;
    public GameObject m_HeroContainer;
    public UIButton m_SwapHeroButton;
    public UIButton m_CustomizationButton;
    public List<UISprite> m_HeroName;
    public UISprite m_HeroIcon;
    GameObject m_CurrentHero3d;
    Vector3 m_Vector3Temp;
    public UILabel m_TitleDescription;
    public UILabel m_DescriptionDescription;
    public List<UISprite> m_DescriptionBorder;
    public GameObject m_BossSpiderToken;
    public GameObject m_BossSpiderTokenDisabled;
    public GameObject m_UnseenPartsIcon;

    public UILabel m_TxtTotalPieces;

    private int PODIUM_COUNT = 6;
    /// <summary>
    /// Upper bound for cycling in IncrementHero and DecrementHero. With 6, the index wraps within
    /// 0..5.
    /// </summary>
    private int HERO_COUNT = 6;

    /// <summary>
    /// Set per hero when its special variant is chosen. SetProperCurrentSpecialHero reads them to
    /// turn a base value back into the special one after cycling past that hero.
    /// </summary>
    private bool mIsTahuSpecial = false;
    private bool mIsKopakaSpecial = false;
    private bool mIsOnuaSpecial = false;
    /// <summary>
    /// While true, left and right cycling is ignored, and OnHeroSelected shifts the main camera
    /// back before leaving.
    /// </summary>
    private bool m_IsDescriptionOpen = false;

    public override void InitInfos( object a_Infos )
    {
        base.InitInfos(a_Infos);
    }

    void Start()
    {
        // Shows the unlocked pieces over the total, for example "12 / 40".
        m_TxtTotalPieces.text = MonoSingleton<PlayerProfileManager>.Instance.GetAmountOfUnlockedPiece().ToString() +" / "+
		                MonoSingleton<PlayerProfileManager>.Instance.GetTotalAmountOfPieceToUnlock().ToString();
        // Start from the saved hero. Only that hero's special flag can start out true.
        m_CurrentHeroSelected = MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHero();
        mIsTahuSpecial = m_CurrentHeroSelected == GameEnums.HEROES.TAHU_FIRE_SPECIAL;
        mIsKopakaSpecial = m_CurrentHeroSelected == GameEnums.HEROES.KOPAKA_ICE_SPECIAL;
        mIsOnuaSpecial = m_CurrentHeroSelected == GameEnums.HEROES.ONUA_EARTH_SPECIAL;

        // The saved hero is written back and broadcast right away, so listeners match it as soon
        // as the screen opens.
        ShowCurrentHero();
        HandleSwapHeroButton();
        HandleCustomizationButton();

        // Swipe directions map to the opposite arrow: a left swipe moves to the next hero, as the
        // right button does.
        Messenger.AddListener( EventConstants.SWIPE_LEFT, OnSwipeLeft );
        Messenger.AddListener( EventConstants.SWIPE_RIGHT, OnSwipeRight );

        MonoSingleton<AnalycticManager>.Instance.LogPageView("HeroSelector");
    }

    void Update()
    {
        // Pressing Escape ends the running process at once.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            System.Diagnostics.Process.GetCurrentProcess().Kill();

        }

    }

    /// <summary>
    /// Reapplies the saved customization on six hero objects found by their scene names. Each name
    /// must resolve to an object that carries a CustomizationHandler.
    /// </summary>
    void ReloadCustomization()
    {
        ReapplyCustomization("Tahu");
        ReapplyCustomization("Kopaka");
        ReapplyCustomization("Onua");
        ReapplyCustomization("Gali");
        ReapplyCustomization("Pohatu");
        ReapplyCustomization("Lewa");
    }

    void ReapplyCustomization(string aHeroName)
    {
        GameObject mHero = GameObject.Find(aHeroName);
        CustomizationHandler mCustomHandler = mHero.GetComponent<CustomizationHandler>();
        mCustomHandler.LoadAndSetCustomization();
    }

    void HandleCustomizationButton()
    {
        // Customization is off while the profile's current hero is a special edition. The hero is
        // already saved by ShowCurrentHero when this runs.
        m_CustomizationButton.isEnabled = !MonoSingleton<PlayerProfileManager>.Instance.IsCurrentHeroSpecialEdition();
    }

    void OnSwipeRight()
    {
        OnLeftButtonClicked();
    }

    void OnSwipeLeft()
    {
        OnRightButtonClicked();
    }

    void OnDestroy()
    {
        // Removes the same delegates added in Start, so the messenger holds no reference to the
        // destroyed screen.
        Messenger.RemoveListener( EventConstants.SWIPE_LEFT, OnSwipeLeft );
        Messenger.RemoveListener( EventConstants.SWIPE_RIGHT, OnSwipeRight );
    }

    /// <summary>
    /// The order matters. DecrementHero picks the base hero, ShowCurrentHero may turn it into its
    /// special and saves it, and then the swap button reads the final value.
    /// </summary>
    public void OnLeftButtonClicked()
    {
        if(!m_IsDescriptionOpen)
        {
            DecrementHero();
            ShowCurrentHero();
            HandleSwapHeroButton();    
        }
    }

    void HandleSwapHeroButton()
    {
        // IsHeroAvailableOnPLatform is true only for the two Kopaka values, so in practice
        // swapping is enabled only on Kopaka.
        m_SwapHeroButton.isEnabled = CurrentHeroHasSuperHero() && IsHeroAvailableOnPLatform();
    }

    bool IsHeroAvailableOnPLatform()
    {
        return m_CurrentHeroSelected == GameEnums.HEROES.KOPAKA_ICE_SPECIAL || m_CurrentHeroSelected == GameEnums.HEROES.KOPAKA_ICE;
    }

    /// <summary>
    /// The swap button state is not recomputed here. Both Kopaka values give the same result, so it
    /// would not change.
    /// </summary>
    public void OnSwapSuperHeroButtonClicked()
    {
        SwapSuperHero();
        ShowCurrentHero();
        HandleCustomizationButton();
    }

    /// <summary>
    /// Toggles between base and special for the three paired heroes and updates the matching flag.
    /// Any other hero falls to the default, which becomes TAHU_FIRE without touching any flag. For
    /// example, GALI_WATER becomes TAHU_FIRE, and if mIsTahuSpecial is set, ShowCurrentHero then
    /// turns it into TAHU_FIRE_SPECIAL.
    /// </summary>
    public void SwapSuperHero()
    {
        switch (m_CurrentHeroSelected)
        { 
            case GameEnums.HEROES.TAHU_FIRE:
                m_CurrentHeroSelected = GameEnums.HEROES.TAHU_FIRE_SPECIAL;
                mIsTahuSpecial = true;                
                break;
            case GameEnums.HEROES.TAHU_FIRE_SPECIAL:
                m_CurrentHeroSelected = GameEnums.HEROES.TAHU_FIRE;
                mIsTahuSpecial = false;
                break;
            case GameEnums.HEROES.KOPAKA_ICE_SPECIAL:
                m_CurrentHeroSelected = GameEnums.HEROES.KOPAKA_ICE;
                mIsKopakaSpecial = false;
                break;
            case GameEnums.HEROES.KOPAKA_ICE:
                m_CurrentHeroSelected = GameEnums.HEROES.KOPAKA_ICE_SPECIAL;
                mIsKopakaSpecial = true;
                break;
            case GameEnums.HEROES.ONUA_EARTH:
                m_CurrentHeroSelected = GameEnums.HEROES.ONUA_EARTH_SPECIAL;
                mIsOnuaSpecial = true;
                break;
            case GameEnums.HEROES.ONUA_EARTH_SPECIAL:
                m_CurrentHeroSelected = GameEnums.HEROES.ONUA_EARTH;
                mIsOnuaSpecial = false;
                break;
            default:
                m_CurrentHeroSelected = GameEnums.HEROES.TAHU_FIRE;                
                break;
        }
    }

    bool CurrentHeroHasSuperHero()
    {
        // True for the six values of the three paired heroes.
        return m_CurrentHeroSelected == GameEnums.HEROES.TAHU_FIRE ||
               m_CurrentHeroSelected == GameEnums.HEROES.TAHU_FIRE_SPECIAL ||
               m_CurrentHeroSelected == GameEnums.HEROES.KOPAKA_ICE ||
               m_CurrentHeroSelected == GameEnums.HEROES.KOPAKA_ICE_SPECIAL ||
               m_CurrentHeroSelected == GameEnums.HEROES.ONUA_EARTH ||
               m_CurrentHeroSelected == GameEnums.HEROES.ONUA_EARTH_SPECIAL;
    }

    void ShowCurrentHero()
    {
        // The variant is resolved first and saved before the broadcasts. Listeners that read
        // GetCurrentHero therefore see the new value, and so do the boss, unseen-parts and
        // customization handlers that follow.
        SetProperCurrentSpecialHero();
        MonoSingleton<PlayerProfileManager>.Instance.SetCurrentHero(m_CurrentHeroSelected);
        Messenger.Broadcast(EventConstants.HERO_SELECTOR_HERO_CHANGED);
        Messenger.Broadcast(EventConstants.LOCALIZED_CHANGED);
        HandleBossTrophy();
        HandleUnseenPartsIcon();
        HandleCustomizationButton();
    }

    /// <summary>
    /// Only upgrades a base value to its special when the flag is set. Special values are never
    /// downgraded here.
    /// </summary>
    void SetProperCurrentSpecialHero()
    {
        if (m_CurrentHeroSelected == GameEnums.HEROES.TAHU_FIRE && mIsTahuSpecial)
        {
            m_CurrentHeroSelected = GameEnums.HEROES.TAHU_FIRE_SPECIAL;
        }

        if (m_CurrentHeroSelected == GameEnums.HEROES.KOPAKA_ICE && mIsKopakaSpecial)
        {
            m_CurrentHeroSelected = GameEnums.HEROES.KOPAKA_ICE_SPECIAL;
        }

        if (m_CurrentHeroSelected == GameEnums.HEROES.ONUA_EARTH && mIsOnuaSpecial)
        {
            m_CurrentHeroSelected = GameEnums.HEROES.ONUA_EARTH_SPECIAL;
        }
    }

    void HandleBossTrophy()
    {
        // Three cases. If the boss is killed and the token is seen, the token is shown. If it is
        // killed but the token is unseen, the token is shown, tagged as seen, and a popup opens.
        // Otherwise the disabled token is shown. Tagging the token means the popup appears once
        // per hero.
        BossKillHeroInfo mBossInfo = MonoSingleton<PlayerProfileManager>.Instance.GetBossKillInfo(m_CurrentHeroSelected);

        if (mBossInfo.mHasKilledLordSpider && mBossInfo.mHasSeenLordSpiderToken)
        {
            m_BossSpiderToken.SetActive(true);
            m_BossSpiderTokenDisabled.SetActive(false);
        }
        else if (mBossInfo.mHasKilledLordSpider && !mBossInfo.mHasSeenLordSpiderToken)
        {
            m_BossSpiderToken.SetActive(true);
            m_BossSpiderTokenDisabled.SetActive(false);
            MonoSingleton<PlayerProfileManager>.Instance.TagLordSpiderTokenSeen(m_CurrentHeroSelected);

            // The popup text keys depend on whether the boss has been beaten with every hero.
            // ApplicationManager holds them for the popup screen to read.
            if(MonoSingleton<PlayerProfileManager>.Instance.IsBossBeatenWithAllHeroes())
            {
                MonoSingleton<ApplicationManager>.Instance.m_FinalPopupTitle = "firstend_title";
                MonoSingleton<ApplicationManager>.Instance.m_FinalPopupDescription = "firstend_description";
                ScreenManager.Instance.ShowScreen( GameEnums.SCREEN.POP_UP.ToRData() );
            }
            else
            {
                MonoSingleton<ApplicationManager>.Instance.m_FinalPopupTitle = "campaign_title";
                MonoSingleton<ApplicationManager>.Instance.m_FinalPopupDescription = "campaign_description";
                ScreenManager.Instance.ShowScreen( GameEnums.SCREEN.POP_UP.ToRData() );
            }
        }
        else
        {
            m_BossSpiderToken.SetActive(false);
            m_BossSpiderTokenDisabled.SetActive(true);
        }
    }

    void HandleUnseenPartsIcon()
    {
        // Shows the icon when the profile reports parts for this hero that have not been seen yet.
        if (MonoSingleton<PlayerProfileManager>.Instance.HasUnseenPartsForHero(m_CurrentHeroSelected))
        {
            m_UnseenPartsIcon.SetActive(true);
        }
        else
        {
            m_UnseenPartsIcon.SetActive(false);
        }
    }

    public void OnCustomizationClicked()
    {
        // Records that the hero selector should come back afterwards. It then hides the Hud and
        // MainMenu layers and shows customization on the Hud layer.
        MonoSingleton<ApplicationManager>.Instance.m_UIToShowInHeroSelector = GameEnums.SCREEN.HERO_SELECTOR.ToRData();
        ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("Hud"));
        ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("MainMenu"));
        ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.CUSTOMIZATION.ToRData(), ScreenManager.Instance.GetLayerByName("Hud") );
    }

    string GetHeroIconSpriteName()
    {
        // Builds the name from the hero's RData name: a name X gives "ICO_Character_X_UI".
        return "ICO_Character_" + m_CurrentHeroSelected.ToRData().name + "_UI";
    }

    string GetHeroSpriteName()
    {
        return "Nametag_" + m_CurrentHeroSelected.ToRData().name + "_UI";
    }

    public void OnRightButtonClicked()
    {
        // Mirror of OnLeftButtonClicked, stepping forward instead.
        if(!m_IsDescriptionOpen)
        {
            IncrementHero();
            ShowCurrentHero();
            HandleSwapHeroButton();                
        }        
    }

    public void OnDescriptionClicked()
    {
        GameObject mScript = GameObject.Find("Script");
        HeroSelectorLevel mScriptHero = mScript.GetComponent<HeroSelectorLevel>();
        // Ignored while the 3D camera tween runs. This needs an object named "Script" that carries
        // a HeroSelectorLevel component.
        if (mScriptHero.m_IsInTransition)
        {
            return;
        }
        Vector3 mCameraPosition = Camera.main.transform.localPosition;
        // Shifts the main camera 2.25 to the left. OnDescriptionCloseClicked and OnHeroSelected
        // shift it back by the same amount, so these offsets must stay equal.
        mCameraPosition.x -= 2.25f;
        Camera.main.transform.localPosition = mCameraPosition;

        

        m_IsDescriptionOpen = true;
        m_Vector3Temp = m_ScreenCamera.transform.localPosition;
        // Moves the UI camera to x = 520 to bring the description panel into view. Closing the
        // panel puts it back at 0.
        m_Vector3Temp.x = 480.0f + 20.0f + 20.0f;
        m_ScreenCamera.transform.localPosition = m_Vector3Temp;
        mDescriptionGroup.SetActive(true);
        mFullScreenGroup.SetActive(false);


        // Builds localization keys from the lower-cased element name. An element FIRE gives
        // "title_fire" and "info_fire".
        string mCurrHeroStr = MonoSingleton<PlayerProfileManager>.Instance.GetHeroElement(m_CurrentHeroSelected).ToString().ToLower();

        m_TitleDescription.text = MonoSingleton<LocalizationManager>.Instance.GetString("title_" + mCurrHeroStr);
        m_DescriptionDescription.text = MonoSingleton<LocalizationManager>.Instance.GetString("info_" + mCurrHeroStr);
    }

    public void OnDescriptionCloseClicked()
    {

        Vector3 mCameraPosition = Camera.main.transform.localPosition;
        mCameraPosition.x += 2.25f;
        Camera.main.transform.localPosition = mCameraPosition;

        m_IsDescriptionOpen = false;
        m_Vector3Temp = m_ScreenCamera.transform.localPosition;
        m_Vector3Temp.x = 0;
        m_ScreenCamera.transform.localPosition = m_Vector3Temp;
        mDescriptionGroup.SetActive(false);
        mFullScreenGroup.SetActive(true);
    }

    public void OnHeroSelected()
    {
        // Undoes the description offset on the main camera before the screen changes.
        if (m_IsDescriptionOpen)
        {
            Vector3 mCameraPosition = Camera.main.transform.localPosition;
            mCameraPosition.x += 2.25f;
            Camera.main.transform.localPosition = mCameraPosition;
        }
        // The next screen comes from the profile's GetMapFromCurrentHero, not from the local
        // method of the same name.
        GoToMap(m_CurrentHeroSelected, MonoSingleton<PlayerProfileManager>.Instance.GetMapFromCurrentHero().ToRData());
    }

    void GoToMap(GameEnums.HEROES aHero, RData aNextScreen)
    {
        MonoSingleton<PlayerProfileManager>.Instance.SetCurrentHero(aHero);
        MonoSingleton<LegoScreenManager>.Instance.HideScreen(GameEnums.SCREEN.HERO_SELECTOR.ToRData());

        // Once level 4 is complete the region map opens. Otherwise the current map element is set
        // to the hero's element and the element map opens.
        if (MonoSingleton<PlayerProfileManager>.Instance.IsMyLevel4Complete())
        {
            ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.MAP_REGION.ToRData());
        }
        else
        {
            MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement = MonoSingleton<PlayerProfileManager>.Instance.GetHeroElement(aHero);
            ScreenManager.Instance.ShowScreen(aNextScreen);
        }
    }

    GameEnums.SCREEN GetMapFromCurrentHero()
    {
        // Both variants of a hero map to the same element map. Any hero not listed leads to the
        // tutorial.
        switch (m_CurrentHeroSelected)
        {
            case GameEnums.HEROES.GALI_WATER:
                return GameEnums.SCREEN.MAP_WATER;
            case GameEnums.HEROES.KOPAKA_ICE:
                return GameEnums.SCREEN.MAP_ICE;
            case GameEnums.HEROES.KOPAKA_ICE_SPECIAL:
                return GameEnums.SCREEN.MAP_ICE;
            case GameEnums.HEROES.LEWA_JUNGLE:
                return GameEnums.SCREEN.MAP_JUNGLE;
            case GameEnums.HEROES.ONUA_EARTH:
                return GameEnums.SCREEN.MAP_EARTH;
            case GameEnums.HEROES.ONUA_EARTH_SPECIAL:
                return GameEnums.SCREEN.MAP_EARTH;
            case GameEnums.HEROES.POHATU_STONE:
                return GameEnums.SCREEN.MAP_STONE;
            case GameEnums.HEROES.TAHU_FIRE:
                return GameEnums.SCREEN.MAP_FIRE;
            case GameEnums.HEROES.TAHU_FIRE_SPECIAL:
                return GameEnums.SCREEN.MAP_FIRE;
            default:
                return GameEnums.SCREEN.TUTORIAL;
        }
    }

    void IncrementHero()
    {
        // Steps forward with wrap-around. With HERO_COUNT 6, 5 becomes 0.
        m_CurrentHeroSelected = (GameEnums.HEROES)(((int)m_CurrentHeroSelected + 1) % HERO_COUNT);
    }

    void DecrementHero()
    {
        // Steps back: 0 becomes -1, which is replaced by 5, and 3 becomes 2. The modulo and Abs
        // then keep the result within 0..5, so for example 8 becomes 7 and then 1.
        m_CurrentHeroSelected = (GameEnums.HEROES)((int)m_CurrentHeroSelected - 1);
        int mHeroIndex = (int)m_CurrentHeroSelected;
        if(mHeroIndex < 0)
        {
            mHeroIndex = HERO_COUNT - 1;
        }
        m_CurrentHeroSelected = (GameEnums.HEROES)Mathf.Abs(mHeroIndex % HERO_COUNT);
    }
}
