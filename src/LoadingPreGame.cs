/*
 * Waits two seconds after Start, then switches to the hero selector screen.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class LoadingPreGame : UIScreen
{
	void Start()
	{
		StartCoroutine(GoNextScreen());

	}

	IEnumerator GoNextScreen()
	{
		yield return new WaitForSeconds(2.0f);
		ScreenManager.Instance.ChangeScreen(ERDataUtil.ToRData(GameEnums.SCREEN.HERO_SELECTOR));		
	}
}
