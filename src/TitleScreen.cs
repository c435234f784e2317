/*
 * Starts the menu music, and on the first click plays a sound, hides the title screen and shows
 * the hero selector; mTapped blocks any repeat clicks.
 */
using UnityEngine;
using FrimaEngine;

public class TitleScreen : UIScreen 
{
	private bool mTapped;

	void Start () 
	{
		CustomAudioManager.Instance.PlayMusic("menu_music");
	}

	void Update () 
	{
		if( !mTapped && Input.GetMouseButtonDown(0) )
		{
			mTapped = true;
			CustomAudioManager.Instance.PlaySFX("menu_click_major");
			LegoScreenManager.Instance.HideScreen(ERDataUtil.ToRData(GameEnums.SCREEN.TITLE_SCREEN));
			ScreenManager.Instance.ShowScreen(ERDataUtil.ToRData(GameEnums.SCREEN.HERO_SELECTOR));
		}
	}
}
