/*
 * Turns calls from the hero's animation into game messages, sounds, effects, camera moves, visual
 * swaps and hits on nearby enemies. PlayInSequence caches the camera, the parent PlayerController
 * and the Animator, so it must run before anything that uses those fields, including every trigger
 * change and each effect that reads the hero type. The KO flow starts a coroutine that counts
 * clicks, ignoring them until EnableSpasmInput runs, and KOOutDone hands control back to the
 * player controller. The power-up flow stores a callback that PowerUpDone invokes, while
 * ActivatePowerUp restores HP 3 and knocks back nearby enemies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using FrimaEngine.AudioManager;

public class AnimationEventHandler : MonoBehaviour {
	
	public List<Transform> m_HP3OnlyVisible;
	public List<Transform> m_HP3OnlyNonvisible;
	public List<Transform> m_Special3OnlyVisible;
	public Transform m_Mask;
	public GameObject m_Eyes;

	/// <summary>
	/// Callback type for the intro sequence, stored by PlayInSequence and invoked by InSeqDone.
	/// </summary>
	public delegate void InSequenceDone();
	private InSequenceDone mInSeqCallBack;
	
	protected PlayerController mPLayerController;
	
	Animator mAnimator;

	GameCamera mGameCamera;

	/// <summary>
	/// Cleared at the start of each KO so clicks before EnableSpasmInput do not count as spasms.
	/// </summary>
	bool mSpasmInputEnabled;

	System.Action mPowerUpSequenceCallBack;

	BulletTimeController mBulletTimeCtrl;

	void Awake()
	{
		mBulletTimeCtrl = gameObject.GetComponentInParent<BulletTimeController>();
	}	
	
	void Start()
	{
		// Special-3 parts start hidden and appear only through ShowSpecial3Parts.
		HideSpecial3Parts();
	}
	
	public void Hit()
	{
		Messenger.Broadcast(EventConstants.HIT);	
	}
	
	public void ReactivateAttack()
	{
		Messenger.Broadcast(EventConstants.REACTIVATE_ATTACK);		
	}
	
	public void HurtDone()
	{
		Messenger.Broadcast(EventConstants.HURT_DONE);
	}

	public void CamShake(float aCoeff = 1f)
	{
		// Zero is treated as 1 so a shake is never silenced; a coefficient of 2 gives 0.6 and 0.4,
		// while 0.99 is left unscaled.
		aCoeff = aCoeff == 0 ? 1f : aCoeff;
		// Looks the camera up on every call instead of using mGameCamera, so this works even
		// before PlayInSequence has run.
		Camera.main.GetComponent<GameCamera>().AddCameraShake(0.3f * aCoeff, 0.2f * aCoeff, 0.99f);
	}

	public void SpecialHit()
	{
		Messenger.Broadcast(EventConstants.SPECIAL_HIT);
	}
	
	public void SpecialAttackDone()
	{
		Messenger.Broadcast(EventConstants.SPECIAL_DONE);
	}

	public void Special2InDone()
	{
		Messenger.Broadcast(EventConstants.SPECIAL2IN_DONE);
	}

	public void Special2InHit()
	{
		FXManager.Instance.PlayHeroFX(FXManager.EHeroFX.SPECIAL_AOE, mPLayerController.m_HeroType, transform.position, transform.forward, 2f, true);
		Messenger.Broadcast(EventConstants.SPECIAL2IN_HIT);
	}

	public void Special2OutDone()
	{
		Messenger.Broadcast(EventConstants.SPECIAL2OUT_DONE);
	}
	
	public void GotoGameplayCam(float aTweenTime)
	{
		// mGameCamera stays null until PlayInSequence assigns it.
		mGameCamera.GotoGameplayView(aTweenTime);
	}
	
	public void GotoCloseUpCam(float aTweenTime)
	{
		mGameCamera.GotoCloseUpView(aTweenTime);
	}
	
	public void PlaySound(string aClipName)
	{
		CustomAudioManager.Instance.PlaySFX(aClipName);
	}

	public void Backflip()
	{
		CustomAudioManager.Instance.PlaySFX("backflip");
	}

	public void Step()
	{
		CustomAudioManager.Instance.PlaySFX("hero step");
	}

	public void StartKOSequence()
	{
		CustomAudioManager.Instance.PlaySFX("failure_intro");
		// Started by name so that StopKOSequence can stop it with the same string.
		StartCoroutine("KOSequence");
	}

	public void StopKOSequence()
	{
		StopCoroutine("KOSequence");
		// If the coroutine is stopped early, its stun effect would otherwise stay out of the pool.
		if (mStunFX != null)
		{
			FXManager.Instance.AddToPool(mStunFX.gameObject);
			mStunFX = null;
		}
	}

	/// <summary>
	/// Shared between KOSequence and StopKOSequence, and set to null once it has been pooled so it
	/// is never pooled twice.
	/// </summary>
	PlayingFX mStunFX;
	IEnumerator KOSequence()
	{

		// The stun effect is always requested with TAHU_FIRE, whatever the hero's own type.
		mStunFX = FXManager.Instance.PlayHeroFX(FXManager.EHeroFX.STUN, GameEnums.HEROES.TAHU_FIRE, transform.position, 	transform.forward, 0f, true);

		// Keeps the stun effect 2 units above the hero every frame while the loop runs.
		Vector3 offset = new Vector3(0f, 2f, 0f);
		SetTrigger("TriggerKO");
		int spasmCount = 0;
		mSpasmInputEnabled = false;
		// At most one click counts per frame, and only while input is enabled and no result screen
		// is shown; the sixth counted click ends the loop.
		while (spasmCount < 6)
		{
			if (mStunFX != null)
			{
				mStunFX.transform.position = transform.position + offset;
			}

			if (		!mPLayerController.mShowingResulScreen 
			    	&&  	mSpasmInputEnabled 
			    	&&	Input.GetMouseButtonDown(0))
			{
				spasmCount ++;
				Messenger.Broadcast(EventConstants.ON_KO_SPASM);
				SetTrigger("KOSpasm");
				CustomAudioManager.Instance.PlaySFX("failure_tap");
			}
			yield return null;
		}
		if (mStunFX != null)
		{
			FXManager.Instance.AddToPool(mStunFX.gameObject);
		}
		mStunFX = null;
		// Fires only after six spasms, since a stopped coroutine never reaches this line.
		SetTrigger("TriggerKOEnd");
	}

	public void PowerUp(System.Action aCallBack)
	{
		PlaySound( "hero_power_recovery");
		SetTrigger("PowerUp");
		// Kept until PowerUpDone invokes it; a later PowerUp call replaces it.
		mPowerUpSequenceCallBack = aCallBack;
	}

	private void ActivatePowerUp()
	{
		// HP 3 is broadcast before the visuals switch to the full-health look.
		Messenger.Broadcast<int>(EventConstants.HP_CHANGED, 3);
		SetHp3Visual();
		KOOutHit();
	}

	/// <summary>
	/// The HP 1 look is the HP 2 look with the mask and eyes also hidden.
	/// </summary>
	public void SetHp1Visual()
	{
		SetHp2Visual();
		m_Mask.gameObject.SetActive(false);
		m_Eyes.SetActive(false);
	}

	/// <summary>
	/// Undoes SetHp3Visual: each list takes the opposite active state, and the mask loses its
	/// golden tint.
	/// </summary>
	public void SetHp2Visual()
	{
		m_Eyes.SetActive(true);
		m_Mask.gameObject.SetActive(true);

		for (int i = 0; i < m_HP3OnlyNonvisible.Count; i ++)
		{
			m_HP3OnlyNonvisible[i].gameObject.SetActive(true);

		}
		
		for (int i = 0; i < m_HP3OnlyVisible.Count; i ++)
		{
			m_HP3OnlyVisible[i].gameObject.SetActive(false);
		}
		m_Mask.renderer.material.SetFloat("_Golden", 0f);
	}
	
	private void SetHp3Visual()
	{
		m_Eyes.SetActive(true);
		m_Mask.gameObject.SetActive(true);

		for (int i = 0; i < m_HP3OnlyNonvisible.Count; i ++)
		{
			m_HP3OnlyNonvisible[i].gameObject.SetActive(false);
			
		}
		
		for (int i = 0; i < m_HP3OnlyVisible.Count; i ++)
		{
			m_HP3OnlyVisible[i].gameObject.SetActive(true);
		}
		m_Mask.renderer.material.SetFloat("_Golden", 1f);
	}
	
	private void PowerUpDone()
	{
		mPowerUpSequenceCallBack();
	}
	
	private void EnableSpasmInput()
	{
		mSpasmInputEnabled = true;
	}
	
	private void KOOutHit()
	{
		CamShake();

		// The mask 1 << ENEMY keeps only colliders on the enemy layer within 10 units.
		Collider[] hits = Physics.OverlapSphere(transform.position, 10f, 1 << LayerConstants.ENEMY);
		
		CustomAudioManager.Instance.PlaySFX("revive");
		
		for (int i = 0; i < hits.Length; i ++)
		{
			// Every collider on the enemy layer within 10 units is taken to carry a SpiderEnemy
			// component; it takes no damage and is knocked back with an intensity of 160.
			SpiderEnemy spider = hits[i].gameObject.GetComponent<SpiderEnemy>();
			spider.ReceiveDamage(transform.position, 0, 160, FXManager.EHeroFX.NORMAL_HIT, mPLayerController.m_HeroType);
		}
		
		FXManager.Instance.PlayHeroFX(FXManager.EHeroFX.AOE_KNOCKBACK, GameEnums.HEROES.TAHU_FIRE, transform.position, transform.forward, 2f, true);
		CustomAudioManager.Instance.PlaySFX("failure_out");
	}

	private void KOOutDone()
	{
		// Clears spasm and end triggers that may still be pending before control returns to the
		// player controller.
		mAnimator.ResetTrigger("KOSpasm");
		mAnimator.ResetTrigger("TriggerKOEnd");
		mPLayerController.EndKOSequence();
	}

	public void PlayInSequence(InSequenceDone aCallBack)
	{
		// These cached references are needed by SetTrigger and the hero-type effects, so this call
		// must come before them.
		mGameCamera = Camera.main.GetComponent<GameCamera>();
		mPLayerController = gameObject.GetComponentInParent<PlayerController>();
		mAnimator = gameObject.GetComponent<Animator>();

		// A tween time of 0 snaps the camera to the close-up view at once.
		Camera.main.GetComponent<GameCamera>().GotoCloseUpView(0f);
		mInSeqCallBack = aCallBack;
		SetTrigger("LevelIntro");
	}

	public void InSeqDone()
	{
		// Invokes whatever callback the last PlayInSequence stored.
		mInSeqCallBack();
	}

	public void PlayOutSequence()
	{
		SetTrigger("Outro");

	}

	public void OutSeqDone()
	{
		
	}

	public void SpawnFireColumn()
	{
		// Delegates to PlayFXSpecialAOE, which uses a lifetime argument of 3 where Special2InHit
		// uses 2.
		PlayFXSpecialAOE();
	}

	public void PlayFXSpecialAOE()
	{
		FXManager.Instance.PlayHeroFX(FXManager.EHeroFX.SPECIAL_AOE, mPLayerController.m_HeroType, transform.position, transform.forward, 3f, true);
	}

	public void StunEnemies()
	{
		HitEnemies(true);
	}

	public void FinalSlash()
	{
		CustomAudioManager.Instance.PlaySFX("protector_attack");
		FXManager.Instance.PlaySpiderFX(FXManager.ESpiderFX.PROTECTOR_TOA_FX, transform.position, 
		                                transform.forward, 1.5f, true);
		HitEnemies(false);
	}

	public void SetTimeScale(float aTargetTimeScale)
	{
		TimeScaleManager.Instance.SetTimeScale(aTargetTimeScale, GameEnums.TIME_SCALE_SETTER.GAMEPLAY);
	}

	private void HitEnemies(bool aStun)
	{
		// The 100-unit radius takes in every enemy within that distance. A stun lasts 5 seconds
		// and the final slash deals no damage, only a knockback of intensity 5.
		Collider[] hits = Physics.OverlapSphere(transform.position, 100, 1 << LayerConstants.ENEMY);
		
		foreach(Collider collider in hits)
		{
			if (aStun)
			{
				// Each collider on the enemy layer within range is expected to carry a
				// BaseAttackableObject.
				collider.GetComponent<BaseAttackableObject>().Stun(5f);
			}
			else
			{
				collider.GetComponent<BaseAttackableObject>().ReceiveDamage(transform.position, 0, 5, 
				                                                            FXManager.EHeroFX.CHARGE2_HIT, 
				                                                            mPLayerController.m_HeroType);
			}

		}
	}

	public void ProtectorSpecialDone()
	{
		Messenger.Broadcast(EventConstants.POWER_UP_PROTECTOR_ANIM_DONE);
	}

	public void ShowSpecial3Parts()
	{
		for (int i = 0; i < m_Special3OnlyVisible.Count; i ++)
		{
			m_Special3OnlyVisible[i].gameObject.SetActive(true);
		}
	}

	public void HideSpecial3Parts()
	{
		for (int i = 0; i < m_Special3OnlyVisible.Count; i ++)
		{
			m_Special3OnlyVisible[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Clearing every known trigger first leaves only the new one pending, so a stale trigger
	/// cannot fire a transition later.
	/// </summary>
	private void SetTrigger(string aTrigger)
	{
		ResetTriggers();
		mAnimator.SetTrigger(aTrigger);
	}

	/// <summary>
	/// Lists every trigger this Animator is driven by from here; a new trigger name must be added
	/// here to be cleared.
	/// </summary>
	public void ResetTriggers()
	{
		mAnimator.ResetTrigger("TriggerKO");
		mAnimator.ResetTrigger("KOSpasm");
		mAnimator.ResetTrigger("TriggerKOEnd");
		mAnimator.ResetTrigger("PowerUp");
		mAnimator.ResetTrigger("LevelIntro");
		mAnimator.ResetTrigger("Outro");
		mAnimator.ResetTrigger("IdleSelector");
		mAnimator.ResetTrigger("StartHurt");
		mAnimator.ResetTrigger("StartSpecial01");
		mAnimator.ResetTrigger("StartSpecial02In");
		mAnimator.ResetTrigger("StartDashing");
		mAnimator.ResetTrigger("StartAttacking");
		mAnimator.ResetTrigger("SpecialDone");
		mAnimator.ResetTrigger("TargetWindowOver");
		mAnimator.ResetTrigger("SpecialAttack3");
		mAnimator.ResetTrigger("StartSpecial02Out");
	}
}
