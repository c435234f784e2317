/*
 * Hides the terms-of-use screen when OnCloseCliqued is called.
 */
using FrimaEngine;

public class TermsOfUse : UIScreen
{
	public void OnCloseCliqued()
	{
		MonoSingleton<LegoScreenManager>.Instance.HideScreen(ERDataUtil.ToRData(GameEnums.SCREEN.TERMS_OF_USE));
	}
}
