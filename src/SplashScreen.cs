/*
 * Shows one logo with the other hidden, waits m_Delay seconds, then hides the MainMenu screen
 * layer, asks for the title screen in the hero selector and loads the HeroSelector level; Escape
 * kills the process at any time.
 */
using FrimaEngine;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

public class SplashScreen : UIScreen
{
	public float m_Delay;

	public GameObject m_LegoLogo;

	public GameObject m_AllalorLogo;

	private void Start()
	{
		StartCoroutine(DisplayLogo());
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Process.GetCurrentProcess().Kill();
		}
	}

	private IEnumerator DisplayLogo()
	{
		m_LegoLogo.SetActive(value: false);
		m_AllalorLogo.SetActive(value: true);
		yield return new WaitForSeconds(m_Delay);
		ScreenManager.Instance.HideScreenLayer(ScreenManager.Instance.GetLayerByName("MainMenu"));
		MonoSingleton<ApplicationManager>.Instance.m_UIToShowInHeroSelector = ERDataUtil.ToRData(GameEnums.SCREEN.TITLE_SCREEN);
		ScreenManager.Instance.ChangeLevel("HeroSelector");
	}
}
