/*
 * A pooled enemy whose behaviour runs on a StateMachine with Idle as the hub: OnUpdateIdle counts
 * down a glance timer, an optional shield cooldown and an attack cooldown, and leaves for Moving,
 * Shield_In (then Shield) or Attack. OnUnpool prepares each use: it takes a SpiderPastille from
 * the pool, sets HP, subscribes to the player KO events and enters Idle. Damage, stun, knockback
 * and targeting force states from outside, and the OnExit callbacks stop the coroutines and
 * release the FX or sound a state owns. When HP reaches zero, CleanAndPool pools both the spider
 * and its pastille.
 */
using FrimaEngine;
using System;
using System.Collections;
using UnityEngine;

public class SpiderEnemy : BaseAttackableObject
{
	/// <summary>
	/// Only Idle, Shield_In, Shield, Moving, Knockback, Attack and Stunned are registered in
	/// InitStateMachine; Knockback gets no callbacks and Stunned only an exit, so they just hold
	/// the spider while the PlayKnockback and EnjoyStun coroutines run.
	/// </summary>
	private enum ENEMY_STATES
	{
		Idle,
		Moving,
		Shield_In,
		Shield,
		Block,
		Dying,
		Dead,
		Knockback,
		Attack,
		Stunned
	}

	/// <summary>
	/// Its name is the pool key OnUnpool uses to fetch the SpiderPastille that receives every HP
	/// change.
	/// </summary>
	public RData m_SpiderPastille;

	public int m_StartHp = 3;

	/// <summary>
	/// Checked once when Move starts, against the player's position flattened to y = 0; beyond it
	/// the spider goes back to Idle without moving.
	/// </summary>
	public float m_AggroRange = 25f;

	public float m_AttackChargeTime = 0.8f;

	public bool m_CanShield;

	/// <summary>
	/// The glance interval is rolled in this range; the minimum also caps the length of each turn
	/// in RandomizeSmoothLookAt so one turn ends before the next is due.
	/// </summary>
	public float m_IdleLookatChangeCDMin = 0.5f;

	public float m_IdleLookatChangeCDMax = 2f;

	/// <summary>
	/// Drawn with the int Random.Range, whose maximum is exclusive: 0 and 7 give 0 to 6. The
	/// counter is decremented before each glance and checked after it, so both 0 and 1 move after
	/// the first glance, and 3 after the third.
	/// </summary>
	public int m_LookAtCountBeforeMoveMin;

	public int m_LookAtCountBeforeMoveMax = 7;

	/// <summary>
	/// Reloaded on every entry into Idle, so a hit, stun or finished attack restarts the whole
	/// countdown.
	/// </summary>
	public float m_AttackInternalCD = 2.5f;

	/// <summary>
	/// Up/down pulse pairs before the shield spikes out; with the defaults the wind-up lasts 7 × 2
	/// × 0.1 + 0.07 + 0.03 = 1.5 s before the Shield state starts.
	/// </summary>
	public int m_NbTweenBeforeSpike = 7;

	public float m_ShieldIntroTweenTime = 0.1f;

	public float m_ShieldBoomTime = 0.07f;

	public float m_ShieldZapTime = 0.03f;

	public Vector3 m_ShieldScaleInSmall = new Vector3(0.4f, 0.4f, 0.4f);

	public Vector3 m_ShieldScaleInMedium = new Vector3(0.6f, 0.6f, 0.6f);

	public Vector3 m_ShieldScaleBoom = new Vector3(1.1f, 1.1f, 1.1f);

	public Vector3 m_ShieldScaleDone = new Vector3(0.75f, 0.75f, 0.75f);

	public float m_ShieldAnticipationBlinkTime;

	/// <summary>
	/// Rolled in OnEnterShield; the remaining time stops counting while the spider is targeted.
	/// </summary>
	public float m_ShieldDurationMin;

	public float m_ShieldDurationMax;

	/// <summary>
	/// Rolled at unpool and whenever Shield_In ends; it only counts down in Idle frames where the
	/// spider is not targeted and the player is not KO, so time spent shielded, moving or attacking
	/// does not count.
	/// </summary>
	public float m_ShieldCooldownMin;

	public float m_ShieldCooldownMax;

	private float mIdleLookAtCDLeft;

	private int mLookAtCountBeforeMoveLeft;

	private float mMoveTimeLeft;

	private GameObject mTelegraphPrefab;

	private float mAttackCD;

	private int mHp;

	private float mShieldCDRemaining;

	private float mShieldDurationRemaining;

	private StateMachine mStateMachine;

	private Animator mAnimator;

	/// <summary>
	/// Set by the KO events; while true, OnUpdateIdle returns at once and every Idle timer freezes.
	/// </summary>
	private bool mIsPlayerKO;

	public Color m_Color3Hp;

	public Color m_Color2Hp;

	public Color m_Color1Hp;

	/// <summary>
	/// Shown from the wind-up through Shield and hidden when either state exits.
	/// </summary>
	public GameObject m_Shield;

	/// <summary>
	/// FX handles returned to FXManager's pool by the path that ends them and then nulled, so a
	/// later exit skips them.
	/// </summary>
	private PlayingFX mAttackChargeFX;

	private PlayingFX mStunFX;

	private PlayingFX mTargetedFX;

	private SpiderPastille mPastille;

	private AudioObject mWalkSound;

	public void Awake()
	{
		base.Awake();
		mAnimator = GetComponent<Animator>();
		// Created in Awake because OnUnpool and Update both go through it.
		mStateMachine = new StateMachine();
		InitStateMachine();
	}

	private void Start()
	{
	}

	public override void OnUnpool()
	{
		base.OnUnpool();
		// Subscribed on every unpool; CleanAndPool and OnDestroy remove the same pair.
		Messenger.AddListener(EventConstants.ON_ENTER_KO, OnPlayerEnterKO);
		Messenger.AddListener(EventConstants.ON_EXIT_KO, OnPlayerExitKO);
		// The pastille must be assigned before HP below, because the HP setter calls
		// mPastille.SetHp.
		mPastille = PoolManager.Instance.GetObjectForType(m_SpiderPastille.name).GetComponent<SpiderPastille>();
		mPastille.SetTarget(base.transform);
		// Started by name so CleanAndPool can stop it by name.
		StartCoroutine("WaitAndActivateRenderer");
		HP = m_StartHp;
		if (m_CanShield)
		{
			// The first shield waits a random cooldown instead of starting on the first Idle
			// frame.
			mShieldCDRemaining = UnityEngine.Random.Range(m_ShieldCooldownMin, m_ShieldCooldownMax);
		}
		MonoSingleton<CustomAudioManager>.Instance.PlaySFX("enemy_spawn");
		// Entering Idle runs OnEnterIdle, which rolls the glance interval, glance count and attack
		// cooldown.
		mStateMachine.SetState(ENEMY_STATES.Idle);
	}

	private IEnumerator WaitAndActivateRenderer()
	{
		yield return null;
		mPastille.renderer.enabled = true;
	}

	public override bool IsShielded()
	{
		// False during the Shield_In wind-up even though the shield object is already visible.
		return mStateMachine.CompareState(ENEMY_STATES.Shield);
	}

	private void InitStateMachine()
	{
		mStateMachine.AddStates(ENEMY_STATES.Idle, ENEMY_STATES.Shield_In, ENEMY_STATES.Shield, ENEMY_STATES.Moving, ENEMY_STATES.Knockback, ENEMY_STATES.Attack, ENEMY_STATES.Stunned);
		mStateMachine.AddState(ENEMY_STATES.Idle, StateMachine.TypeActionState.OnEnter, OnEnterIdle);
		mStateMachine.AddState(ENEMY_STATES.Idle, StateMachine.TypeActionState.Update, OnUpdateIdle);
		mStateMachine.AddState(ENEMY_STATES.Idle, StateMachine.TypeActionState.OnExit, OnExitIdle);
		mStateMachine.AddState(ENEMY_STATES.Moving, StateMachine.TypeActionState.OnEnter, OnEnterMoving);
		mStateMachine.AddState(ENEMY_STATES.Moving, StateMachine.TypeActionState.Update, OnUpdateMoving);
		mStateMachine.AddState(ENEMY_STATES.Moving, StateMachine.TypeActionState.OnExit, OnExitMoving);
		mStateMachine.AddState(ENEMY_STATES.Shield_In, StateMachine.TypeActionState.OnEnter, OnEnterShieldIn);
		mStateMachine.AddState(ENEMY_STATES.Shield_In, StateMachine.TypeActionState.OnExit, OnExitShieldIn);
		mStateMachine.AddState(ENEMY_STATES.Shield, StateMachine.TypeActionState.OnEnter, OnEnterShield);
		mStateMachine.AddState(ENEMY_STATES.Shield, StateMachine.TypeActionState.Update, OnUpdateShield);
		mStateMachine.AddState(ENEMY_STATES.Shield, StateMachine.TypeActionState.OnExit, OnExitShield);
		mStateMachine.AddState(ENEMY_STATES.Attack, StateMachine.TypeActionState.OnEnter, OnEnterAttack);
		mStateMachine.AddState(ENEMY_STATES.Attack, StateMachine.TypeActionState.Update, OnUpdateAttack);
		mStateMachine.AddState(ENEMY_STATES.Attack, StateMachine.TypeActionState.OnExit, OnExitAttack);
		mStateMachine.AddState(ENEMY_STATES.Stunned, StateMachine.TypeActionState.OnExit, OnExitStun);
	}

	/// <summary>
	/// Every assignment is forwarded to the pastille; any value of 0 or below plays the death FX
	/// and sound, counts the kill for analytics, sends the tutorial kill event on map 1, and pools
	/// the spider through CleanAndPool.
	/// </summary>
	public int HP
	{
		get
		{
			return mHp;
		}
		set
		{
			mHp = value;
			mPastille.SetHp(mHp);
			if (mHp <= 0)
			{
				if (MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapId == 1)
				{
					Messenger.Broadcast(EventConstants.TUTO_ENNEMY_KILLED);
				}
				MonoSingleton<AnalycticManager>.Instance.IncrementNbEnemyDestroyed();
				MonoSingleton<FXManager>.Instance.PlaySpiderFX(FXManager.ESpiderFX.DEATH, base.transform.position + base.transform.forward * -2f, base.transform.forward * -1f);
				MonoSingleton<CustomAudioManager>.Instance.PlaySFX("enemy destroy", UnityEngine.Camera.main.transform);
				CleanAndPool();
			}
		}
	}

	private void CleanAndPool()
	{
		// All coroutines stop first so no tween, knockback or timer keeps running on the pooled
		// object; the pastille is hidden and pooled along with the spider.
		StopAllCoroutines();
		mStateMachine.SetState(ENEMY_STATES.Idle);
		StopCoroutine("WaitAndActivateRenderer");
		mPastille.renderer.enabled = false;
		Messenger.RemoveListener(EventConstants.ON_ENTER_KO, OnPlayerEnterKO);
		Messenger.RemoveListener(EventConstants.ON_EXIT_KO, OnPlayerExitKO);
		PoolManager.Instance.PoolObject(mPastille.gameObject);
		PoolManager.Instance.PoolObject(base.gameObject);
	}

	/// <summary>
	/// Any hit releases the targeting beam, forces Idle, turns the spider to face the source, plays
	/// the hit, knocks it back and then subtracts the damage; the damage applies whether or not it
	/// was shielded.
	/// </summary>
	public override void ReceiveDamage(Vector3 aSource, int aDamage, float aKnockbakIntensity, FXManager.EHeroFX aHitFX, GameEnums.HEROES aHeroType)
	{
		if (mTargetedFX != null)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(mTargetedFX.gameObject);
			mTargetedFX = null;
		}
		// Checked before the SetState below, since leaving Shield makes IsShielded false.
		if (IsShielded())
		{
			MonoSingleton<FXManager>.Instance.PlaySpiderFX(FXManager.ESpiderFX.SHIELD_BREAK, base.transform.position, base.transform.rotation.eulerAngles);
			MonoSingleton<CustomAudioManager>.Instance.PlaySFX("enemy_shield_break");
		}
		else
		{
			MonoSingleton<CustomAudioManager>.Instance.PlaySFX("enemy_spider_wound");
		}
		mStateMachine.SetState(ENEMY_STATES.Idle);
		// Facing the source makes -forward point away from it, which places the hit FX 2 units
		// behind and gives the knockback direction.
		base.transform.LookAt(aSource, Vector3.up);
		MonoSingleton<FXManager>.Instance.PlayHeroFX(aHitFX, aHeroType, base.transform.position + base.transform.forward * -2f, base.transform.forward * -1f);
		SetTrigger("StartHurt");
		KnockBack(base.transform.forward * -1f, aKnockbakIntensity);
		// Applied last: if HP reaches 0, CleanAndPool's StopAllCoroutines also stops the knockback
		// just started.
		HP -= aDamage;
	}

	/// <summary>
	/// Holds the spider in Stunned for aDuration seconds; if another state is set first, OnExitStun
	/// stops EnjoyStun and releases the stun FX.
	/// </summary>
	public override void Stun(float aDuration)
	{
		mStateMachine.SetState(ENEMY_STATES.Stunned);
		SetTrigger("StartHurt");
		StartCoroutine("EnjoyStun", aDuration);
	}

	private IEnumerator EnjoyStun(float aDuration)
	{
		MonoSingleton<CustomAudioManager>.Instance.PlaySFX("enemy_stun");
		mStunFX = MonoSingleton<FXManager>.Instance.PlaySpiderFX(FXManager.ESpiderFX.STUN, base.transform.position, base.transform.forward, 0f);
		yield return new WaitForSeconds(aDuration);
		mStateMachine.SetState(ENEMY_STATES.Idle);
	}

	private void OnEnterIdle()
	{
		mAnimator.SetBool("IsRunning", value: false);
		mIdleLookAtCDLeft = UnityEngine.Random.Range(m_IdleLookatChangeCDMin, m_IdleLookatChangeCDMax);
		mLookAtCountBeforeMoveLeft = UnityEngine.Random.Range(m_LookAtCountBeforeMoveMin, m_LookAtCountBeforeMoveMax);
		mAttackCD = m_AttackInternalCD;
	}

	/// <summary>
	/// Checks run in priority order: targeting or player KO freezes everything, then the shield
	/// cooldown, then the glance timer, then the attack cooldown. A frame that fires a glance
	/// returns early, so the attack cooldown skips that frame. Example with defaults: glances every
	/// 1 s and a count of 3 give glances at 1 s and 2 s, then the 2.5 s attack fires before the
	/// third glance could start Moving.
	/// </summary>
	private void OnUpdateIdle()
	{
		if (IsTargeted || mIsPlayerKO)
		{
			return;
		}
		if (m_CanShield)
		{
			mShieldCDRemaining -= Time.deltaTime;
			if (mShieldCDRemaining <= 0f)
			{
				mStateMachine.SetState(ENEMY_STATES.Shield_In);
				return;
			}
		}
		if (mIdleLookAtCDLeft <= 0f)
		{
			mIdleLookAtCDLeft = UnityEngine.Random.Range(m_IdleLookatChangeCDMin, m_IdleLookatChangeCDMax);
			mLookAtCountBeforeMoveLeft--;
			// Restarting the coroutine keeps two turns from overlapping.
			StopCoroutine("RandomizeSmoothLookAt");
			StartCoroutine("RandomizeSmoothLookAt");
			return;
		}
		else
		{
			mIdleLookAtCDLeft -= Time.deltaTime;
		}
		if (mAttackCD <= 0f)
		{
			StopCoroutine("RandomizeSmoothLookAt");
			// The glance is stopped so its turn, and the switch to Moving it may end with, cannot
			// run during the attack.
			TryToAttack();
		}
		else
		{
			mAttackCD -= Time.deltaTime;
		}
	}

	private void OnExitIdle()
	{
		// A glance belongs to Idle: a stun, knockback, shield or KO must not be cut short by its end.
		StopCoroutine("RandomizeSmoothLookAt");
	}

	/// <summary>
	/// Turns the spider by a random yaw over 0.3 s, shortened to just under the minimum glance
	/// interval (a 0.2 s minimum gives 0.19 s), then starts Moving once the glance count has run
	/// out.
	/// </summary>
	private IEnumerator RandomizeSmoothLookAt()
	{
		float totalTime = 0.3f;
		if (totalTime >= m_IdleLookatChangeCDMin)
		{
			totalTime = m_IdleLookatChangeCDMin - 0.01f;
		}
		float timeDone = 0f;
		Quaternion endRotation = base.transform.rotation;
		Vector3 tempEuler = endRotation.eulerAngles;
		// The int overload gives a whole-degree turn of 10 to 349.
		tempEuler.y += UnityEngine.Random.Range(10, 350);
		endRotation.eulerAngles = tempEuler;
		while (timeDone <= totalTime)
		{
			// Slerping from the already-turned current rotation with a growing fraction eases the
			// turn out; the assignment after the loop lands exactly on the target.
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, endRotation, timeDone / totalTime);
			timeDone += Time.deltaTime;
			yield return null;
		}
		base.transform.rotation = endRotation;
		if (mLookAtCountBeforeMoveLeft <= 0)
		{
			mStateMachine.SetState(ENEMY_STATES.Moving);
		}
	}

	private void TryToAttack()
	{
		mStateMachine.SetState(ENEMY_STATES.Attack);
	}

	private void OnEnterMoving()
	{
		mWalkSound = MonoSingleton<CustomAudioManager>.Instance.PlaySFX("enemy_spider_walk");
		StartCoroutine("Move", true);
	}

	/// <summary>
	/// Pauses the walk sound while the time scale is 0 and resumes it otherwise.
	/// </summary>
	private void OnUpdateMoving()
	{
		if (mWalkSound != null)
		{
			if (Time.timeScale == 0f)
			{
				mWalkSound.Pause();
			}
			else
			{
				mWalkSound.Unpause();
			}
		}
	}

	private void OnExitMoving()
	{
		if (mWalkSound != null)
		{
			mWalkSound.DestroyAudioObject();
		}
		mWalkSound = null;
		base.rigidbody.velocity = Vector3.zero;
		StopCoroutine("Move");
	}

	private void OnEnterShieldIn()
	{
		StartCoroutine("ShieldAnticipationBlink");
	}

	/// <summary>
	/// Runs both when the wind-up completes into Shield and when it is interrupted; the shield
	/// cooldown restarts either way, and on the normal path OnEnterShield shows the object again
	/// right after it is hidden here.
	/// </summary>
	private void OnExitShieldIn()
	{
		StopCoroutine("ShieldAnticipationBlink");
		mShieldCDRemaining = UnityEngine.Random.Range(m_ShieldCooldownMin, m_ShieldCooldownMax);
		m_Shield.SetActive(value: false);
	}

	private void OnEnterShield()
	{
		MonoSingleton<FXManager>.Instance.PlaySpiderFX(FXManager.ESpiderFX.SHIELD_IN, base.transform.position, base.transform.rotation.eulerAngles);
		mShieldDurationRemaining = UnityEngine.Random.Range(m_ShieldDurationMin, m_ShieldDurationMax);
		MonoSingleton<CustomAudioManager>.Instance.PlaySFX("enemy_shield_start");
		m_Shield.SetActive(value: true);
	}

	private void OnUpdateShield()
	{
		// While targeted, the shield neither counts down nor drops.
		if (!IsTargeted)
		{
			if (mShieldDurationRemaining > 0f)
			{
				mShieldDurationRemaining -= Time.deltaTime;
				return;
			}
			MonoSingleton<CustomAudioManager>.Instance.PlaySFX("enemy_shield_down");
			mStateMachine.SetState(ENEMY_STATES.Idle);
		}
	}

	private void OnExitShield()
	{
		MonoSingleton<FXManager>.Instance.PlaySpiderFX(FXManager.ESpiderFX.SHIELD_OUT, base.transform.position, base.transform.rotation.eulerAngles);
		MonoSingleton<CustomAudioManager>.Instance.PlaySFX("enemy_shield_down");
		m_Shield.SetActive(value: false);
	}

	private void OnEnterAttack()
	{
		StartCoroutine("AttackPlayer");
	}

	private void OnUpdateAttack()
	{
	}

	/// <summary>
	/// Stops a charge cut short by another state and releases its FX; after a full charge the
	/// handle is already null.
	/// </summary>
	private void OnExitAttack()
	{
		StopCoroutine("AttackPlayer");
		if (mAttackChargeFX != null)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(mAttackChargeFX.gameObject);
			mAttackChargeFX = null;
		}
	}

	private void OnExitStun()
	{
		StopCoroutine("EnjoyStun");
		if (mStunFX != null)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(mStunFX.gameObject);
			mStunFX = null;
		}
	}

	/// <summary>
	/// Runs the Shield_In timeline: pulses up and down, overshoots to the boom scale, settles to
	/// the done scale, then enters Shield. Each wait equals the tween length, so each tween
	/// normally finishes as the next starts.
	/// </summary>
	private IEnumerator ShieldAnticipationBlink()
	{
		MonoSingleton<CustomAudioManager>.Instance.PlaySFX("enemy_shield_blink");
		for (int i = 0; i < m_NbTweenBeforeSpike; i++)
		{
			StartCoroutine("ScaleShieldUp");
			yield return new WaitForSeconds(m_ShieldIntroTweenTime);
			StartCoroutine("ScaleShieldDown");
			yield return new WaitForSeconds(m_ShieldIntroTweenTime);
		}
		StartCoroutine("ScaleShieldTooMuch");
		yield return new WaitForSeconds(m_ShieldBoomTime);
		StartCoroutine("ScaleShieldCorrectly");
		yield return new WaitForSeconds(m_ShieldZapTime);
		mStateMachine.SetState(ENEMY_STATES.Shield);
	}

	/// <summary>
	/// The elapsed fraction is clamped to 1 so the last frame lands exactly on the target scale and
	/// ends the loop; Time.time is scaled time, so these tweens stall while the time scale is 0.
	/// </summary>
	private IEnumerator ScaleShieldCorrectly()
	{
		bool done = false;
		float startTime = Time.time;
		m_Shield.SetActive(value: true);
		while (!done)
		{
			float pctTimeDone = Mathf.Min(1f, (Time.time - startTime) / m_ShieldZapTime);
			m_Shield.transform.localScale = Vector3.Lerp(m_ShieldScaleBoom, m_ShieldScaleDone, pctTimeDone);
			done = pctTimeDone == 1f;
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator ScaleShieldTooMuch()
	{
		bool done = false;
		float startTime = Time.time;
		m_Shield.SetActive(value: true);
		while (!done)
		{
			float pctTimeDone = Mathf.Min(1f, (Time.time - startTime) / m_ShieldBoomTime);
			m_Shield.transform.localScale = Vector3.Lerp(m_ShieldScaleInSmall, m_ShieldScaleBoom, pctTimeDone);
			done = pctTimeDone == 1f;
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator ScaleShieldUp()
	{
		bool done = false;
		float startTime = Time.time;
		m_Shield.SetActive(value: true);
		while (!done)
		{
			float pctTimeDone = Mathf.Min(1f, (Time.time - startTime) / m_ShieldIntroTweenTime);
			m_Shield.transform.localScale = Vector3.Lerp(m_ShieldScaleInSmall, m_ShieldScaleInMedium, pctTimeDone);
			done = pctTimeDone == 1f;
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator ScaleShieldDown()
	{
		bool done = false;
		float startTime = Time.time;
		while (!done)
		{
			float pctTimeDone = Mathf.Min(1f, (Time.time - startTime) / m_ShieldIntroTweenTime);
			m_Shield.transform.localScale = Vector3.Lerp(m_ShieldScaleInMedium, m_ShieldScaleInSmall, pctTimeDone);
			done = pctTimeDone == 1f;
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Snapshots the player's position once, so the spider heads for where the player was when
	/// Moving began. Each frame it covers 2 × deltaTime of the remaining distance, so the gap
	/// shrinks geometrically: from 20 units to the 3-unit stop takes about ln(20/3)/2 ≈ 0.95 s. On
	/// arrival, or when the player is KO, it returns to Idle and attacks at once.
	/// </summary>
	private IEnumerator Move()
	{
		mAnimator.SetBool("IsRunning", value: true);
		MonoSingleton<CustomAudioManager>.Instance.PlaySFX("enemy crawl");
		Vector3 endPos = EnemyManager.GetCurrentPlayer().transform.position;
		endPos.y = 0f;
		float dist = Vector3.Distance(base.transform.position, endPos);
		if (dist > m_AggroRange)
		{
			mStateMachine.SetState(ENEMY_STATES.Idle);
			yield break;
		}
		while (dist > 3f)
		{
			if (EnemyManager.GetCurrentPlayer().IsKO())
			{
				break;
			}
			base.transform.LookAt(endPos, Vector3.up);
			base.transform.position = Vector3.Lerp(base.transform.position, endPos, 2f * Time.deltaTime);
			dist = Vector3.Distance(base.transform.position, endPos);
			yield return null;
		}
		// Idle is entered first so its cooldowns are reset before the switch to Attack.
		mStateMachine.SetState(ENEMY_STATES.Idle);
		TryToAttack();
	}

	/// <summary>
	/// Plays the charge trigger and ground FX, waits m_AttackChargeTime, releases the FX and fires
	/// the attack trigger; the state stays Attack until Hit or another state change.
	/// </summary>
	private IEnumerator AttackPlayer()
	{
		SetTrigger("StartCharging");
		MonoSingleton<CustomAudioManager>.Instance.PlaySFX("enemy_minion_cast");
		Vector3 chargeFXPos = base.transform.position;
		chargeFXPos.y = 0.1f;
		mAttackChargeFX = MonoSingleton<FXManager>.Instance.PlaySpiderFX(FXManager.ESpiderFX.ATTACK_CHARGE, chargeFXPos, base.transform.forward, 0f);
		yield return new WaitForSeconds(m_AttackChargeTime);
		MonoSingleton<FXManager>.Instance.AddToPool(mAttackChargeFX.gameObject);
		mAttackChargeFX = null;
		SetTrigger("StartAttacking");
	}

	/// <summary>
	/// Deals the blow with a 2.5-unit sphere centred 2 units ahead on the player layer, so reach is
	/// 4.5 units from the spider against Move's 3-unit stop. Only the first collider found is hit,
	/// and the spider returns to Idle whether or not anything was hit.
	/// </summary>
	private void Hit()
	{
		MonoSingleton<FXManager>.Instance.PlaySpiderFX(FXManager.ESpiderFX.ATTACK_HIT, GetAttackFXPos(), base.transform.forward);
		MonoSingleton<CustomAudioManager>.Instance.PlaySFX("enemy_minion_attack");
		int layerMask = 1 << LayerConstants.PLAYER;
		Collider[] hits = Physics.OverlapSphere(base.transform.position + base.transform.forward * 2f, 2.5f, layerMask);
		if (hits.Length > 0)
		{
			hits[0].gameObject.GetComponent<PlayerController>().ReceiveHit(base.transform.position, false);
		}
		mStateMachine.SetState(ENEMY_STATES.Idle);
	}

	private Vector3 GetAttackFXPos()
	{
		Vector3 result = base.transform.position + base.transform.forward * 2f;
		result.y = 0.1f;
		return result;
	}

	private void Update()
	{
		if (mStateMachine != null)
		{
			mStateMachine.SMUpdate();
		}
		// Enemies that fall below the floor are destroyed rather than pooled; their state and
		// health bar are released first, as CleanAndPool does.
		if (base.transform.position.y < -6f)
		{
			mStateMachine.SetState(ENEMY_STATES.Idle);
			mPastille.renderer.enabled = false;
			PoolManager.Instance.PoolObject(mPastille.gameObject);
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public void FixedUpdate()
	{
		if (mStateMachine != null)
		{
			mStateMachine.SMFixedUpdate();
		}
	}

	/// <summary>
	/// Setting mStateMachine to null makes Update and FixedUpdate skip it; the KO listeners are
	/// removed here too for spiders destroyed rather than pooled, as in the fall case in Update.
	/// </summary>
	public void OnDestroy()
	{
		StopAllCoroutines();
		mStateMachine = null;
		Messenger.RemoveListener(EventConstants.ON_ENTER_KO, OnPlayerEnterKO);
		Messenger.RemoveListener(EventConstants.ON_EXIT_KO, OnPlayerExitKO);
		base.OnDestroy();
	}

	private void OnPlayerEnterKO()
	{
		// Ignored once HP is 0 or below.
		if (HP > 0)
		{
			mIsPlayerKO = true;
			mStateMachine.SetState(ENEMY_STATES.Idle);
		}
	}

	private void OnPlayerExitKO()
	{
		mIsPlayerKO = false;
	}

	/// <summary>
	/// A shielded spider stays in Shield, so the returned TargetInfo reports it shielded; otherwise
	/// it is forced to Idle, where IsTargeted freezes its timers. The beam FX handle is released by
	/// ReceiveDamage.
	/// </summary>
	public override TargetInfo TagTarget()
	{
		IsTargeted = true;
		StopCoroutine("RandomizeSmoothLookAt");
		if (!mStateMachine.CompareState(ENEMY_STATES.Shield))
		{
			mStateMachine.SetState(ENEMY_STATES.Idle);
		}
		Vector3 beamPos = base.transform.position;
		beamPos.y = 0.2f;
		mTargetedFX = MonoSingleton<FXManager>.Instance.PlaySpiderFX(FXManager.ESpiderFX.TARGETED_BEAM, beamPos, base.transform.forward, 0f);
		return new TargetInfo
		{
			mIsShielded = mStateMachine.CompareState(ENEMY_STATES.Shield)
		};
	}

	public void KnockBack(Vector3 aDirection, float aIntensity)
	{
		mStateMachine.SetState(ENEMY_STATES.Knockback);
		// Started from an IEnumerator rather than by name, so only StopAllCoroutines, as in
		// CleanAndPool, stops it.
		StartCoroutine(PlayKnockback(aDirection, aIntensity));
	}

	/// <summary>
	/// An instant velocity change of aIntensity along aDirection, damped by a drag of 15 for 0.5 s;
	/// the drag is then cleared and the spider returns to Idle.
	/// </summary>
	private IEnumerator PlayKnockback(Vector3 aDirection, float aIntensity)
	{
		base.rigidbody.velocity = Vector3.zero;
		base.rigidbody.drag = 15f;
		base.rigidbody.AddForce(aDirection * aIntensity, ForceMode.VelocityChange);
		yield return new WaitForSeconds(0.5f);
		base.rigidbody.drag = 0f;
		mStateMachine.SetState(ENEMY_STATES.Idle);
	}

	/// <summary>
	/// All three triggers are cleared first so one set earlier and not yet consumed can't fire
	/// after the new one.
	/// </summary>
	private void SetTrigger(string aTrigger)
	{
		mAnimator.ResetTrigger("StartHurt");
		mAnimator.ResetTrigger("StartCharging");
		mAnimator.ResetTrigger("StartAttacking");
		mAnimator.SetTrigger(aTrigger);
	}
}
