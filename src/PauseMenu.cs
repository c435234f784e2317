/*
 * Runs the in-game pause menu: resume, replay, return to map or hero selector, help, settings and
 * a screenshot button. Help and settings store the pause screen in m_LastUIRData so the settings
 * page can reopen it on close. Replay, map and hero-selector exits restore time scale 1 through
 * the pause-menu setter. They then run HideScreen, which hides the pause and HUD screens and
 * reports the level as abandoned. The screenshot runs as a coroutine timed in real seconds.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;

using FrimaEngine;
using IO =  System.IO;
using Encoding = System.Text.Encoding;


public class PauseMenu : UIScreen {
    
    public UIButton m_CameraButton;
    public UIButton m_CustomizationButton;

    void Start() {
        // Re-enabled each time the menu starts; TakePicture disables it after one shot.
        m_CameraButton.isEnabled = true;
        MonoSingleton<AnalycticManager>.Instance.LogPageView("Pause");
    }
    
    public void OnHowToPlayClicked() {
		MonoSingleton<ApplicationManager>.Instance.m_LastUIRData = GameEnums.SCREEN.PAUSE.ToRData();
		MonoSingleton<LegoScreenManager>.Instance.HideScreen(GameEnums.SCREEN.PAUSE.ToRData());
		ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.HOW_TO_PLAY.ToRData());
    }
        
    public void OnCameraClicked() {     
        // The first screen camera stays off during the capture and is turned back on only at the
        // end of TakePicture.
        m_ScreenCameras[0].enabled = false;
        
        MonoSingleton<AnalycticManager>.Instance.IncrementNbScreenShotTaken();
        StartCoroutine(TakePicture());
    }

    /// <summary>
    /// Shows a white fade and saves a screenshot, then has the fade hidden one frame later. After
    /// 1.5 real seconds it disables the camera button and restores the camera.
    /// </summary>
    private IEnumerator TakePicture() {
        
        ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.WHITE_FADE.ToRData());

        MonoSingleton<ScreenShotManager>.Instance.TakeScreenShotAndSaveIt();

        StartCoroutine(DoFadeOutWhite());

        // realtimeSinceStartup ignores Time.timeScale, so this wait still ends while gameplay time
        // is scaled down by the pause.
        float pauseEndTime = Time.realtimeSinceStartup + 1.5f;
        while (Time.realtimeSinceStartup < pauseEndTime) {
            yield return 0;
        }

        m_CameraButton.isEnabled = false;

        m_ScreenCameras[0].enabled = true;
       }

    private IEnumerator DoFadeOutWhite() {
        yield return null;
        MonoSingleton<LegoScreenManager>.Instance.HideScreen(GameEnums.SCREEN.WHITE_FADE.ToRData());
    }

    public void OnSettingClicked() {
        MonoSingleton<ApplicationManager>.Instance.m_LastUIRData = GameEnums.SCREEN.PAUSE.ToRData();
        MonoSingleton<LegoScreenManager>.Instance.HideScreen(GameEnums.SCREEN.PAUSE.ToRData());
        ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.SETTING.ToRData());
    }

    public void OnReplayLevelClicked() {

        MonoSingleton<TimeScaleManager>.Instance.SetTimeScale(1f, GameEnums.TIME_SCALE_SETTER.PAUSE_MENU);

        HideScreen();

        MonoSingleton<LegoScreenManager>.Instance.ReplayLevel();
    }

    /// <summary>
    /// SetIsFirstTime uses ShouldGiveLoot for the current element and map. A map id up to the
    /// element's highest level, outside the ruined city, sends a level-complete event; anything
    /// else counts as endless. With a highest level of 10, map 10 is a regular level and map 11 is
    /// endless.
    /// </summary>
    void HideScreen() {
        MonoSingleton<LegoScreenManager>.Instance.HideScreen(GameEnums.SCREEN.PAUSE.ToRData());
        MonoSingleton<LegoScreenManager>.Instance.HideScreen(GameEnums.SCREEN.HUD.ToRData());

        MonoSingleton<AnalycticManager>.Instance.SetLevelEndCondition("Abandonned");
        MonoSingleton<AnalycticManager>.Instance.SetIsFirstTime(MonoSingleton<PlayerProfileManager>.Instance.ShouldGiveLoot(MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement, MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapId));
        int idx = MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapId;
        int maxIdx = GameEnums.GetHighestMapLevel(MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement);

        if (idx <= maxIdx && MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement != GameEnums.ELEMENTS.RUINED_CITY) {
            MonoSingleton<AnalycticManager>.Instance.SendLevelCompleteEvent(MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapId, MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHero(), MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement);
        } else {
            MonoSingleton<AnalycticManager>.Instance.SendLevelEndlessCompleteEvent(MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapId, MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHero(), MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement);
        }
    }

    /// <summary>
    /// Resuming logs no abandonment: it restores the time scale, hides only the pause screen and
    /// broadcasts GAME_RESUME.
    /// </summary>
    public void OnResumeClicked() {
        MonoSingleton<TimeScaleManager>.Instance.SetTimeScale(1f, GameEnums.TIME_SCALE_SETTER.PAUSE_MENU);
        MonoSingleton<LegoScreenManager>.Instance.HideScreen(GameEnums.SCREEN.PAUSE.ToRData());

        Messenger.Broadcast(EventConstants.GAME_RESUME);
    }      

    public void OnMapClicked() {
        // Clearing m_StartedEndlessWithDailyLoot means the result screen's daily-loot check no
        // longer counts this run.
        Messenger.Broadcast(EventConstants.MAKE_PLAYER_INVINCIBLE);
		MonoSingleton<ApplicationManager>.Instance.m_StartedEndlessWithDailyLoot = false;
		MonoSingleton<ApplicationManager>.Instance.m_IsInGame = false;
		MonoSingleton<TimeScaleManager>.Instance.SetTimeScale(1f, GameEnums.TIME_SCALE_SETTER.PAUSE_MENU);
        HideScreen();

        
        MonoSingleton<PlayerProfileManager>.Instance.LoadBackProperMap();
    }

    public void OnHeroSelectorClicked() {
        Messenger.Broadcast(EventConstants.MAKE_PLAYER_INVINCIBLE);
		MonoSingleton<ApplicationManager>.Instance.m_StartedEndlessWithDailyLoot = false;
        MonoSingleton<ApplicationManager>.Instance.m_IsInGame = false;
        MonoSingleton<TimeScaleManager>.Instance.SetTimeScale(1f, GameEnums.TIME_SCALE_SETTER.PAUSE_MENU);

        HideScreen();

        // Set before the level change so the hero selector scene opens on its own screen.
        MonoSingleton<ApplicationManager>.Instance.m_UIToShowInHeroSelector = GameEnums.SCREEN.HERO_SELECTOR.ToRData();

        ScreenManager.Instance.ChangeLevel("HeroSelector");
    }
}
