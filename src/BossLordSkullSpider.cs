/*
 * Runs a boss fight as a state machine whose phases advance partly through timed coroutines and
 * partly through animation events (ScreamEvent, JumpOutDone, ArchOutDone, GroundPoundHit,
 * HurtDone, KOOutDone). The fight starts on an arena message. After that it cycles between
 * spawning minions, charging a summon, and leaping to an arch to dive-bomb the player. Hitting the
 * boss while it charges, once no minions remain, counts toward knocking it down. Only in the KO
 * state does damage lower its HP, and each KO can remove at most m_HpToLoseEachKo before the boss
 * recovers or dies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BossLordSkullSpider : BaseAttackableObject
{
	/// <summary>
	/// Each state's enter and exit handlers are registered in InitStateMachine; states with no
	/// handler for a phase do nothing there.
	/// </summary>
	private enum BOSS_STATES
	{
		Idle,
		Charge,
		Scream,
		JumpOut,
		Hurt,
		OnArch,
		KO,
		Dead
	};

	// Public
	public float m_TotalTargetTime = 2.0f;
	/// <summary>
	/// Share of m_TotalTargetTime during which the dive-bomb telegraph tracks the player; after
	/// that it stays put so the player can dodge.
	/// </summary>
	public float m_TargetFollowTimeRatio = 0.6f;
	public float m_SummonCastTime = 4.0f;
	public float m_TimeBeforeStartBouncing = 1.0f;
	public float m_DiveBombAttackRadius = 6.0f;
	/// <summary>
	/// Charge interruptions, counted only when no enemies remain, needed before the boss enters KO.
	/// </summary>
	public int m_HitsToGoDown = 3;
	public int m_MaxHP = 60;
	/// <summary>
	/// HP removed per KO phase; with the defaults 60 / 20 the boss must be knocked down three
	/// times.
	/// </summary>
	public int m_HpToLoseEachKo = 20;
	/// <summary>
	/// Multiplied by the incoming damage, so a hit of 1 removes 5 HP.
	/// </summary>
	public int m_DamagePerHit = 5;
	public int m_BounceCountBeforeCast = 3;
	public FrimaEngine.RData m_EnemyToSpawn;
	public List<EnemySpawner> m_SpwanPointList;
	public List<GameObject> m_ArchList;

	// Private
	private Vector3 mStartPos;
	private Quaternion mStartRot;

	// States
	private StateMachine mStateMachine;

	// Cached
	private Animator mAnimator;
	/// <summary>
	/// Pooled ground marker shown before each dive-bomb; returned to the FX pool on impact.
	/// </summary>
	private PlayingFX mDiveBombTelegraph;
	
	// Health & combat
	private int mHp;
	/// <summary>
	/// Counts down within the current KO and resets to m_HpToLoseEachKo once the quota is reached.
	/// </summary>
	private int mHpLeftThisKo;
	/// <summary>
	/// Remaining dive-bombs after the first one in the current arch sequence.
	/// </summary>
	private int mBouncesLeft;
	private int mHitsLeftToGoDown;

	// Player reference
	private Transform mPlayerRef;

	// Invincibility
	private bool mIsInvincible = false;

	/// <summary>
	/// Held so the looping cast sound can be destroyed when Charge is left early.
	/// </summary>
	private AudioObject mCastingSound;

	/// <summary>
	/// Camera target saved on KO entry and restored on KO exit.
	/// </summary>
	private GameObject mPreviousTarget;

	// Monobehaviour methods
	private void Start()
	{
		// The boss stays inert until this message provides the player transform.
		FrimaEngine.Messenger.AddListener<Transform>(EventConstants.ARENA_BOSS_BEGIN, BeginBattle);

		gameObject.AddComponent<MatCapSetter>();

		mHp = m_MaxHP;
		mHpLeftThisKo = m_HpToLoseEachKo;
		mHitsLeftToGoDown = m_HitsToGoDown;

		gameObject.layer = LayerConstants.IGNORE_PLAYER;

		mAnimator = gameObject.GetComponent<Animator>();

		InitStateMachine();

		mStartPos = transform.position;
		mStartRot = transform.rotation;
	}

	private void InitStateMachine()
	{
		mStateMachine = new StateMachine();

		mStateMachine.AddState( BOSS_STATES.Idle, StateMachine.TypeActionState.OnEnter, OnIdleEnter);

		mStateMachine.AddState( BOSS_STATES.Charge, StateMachine.TypeActionState.OnEnter, OnChargeEnter);
		mStateMachine.AddState( BOSS_STATES.Charge, StateMachine.TypeActionState.OnExit, OnChargeExit);

		mStateMachine.AddState( BOSS_STATES.Scream, StateMachine.TypeActionState.OnEnter, OnScreamEnter);

		mStateMachine.AddState( BOSS_STATES.JumpOut, StateMachine.TypeActionState.OnEnter, OnJumpOutEnter);

		mStateMachine.AddState( BOSS_STATES.Hurt, StateMachine.TypeActionState.OnEnter, OnHurtEnter);

		mStateMachine.AddState( BOSS_STATES.OnArch, StateMachine.TypeActionState.OnEnter, OnOnArchEnter);
		mStateMachine.AddState( BOSS_STATES.OnArch, StateMachine.TypeActionState.OnExit, OnOnArchExit);

		mStateMachine.AddState( BOSS_STATES.KO, StateMachine.TypeActionState.OnEnter, OnKOEnter);
		mStateMachine.AddState( BOSS_STATES.KO, StateMachine.TypeActionState.OnExit, OnKOExit);

		mStateMachine.AddState( BOSS_STATES.Dead, StateMachine.TypeActionState.OnEnter, OnDeadEnter);
	}

	// Initialization
	private void BeginBattle(Transform aPlayerRef)
	{
		mPlayerRef = aPlayerRef;

		// Unsubscribes so a repeated begin message cannot restart the fight.
		FrimaEngine.Messenger.RemoveListener<Transform>(EventConstants.ARENA_BOSS_BEGIN, BeginBattle);

		FrimaEngine.Messenger.Broadcast(EventConstants.BOSS_START);

		mStateMachine.SetState(BOSS_STATES.Scream);
	}

	// State methods
	private void OnIdleEnter()
	{
		// At 12 or more live enemies it skips summoning and goes straight to the arch attack.
		if(EnemyManager.EnemyCount() >= 12)
		{
			mStateMachine.SetState(BOSS_STATES.JumpOut);
		}
		else
		{
			mStateMachine.SetState(BOSS_STATES.Charge);
		}
	}

	private void OnChargeEnter()
	{
		mCastingSound = FrimaEngine.MonoSingleton<CustomAudioManager>.Instance.PlaySFX("boss_cast");
		SetTrigger("StartSpawnCharge");
		// The layer changes from IGNORE_PLAYER for the length of the charge and is restored in
		// OnChargeExit.
		gameObject.layer = LayerConstants.BOSS_SPIDER;
		StartCoroutine("Charge");
	}

	/// <summary>
	/// If the charge is not interrupted by damage, it ends in Scream, whose animation event spawns
	/// the minions.
	/// </summary>
	private IEnumerator Charge()
	{
		yield return new WaitForSeconds(m_SummonCastTime);

		mStateMachine.SetState(BOSS_STATES.Scream);
	}

	private void OnChargeExit()
	{
		if(mCastingSound != null)
		{
			mCastingSound.DestroyAudioObject();
			mCastingSound = null;
		}

		gameObject.layer = LayerConstants.IGNORE_PLAYER;

		// The coroutine was started by name, so it is stopped by name; this also cancels it when
		// Hurt interrupts the charge.
		StopCoroutine("Charge");
	}

	private void OnScreamEnter()
	{
		SetTrigger("StartScream");
	}

	private void OnJumpOutEnter()
	{
		gameObject.layer = LayerConstants.IGNORE_PLAYER;
		SetTrigger("JumpOut");
	}

	private void OnHurtEnter()
	{
		SetTrigger("Hurt");
	}

	private void OnOnArchEnter()
	{
		StartCoroutine("OnArchIdle");
	}

	private IEnumerator OnArchIdle()
	{
		yield return new WaitForSeconds(m_TimeBeforeStartBouncing);

		SetTrigger("ArchOut");
	}

	private void OnOnArchExit()
	{
		StopCoroutine("OnArchIdle");
	}

	private void OnKOEnter()
	{
		// Store the current target before switching, so OnKOExit can give the camera back to it.
		mPreviousTarget = Camera.main.GetComponent<GameCamera>().GetTarget();
		
		Camera.main.GetComponent<GameCamera>().SetTarget(gameObject, false);
		Camera.main.GetComponent<GameCamera>().GotoCloseUpView(0.5f);

		gameObject.layer = LayerConstants.BOSS_SPIDER;

		SetTrigger("StartKoSequence");
	}

	private void OnKOExit()
	{
		Camera.main.GetComponent<GameCamera>().SetTarget(mPreviousTarget, true);
		Camera.main.GetComponent<GameCamera>().GotoGameplayView(0.5f);

		gameObject.layer = LayerConstants.IGNORE_PLAYER;
	}

	private void OnDeadEnter()
	{
		Camera.main.GetComponent<GameCamera>().GotoGameplayView(0.25f);

		gameObject.layer = LayerConstants.IGNORE_PLAYER;
		SetTrigger("Death");

		FrimaEngine.MonoSingleton<CustomAudioManager>.Instance.PlaySFX("boss_spider_destroy");

		Camera.main.GetComponent<GameCamera>().AddCameraShake(0.5f, 2.0f, 0.99f);

		FrimaEngine.Messenger.Broadcast<Transform>(EventConstants.BOSS_BATTLE_WON, mPlayerRef);

		StartCoroutine("OnBattleWon");
	}

	/// <summary>
	/// Holds time scale at 0.1 for 1.5 real seconds. It counts unscaled time, because a scaled wait
	/// would stretch to about 15 seconds at that speed.
	/// </summary>
	private IEnumerator OnBattleWon()
	{
		FrimaEngine.MonoSingleton<TimeScaleManager>.Instance.SetTimeScale(0.1f, GameEnums.TIME_SCALE_SETTER.GAMEPLAY);

		float manualWaitTime = 0.0f;

		while(manualWaitTime < 1.5f)
		{
			manualWaitTime += Time.unscaledDeltaTime;
			yield return null;
		}

		FrimaEngine.MonoSingleton<TimeScaleManager>.Instance.SetTimeScale(1.0f, GameEnums.TIME_SCALE_SETTER.GAMEPLAY);
	}

	// Animation events
	private void ScreamEvent()
	{
		// Also brings back the controls that ReceiveDamage turns off when a KO ends.
		mPlayerRef.GetComponent<PlayerController>().EnableControls();

		for(int i=0; i<5; ++i)
		{
			// The cap is checked on every iteration, so fewer than 5 enemies spawn when the count
			// reaches 12 partway through.
			if(EnemyManager.EnemyCount() < 12)
			{
				m_SpwanPointList[Random.Range(0, m_SpwanPointList.Count)].SpawnEnemy(m_EnemyToSpawn);
			}
		}
	}

	private void JumpOutDone()
	{
		GameObject arch = GetRandomArch();
		// The boss snaps to the arch's pose before OnArch starts its wait.
		transform.position = arch.transform.position;
		transform.rotation = arch.transform.rotation;
		mStateMachine.SetState(BOSS_STATES.OnArch);
	}

	private GameObject GetRandomArch()
	{
		return m_ArchList[Random.Range(0, m_ArchList.Count)];
	}

	private void ArchOutDone()
	{
		// Sets the bounce budget for this arch visit; OnGroundPoundHit uses it up.
		mBouncesLeft = m_BounceCountBeforeCast;

		StartCoroutine("ShowTelegraphThenDoGroundPound");
	}

	private IEnumerator ShowTelegraphThenDoGroundPound()
	{
		// Moves the boss far out of the scene while the telegraph runs, so it cannot be seen or
		// touched.
		transform.position = new Vector3(1000000, 1000000, 1000000);

		Vector3 fxPos = mPlayerRef.transform.position;
		fxPos.y = 0.2f;

		// The telegraph does not appear until the player has recovered from a KO.
		while(mPlayerRef.GetComponent<PlayerController>().IsKO())
		{
			yield return null;
		}

		mDiveBombTelegraph = FrimaEngine.MonoSingleton<FXManager>.Instance.PlaySpiderFX(FXManager.ESpiderFX.BOSS_TELEGRAPH, fxPos, Vector3.zero, 0.0f, true);

		float timeDone = 0.0f;
		float totalTime = m_TotalTargetTime;
		while(timeDone < totalTime)
		{
			// With the defaults 2.0 s and 0.6, the marker follows the player for the first 1.2 s
			// and stays fixed for the last 0.8 s, while the fill goes from 0 to just under 1.
			float ratio = timeDone / totalTime;
			if(ratio < m_TargetFollowTimeRatio)
			{
				fxPos = mPlayerRef.transform.position;
				fxPos.y = 0.2f;

				if(mDiveBombTelegraph != null)
				{
					mDiveBombTelegraph.transform.position = fxPos;
				}
			}

			if(mDiveBombTelegraph != null)
			{
				mDiveBombTelegraph.gameObject.renderer.material.SetFloat("_FillAmount", ratio);
			}

			timeDone += Time.deltaTime;

			yield return null;
		}

		SetTrigger("StartGroundPound");

		// The boss lands on the last tracked position, not on where the player is now.
		transform.position = fxPos;
		transform.rotation = mStartRot;
	}

	private void GroundPoundHit()
	{
		int mask =  1 << LayerConstants.PLAYER;

		// Only the player layer is tested, and only the first collider found takes the hit.
		Collider[] hits = Physics.OverlapSphere(transform.position, m_DiveBombAttackRadius, mask);

		if(hits.Length > 0)
		{
			hits[0].gameObject.GetComponent<PlayerController>().ReceiveHit(transform.position, false);
		}

		Camera.main.GetComponent<GameCamera>().AddCameraShake(0.5f, 0.5f, 0.99f);

		if(mDiveBombTelegraph != null)
		{
			FrimaEngine.MonoSingleton<FXManager>.Instance.AddToPool(mDiveBombTelegraph.gameObject);
			mDiveBombTelegraph = null;
		}

		FrimaEngine.MonoSingleton<FXManager>.Instance.PlaySpiderFX(FXManager.ESpiderFX.BOSS_DIVEBOMB_IMPACT, transform.position, transform.forward, 2.5f, true);

		StartCoroutine("OnGroundPoundHit");
	}

	private IEnumerator OnGroundPoundHit()
	{
		// Bounces continue only while minions are alive; once the arena is clear, the boss returns
		// to Idle straight away so it can be charged and hurt.
		if(mBouncesLeft > 0 && EnemyManager.EnemyCount() > 0)
		{
			--mBouncesLeft;

			float timeDone = 0.0f;
			float totalTime = 1.5f;

			Vector3 startPos = transform.position;

			Vector3 endPos = startPos;
			// Rising to y = 100 over 1.5 s moves it out of view before the next telegraph sends it
			// away.
			endPos.y = 100.0f;

			while(timeDone < totalTime)
			{
				transform.position = Vector3.Lerp(startPos, endPos, timeDone / totalTime);

				timeDone += Time.deltaTime;

				yield return null;
			}

			StartCoroutine("ShowTelegraphThenDoGroundPound");
		}
		else
		{
			yield return new WaitForSeconds(0.5f);
			
			mStateMachine.SetState(BOSS_STATES.Idle);
		}
	}

	private void HurtDone()
	{
		// Hurting the boss while minions remain sends it to the arch attack and does not count
		// toward a KO.
		if(EnemyManager.EnemyCount() > 0)
		{
			mStateMachine.SetState(BOSS_STATES.JumpOut);
		}
		else
		{
			--mHitsLeftToGoDown;
			
			if(mHitsLeftToGoDown <= 0)
			{
				// The counter resets so the next KO again needs the full number of interruptions.
				mHitsLeftToGoDown = m_HitsToGoDown;
				mStateMachine.SetState(BOSS_STATES.KO);
			}
			else
			{
				mStateMachine.SetState(BOSS_STATES.Charge);
			}
		}
	}

	private void KOOutDone()
	{
		mStateMachine.SetState(BOSS_STATES.Scream);
	}

	// Specific Boss methods
	public override void ReceiveDamage(Vector3 aSource, int aDamage, float aKnockbakIntensity, FXManager.EHeroFX aHitFX, GameEnums.HEROES aHeroType)
	{
		// Damage outside KO and Charge is ignored, and damage during Charge only causes Hurt
		// without lowering HP.
		if(mStateMachine.CompareState(BOSS_STATES.KO))
		{
			mHpLeftThisKo -= m_DamagePerHit * aDamage;
			mHp -= m_DamagePerHit * aDamage;

			// Sends HP as a 0–1 fraction, for example 40 / 60 ≈ 0.67.
			FrimaEngine.Messenger.Broadcast<float>(EventConstants.BOSS_LORD_SKULL_SPIDER_HP_CHANGED, (float)mHp / (float)m_MaxHP);

			PlaySound("boss_spider_wound");

			if(mHpLeftThisKo <= 0)
			{
				mHpLeftThisKo = m_HpToLoseEachKo;

				// Controls stay off until the next ScreamEvent, which follows KOOutDone or the
				// death sequence.
				mPlayerRef.GetComponent<PlayerController>().DisableControls();

				if(mHp > 0)
				{
					SetTrigger("EndKoSequence");

					FrimaEngine.MonoSingleton<TimeScaleManager>.Instance.SetTimeScale(1.0f, GameEnums.TIME_SCALE_SETTER.GAMEPLAY);

					gameObject.layer = LayerConstants.IGNORE_PLAYER;
				}
				else
				{
					mStateMachine.SetState(BOSS_STATES.Dead);
				}
			}
			else
			{
				// A hit that does not use up this KO's quota only plays a reaction and keeps the
				// boss hittable.
				SetTrigger("Spasm");
				gameObject.layer = LayerConstants.BOSS_SPIDER;
			}
		}
		else if(mStateMachine.CompareState(BOSS_STATES.Charge))
		{
			mStateMachine.SetState(BOSS_STATES.Hurt);
		}
	}

	public void OnDestroy()
	{
		FrimaEngine.Messenger.RemoveListener<Transform>(EventConstants.ARENA_BOSS_BEGIN, BeginBattle);

		base.OnDestroy();
	}

	private void SetTrigger( string aTrigger )
	{
		// Clears every trigger first so a stale trigger cannot fire a later, unrelated transition.
		ResetTriggers();
		mAnimator.SetTrigger(aTrigger);
	}

	private void ResetTriggers()
	{
		mAnimator.ResetTrigger("StartSpawnCharge");
		mAnimator.ResetTrigger("StartScream");
		mAnimator.ResetTrigger("JumpOut");
		mAnimator.ResetTrigger("Hurt");
		mAnimator.ResetTrigger("ArchOut");
		mAnimator.ResetTrigger("StartKoSequence");
		mAnimator.ResetTrigger("EndKoSequence");
		mAnimator.ResetTrigger("Death");
	    mAnimator.ResetTrigger("Spasm");
	}

	private void PlaySound( string aSound )
	{
		FrimaEngine.MonoSingleton<CustomAudioManager>.Instance.PlaySFX(aSound);
	}
}
