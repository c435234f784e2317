/*
 * A pop-up screen that fills its labels with localized strings at Start and hides itself when OK
 * is clicked.
 */
using FrimaEngine;

public class PopUp : UIScreen
{
    public UILabel m_Description = null;
    public UILabel m_Title = null;
    public UILabel m_TitleShadow = null;

    private void Start()
    {
        m_Title.text = MonoSingleton<LocalizationManager>.Instance.GetString( MonoSingleton<ApplicationManager>.Instance.m_FinalPopupTitle );
        // The shadow label gets the same localized title, so both layers show identical text.
        m_TitleShadow.text = MonoSingleton<LocalizationManager>.Instance.GetString( MonoSingleton<ApplicationManager>.Instance.m_FinalPopupTitle );
        m_Description.text = MonoSingleton<LocalizationManager>.Instance.GetString( MonoSingleton<ApplicationManager>.Instance.m_FinalPopupDescription );
    }

    public void OnOkOneButtonClicked()
    {
        MonoSingleton<LegoScreenManager>.Instance.HideScreen( GameEnums.SCREEN.POP_UP.ToRData() );
    }
}
