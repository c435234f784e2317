/*
 * Draws the in-game HUD from gameplay events sent through Messenger: the protector gauge, a
 * two-tank combo gauge, the golden mask life bar, health masks, the combo count label, score, KO,
 * boss and loading overlays. Most handlers only store the latest value in a "Temp" field. Update
 * then compares each value with an "Old" copy and redraws only what changed, so several events in
 * one frame cause a single redraw. Animations are coroutines started by name so they can be
 * stopped by name, and the blue-light coroutines restart each other until stopped. Start
 * subscribes to the events and OnDestroy unsubscribes them.
 */
using UnityEngine;
using System.Collections;
using System;
using FrimaEngine;

public class HUDScreen : UIScreen {

	public UISlider m_ProtectorCooldownSlider;
	public UISlider m_ComboCooldownSlider;
	public UISlider m_LifeBarSlider;

	public GameObject m_LifeBarProgressBar;
	public GameObject m_LifeBarContainer;
	public UISprite m_LifeBarBackground ;
	/// <summary>
	/// Alpha steps applied once per frame, so fade timing depends on frame rate. The In speed
	/// drives the light's first rise to 1. The other speed drives its loop between 0.5 and 1; at
	/// 0.02 each half takes 25 frames.
	/// </summary>
	public float m_LightFadeSpeedIn = 0.01f;
	public float m_LightFadeSpeed = 0.02f;

	/// <summary>
	/// Latest golden mask energy, drawn against a 0..1 scale; the Old copy is stored clamped to 1
	/// in HandleLife.
	/// </summary>
	public float m_GoldenMaskTemp;
	private float m_OldGoldenMaskTemp;

	/// <summary>
	/// Latest protector energy; a value of 1 or more means the protector is ready.
	/// </summary>
	public float m_ProtectorTemp;
	private float m_OldProtectorTemp;
	public UIButton m_ProtectorButton;
	public UISprite m_ProtectorFullBlueAnim ;
	public UISprite m_ProtectorBlueLight;
	public UISprite m_ProtectorThumb ;
	public GameObject m_ProtectorContainer;

	/// <summary>
	/// Latest combo energy, where each whole unit fills one tank (0..2). It is capped at 1 in
	/// HandleCombo when SM2 is locked.
	/// </summary>
	public float m_ComboTemp ;
	private float m_OldComboTemp ;

	public UISprite m_ComboFullBlueAnim ;
	public UISprite m_ComboBlueLight;
	public UISprite m_Tank1 ;
	public UISprite m_Tank1BG;
	public UISprite m_Tank2;
	public UISprite m_Tank2BG;
	public UISprite m_TankBG;
	public GameObject m_ComboBtn1;
	public GameObject m_ComboBtn2;
	public UISprite m_ComboThumb ;



	public UISprite m_Mask1;
	public UISprite m_Mask2 ;
	public UISprite m_Mask3 ;

	/// <summary>
	/// Set by OnHPChanged; only 1, 2 and 3 change which mask is shown.
	/// </summary>
	public int m_CurrentHealth{
		get;
		set;
	}

	/// <summary>
	/// Starts at -1 while the Old copy defaults to 0, so the first Update redraws the label and
	/// hides it.
	/// </summary>
	public int m_ComboNumberTemp ;
	private int m_OldComboNumberTemp ;
	public UILabel m_ComboLabel ;

	/// <summary>
	/// Starts at -1, which the "#,#" format prints as "-1"; a score of 0 prints as an empty string.
	/// </summary>
	public int m_PointsTemp ;
	public UILabel m_Points;

	public GameObject m_InLevelLoadingOverlay;


	public UISlider m_UISliderBossHealth;
	public GameObject m_BossHealth;

	public GameObject m_KO_Hud;
	public UISprite m_KO_Overlay;

	public UISprite m_HandClick ;

	/// <summary>
	/// Unlock flags read once from the player profile in Start; they are not refreshed for the life
	/// of this screen.
	/// </summary>
	private bool m_IsProtectorUnlocked ;
	private bool m_IsSM2Unlocked ;
	private bool m_IsGoldenMaskUnlocked ;
	void Start () {
		Messenger.AddListener(EventConstants.ON_KO_SPASM, OnKoSpasm);

		Messenger.AddListener<int>(EventConstants.COMBO_COUNT_CHANGED, OnComboCountChanged);

		Messenger.AddListener<int>(EventConstants.HP_CHANGED, OnHPChanged);
		Messenger.AddListener<float>(EventConstants.COMBO_CHANGED, OnComboChanged);
		Messenger.AddListener<int>(EventConstants.SCORE_CHANGED, OnScoreChanged);
		Messenger.AddListener(EventConstants.ON_ENTER_KO, OnEnterKO);
		Messenger.AddListener(EventConstants.ON_EXIT_KO, OnExitKO);
		Messenger.AddListener<float>(EventConstants.BOSS_LORD_SKULL_SPIDER_HP_CHANGED, OnBossHpChanged);
		Messenger.AddListener(EventConstants.BOSS_START, OnBossStart);

		Messenger.AddListener(EventConstants.GAME_RESUME, OnGameResume);
		Messenger.AddListener(EventConstants.LEVEL_START, OnLevelStart);

		Messenger.AddListener(EventConstants.SHOW_IN_LEVEL_LOADING_OVERLAY, OnShowInLevelLoadingOverlay);
		Messenger.AddListener(EventConstants.HIDE_IN_LEVEL_LOADING_OVERLAY, OnHideInLevelLoadingOverlay);

		// The Old values begin at -0.1 so they differ from any energy of 0 or more, which makes
		// the first Update draw each gauge once.
		m_OldProtectorTemp = -0.1f;
		m_OldComboTemp = -0.1f; 
		m_OldGoldenMaskTemp = -0.1f;
		m_PointsTemp = -1;
		m_ComboNumberTemp = -1;


		m_ProtectorFullBlueAnim.gameObject.SetActive(false);
		m_ComboFullBlueAnim.gameObject.SetActive(false);
		m_ProtectorBlueLight.gameObject.SetActive(false);
		m_ComboBlueLight.gameObject.SetActive(false);

		m_IsProtectorUnlocked = MonoSingleton<PlayerProfileManager>.Instance.IsProtectorUnlocked();
		m_IsSM2Unlocked = MonoSingleton<PlayerProfileManager>.Instance.IsSM2Unlocked();
		m_IsGoldenMaskUnlocked = MonoSingleton<PlayerProfileManager>.Instance.IsGolenMaskUnlocked();

		// The protector and golden mask energy events are subscribed only when unlocked. Otherwise
		// their Temp values never change after the first draw.
		if(m_IsProtectorUnlocked)
			Messenger.AddListener<float>(EventConstants.PROTECTOR_ENERGY_CHANGED, OnProtectorEnergyChanged);
		
		if(m_IsGoldenMaskUnlocked)
			Messenger.AddListener<float>(EventConstants.GOLDEN_MASK_ENERY, OnGoldenMaskEnergyChanged);

		m_ProtectorContainer.SetActive(m_IsProtectorUnlocked);
		
		m_LifeBarProgressBar.SetActive(m_IsGoldenMaskUnlocked);
		
		// Shows the two-mask state at start, before any HP event arrives.
		OnHPChanged(2);

		// Hides the second tank entirely when SM2 is locked; HandleCombo keeps its alpha at 0 in
		// that case.
		m_Tank2BG.alpha = m_IsSM2Unlocked ? 1.0f : 0.0f;
		m_Tank2.alpha =  m_IsSM2Unlocked ? 1.0f : 0.0f;

	}

	/// <summary>
	/// Hands the first screen camera to GameCamera when a level begins.
	/// </summary>
	void OnLevelStart()
	{
		Camera.main.GetComponent<GameCamera>().mHudCamera = m_ScreenCameras[0];
	}

	/// <summary>
	/// Undoes OnPauseClick: sets time scale back to 1 under the same PAUSE_MENU setter, returns the
	/// camera to the gameplay view and re-enables the HUD camera.
	/// </summary>
	void OnGameResume()
	{
		MonoSingleton<TimeScaleManager>.Instance.SetTimeScale(1.0f, GameEnums.TIME_SCALE_SETTER.PAUSE_MENU);
		Camera.main.GetComponent<GameCamera>().GotoGameplayView(0.0f);
		m_ScreenCameras[0].enabled = true;
	}

	void OnBossStart()
	{
		m_BossHealth.SetActive(true);
	}

	void OnBossHpChanged(float aHpPct)
	{
		m_UISliderBossHealth.value = aHpPct;
	}

	void OnExitKO()
	{
		m_KO_Hud.SetActive(false);
	}

	void OnKoSpasm()
	{
		// OnEnterKO sets the overlay to 0.6, so six spasms bring it to 0.
		m_KO_Overlay.alpha -= 0.1f;
	}

	void OnEnterKO()
	{
		m_KO_Overlay.alpha = 0.6f;
		m_KO_Hud.SetActive(true);
	}

	void OnShowInLevelLoadingOverlay()
	{
		m_InLevelLoadingOverlay.SetActive(true);
	}

	void OnHideInLevelLoadingOverlay()
	{
		m_InLevelLoadingOverlay.SetActive(false);
	}

	/// <summary>
	/// Raises alpha 0.04 per frame, so a fade from 0 to 1 takes 25 frames; FadeOut mirrors it
	/// downward.
	/// </summary>
	IEnumerator FadeIn(UISprite aObj) {
		while(aObj.alpha < 1.0f)
		{
			aObj.alpha += 0.04f;
			yield return null;
		}
	}

	IEnumerator FadeOut(UISprite aObj) {
		while(aObj.alpha > 0.0f)
		{
			aObj.alpha -= 0.04f;
			yield return null;
		}
	}




	void OnHPChanged(int aValue)
	{
		m_CurrentHealth = aValue;

		// Exactly one mask object is active for health 1, 2 or 3. The life bar progress shows at 1
		// and 2 only when the golden mask is unlocked, and is hidden at 3. Other values are stored
		// but change nothing.
		switch(aValue)
		{
		case 1:
			m_Mask1.gameObject.SetActive(true);
			m_Mask2.gameObject.SetActive(false);
			m_Mask3.gameObject.SetActive(false);
			m_LifeBarProgressBar.SetActive(m_IsGoldenMaskUnlocked);
			break;
		case 2:
			m_Mask1.gameObject.SetActive(false);
			m_Mask2.gameObject.SetActive(true);
			m_Mask3.gameObject.SetActive(false);
			m_LifeBarProgressBar.SetActive(m_IsGoldenMaskUnlocked);
			break;
		case 3:
			m_Mask1.gameObject.SetActive(false);
			m_Mask2.gameObject.SetActive(false);
			m_Mask3.gameObject.SetActive(true);
			m_LifeBarProgressBar.SetActive(false);
			break;
		default:
			break;
		}
	}

	void OnGoldenMaskEnergyChanged(float aValue)
	{
		m_GoldenMaskTemp = aValue;
	}

	void OnScoreChanged(int aValue)
	{
		m_PointsTemp = aValue;
	}

	void OnComboChanged(float aValue)
	{
		m_ComboTemp = aValue;
	}

	void OnProtectorEnergyChanged(float aValue)
	{
		m_ProtectorTemp = aValue;
	}

	void OnComboCountChanged(int aValue)
	{
		m_ComboNumberTemp= aValue;
	}

	void Update () {

		// The gauges redraw first and the score text last; each Handle method returns early when
		// its value is unchanged.
		HandleProtector();
		HandleCombo();
		HandleLife();
		HandleComboLabel();





		// A space is used as the group separator, so 1234567 is shown as "1 234 567". The format
		// object is rebuilt every frame.
		System.Globalization.NumberFormatInfo numberFormatInfo = new System.Globalization.NumberFormatInfo();
		numberFormatInfo.NumberGroupSeparator = " ";
		
		m_Points.text = m_PointsTemp.ToString("#,#", numberFormatInfo);
	}

	void HandleComboLabel()
	{
		// Runs only when the count changed since the last frame. A count of 0 or less hides the
		// label but still restarts the pulse.
		if(m_OldComboNumberTemp != m_ComboNumberTemp)
		{
			m_ComboLabel.enabled = m_ComboNumberTemp > 0;
			m_ComboLabel.text = "x"+m_ComboNumberTemp + "";
			// Started by name, so it can be stopped by name. A new combo count stops the running
			// pulse and restarts it from scale 2.
			StopCoroutine("PulseComboNumberSize");
			StartCoroutine("PulseComboNumberSize");
		}

	


		m_OldComboNumberTemp = m_ComboNumberTemp;
	}

	/// <summary>
	/// Starts at scale 2 and divides by 1.05 each frame; 2/1.05^15 is about 0.96, so after about 15
	/// frames it snaps to exactly 1.
	/// </summary>
	IEnumerator PulseComboNumberSize() {
		m_ComboLabel.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f) ;

		while(m_ComboLabel.transform.localScale.x > 1.0f)
		{
			m_ComboLabel.transform.localScale /= 1.05f;
			yield return null;
		}

		m_ComboLabel.transform.localScale = Vector3.one ;

	}

	void HandleProtector()
	{
		// Exact float comparison: any new energy value, however small the change, triggers a
		// redraw and a burst or fade-back animation.
		if(m_OldProtectorTemp == m_ProtectorTemp)
			return;

		// The burst happens only on the frame the energy crosses up through 1, e.g. Old 0.8 and
		// new 1.0. Any other change, including 1.0 to 1.2, takes the fade-back path.
		if(m_ProtectorTemp >= 1 && m_OldProtectorTemp < 1) // READY FOR ZOOM + FADE OUT
		{
			
			m_ProtectorFullBlueAnim.transform.localScale = Vector3.one;
			m_ProtectorFullBlueAnim.alpha = 1.0f;
			m_ProtectorFullBlueAnim.gameObject.SetActive(true);

			// Stops a running fade-back so it does not fight the expand animation on the same
			// sprite.
			StopCoroutine("FadeBackObjectProtector");
			StartCoroutine("ExpandAndFadeObject", m_ProtectorFullBlueAnim);
			m_ProtectorBlueLight.gameObject.SetActive(true);
			// Fades the light up once, after which it keeps pulsing between 0.5 and 1.
			StartCoroutine("StartFadeBlueLight1", m_ProtectorBlueLight);
		}
		else // JUST FADE BACK
		{
			m_ProtectorFullBlueAnim.transform.localScale = new Vector3(1.05f, 1.05f, 1.05f);
			m_ProtectorFullBlueAnim.alpha = 1.0f;
			m_ProtectorFullBlueAnim.gameObject.SetActive(true);
			
			StartCoroutine("FadeBackObjectProtector", m_ProtectorFullBlueAnim);
		}

		if(m_ProtectorTemp >= 1.0f)
		{
			// Broadcast on every change while the energy is at or above 1, not only when it first
			// becomes full.
			Messenger.Broadcast(EventConstants.TUTO_PROTECTOR);
			m_ProtectorCooldownSlider.value = 0.0f;
			m_ProtectorButton.isEnabled = true;
			m_ProtectorThumb.alpha = 0.0f;
		}
		else
		{
			m_ProtectorCooldownSlider.value = m_ProtectorTemp;
			m_ProtectorButton.isEnabled = false;
			SetAlphaLowValue(m_ProtectorThumb, m_ProtectorTemp);
			// Stops the down/up light loop and hides the light while the protector is recharging.
			StopCoroutine("FadeDownBlueLight1");
			StopCoroutine("FadeUpBlueLight1");
			m_ProtectorBlueLight.gameObject.SetActive(false);
		}

		m_OldProtectorTemp = m_ProtectorTemp;
	}

	/// <summary>
	/// Removes each listener added in Start, including the two that are only added when their
	/// feature is unlocked, then runs the base cleanup.
	/// </summary>
	public void OnDestroy()
	{
		Messenger.RemoveListener(EventConstants.ON_KO_SPASM, OnKoSpasm);
		Messenger.RemoveListener<int>(EventConstants.COMBO_COUNT_CHANGED, OnComboCountChanged);
		Messenger.RemoveListener<float>(EventConstants.PROTECTOR_ENERGY_CHANGED, OnProtectorEnergyChanged);
		Messenger.RemoveListener<float>(EventConstants.COMBO_CHANGED, OnComboChanged);
		Messenger.RemoveListener<int>(EventConstants.SCORE_CHANGED, OnScoreChanged);
		Messenger.RemoveListener<float>(EventConstants.GOLDEN_MASK_ENERY, OnGoldenMaskEnergyChanged);
		Messenger.RemoveListener<int>(EventConstants.HP_CHANGED, OnHPChanged);
		Messenger.RemoveListener(EventConstants.ON_ENTER_KO, OnEnterKO);
		Messenger.RemoveListener(EventConstants.ON_EXIT_KO, OnExitKO);
		Messenger.RemoveListener(EventConstants.GAME_RESUME, OnGameResume);
		Messenger.RemoveListener(EventConstants.LEVEL_START, OnLevelStart);
		
		Messenger.RemoveListener<float>(EventConstants.BOSS_LORD_SKULL_SPIDER_HP_CHANGED, OnBossHpChanged);
		Messenger.RemoveListener(EventConstants.BOSS_START, OnBossStart);

		Messenger.RemoveListener(EventConstants.SHOW_IN_LEVEL_LOADING_OVERLAY, OnShowInLevelLoadingOverlay);
		Messenger.RemoveListener(EventConstants.HIDE_IN_LEVEL_LOADING_OVERLAY, OnHideInLevelLoadingOverlay);

		base.OnDestroy();
	}

	/// <summary>
	/// First step of the protector light chain: it rises to 1, then hands off to
	/// FadeDownBlueLight1. Down and Up then start each other by name, looping between 0.5 and 1
	/// until stopped by name.
	/// </summary>
	IEnumerator StartFadeBlueLight1(UISprite aObj) {

		while(aObj.alpha < 1.0f)
		{
			aObj.alpha += m_LightFadeSpeedIn;
			yield return null;
		}
		StartCoroutine("FadeDownBlueLight1", aObj);
		
	}

	IEnumerator FadeDownBlueLight1(UISprite aObj) {

		while(aObj.alpha > 0.5f)
		{
			aObj.alpha -= m_LightFadeSpeed;
			yield return null;
		}
		StartCoroutine("FadeUpBlueLight1", aObj);
	}

	IEnumerator FadeUpBlueLight1(UISprite aObj) {
		
		while(aObj.alpha < 1.0f)
		{
			aObj.alpha +=  m_LightFadeSpeed ;
			yield return null;
		}
		StartCoroutine("FadeDownBlueLight1", aObj);
	}

	/// <summary>
	/// Same chain for the combo light; separate names let HandleCombo stop it without touching the
	/// protector light.
	/// </summary>
	IEnumerator StartFadeBlueLight2(UISprite aObj) {
		
		while(aObj.alpha < 1.0f)
		{
			aObj.alpha += m_LightFadeSpeedIn;
			yield return null;
		}
		StartCoroutine("FadeDownBlueLight2", aObj);
		
	}
	
	IEnumerator FadeDownBlueLight2(UISprite aObj) {
		
		while(aObj.alpha > 0.5f)
		{
			aObj.alpha -=  m_LightFadeSpeed;
			yield return null;
		}
		StartCoroutine("FadeUpBlueLight2", aObj);
	}
	
	IEnumerator FadeUpBlueLight2(UISprite aObj) {
		
		while(aObj.alpha < 1.0f)
		{
			aObj.alpha +=   m_LightFadeSpeed ;
			yield return null;
		}
		StartCoroutine("FadeDownBlueLight2", aObj);
	}


	/// <summary>
	/// Resets alpha to 0.3 and lowers it 0.03 per frame, about 10 frames. While scale is above 1 it
	/// also shrinks 0.03 per frame, so the 1.05 scale set by callers settles in two frames. The
	/// Combo and Protector copies behave the same under different names, so each can be stopped on
	/// its own.
	/// </summary>
	IEnumerator FadeBackObjectLife(UISprite aObj) { 

		aObj.alpha = 0.3f;

		while(aObj.alpha > 0.0f)
		{
			if(aObj.transform.localScale.x > 1.0f)
			{
				aObj.transform.localScale -= new Vector3(0.03f, 0.03f, 0.03f);
			}
			
			aObj.alpha -= 0.03f;
			
			
			
			yield return null;
		}

	}

	IEnumerator FadeBackObjectCombo(UISprite aObj) { 
		
		aObj.alpha = 0.3f;
		
		while(aObj.alpha > 0.0f)
		{
			if(aObj.transform.localScale.x > 1.0f)
			{
				aObj.transform.localScale -= new Vector3(0.03f, 0.03f, 0.03f);
			}
			
			aObj.alpha -= 0.03f;
			
			
			
			yield return null;
		}
		
	}


	IEnumerator FadeBackObjectProtector(UISprite aObj) { 
		
		aObj.alpha = 0.3f;
		
		while(aObj.alpha > 0.0f)
		{
			if(aObj.transform.localScale.x > 1.0f)
			{
				aObj.transform.localScale -= new Vector3(0.03f, 0.03f, 0.03f);
			}
			
			aObj.alpha -= 0.03f;
			
			
			
			yield return null;
		}
	}

	/// <summary>
	/// Plays the activation sound, then grows the sprite ×1.1 and lowers alpha 0.05 per frame. That
	/// takes 20 frames, ending near 6.7 times its size.
	/// </summary>
	IEnumerator ExpandAndFadeObject(UISprite aObj) { 
		
		MonoSingleton<CustomAudioManager>.Instance.PlaySFX("level_abilityActivation");

		while(aObj.alpha > 0.0f)
		{
			aObj.transform.localScale *= 1.1f;
			aObj.alpha -= 0.05f;

			yield return null;
		}
	}


	void HandleLife()
	{
		// && binds before ||: it skips when the energy is unchanged, or when the energy is at
		// least 1 and the combo count was at least 1. Because Old is stored clamped to 1, an
		// energy above 1 never equals it and redraws every frame while the count is below 1.
		if(m_OldGoldenMaskTemp == m_GoldenMaskTemp || m_GoldenMaskTemp >= 1.0f && m_OldComboNumberTemp >= 1) return;

		// SHOW GOLDEN MASK BAR
		m_LifeBarBackground.transform.localScale = new Vector3(1.05f, 1.05f, 1.05f);
		m_LifeBarBackground.alpha = 1.0f;
		m_LifeBarBackground.gameObject.SetActive(true);
		
		// Restarted on each change so the bar background flashes at 1.05 scale and fades back.
		StartCoroutine("FadeBackObjectLife", m_LifeBarBackground);
		
		
		m_LifeBarSlider.value = m_GoldenMaskTemp;
		// Fades the slider itself out as the energy nears zero.
		SetAlphaLowValue(m_LifeBarSlider, m_GoldenMaskTemp);


		m_OldGoldenMaskTemp = Mathf.Min(1, m_GoldenMaskTemp);
	}

	void SetAlphaLowValue(UISlider aObj, float aValue)
	{
		// Below 0.1 the alpha ramps linearly, e.g. 0.05 gives 0.5, so an almost empty gauge fades
		// in and does not pop. At 0.1 and above it is fully opaque.
		if(aValue < 0.1)
		{
			aObj.alpha = aValue * 10.0f;
		}
		else
		{
			aObj.alpha = 1.0f;
		}
	}

	/// <summary>
	/// Same ramp for sprites; used for the protector and combo thumbs.
	/// </summary>
	void SetAlphaLowValue(UISprite aObj, float aValue)
	{
		if(aValue < 0.1)
		{
			aObj.alpha = aValue * 10.0f;
		}
		else
		{
			aObj.alpha = 1.0f;
		}
	}

	void HandleCombo()
	{
		if(m_OldComboTemp == m_ComboTemp) return;

		if(!m_IsSM2Unlocked)
		{
			// The cap is written back into the field, so without SM2 the two-tank branches below
			// can never be reached.
			m_ComboTemp = Math.Min(1.0f, m_ComboTemp);
		}

		// Crossing 2 takes priority: a jump from 0.5 straight to 2 plays only the "twice" burst
		// and skips the signature move tutorial. Crossing 1 alone, e.g. 0.9 to 1.1, broadcasts the
		// tutorial and plays the "once" burst.
		if(m_ComboTemp >= 2 && m_OldComboTemp < 2) // READY FOR ZOOM + FADE OUT
		{
			MonoSingleton<CustomAudioManager>.Instance.PlaySFX("level_smFilled_twice");

			m_ComboFullBlueAnim.gameObject.SetActive(true);
			m_ComboFullBlueAnim.transform.localScale = Vector3.one;
			StopCoroutine("FadeBackObjectCombo");
			m_ComboFullBlueAnim.alpha = 1.0f;


			StartCoroutine("ExpandAndFadeObject", m_ComboFullBlueAnim);
		
		}
		else if(m_ComboTemp >= 1 && m_OldComboTemp < 1) //SHOW HOW TO FOR SIGN MOVE
		{
			Messenger.Broadcast(EventConstants.TUTO_SIGNATURE_MOVE);
			MonoSingleton<CustomAudioManager>.Instance.PlaySFX("level_smFilled_once");

			m_ComboFullBlueAnim.gameObject.SetActive(true);
			m_ComboFullBlueAnim.transform.localScale = Vector3.one;
			StopCoroutine("FadeBackObjectCombo");
			m_ComboFullBlueAnim.alpha = 1.0f;
			
			
			StartCoroutine("ExpandAndFadeObject", m_ComboFullBlueAnim);
		}
		else // JUST FADE BACK
		{
			m_ComboFullBlueAnim.transform.localScale = new Vector3(1.05f, 1.05f, 1.05f);
			m_ComboFullBlueAnim.alpha = 1.0f;
			m_ComboFullBlueAnim.gameObject.SetActive(true);
			
			StartCoroutine("FadeBackObjectCombo", m_ComboFullBlueAnim);
		}


		// Both tanks are full: the second button replaces the first, the slider and thumb are
		// cleared, and the second tank stays invisible if SM2 is locked.
		if(m_ComboTemp >= 2.0f)
		{
			m_TankBG.alpha = 1;
			m_Tank2.alpha = 1 * (m_IsSM2Unlocked ? 1 : 0);
			m_Tank2BG.alpha = 1 * (m_IsSM2Unlocked ? 1 : 0);
			m_Tank1.alpha = 1;
			m_Tank1BG.alpha = 1;
			m_ComboCooldownSlider.value = 0.0f;
			m_ComboBtn2.SetActive(true);
			m_ComboBtn1.SetActive(false);
			m_ComboBtn1.GetComponent<UIButton>().isEnabled = false;
			m_ComboBtn2.GetComponent<UIButton>().isEnabled = true;
			m_ComboThumb.alpha = 0.0f;
		}
		else if(m_ComboTemp >= 1.0f)
		{
			m_TankBG.alpha = 1;
			m_Tank2.alpha = 0.25f * (m_IsSM2Unlocked ? 1 : 0);
			m_Tank2BG.alpha = 0.25f * (m_IsSM2Unlocked ? 1 : 0);
			m_Tank1.alpha = 1;
			m_Tank1BG.alpha = 1f;
			m_ComboCooldownSlider.value = m_ComboTemp-1.0f;
			m_ComboBtn1.SetActive(true);
			m_ComboBtn2.SetActive(false);
			m_ComboBtn1.GetComponent<UIButton>().isEnabled = true;
			m_ComboBtn2.GetComponent<UIButton>().isEnabled = false;
			SetAlphaLowValue(m_ComboThumb, m_ComboTemp -1.0f);

			// All three light coroutines are stopped before restarting, so only one chain runs.
			// The light's alpha is not reset, so if it is already at 1 the chain drops straight
			// into the fade-down.
			StopCoroutine("StartFadeBlueLight2");
			StopCoroutine("FadeDownBlueLight2");
			StopCoroutine("FadeUpBlueLight2");
			m_ComboBlueLight.gameObject.SetActive(true);
			StartCoroutine("StartFadeBlueLight2", m_ComboBlueLight);
		}
		else
		{
			// Below one tank: both buttons are disabled, the tanks are dimmed to 0.25 or hidden,
			// and the slider shows the raw value.
			m_ComboBtn1.SetActive(true);
			m_ComboBtn2.SetActive(false);
			m_ComboBtn1.GetComponent<UIButton>().isEnabled = false;
			m_ComboBtn2.GetComponent<UIButton>().isEnabled = false;
			m_TankBG.alpha = 0.25f;
			m_Tank2.alpha = 0.0f;
			m_Tank2BG.alpha = 0.25f * (m_IsSM2Unlocked ? 1 : 0);
			m_Tank1.alpha = 0.0f;
			m_Tank1BG.alpha = 0.25f;
			m_ComboCooldownSlider.value = m_ComboTemp;
			m_ComboBtn2.SetActive(false);
			SetAlphaLowValue(m_ComboThumb, m_ComboTemp);

			StopCoroutine("FadeDownBlueLight2");
			StopCoroutine("FadeUpBlueLight2");
			m_ComboBlueLight.gameObject.SetActive(false);
		}




		m_OldComboTemp = m_ComboTemp;
	}

	public void OnPauseClick()
	{
		// A time scale of 0 means the game is already paused; the click is then ignored.
		// OnGameResume reverses each step here.
		if(Time.timeScale != 0.0f)
		{
			Camera.main.GetComponent<GameCamera>().GotoCloseUpView(0.0f);
			MonoSingleton<TimeScaleManager>.Instance.SetTimeScale(0.0f, GameEnums.TIME_SCALE_SETTER.PAUSE_MENU);

			ScreenManager.Instance.ShowScreen(ERDataUtil.ToRData(GameEnums.SCREEN.PAUSE));

			m_ScreenCameras[0].enabled = false;
		}
	}
	
	public void OnSigMoveClick()
	{
		// Ignored while the game is paused; otherwise it broadcasts the signature button event,
		// then the pause button event with an int argument.
		if(Time.timeScale != 0.0f)
		{
			Messenger.Broadcast(EventConstants.UI_SIGNATURE_BTN_CLICK);
			Messenger.Broadcast(EventConstants.UI_PAUSE_BTN_CLICK, 123);
		}
	}

	
	
	public void OnProtectorClick()
	{
		// Ignored while paused. The button is only enabled by HandleProtector when the energy is
		// at least 1.
		if(Time.timeScale != 0.0f)
		{
			Messenger.Broadcast(EventConstants.UI_PROTECTOR_BTN_CLICK);
		}
	}
	
	

}
