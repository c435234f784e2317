/*
 * Builds the end-of-level screen once on start. It hides the HUD, shows the best combo, run score
 * and stored high score, and saves a new high score when beaten. When loot is due it awards and
 * displays a random customization part, then reports completion to analytics and picks which
 * buttons apply. Each button handler broadcasts a PLAY_OUT_SEQUENCE name and unloads the screen,
 * which also resets the camera offset Start applied. Reward parts are loaded by a name built from
 * element and part id and tinted for the current hero.
 */
using UnityEngine;

using System.Globalization;

using FrimaEngine;

public class ResultScreen : UIScreen {

    public UILabel m_BestCombo;
    public UILabel m_BestScore;
    public UILabel m_HighScore;

    public UIButton m_BackToMap;
    public UIButton m_Replay;
    public UIButton m_NextLevel;

    public GameObject m_RewardLootPopup;
    public GameObject m_RewardLootParent;

    public GameObject m_3ButtonContainer;
    public GameObject m_1ButtonContainer;

    public float m_CameraPauseOffset = -6;
    
    void Start() {        
        MonoSingleton<ApplicationManager>.Instance.m_IsInGame = false;
        MonoSingleton<LegoScreenManager>.Instance.HideScreen(GameEnums.SCREEN.HUD.ToRData());

        SaveHighScoreData score = MonoSingleton<PlayerProfileManager>.Instance.GetHighScoreData();
        m_BestCombo.text = "x" + MonoSingleton<PlayerProfileManager>.Instance.m_BestCombo;

        // The "#,#" format with a space separator turns 1234567 into "1 234 567"; a value of 0
        // gives an empty string with this format.
        NumberFormatInfo f = new NumberFormatInfo();
        f.NumberGroupSeparator = " ";


        m_BestScore.text = MonoSingleton<PlayerProfileManager>.Instance.m_HighScore.ToString("#,#", f);
        m_HighScore.text = score.mBestScore.ToString("#,#", f);

        // The stored best is written back, and its label refreshed, only when this run's score is
        // higher.
        if(score.mBestScore < MonoSingleton<PlayerProfileManager>.Instance.m_HighScore) {
            score.mBestScore = MonoSingleton<PlayerProfileManager>.Instance.m_HighScore;
            MonoSingleton<PlayerProfileManager>.Instance.SetHighScoreData(score);
            m_HighScore.text = score.mBestScore.ToString("#,#", f);
        }

        MonoSingleton<AnalycticManager>.Instance.SetLevelEndCondition("Completed");
        // Called before SetGaveLoot below, so it reflects whether loot was still due when this run
        // ended.
        MonoSingleton<AnalycticManager>.Instance.SetIsFirstTime(MonoSingleton<PlayerProfileManager>.Instance.ShouldGiveLoot(MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement, MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapId));

        m_RewardLootPopup.SetActive(false);
        // Loot is due for a run started with daily loot or for a level whose loot ShouldGiveLoot
        // still reports. SetGaveLoot then records the award for the current element and map.
        if(MonoSingleton<ApplicationManager>.Instance.m_StartedEndlessWithDailyLoot || MonoSingleton<PlayerProfileManager>.Instance.ShouldGiveLoot(MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement, MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapId)) {
            CustomizationPart reward = MonoSingleton<PlayerProfileManager>.Instance.GetRandomLoot();
            MonoSingleton<PlayerProfileManager>.Instance.SetGaveLoot(MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement, MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapId);
            m_RewardLootPopup.SetActive(true);
            DisplayNewPart(reward.partElement, reward.partId);
            // A map id above the element's highest level marks an endless run; finishing one that
            // began with daily loot clears that flag and records the daily endless as done.
            if(MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapId > GameEnums.GetHighestMapLevel(MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement)
                && MonoSingleton<ApplicationManager>.Instance.m_StartedEndlessWithDailyLoot) {
                MonoSingleton<ApplicationManager>.Instance.m_StartedEndlessWithDailyLoot = false;
                MonoSingleton<PlayerProfileManager>.Instance.SetIsEndlessDailyDone();
            }
            
        }
        
        int idx = MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapId;
        int maxIdx = GameEnums.GetHighestMapLevel(MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement);

        // Continue to playing button
        m_NextLevel.gameObject.SetActive(true);
        // Same split as the pause menu. Regular levels up to the highest level outside the ruined
        // city report completion and allow Next Level; endless runs and the ruined city report an
        // endless completion and disable it.
        if(idx <= maxIdx && MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement != GameEnums.ELEMENTS.RUINED_CITY) {
            MonoSingleton<AnalycticManager>.Instance.SendLevelCompleteEvent(MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapId, MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHero(), MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement);
            m_NextLevel.isEnabled = true;
        } else {
            MonoSingleton<AnalycticManager>.Instance.SendLevelEndlessCompleteEvent(MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapId, MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHero(), MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement);
            m_NextLevel.isEnabled = false;
        }

        // Special case Ruined City Boss
        if(MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement == GameEnums.ELEMENTS.RUINED_CITY) {
            // Swaps the three-button row for the single-button container.
            m_1ButtonContainer.SetActive(true);
            m_3ButtonContainer.SetActive(false);
        }

        // move the camera a little more
        UnityEngine.Camera.main.GetComponent<GameCamera>().SetResultScreenOffset(new Vector3(m_CameraPauseOffset, 0, 0));

        MonoSingleton<AnalycticManager>.Instance.LogPageView("ResultScreen");
    }

    public void OnContinueAfterBossClicked() {

        UnloadResultScreen();

        MonoSingleton<ApplicationManager>.Instance.m_UIToShowInHeroSelector = GameEnums.SCREEN.HERO_SELECTOR.ToRData();

        ScreenManager.Instance.ChangeLevel("HeroSelector");
    }

    /// <summary>
    /// Zeroes the camera offset set in Start, then hides this screen; every leaving handler calls
    /// it.
    /// </summary>
    private void UnloadResultScreen() {
        UnityEngine.Camera.main.GetComponent<GameCamera>().SetResultScreenOffset(new Vector3(0, 0, 0));

        MonoSingleton<LegoScreenManager>.Instance.HideScreen(GameEnums.SCREEN.RESULT_SCREEN.ToRData());
    }

    public void OnBackToMapClicked() {
        // The sequence name is broadcast first and the screen unloads right after; whatever
        // listens for PLAY_OUT_SEQUENCE decides what the name triggers.
        Messenger.Broadcast<string>(EventConstants.PLAY_OUT_SEQUENCE, "WaitAndGotoMap");
        UnloadResultScreen();
    }

    public void OnReplayClicked() {
        Messenger.Broadcast<string>(EventConstants.PLAY_OUT_SEQUENCE, "WaitAndReplay");
        UnloadResultScreen();
    }

    /// <summary>
    /// With a highest level of 10, finishing level 9 plays the next-level sequence and finishing
    /// level 10 plays the boss sequence. Past the highest level, Start has already disabled this
    /// button.
    /// </summary>
    public void OnNextLevelClicked() {
        int idx = MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapId;
        int maxIdx = GameEnums.GetHighestMapLevel(MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement);
        if(idx != maxIdx) {
            Messenger.Broadcast<string>(EventConstants.PLAY_OUT_SEQUENCE, "WaitAndGotoNextLevel");
            UnloadResultScreen();
        } else {
            Messenger.Broadcast<string>(EventConstants.PLAY_OUT_SEQUENCE, "WaitAndGotoSpiderBoss");
            UnloadResultScreen();
        }
    }

    public void OnPopupOkClicked() {
        m_RewardLootPopup.SetActive(false);
    }
     
    /// <summary>
    /// The part is created without a parent; the added SubstanceProcessHandler is given
    /// m_RewardLootParent to attach it under.
    /// </summary>
    private void DisplayNewPart(GameEnums.ELEMENTS aElement, GameEnums.CUSTOMIZATION_PART aPartId) {
        GameObject heroPart = InstanciatePart(aElement, aPartId);
        heroPart.AddComponent<SubstanceProcessHandler>().WaitForProcessDoneThenSetParent(m_RewardLootParent.transform);
    }

    /// <summary>
    /// Loads the prefab from Prefabs/CustomizbleParts_UI and sets every HeroColorable in it to the
    /// current hero so the preview uses that hero's colors.
    /// </summary>
    private GameObject InstanciatePart(GameEnums.ELEMENTS aElement, GameEnums.CUSTOMIZATION_PART aPartId) {
        RData partRData = new RData("Prefabs/CustomizbleParts_UI", GetPartName(aElement, aPartId), typeof(GameObject));
        GameObject createdPart = Instantiate(partRData.target) as GameObject;

        HeroColorable[] heroColor = createdPart.GetComponentsInChildren<HeroColorable>();

        foreach(HeroColorable hc in heroColor) {
            if(hc != null) {
                hc.m_WantedColor = MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHero();
            }
        }

        return createdPart;
    }

    /// <summary>
    /// The result is the hero name, part name and "UI" joined by underscores, which must match a
    /// prefab name in the folder above.
    /// </summary>
    private string GetPartName(GameEnums.ELEMENTS aHeroElement, GameEnums.CUSTOMIZATION_PART aPartId) {
        return GameEnums.GetHeroNameByElement(aHeroElement) + "_" + GameEnums.GetCustomizationPartName(aPartId) + "_UI";
    }
}
