/*
 * Runs the settings page. Sliders load music and sound volume from the player profile, each change
 * is written back with a floor of 0.01, and plus/minus buttons move a slider by 0.05. Two buttons
 * open web pages whose path includes a region code derived from the current localization language;
 * a third opens the terms-of-use screen. Closing saves the profile, returns to the pause menu when
 * that menu opened the page, and hides the page.
 */
using UnityEngine;

using FrimaEngine;

public class SettingPage : UIScreen {

    public UISlider m_MusicSlider;
    public UISlider m_SoundSlider;

	public RData m_SettingScreen;

    private float m_MusicVolume = 0.5f;
    private float m_SoundVolume = 0.75f;

    void Start() {
        m_MusicSlider.value = MonoSingleton<PlayerProfileManager>.Instance.GetMusicVolume();
        m_SoundSlider.value = MonoSingleton<PlayerProfileManager>.Instance.GetSoundVolume();

        MonoSingleton<AnalycticManager>.Instance.LogPageView("Setting");
    }

    public void OnSoundVolumeChange() {
        // A slider at 0 stores 0.01, so the saved volume is never zero.
        m_SoundVolume = Mathf.Max(0.01f, m_SoundSlider.value);
        MonoSingleton<PlayerProfileManager>.Instance.SetSoundVolume(m_SoundVolume);
    }

    public void OnMusicVolumeChange() {
        m_MusicVolume = Mathf.Max(0.01f, m_MusicSlider.value);
        MonoSingleton<PlayerProfileManager>.Instance.SetMusicVolume(m_MusicVolume);
    }

    public void OnSoundVolumePlusPressed() {
        // The plus/minus handlers only change the slider value; none of them writes the profile
        // itself.
        m_SoundSlider.value += 0.05f;
    }

    public void OnSoundVolumeMinusPressed() {
        m_SoundSlider.value -= 0.05f;
    }

    public void OnMusicVolumePlusPressed() {
        m_MusicSlider.value += 0.05f;
    }

    public void OnMusicVolumeMinusPressed() {
        m_MusicSlider.value -= 0.05f;
    }

    public void OnButton1Click() {
        Application.OpenURL("http://lego.com/"+ GetUrlLanguage() + "/go/7/cookie");
    }

    public void OnButton2Click() {
        ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.TERMS_OF_USE.ToRData());
    }

    public void OnButton3Click() {
        Application.OpenURL("http://lego.com/"+ GetUrlLanguage() + "/go/7/privacy");
    }

    string GetUrlLanguage() {
        string language = MonoSingleton<LocalizationManager>.Instance.GetLanguage();
        return ConvertLanguageToURL(language);
    }

    /// <summary>
    /// Maps a localization code such as "en_gb" to its dashed region form "en-gb". Any code not
    /// listed, including null, falls back to "en-us".
    /// </summary>
    string ConvertLanguageToURL(string language) {
        switch(language) {
            case "cs":
                return "cs-cz";
            case "da":
                return "da-dk";
            case "de":
                return "de-de";
            case "en_gb":
                return "en-gb";
            case "en_us":
                return "en-us";
            case "es":
                return "es-es";
            case "fi":
                return "fi-fi";
            case "fr":
                return "fr-fr";
            case "hu":
                return "hu-hu";
            case "it":
                return "it-it";
            case "ko":
                return "ko-kr";
            case "nl":
                return "nl-nl";
            case "pl":
                return "pl-pl";
            case "ru":
                return "ru-ru";
            case "sv":
                return "sv-se";
            case "zh_cn":
                return "zh-cn";
            case "zh_tw":
                return "zh-cn";
        }
        return "en-us";
    }

    public void OnCloseClick() {
		MonoSingleton<PlayerProfileManager>.Instance.SaveAll();

        // The pause menu sets m_LastUIRData before opening this page. Clearing it here stops a
        // later opening from another screen from returning to pause.
        if(MonoSingleton<ApplicationManager>.Instance.m_LastUIRData == GameEnums.SCREEN.PAUSE.ToRData()) {
            ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.PAUSE.ToRData());
            MonoSingleton<ApplicationManager>.Instance.m_LastUIRData = null;
        }

		MonoSingleton<LegoScreenManager>.Instance.HideScreen(m_SettingScreen);
    }
}
