using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using FrimaEngine;

/// <summary>
/// Hero controller. Input is read only inside the IDLE, MOVING and TARGETING_WINDOW state updates.
/// It also tracks combo, score and the golden mask, protector and signature gauges, and reacts to
/// Messenger events from the UI, animations and level flow. Listeners are added in Start and
/// removed in OnDestroy.
/// </summary>
public class PlayerController : MonoBehaviour
{	
	private enum PLAYER_STATE
	{
		IDLE,
		MOVING,
		ATTACKING,
		SHIELD_KNOCKBACK,
		TARGETING_WINDOW,
		HURT,
		SPECIAL_ATTACK,
		SPECIAL_ATTACK_2,
		POWER_UP,
		POWER_UP_PROTECTOR,
		OUTRO,
		KO
	}

	public GameEnums.HEROES 					m_HeroType				= GameEnums.HEROES.ONUA_EARTH;
	public GameObject 							m_Protector 			= null;
	public List<DEnergyPerComboCount>			m_ComboToEnergyTable	= null;
	public GameObject 							m_SpawnPoint 			= null;
	
	private string 								mSecondSignatureMoveCoroutine;			// used to differentiate SM2 levels (cf SecondSignatureMove)
	public bool 								mShowingResulScreen 	= false;
	
	//life related var
	private int 								mHP						= 2;					// current hit points
	
	//energy related info
	[HideInInspector]
	public int 									mGoldenMaskEnergy		= 0;					// current golden mask energy
	[HideInInspector]
	public int 									mProtectorEnergy		= 0;					// current protector energy
	[HideInInspector]
	public int 									mSigEnergy				= 0;					// current signature move energy
	
	public int 									m_ReqEnergyGoldenMask	= 75;					// required energy for golden mask state
	public int 									m_ReqEnergyProtector	= 25;					// required energy for protector
	public int 									m_ReqEnergySig1			= 10;					// required energy to perform signature move level 1
	public int 									m_ReqEnergySig2			= 35;					// required energy to perform signature move level 2
	public float								m_TimeBeforeBackflip 	= 2.0f;					// time before the hero backflip automaticly
		
	private StateMachine 						mStateMachine 			= null;
	private bool 								mHitSomeoneThisAttack 	= false;
	
	//attack variables
	private AttackCommandData 					mCurrentAttackCommand 	= null;					// current attack command data
	private int 								mComboCount				= 0;					// current consecutive hits on enemies
	private List<int> 							mAverageCombo			= new List<int>(); 		// list of combo that were done in a life
	
	//animator related variables
	private int 								mAttackAnimID			= 1;					// cycle trouw attack anims
	private Animator 							mAnimator				= null;					// animator component
	private AnimationEventHandler 				mAnimEventHandler		= null;					// animator event script component
	
	//misc variables 
	private float 								mReceiveHitKnockbackForce = 80;					// repulsion force app to the hero
	private bool 								mIsInvincible 			= false;				// are we inv
	private bool 								mControlsEnabled 		= true;					// will controls do something ?
	private float 								mComboDieTime			= 0;					// combo die time as stated by Time.time, set by AddComboTime
	private int 								mScore					= 0;					// current score (no gameplay use)
	private int 								m_BestCombo				= 0;					// current best combo of this level (no gameplay use)
	private GameObject 							mNavCompass				= null;					// navigation compass instance
	private bool 								doFirst					= true;
	
	//fx manager
	private FXManager.EHeroFX 					mCurrentHitFX			= FXManager.EHeroFX.NORMAL_HIT;			// the fx played on hit is defined by the combo level reached
	private BulletTimeController					mBulletTimeCtrl		= null;
	
	private ToaFXHandler							mFXHandler			= null;
	
	public List<int> GetAverageComboList()
	{
		return (mAverageCombo);
	}

	public bool IsInvincible
	{
		get { return (mIsInvincible); }
		// Setting true stops any pending timed removal and keeps the hero invincible until set
		// false. Setting false does not clear it at once: it restarts the 1 second countdown in
		// WaitThenRemoveInvincibility. Setting false while not invincible does nothing, so it
		// starts no timer.
		set 
		{ 
			//do nothing in the case of a set from nothing
			if (value || mIsInvincible)
			{
				if (value)
				{
					//set permanently invincible by stopping previous invinc check
					StopCoroutine("WaitThenRemoveInvincibility");
					mIsInvincible = true;
				}
				else//reset invincibility
				{
					StopCoroutine("WaitThenRemoveInvincibility");
					StartCoroutine("WaitThenRemoveInvincibility");
				}
			}
		}
	}
	
	//property to send in addition an event when best combo is changed
	public int BestCombo
	{
		get { return (m_BestCombo); }
		set
		{
			m_BestCombo = value;
			Messenger.Broadcast<int>(EventConstants.BEST_COMBO_COUNT_CHANGED, m_BestCombo);
		}
	}
	
	//property to set combo count and send event + update best combo
	public int ComboCount
	{
		get { return (mComboCount); }
		// A combo is stored for the average only when it ends. Setting 0 again while already 0
		// adds no entry.
		set 
		{ 
			//if going back to 0 and previous combo >0, add to average list
			if (value == 0 && mComboCount > 0)
				mAverageCombo.Add(mComboCount);
			
			mComboCount = value;
			
			if (mComboCount > m_BestCombo)
				BestCombo = mComboCount;
			
			Messenger.Broadcast<int>(EventConstants.COMBO_COUNT_CHANGED, value);
			
			// Score is added on every assignment, so it grows with each step of a combo. Going
			// from 2 to 3 adds (10 + 3) * 3 = 39, and a combo of 3 totals 11 + 24 + 39 = 74.
			// Setting 0 adds nothing.
			mScore += (10 + value) * value;
			Messenger.Broadcast<int>(EventConstants.SCORE_CHANGED, mScore);
		}
	}
	
	public int HP
	{
		get { return (mHP); }
		// Only 2 and 1 refresh the visuals and send HP_CHANGED; 3, and 0 or below, only store the
		// value. Dropping from 3 to 2 is the end of the power-up and plays its removal sound.
		set
		{
			// 	if value is two and previous was 3, remove power up
			if (value == 2)
			{
				if (mHP == 3)
				{
					//remove power up sfx
					MonoSingleton<CustomAudioManager>.Instance.PlaySFX("hero_power_remove");
				}
				
				mAnimEventHandler.SetHp2Visual();

				Messenger.Broadcast<int>(EventConstants.HP_CHANGED, value);
			}
			else if (value == 1)
			{
				mAnimEventHandler.SetHp1Visual();
				
				Messenger.Broadcast<int>(EventConstants.HP_CHANGED, value);
			}
			
			mHP = value;
		}
	}
	
	void Awake()
	{
		Application.targetFrameRate = 30;

		mAnimator		= gameObject.GetComponentInChildren<Animator>();
		mAnimEventHandler 	= gameObject.GetComponentInChildren<AnimationEventHandler>();
		mFXHandler		= gameObject.GetComponentInChildren<ToaFXHandler>();
		
		// Kept in one field so StartCoroutine and StopCoroutine use the same name; a coroutine
		// started by name can only be stopped by that name.
		mSecondSignatureMoveCoroutine = "SecondSignatureMove";
		
		mBulletTimeCtrl	= gameObject.GetComponent<BulletTimeController>();
	}

	void Start()
	{
		//force the camera init to perform intro anim correctly
		if (Camera.main != null)
		{			
			mCurrentHitFX = FXManager.EHeroFX.NORMAL_HIT;
			
			// Without a spawn point the state machine is never created, and Update and FixedUpdate
			// skip all state logic.
			if(m_SpawnPoint != null)
			{
				Camera.main.GetComponent<GameCamera>().Initialize(m_SpawnPoint.transform, true);	
			
				//temporary place hero away from spawn to prevent hero to crash with enemy on spawn
				transform.position = new Vector3(100000,100000,100000);
				//disable physics until hero is correctly placed
				rigidbody.isKinematic = true;
			
				//register with enemy manager
				EnemyManager.SetCurrentPlayer(this);
				
				RegisterEvents();

				//instantiate central state machine for player controller
				mStateMachine = new StateMachine();
				
				// Re-assigning runs the setter so the visuals and HUD match the starting HP of 2.
				HP = HP;
				
				EnemyManager.mTemporaryPlayerRef = transform;
				
				mFXHandler.TrailIntensity = GameEnums.FXIntensity.NORMAL;
				
				// The hero stays far away and kinematic until this coroutine places it.
				StartCoroutine("WaitForSubstanceThenStart");
			}
		}
	}
	
	/// <summary>
	/// Keeps the loading overlay up until customization parts are added and every HeroColorable has
	/// finished processing. It then places the hero on the spawn point and plays the intro.
	/// </summary>
	private IEnumerator WaitForSubstanceThenStart()
	{
		CustomizationHandler custoHandler = GetComponent<CustomizationHandler>();
		//default screen
		Messenger.Broadcast(EventConstants.SHOW_IN_LEVEL_LOADING_OVERLAY);

		if (custoHandler != null)
		{
			//wait for customization to trigger
			while(!custoHandler.mDoneAddingParts)
			{
				yield return null;
			}
		}

		//wait for heroColorable to be completly baked before placing the player
		HeroColorable[] hcList = GetComponentsInChildren<HeroColorable>();
		bool bakingDone = false;
		

		while (!bakingDone)
		{
			bakingDone = true;
			
			for(int i = 0; i < hcList.Length; ++i)
			{
				if (hcList[i].IsProcessing())
				{
					Debug.Log("STILL PROCESSING");
					bakingDone = false;
					break;
				}
			}
			
			// The wait runs after every pass, so even with nothing processing the hero appears no
			// sooner than 0.2 s after customization ends.
			yield return new WaitForSeconds(0.2f);
		}
		
		Messenger.Broadcast(EventConstants.HIDE_IN_LEVEL_LOADING_OVERLAY);
		// Physics is restored before the hero is moved onto the spawn point.
		rigidbody.isKinematic = false;
		
		transform.position = m_SpawnPoint.transform.position;
		transform.rotation = m_SpawnPoint.transform.rotation;
		
		//set cam target from here on
		Camera.main.GetComponent<GameCamera>().Initialize(transform, true);

		//play intro anim
		mAnimEventHandler.PlayInSequence(InSequenceDone);
		
		//play intro FX
		MonoSingleton<FXManager>.Instance.PlayHeroFX(FXManager.EHeroFX.INTRO, m_HeroType, m_SpawnPoint.transform.position, m_SpawnPoint.transform.forward, 4.5f, true);
		
		//Register fight start time for analytics
		MonoSingleton<AnalycticManager>.Instance.SetLevelTimeStart();
	}
	
	private void RegisterEvents()
	{
		Messenger.AddListener(EventConstants.UI_SIGNATURE_BTN_CLICK, OnSignatureMoveCommand);
		Messenger.AddListener(EventConstants.UI_PROTECTOR_BTN_CLICK, OnProtectorCommand);
		Messenger.AddListener(EventConstants.ARENA_LEVEL_COMPLETE, OnLevelComplete);
		Messenger.AddListener<string>(EventConstants.PLAY_OUT_SEQUENCE, OnPlayOutSequence);
		Messenger.AddListener(EventConstants.ARENA_WON, OnArenaWon);
		Messenger.AddListener(EventConstants.POWER_UP_PROTECTOR_ANIM_DONE, OnSpecial3Done);
		Messenger.AddListener(EventConstants.REACTIVATE_ATTACK, OnReactivateAttack);
		Messenger.AddListener(EventConstants.HIT, OnHit);
		Messenger.AddListener(EventConstants.HURT_DONE, OnHurtDone);
		Messenger.AddListener(EventConstants.SPECIAL_HIT, OnSpecialHit);
		Messenger.AddListener(EventConstants.SPECIAL_DONE, OnSpecialDone);
		Messenger.AddListener(EventConstants.SPECIAL2IN_DONE, OnSpecial2InDone);
		Messenger.AddListener(EventConstants.SPECIAL2OUT_DONE, OnSpecial2OutDone);
		Messenger.AddListener(EventConstants.SPECIAL2IN_HIT, OnSpecial2InHit);
		Messenger.AddListener(EventConstants.MAKE_PLAYER_INVINCIBLE, OnMakeInvincible);
	}
	
	private void UnregisterEvents()
	{
		Messenger.RemoveListener(EventConstants.UI_SIGNATURE_BTN_CLICK, OnSignatureMoveCommand);
		Messenger.RemoveListener(EventConstants.UI_PROTECTOR_BTN_CLICK, OnProtectorCommand);
		Messenger.RemoveListener(EventConstants.ARENA_LEVEL_COMPLETE, OnLevelComplete);
		Messenger.RemoveListener<string>(EventConstants.PLAY_OUT_SEQUENCE, OnPlayOutSequence);
		Messenger.RemoveListener(EventConstants.ARENA_WON, OnArenaWon);
		Messenger.RemoveListener(EventConstants.POWER_UP_PROTECTOR_ANIM_DONE, OnSpecial3Done);
		Messenger.RemoveListener(EventConstants.REACTIVATE_ATTACK, OnReactivateAttack);
		Messenger.RemoveListener(EventConstants.HIT, OnHit);
		Messenger.RemoveListener(EventConstants.HURT_DONE, OnHurtDone);
		Messenger.RemoveListener(EventConstants.SPECIAL_HIT, OnSpecialHit);
		Messenger.RemoveListener(EventConstants.SPECIAL_DONE, OnSpecialDone);
		Messenger.RemoveListener(EventConstants.SPECIAL2IN_DONE, OnSpecial2InDone);
		Messenger.RemoveListener(EventConstants.SPECIAL2OUT_DONE, OnSpecial2OutDone);
		Messenger.RemoveListener(EventConstants.SPECIAL2IN_HIT, OnSpecial2InHit);
		Messenger.RemoveListener(EventConstants.MAKE_PLAYER_INVINCIBLE, OnMakeInvincible);
	}

	private void InSequenceDone()
	{
		RData data = new RData("Prefabs", "Compass", typeof(GameObject));
		mNavCompass = GameObject.Instantiate(data.target) as GameObject;
		mNavCompass.GetComponent<NavCompass>().SetPlayerRef(transform);
		
		Messenger.Broadcast(EventConstants.LEVEL_START);
		
		if(MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapId == 1)
		{
			Messenger.Broadcast(EventConstants.TUTO_BASIC_MOVE);
		}
		
		if(MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapId == 4)
		{
			Messenger.Broadcast(EventConstants.TUTO_MASK);
		}
		
		// States are built only after the intro animation, so state-driven input starts only then.
		InitStateMachine();
	}
	
	private void InitStateMachine()
	{
		//add states
		mStateMachine.AddStates(
			PLAYER_STATE.IDLE,
			PLAYER_STATE.MOVING,
			PLAYER_STATE.ATTACKING,
			PLAYER_STATE.SHIELD_KNOCKBACK,
			PLAYER_STATE.TARGETING_WINDOW,
			PLAYER_STATE.HURT,
			PLAYER_STATE.SPECIAL_ATTACK,
			PLAYER_STATE.SPECIAL_ATTACK_2,
			PLAYER_STATE.POWER_UP,
			PLAYER_STATE.POWER_UP_PROTECTOR,
			PLAYER_STATE.OUTRO,
			PLAYER_STATE.KO
		);
		
		//idle state
		mStateMachine.AddState(PLAYER_STATE.IDLE, StateMachine.TypeActionState.OnEnter, OnIdleEnter);
		mStateMachine.AddState(PLAYER_STATE.IDLE, StateMachine.TypeActionState.Update, OnIdleUpdate);
		mStateMachine.AddState(PLAYER_STATE.IDLE, StateMachine.TypeActionState.OnExit, OnIdleExit);
		
		//moving state
		mStateMachine.AddState(PLAYER_STATE.MOVING, StateMachine.TypeActionState.OnEnter, OnMovingEnter);
		mStateMachine.AddState(PLAYER_STATE.MOVING, StateMachine.TypeActionState.Update, OnMovingUpdate);
		mStateMachine.AddState(PLAYER_STATE.MOVING, StateMachine.TypeActionState.OnExit, OnMovingExit);
		
		//attack state
		mStateMachine.AddState(PLAYER_STATE.ATTACKING, StateMachine.TypeActionState.OnEnter, OnEnterAttacking);
		mStateMachine.AddState(PLAYER_STATE.ATTACKING, StateMachine.TypeActionState.OnExit, OnExitAttacking);
		
		//targeting window state
		mStateMachine.AddState(PLAYER_STATE.TARGETING_WINDOW, StateMachine.TypeActionState.OnEnter, OnEnterTargetingWindow);
		mStateMachine.AddState(PLAYER_STATE.TARGETING_WINDOW, StateMachine.TypeActionState.Update, OnUpdateTargetingWindow);
		mStateMachine.AddState(PLAYER_STATE.TARGETING_WINDOW, StateMachine.TypeActionState.OnExit, OnExitTargetingWindow);
		
		//hurt state
		mStateMachine.AddState(PLAYER_STATE.HURT, StateMachine.TypeActionState.OnEnter, OnEnterHurt);
		mStateMachine.AddState(PLAYER_STATE.HURT, StateMachine.TypeActionState.Update, OnUpdateHurt);
		mStateMachine.AddState(PLAYER_STATE.HURT, StateMachine.TypeActionState.OnExit, OnExitHurt);
		
		//signature move state
		mStateMachine.AddState(PLAYER_STATE.SPECIAL_ATTACK, StateMachine.TypeActionState.OnEnter, OnEnterSpecialAttack);
		mStateMachine.AddState(PLAYER_STATE.SPECIAL_ATTACK, StateMachine.TypeActionState.OnExit, OnExitSpecialAttack);
		
		//signature move 2 state
		mStateMachine.AddState(PLAYER_STATE.SPECIAL_ATTACK_2, StateMachine.TypeActionState.OnEnter, OnEnterSpecialAttack2);
		mStateMachine.AddState(PLAYER_STATE.SPECIAL_ATTACK_2, StateMachine.TypeActionState.OnExit, OnExitSpecialAttack2);
		
		//power up state
		mStateMachine.AddState(PLAYER_STATE.POWER_UP, StateMachine.TypeActionState.OnEnter, OnEnterPowerUp);
		mStateMachine.AddState(PLAYER_STATE.POWER_UP, StateMachine.TypeActionState.OnExit, OnExitPowerUp);
		
		//power up protector state
		mStateMachine.AddState(PLAYER_STATE.POWER_UP_PROTECTOR, StateMachine.TypeActionState.OnEnter, OnEnterPowerUpProtector);
		mStateMachine.AddState(PLAYER_STATE.POWER_UP_PROTECTOR, StateMachine.TypeActionState.OnExit, OnExitPowerUpProtector);
		
		//KO state
		mStateMachine.AddState(PLAYER_STATE.KO, StateMachine.TypeActionState.OnEnter, OnEnterKO);
		mStateMachine.AddState(PLAYER_STATE.KO, StateMachine.TypeActionState.OnExit, OnExitKO);
		
		//set initial state
		mStateMachine.SetState(PLAYER_STATE.IDLE);
	}
	
	//================================ IDLE STATE ================================
	
	void OnIdleEnter()
	{
		//make sure we reset current info
		if (mCurrentAttackCommand != null)
		{
			mCurrentAttackCommand.Destroy();
			mCurrentAttackCommand = null;
		}
	}
	
	/// <summary>
	/// The golden mask fires on its own once the gauge is full and the hero is idle; it is not a
	/// button command. A fresh press is checked before a held button, so a tap can attack, while
	/// holding only steers the move target.
	/// </summary>
	void OnIdleUpdate()
	{
		//activate the golden mask power up once its gauge is full
		if (mGoldenMaskEnergy >= m_ReqEnergyGoldenMask)
			ActivatePowerUpMode();
		
		//check for input
		if (Input.GetMouseButtonDown(0))
		{
			InterractAtScreePos(Input.mousePosition);
		}
		else if (Input.GetMouseButton(0))
		{
			InterractAtScreePos(Input.mousePosition, true);
		}
		else if (Input.GetKeyDown(KeyCode.Space))
		{
			OnSignatureMoveCommand();
		}
		else if (Input.GetKeyDown(KeyCode.LeftControl))
		{
			OnProtectorCommand();
		}
	}
	
	void OnIdleExit()
	{
		//does nothing atm
	}
	
	//================================ MOVING STATE ================================
	
	private void OnMovingEnter()
	{
		mAnimator.SetBool("IsRunning", true);
		
		if (mCurrentAttackCommand != null)
		{
			mCurrentAttackCommand.Destroy();
			mCurrentAttackCommand = null;
		}
	}
	
	private void OnMovingUpdate()
	{
		// Unlike IDLE, Space is checked before a held button, and the protector key is not read.
		// With no input at all the state returns to IDLE, so a run lasts only while the button is
		// held.
		if (Input.GetMouseButtonDown(0))
		{
			InterractAtScreePos(Input.mousePosition);
		}
		else if (Input.GetKeyDown(KeyCode.Space))
		{
			OnSignatureMoveCommand();
		}
		else if (Input.GetMouseButton(0))
		{
			InterractAtScreePos(Input.mousePosition, true);
		}
		else
		{
			//rebuf key for motion if no input are seen
			mStateMachine.SetState(PLAYER_STATE.IDLE);
		}
	}
	
	private void OnMovingExit()
	{
		//stop move to command
		StopCoroutine("MoveTo");
		mAnimator.SetBool("IsRunning", false);
	}
	
	//================================ ATTACKING STATE ================================
	
	private void OnEnterAttacking()
	{
		StartCoroutine("AttackEnemy");
	}
	
	private void OnExitAttacking()
	{
		CancelAttack();
	}
	
	//================================ TARGETING WINDOW STATE ================================
	
	private void OnEnterTargetingWindow()
	{
		// Restored to 1 in OnExitTargetingWindow.
		MonoSingleton<TimeScaleManager>.Instance.SetTimeScale(0.3f, GameEnums.TIME_SCALE_SETTER.GAMEPLAY);

		StartCoroutine("SelectNextTargetWindow");
	}
	
	private void OnUpdateTargetingWindow()
	{
		if (Input.GetMouseButtonDown(0))
		{
			InterractAtScreePos(Input.mousePosition);
		}
		else if (Input.GetMouseButton(0))
		{
			InterractAtScreePos(Input.mousePosition, true);
		}
		else if (Input.GetKeyDown(KeyCode.Space))
		{
			OnSignatureMoveCommand();
		}
	}
	
	private void OnExitTargetingWindow()
	{
		MonoSingleton<TimeScaleManager>.Instance.SetTimeScale(1.0f, GameEnums.TIME_SCALE_SETTER.GAMEPLAY);
		
		StopCoroutine("SelectNextTargetWindow");
	}
	
	//================================ HURT STATE ================================
	
	private void OnEnterHurt()
	{
		SetTrigger("StartHurt");

		IsInvincible = true;
		
		//wounded hero
		MonoSingleton<CustomAudioManager>.Instance.PlaySFX("hero_wounded");
	}
	
	private void OnUpdateHurt()
	{
	}
	
	private void OnExitHurt()
	{
		IsInvincible = false;
		//hurt anim done
	}
	
	//================================ SIGNATURE STATE ================================

	private void OnEnterSpecialAttack()
	{
		IsInvincible = true;
		
		mFXHandler.TrailIntensity = GameEnums.FXIntensity.SIGNATURE_ONE_READY;
		
		//add combo time to give something for player
		AddComboTime(5.0f);
		
		// Height follows the animator's JumpHeight curve until the hero touches ground, the state
		// ends or a new attack starts.
		StartCoroutine("TrackJumpHeight");
		
		SetTrigger("StartSpecial01");
	}

	private void OnExitSpecialAttack()
	{
		IsInvincible = false;
		
		mFXHandler.TrailIntensity = GameEnums.FXIntensity.NORMAL;

		StopCoroutine("TrackJumpHeight");
	
		// Any signature move empties the whole gauge, including energy above the level 1
		// threshold.
		mSigEnergy = 0;
		UpdateSigEnergyFeedback();
	}
	
	//================================ SIGNATURE2 STATE ================================
	
	private void OnEnterSpecialAttack2()
	{
		IsInvincible = true;
		
		AddComboTime(5.0f);
		
		mFXHandler.TrailIntensity = GameEnums.FXIntensity.DASH_TRAIL;
		
		SetTrigger("StartSpecial02In");
	}
	
	private void OnExitSpecialAttack2()
	{
		// Stopped by the same name string used to start it in OnSpecial2InDone.
		StopCoroutine(mSecondSignatureMoveCoroutine);
		IsInvincible = false;

		mFXHandler.TrailIntensity = GameEnums.FXIntensity.NORMAL;
		
		mSigEnergy = 0;
		UpdateSigEnergyFeedback();
	}
	
	//================================ POWER UP STATE ================================
	
	private void OnEnterPowerUp()
	{
		IsInvincible = true;
		
		//add combo time to give something for player
		AddComboTime(5.0f);
		// The golden mask restores HP 3, so the next hit drops it to 2 and ends the power-up.
		HP = 3;
		
		mAnimEventHandler.PowerUp(PowerUpSequenceDone);
	}
	
	//call back from animation event handler
	private void PowerUpSequenceDone()
	{
		mStateMachine.SetState(PLAYER_STATE.IDLE);
	}
	
	private void OnExitPowerUp()
	{
		IsInvincible = false;
	}
	
	//================================ PROTECTOR STATE ================================
	
	private void OnEnterPowerUpProtector()
	{
		mAnimEventHandler.ShowSpecial3Parts();
		
		IsInvincible = true;
	}
	
	void OnSpecial3Done()
	{
		mStateMachine.SetState(PLAYER_STATE.IDLE);
	}
	
	private void OnExitPowerUpProtector()
	{
		mAnimEventHandler.HideSpecial3Parts();
		
		IsInvincible = false;
	}

	//================================ KO STATE ================================
	
	private void OnEnterKO()
	{
		Messenger.Broadcast(EventConstants.ON_ENTER_KO);

		MonoSingleton<AnalycticManager>.Instance.IncrementNbTimeKO();
		
		mAnimEventHandler.StartKOSequence();
	}
	
	private void OnExitKO()
	{
		Messenger.Broadcast(EventConstants.ON_EXIT_KO);
		
		// A knocked-out hero comes back with 2 HP.
		HP = 2;
	}
	
	public void EndKOSequence()
	{
		mStateMachine.SetState(PLAYER_STATE.IDLE);
	}

	private void OnSpecial2InHit()
	{
		MonoSingleton<CustomAudioManager>.Instance.PlaySFX(GetHitSoundString(true));
		
		//get enemies and deal damages
		int layerMask = 1 << LayerConstants.ENEMY;
		layerMask |= (1 << LayerConstants.BOSS_SPIDER);
		
		// Area hit of radius 10 around the hero. Spiders get CHARGE2_HIT, other attackables
		// CHARGE1_HIT, and every collider raises the combo.
		Collider[] colliders = Physics.OverlapSphere(transform.position, 10.0f, layerMask);
		
		for (int i = 0; i < colliders.Length; ++i)
		{
			bool isEnemy =  false;
			
			SpiderEnemy spiderScript 		= colliders[i].gameObject.GetComponent<SpiderEnemy>();
			
			if (spiderScript)
			{
				spiderScript.ReceiveDamage(transform.position, 3, 160, FXManager.EHeroFX.CHARGE2_HIT, m_HeroType);
				isEnemy = true;
			}
			else //boss or other
			{
				BaseAttackableObject script = colliders[i].gameObject.GetComponent<BaseAttackableObject>();
				
				script.ReceiveDamage(transform.position, 3, 160, FXManager.EHeroFX.CHARGE1_HIT, m_HeroType);
			}
			
			++ComboCount;

			if (isEnemy)
			{
				AddEnergy(ComboCount);
			}
		}
		
		//add combo time to give something for player
		AddComboTime(2.5f);
	}
	
	void ActivatePowerUpMode()
	{
		// The gauge is emptied and the HUD told before entering POWER_UP. HP 3 there also keeps
		// AddEnergy from refilling it.
		mGoldenMaskEnergy = 0;
		MonoSingleton<AnalycticManager>.Instance.IncrementNbGoldenMaskUsed();
		
		Messenger.Broadcast<float>(EventConstants.GOLDEN_MASK_ENERY, (float)mGoldenMaskEnergy / (float)m_ReqEnergyGoldenMask);
		mStateMachine.SetState(PLAYER_STATE.POWER_UP);
	}
	
	private void OnSpecial2InDone()
	{
		StartCoroutine(mSecondSignatureMoveCoroutine);
	}
	
	private void OnSpecial2OutDone()
	{
		mStateMachine.SetState(PLAYER_STATE.IDLE);
	}
	
	//================================ SPECIAL MOVE TO ENEMY ================================
	
	private IEnumerator AttackEnemy()
	{
		// The hero ignores collisions while dashing. The layer goes back to PLAYER when the dash
		// ends and in CancelAttack, which covers a dash cut short by a state change.
		gameObject.layer = LayerConstants.IGNORE_ALL;
		
		//tell anim what will be the current attack animation
		mAnimator.SetFloat("AttackID", mAttackAnimID);
		
		// The current ID goes to the animator first; the next attack uses the following ID,
		// cycling 1 to 7.
		SetTrigger("StartDashing");
		
		//rebuf anim ID
		if (mAttackAnimID < 7)
			++mAttackAnimID;
		else
			mAttackAnimID = 1;
		
		Vector3 startPos 		= transform.position;
		float lerpPercent 		= 0.0f;
		float speedPerSec 		= 30.0f;
		float totalDistance 	= Vector3.Distance(mCurrentAttackCommand.mTarget.position, startPos);
		// This is the fraction of the remaining path covered per second. Each frame lerps from the
		// current position, so the approach speeds up. At 60 units away and 30 units per second,
		// the fraction grows by 0.5 each second.
		float lerpIncrementPerSec = (1.0f / (totalDistance / speedPerSec));
		
		transform.LookAt(mCurrentAttackCommand.mTarget.transform.position, Vector3.up);
		
		//wait to have last frame moves done
		yield return null;
		
		while (mCurrentAttackCommand != null && mCurrentAttackCommand.mTarget != null)
		{
			Vector3 endPos = mCurrentAttackCommand.mTarget.transform.position;
			
			float dist = Vector3.Distance(endPos, transform.position);
			// Distance is measured to the target's full position before flattening; the hero moves
			// toward the target's ground point.
			endPos.y = 0;
			
			// The dash stops 4 units short of the target, and also stops if the command or the
			// target is gone.
			if (dist <= 4.0f)	//endpos is in meters
			{
				break;
			}
			
			transform.position = Vector3.Lerp(transform.position, endPos, lerpPercent);
			
			lerpPercent += (lerpIncrementPerSec * Time.deltaTime);
	
			yield return null;
		}
		
		rigidbody.velocity = Vector3.zero;
		
		// A shielded target throws the hero back. The combo resets and the hit is forced through
		// even while invincible.
		if (mCurrentAttackCommand.mTargetInfo.mIsShielded)
		{
			//sound of the enemy shield block
			MonoSingleton<CustomAudioManager>.Instance.PlaySFX("enemy_shield_block");
			ComboCount = 0;
			
			//wounded by enemy shield sound
			MonoSingleton<CustomAudioManager>.Instance.PlaySFX("shield_wound");
			
			ReceiveHit(mCurrentAttackCommand.mTarget.position, true);
		}
		else
		{
			// Damage lands when the attack animation sends HIT, handled in OnHit.
			SetTrigger("StartAttacking");
		}
		
		gameObject.layer = LayerConstants.PLAYER;
	}
	
	void CancelAttack()
	{
		gameObject.layer = LayerConstants.PLAYER;
		
		StopCoroutine("AttackEnemy");
		
		if (mCurrentAttackCommand != null)
		{
			mCurrentAttackCommand.Destroy();
			mCurrentAttackCommand = null;
		}
		
		// A pending switch to the targeting window must not fire after the attack is cancelled.
		StopCoroutine("CheckPowerUpThenGotoTargetWindow");
	}
	
	void OnCollisionEnter(Collision aCollision)
	{
		if (aCollision.gameObject.layer == LayerConstants.GROUND)
		{
			StopCoroutine("TrackJumpHeight");
		}
	}
	
	void AddComboTime(float aValue)
	{
		// This sets the deadline rather than extending it, so a shorter value can cut the time
		// left. For example, 2.5 s set 1 s after a 5 s grant leaves 2.5 s, not 4. A later hit also
		// replaces the very long time set in OnArenaWon.
		mComboDieTime = Time.time + aValue;
	}
	
	//================================ SIGNALS CALLBACK ================================
	
	//called when animator trigger attack connection
	void OnReactivateAttack()
	{
		mStateMachine.SetState(PLAYER_STATE.IDLE);
	}
	
	//signal received when hero hit enemy
	void OnHit()
	{
		// Ignores HIT when no dash target is held, such as after a cancel, or while knocked out.
		if (mCurrentAttackCommand == null || IsKO())
			return;
		
		AddComboTime(2.5f);
		
		Camera.main.GetComponent<GameCamera>().AddCameraShake(0.1f,0.2f,0.99f);

		//ask normally
		mCurrentAttackCommand.mTarget.gameObject.GetComponent<BaseAttackableObject>().ReceiveDamage(transform.position, 1, 120, mCurrentHitFX, m_HeroType);
		
		// Read before the command is destroyed. Clearing it before the targeting window opens lets
		// TryToAttackTarget accept the next target.
		bool isAnEnemy = (mCurrentAttackCommand.mTarget.gameObject.GetComponent<SpiderEnemy>() != null);
		
		//destroy current command
		mCurrentAttackCommand.Destroy();
		mCurrentAttackCommand = null;

		// StartCoroutine runs up to the first yield at once. With a full golden mask gauge, the
		// state changes to POWER_UP here, before the combo count is raised. This hit then adds no
		// signature energy, since that needs the ATTACKING state.
		StartCoroutine("CheckPowerUpThenGotoTargetWindow");
		
		// Energy is based on the combo count including this hit.
		++ComboCount;
	
		if (isAnEnemy)
		{		
			AddEnergy(ComboCount);
		}
		
		// Combo sounds stop at index 5: a 9-hit combo still plays "hero attack5".
		int currentComboIndex = ComboCount;
		if (currentComboIndex > 5)
			currentComboIndex = 5;
		
		MonoSingleton<CustomAudioManager>.Instance.PlaySFX("hero attack" + currentComboIndex.ToString(), Camera.main.transform);
		
		if (mSigEnergy >= m_ReqEnergySig1)
		{
			//hero special hit
			MonoSingleton<CustomAudioManager>.Instance.PlaySFX(GetHitSoundString());
		}
	}
	
	//signal sent once hurt animation is performed
	void OnHurtDone()
	{
		mStateMachine.SetState(PLAYER_STATE.IDLE);
	}
	
	void OnSpecialHit()
	{
		//hero special hit
		MonoSingleton<CustomAudioManager>.Instance.PlaySFX(GetHitSoundString(true));
		
		Vector3 location = transform.position;
		location.y = 0;
		
		int layerMask = 1 << LayerConstants.ENEMY;
		layerMask |= (1 << LayerConstants.BOSS_SPIDER);
		
		// Area hit of radius 8, centred at ground level. Every collider found raises the combo, so
		// one special can add several steps. Energy is added only for SpiderEnemy hits, and
		// signature energy only grows in ATTACKING.
		Collider[] colliders = Physics.OverlapSphere(location, 8.0f, layerMask);
		
		foreach (var collider in colliders)
		{
			//damage other enemies
			collider.GetComponent<BaseAttackableObject>().ReceiveDamage(location, 3, 160, FXManager.EHeroFX.CHARGE1_HIT, m_HeroType);
			++ComboCount;
			
			bool isAnEnemy = (collider.GetComponent<SpiderEnemy>() != null);
			
			if (isAnEnemy)
				AddEnergy(ComboCount);
		}
		
		//add combo time to give something for player
		AddComboTime(2.5f);
	}
	
	void OnSpecialDone()
	{
		SetTrigger("SpecialDone");
		mStateMachine.SetState(PLAYER_STATE.IDLE);
	}
	
	//================================ CO-ROUTINES ================================
	
	/// Check for power up mode, useful when hero is hit just before reaching next target
	private IEnumerator CheckPowerUpThenGotoTargetWindow()
	{
		//power up between hit if possible
		if (mGoldenMaskEnergy >= m_ReqEnergyGoldenMask)
		{
			ActivatePowerUpMode();
			yield break;
		}
		
		//wait for an enemy to hit
		yield return new WaitForSeconds(0.2f);
		
		mStateMachine.SetState(PLAYER_STATE.TARGETING_WINDOW);
	}
	
	private IEnumerator SelectNextTargetWindow()
	{
		mBulletTimeCtrl.SetTimeScale(1, 1);

		float endWindowTimeDone = 0;

		// Timed in unscaled seconds so the 0.3 slowdown does not stretch the window. With
		// m_TimeBeforeBackflip at 2, the hero waits 2 real seconds for a new target.
		while (endWindowTimeDone <= m_TimeBeforeBackflip && mCurrentAttackCommand == null)
		{
			endWindowTimeDone += Time.unscaledDeltaTime;
			
			yield return null;
		}
		
		// No target was picked in time: play the backflip and return to IDLE. A picked target
		// leaves this state through TryToAttackTarget instead.
		if (mCurrentAttackCommand == null)
		{
			SetTrigger("TargetWindowOver");
			mStateMachine.SetState(PLAYER_STATE.IDLE);
		}
	}
	
	private IEnumerator TrackJumpHeight()
	{
		while(true)
		{
			Vector3 temp = transform.position;
			temp.y = mAnimator.GetFloat("JumpHeight");
			
			transform.position = temp;

			yield return null;
		}
	}

	//================================ MISC FUNCTIONS ================================
	
	private bool IsInAttackState()
	{
		return (mStateMachine.CompareState(PLAYER_STATE.ATTACKING));
	}
	
	/// A tap attacks the enemy at or near the screen position, else moves the hero there; a hold only moves
	private void InterractAtScreePos(Vector3 aScreenPos, bool aUpdateMoveOnly= false)
	{
		// No input while knocked out, on the result screen or with controls disabled.
		if (IsKO() || mShowingResulScreen || !mControlsEnabled)
			return;
		
		//check for UI hit first
		if (Camera.main.GetComponent<GameCamera>() != null && Camera.main.GetComponent<GameCamera>().mHudCamera != null)
		{
			Ray hudRay = Camera.main.GetComponent<GameCamera>().mHudCamera.ScreenPointToRay(aScreenPos);
			
			//check for first object hit only 
			int layerMask = 1 << LayerConstants.UI;
			RaycastHit hud;
			
			// A UI hit blocks the tap only while the hero is not running, so holding to move over
			// HUD elements keeps steering.
			if (!mAnimator.GetBool("IsRunning") && Physics.Raycast(hudRay, out hud, Mathf.Infinity, layerMask))
			{
				return;
			}
		}
		
		//then, normal interraction
		Ray ray = Camera.main.ScreenPointToRay(aScreenPos);
		
		int layerMaskTarget = 1 << LayerConstants.ENEMY;
		layerMaskTarget |= (1 << LayerConstants.BOSS_SPIDER);
		
		//check for hit with enemy object
		RaycastHit hitinfo;
		// A held button never starts an attack; it only updates the move target.
		if (!aUpdateMoveOnly && Physics.Raycast(ray, out hitinfo, Mathf.Infinity, layerMaskTarget))
		{
			TryToAttackTarget(hitinfo.transform);
		}
		else
		{
			//else, move the character on the ground plane
			Plane groundPlane = new Plane(Vector3.up, Vector3.zero);
			
			float dist = 0;
			
			// The ground is the plane y = 0. A ray that never reaches it, such as one at or above
			// the horizon, is ignored.
			if (groundPlane.Raycast(ray, out dist))
			{
				Vector3 hitpoint = ray.GetPoint(dist);
			    	
				if (aUpdateMoveOnly) //update moveto pos
					MoveToPosition(hitpoint);
				else //if clicking, check if new pos is near an enemy
				{
					// A tap within 3 units of an enemy counts as attacking it.
					Collider[] closeEnemies = Physics.OverlapSphere(hitpoint, 3.0f, layerMaskTarget);
					
					if (closeEnemies.Length > 0)
					{
						Transform minTrans = closeEnemies[0].transform;
						float minDist 	= Vector3.Distance(hitpoint, minTrans.position);
						
						// The boss is chosen at once. Otherwise a shielded pick is swapped for the
						// next unshielded one examined; in other cases the one nearer the tap
						// wins.
						for (int i = 0; i < closeEnemies.Length; ++i)
						{
							Transform candidate = closeEnemies[i].transform;
							
							if (candidate.gameObject.GetComponent<BossLordSkullSpider>() != null)
							{
								minTrans = candidate;
								break;
							}
							
							if ((minTrans.gameObject.GetComponent<BaseAttackableObject>().IsShielded()) &&
								(!candidate.gameObject.GetComponent<BaseAttackableObject>().IsShielded()))
							{
								minTrans = candidate;
								minDist = Vector3.Distance(hitpoint, minTrans.position);
							}
							else
							{
								float dist2 = Vector3.Distance(hitpoint, candidate.position);
								
								if (minDist > dist2)
								{
									minTrans = candidate;
									minDist = dist2;
								}
							}
						}
						
						//we found an enemy, we want to attack it
						TryToAttackTarget(minTrans);
					}
					else
					{
						//no enemies, we move
						MoveToPosition(hitpoint);
					}
				}
			}
		}
	}
	
	private void OnSignatureMoveCommand()
	{
		if (IsKO() || mShowingResulScreen || !mControlsEnabled)
			return;
		
		if (mSigEnergy < m_ReqEnergySig1)
			return;
		
		// Level 2 needs both the higher gauge and the unlock. Otherwise level 1 is used with
		// whatever energy is held, and either state empties the gauge on exit.
		if(mSigEnergy >= m_ReqEnergySig2 && MonoSingleton<PlayerProfileManager>.Instance.IsSM2Unlocked())
		{
			mStateMachine.SetState(PLAYER_STATE.SPECIAL_ATTACK_2);
			
			MonoSingleton<AnalycticManager>.Instance.IncrementNbSignatureMoveLevel2Used();
		}
		else
		{
			mStateMachine.SetState(PLAYER_STATE.SPECIAL_ATTACK);
			
			MonoSingleton<AnalycticManager>.Instance.IncrementNbSignatureMoveLevel1Used();
		}
	}
	
	void OnProtectorCommand()
	{
		if (IsKO() || mShowingResulScreen || !mControlsEnabled)
			return;
		
		if (mProtectorEnergy < m_ReqEnergyProtector)
			return;
		
		//reset energy
		mProtectorEnergy = 0;
		
		Messenger.Broadcast<float>(EventConstants.PROTECTOR_ENERGY_CHANGED, (float)mProtectorEnergy / (float)m_ReqEnergyProtector);

		MonoSingleton<AnalycticManager>.Instance.IncrementNbProtectorUsed();
		
		AddComboTime(5.0f);
		
		// At HP 3 the protector joins in a special animation state. Otherwise it attacks an area
		// centred 4 units to the hero's left, along -transform.right.
		if (HP == 3)
		{
			SetTrigger("SpecialAttack3");
			mStateMachine.SetState(PLAYER_STATE.POWER_UP_PROTECTOR);
		}
		else
		{
			//perform aoe attack from protector at 4 units to the left
			Vector3 aoeCenter = transform.position - (transform.right * 4);
			
			m_Protector.GetComponent<ProtectorController>().PerformAOEAttack(aoeCenter);
		}
	}
	
	void OnArenaWon()
	{
		mNavCompass.GetComponent<NavCompass>().ShowArenaExit();
		
		if (HP < 2)
			HP = 2;
		
		// Keeps the combo from running out, at 10,000,000 seconds, until a later AddComboTime
		// replaces it.
		AddComboTime(10000000);
	}
	
	void OnLevelComplete()
	{
		mFXHandler.TrailIntensity = GameEnums.FXIntensity.NONE;

		// The state stays KO here, so the exit event is sent directly.
		if (mStateMachine.CompareState(PLAYER_STATE.KO))
			Messenger.Broadcast(EventConstants.ON_EXIT_KO);
			
		Vector3 pos = Camera.main.transform.position;
		pos.y 		= 0;
		transform.LookAt(pos, Vector3.up);

		//go to close up camera
		mAnimEventHandler.GotoCloseUpCam(0.0f);

		mShowingResulScreen = true;
	}
	
	/// <summary>
	/// aResultScreenCoroutineName names one of the WaitAnd coroutines below, which gets the delay
	/// as its argument: 4 s to let the outro play, none when knocked out.
	/// </summary>
	void OnPlayOutSequence(string aResultScreenCoroutineName)
	{
		//Play outro, then wait before showing the result screen
		if (!mStateMachine.CompareState(PLAYER_STATE.KO))
		{
			if(m_HeroType == GameEnums.HEROES.ONUA_EARTH || m_HeroType == GameEnums.HEROES.ONUA_EARTH_SPECIAL)
			{
				MonoSingleton<FXManager>.Instance.PlayHeroFX(FXManager.EHeroFX.OUTRO, m_HeroType, transform.position, transform.forward, 4.0f, true);
			}
			
			mAnimEventHandler.PlayOutSequence();
			
			StartCoroutine(aResultScreenCoroutineName, 4.0f);
		}
		else
		{
			StartCoroutine(aResultScreenCoroutineName, 0.0f);
		}
	}
	
	//================================ EVENT USER CALLBACKS ================================
	
	// used in case we don't use toa/ lego screen overlay
	private IEnumerator WaitAndGotoMap(float aWaitTime)
	{
		yield return new WaitForSeconds(aWaitTime);
		
		MonoSingleton<PlayerProfileManager>.Instance.LoadBackProperMap();
	}
	
	private IEnumerator WaitAndReplay(float aWaitTime)
	{
		yield return new WaitForSeconds(aWaitTime);
		
		MonoSingleton<LegoScreenManager>.Instance.ReplayLevel();
	}
	
	private IEnumerator WaitAndGotoNextLevel(float aWaitTime)
	{
		yield return new WaitForSeconds(aWaitTime);
		
		MonoSingleton<LegoScreenManager>.Instance.PlayNextLevel();
	}
	
	private IEnumerator WaitAndGotoSpiderBoss(float aWaitTime)
	{
		yield return new WaitForSeconds(aWaitTime);
		MonoSingleton<LegoScreenManager>.Instance.PlayLevel(GameEnums.ELEMENTS.RUINED_CITY, 1);
	}

	//================================ MOVE/ATTACK COROUTINE ================================

	void MoveToPosition(Vector3 aPos)
	{
		if (IsKO())
			return;
		
		// MoveTo is restarted so only the newest point is followed.
		mStateMachine.SetState(PLAYER_STATE.MOVING);
		StopCoroutine("MoveTo");
		StartCoroutine("MoveTo", aPos);
	}
	
	IEnumerator MoveTo(Vector3 aDestination)
	{
		// Stops within 0.5 units. Velocity is zeroed and set again each rendered frame, so the
		// speed is 1200 * fixedDeltaTime: 24 units per second with a fixed step of 0.02.
		while (Vector3.Distance(this.gameObject.transform.position, aDestination) > 0.5)
		{
			transform.LookAt(aDestination, Vector3.up);
	
			Vector3 dir = (aDestination - this.gameObject.transform.position);
			
			dir.Normalize();
			
			rigidbody.velocity = Vector3.zero;
			
			int multiplierBulletTime = 1;
			
			rigidbody.AddForce(dir * (1200.0f * Time.fixedDeltaTime * multiplierBulletTime), ForceMode.VelocityChange);
			
			yield return null;
		}
	}
	
	void TryToAttackTarget(Transform aTarget)
	{
		if (IsKO())
			return;
		
		// A target already tagged, or a dash already under way, is ignored. TagTarget marks the
		// target and returns its info, including whether it is shielded.
		if (!aTarget.GetComponent<BaseAttackableObject>().IsTargeted  && mCurrentAttackCommand == null)
		{
			//stop track of jump height to avoid the hero to float in the air
			StopCoroutine("TrackJumpHeight");
			
			mCurrentAttackCommand 					= new AttackCommandData();
			mCurrentAttackCommand.mTarget 			= aTarget;
			mCurrentAttackCommand.mTargetInfo		= aTarget.GetComponent<BaseAttackableObject>().TagTarget();
			
			mStateMachine.SetState(PLAYER_STATE.ATTACKING);
		}
	}
	
	#region external interraction
	
	// Hero receives damage from other source
	public void ReceiveHit(Vector3 aSource, bool aForceDamage = false)
	{
		// aForceDamage bypasses invincibility; a knocked-out hero takes no further hits.
		if (IsKO() || (!aForceDamage && mIsInvincible))
			return;
		
		CancelAttack();
		
		mAnimEventHandler.CamShake(1.5f);		// camera shake when player receive damage.
		
		ComboCount = 0;
		// Only x and z are compared. When the source stands at the hero's position the direction
		// would be zero, so the hero is pushed backward instead.
		if (aSource.x != transform.position.x || aSource.z != transform.position.z)
		{
			rigidbody.AddForce(Vector3.Normalize(transform.position - aSource) * mReceiveHitKnockbackForce, ForceMode.VelocityChange);
		}
		else //source at hero position, push backward
		{
			rigidbody.AddForce(transform.forward * -1.0f * mReceiveHitKnockbackForce, ForceMode.VelocityChange);
		}
		
		StartCoroutine("HitBulletTime");
		
		// 3 to 2 ends the power-up and 1 to 0 knocks out. HURT sets invincibility, and its exit
		// keeps it for 1 more second.
		--HP;
		
		if (HP <= 0)
		{
			if (!IsKO())
			{
				mStateMachine.SetState(PLAYER_STATE.KO);
			}
		}
		else
		{
			// A hit during HURT only costs HP; the hurt animation is not restarted.
			if (!mStateMachine.CompareState(PLAYER_STATE.HURT))
			{
				mStateMachine.SetState(PLAYER_STATE.HURT);
			}
		}
	}
	
	private IEnumerator HitBulletTime()
	{
		// Freezes the game for 0.15 real seconds on each hit; Update skips the state machine while
		// the scale is 0.
		MonoSingleton<TimeScaleManager>.Instance.SetTimeScale(0, GameEnums.TIME_SCALE_SETTER.GAMEPLAY);
		
		float timeDone = 0;
		
		while (timeDone < 0.15f)
		{
			timeDone += Time.unscaledDeltaTime;
			
			yield return null;
		}
		
		MonoSingleton<TimeScaleManager>.Instance.SetTimeScale(1, GameEnums.TIME_SCALE_SETTER.GAMEPLAY);
	}
	
	#endregion
	
	/// call this on hit to update power indicator
	private void AddEnergy(int aComboCount)
	{
		int energyToAdd = GetEnergyToAdd(aComboCount);
		
		//update energy values up to 100%
		if(MonoSingleton<PlayerProfileManager>.Instance.IsGolenMaskUnlocked() && HP < 3)
		{
			// Fills only when unlocked and the hero is not already powered up at HP 3.
			mGoldenMaskEnergy += energyToAdd;
			mGoldenMaskEnergy = mGoldenMaskEnergy > m_ReqEnergyGoldenMask ? m_ReqEnergyGoldenMask : mGoldenMaskEnergy;
			Messenger.Broadcast<float>(EventConstants.GOLDEN_MASK_ENERY, (float)mGoldenMaskEnergy / (float)m_ReqEnergyGoldenMask);
		}
		
		mProtectorEnergy += energyToAdd;
		mProtectorEnergy = mProtectorEnergy > m_ReqEnergyProtector ? m_ReqEnergyProtector : mProtectorEnergy;
		
		Messenger.Broadcast<float>(EventConstants.PROTECTOR_ENERGY_CHANGED, (float)mProtectorEnergy / (float)m_ReqEnergyProtector);
		
		// Signature energy builds only from dash hits in ATTACKING. Its cap is the level 2
		// threshold when level 2 is unlocked, else the level 1 threshold.
		if (mStateMachine.CompareState(PLAYER_STATE.ATTACKING))
		{
			mSigEnergy += energyToAdd;
			
			if (MonoSingleton<PlayerProfileManager>.Instance.IsSM2Unlocked())
				mSigEnergy = mSigEnergy > m_ReqEnergySig2 ? m_ReqEnergySig2 : mSigEnergy;
			else
				mSigEnergy = mSigEnergy > m_ReqEnergySig1 ? m_ReqEnergySig1 : mSigEnergy;
		
			mCurrentHitFX = FXManager.EHeroFX.NORMAL_HIT;
			
			// Hit FX follow the signature gauge: CHARGE2_HIT from m_ReqEnergySig2, CHARGE1_HIT
			// from m_ReqEnergySig1, else NORMAL_HIT.
			if (mSigEnergy >= m_ReqEnergySig2)
			{
				mCurrentHitFX = FXManager.EHeroFX.CHARGE2_HIT;
			}
			else if (mSigEnergy >= m_ReqEnergySig1)
			{
				mCurrentHitFX = FXManager.EHeroFX.CHARGE1_HIT;
			}
			//else keep normal hit

			UpdateSigEnergyFeedback();
		}
	}
	
	private void UpdateSigEnergyFeedback()
	{
		// Signature states set their own trail, so only the gauge is updated while one runs.
		bool isPerformingSignatureMove = (mStateMachine.CompareState(PLAYER_STATE.SPECIAL_ATTACK) || mStateMachine.CompareState(PLAYER_STATE.SPECIAL_ATTACK_2));
		
		if (mSigEnergy < m_ReqEnergySig1)
		{
			if (!isPerformingSignatureMove)
				mFXHandler.TrailIntensity = GameEnums.FXIntensity.NORMAL;
			
			// The gauge runs from 0 to 2: 0 to 1 toward level 1, then 1 to 2 toward level 2. With
			// thresholds 10 and 35, 5 energy sends 0.5 and 20 sends 1 + 10 / 25 = 1.4.
			Messenger.Broadcast<float>(EventConstants.COMBO_CHANGED, (float)mSigEnergy / (float)m_ReqEnergySig1);
		}
		else if (mSigEnergy < m_ReqEnergySig2)
		{
			if (!isPerformingSignatureMove)
				mFXHandler.TrailIntensity = GameEnums.FXIntensity.SIGNATURE_ONE_READY;
			
			Messenger.Broadcast<float>(EventConstants.COMBO_CHANGED, (1.0f) + ((float)(mSigEnergy - m_ReqEnergySig1) / (float)(m_ReqEnergySig2 - m_ReqEnergySig1)));
		}
		else
		{
			if (!isPerformingSignatureMove)
				mFXHandler.TrailIntensity = GameEnums.FXIntensity.SIGANTURE_TWO_READY;
			
			Messenger.Broadcast<float>(EventConstants.COMBO_CHANGED, (2.0f));
		}
	}
	
	/// retrieve amount of energy given a combo count
	private int GetEnergyToAdd(int aComboCount)
	{
		// Scans from the end, so entries must be in ascending m_RequiredComboCount. The last entry
		// whose threshold the combo reaches gives the energy; with none reached, 1 is added.
		for (int i = m_ComboToEnergyTable.Count - 1; i >= 0; --i)
		{
			if (aComboCount >= m_ComboToEnergyTable[i].m_RequiredComboCount)
				return (m_ComboToEnergyTable[i].m_Energy);
		}
		
		return (1);
	}
	
	#region Unity updates

	public void Update()
	{
		// The combo ends once the AddComboTime deadline passes. Time.time is scaled, so paused
		// time does not count.
		if (ComboCount > 0 && Time.time >= mComboDieTime)
		{
			MonoSingleton<CustomAudioManager>.Instance.PlaySFX("combo_break", Camera.main.transform);
			ComboCount = 0;
		}
		
		//to permit game pausing
		if (mStateMachine != null && Time.timeScale != 0)
		{
			mStateMachine.SMUpdate();
		}
	}
	
	public void FixedUpdate()
	{
		if (mStateMachine != null)
		{
			mStateMachine.SMFixedUpdate();
		}
	}
	
	void OnDestroy()
	{
		UnregisterEvents();
	}
	#endregion
	
	// true when the hero is knocked out
	public bool IsKO()
	{
		return (mStateMachine.CompareState(PLAYER_STATE.KO));
	}
	
	// HACK concludes the level, and remove death possibility
	public void SetToOutroState()
	{
		//remove deathout
		mStateMachine.SetState(PLAYER_STATE.OUTRO);
	}
	
	//HACK move to position without going trough any states, for cinematic only
	public void ForceMoveToStateless(Vector3 aPos)
	{
		DisableControls();
		
		mAnimator.SetBool("IsRunning", true);
		StartCoroutine("MoveTo", aPos);
	}
	
	private void OnMakeInvincible()
	{
		IsInvincible = true;
	}
	
	public void ForceStopMoveToStateless()
	{
		// Only clears the run animation; a MoveTo started by ForceMoveToStateless keeps going
		// until it arrives.
		mAnimator.SetBool("IsRunning", false);
	}
	
	public void DisableControls()
	{
		mAnimator.SetBool("IsRunning", false);
		rigidbody.velocity = Vector3.zero;
		mControlsEnabled = false;
	}
	
	public void EnableControls()
	{
		mControlsEnabled = true;
	}

	/// Perform an instant travel from enemy to enemy while reducing them to 0
	private IEnumerator SecondSignatureMove()
	{
		// Short pause after the in animation before the first jump.
		yield return new WaitForSeconds(0.2f);
		
		int movesLeft = 5;
		while (movesLeft > 0)
		{
			// Only the ENEMY layer within 100 units is searched, so the boss is never picked, and
			// the same enemy can be picked again. Up to 5 jumps, fewer once no enemy is found.
			Collider[] enemies = Physics.OverlapSphere(transform.position, 100.0f, (1 << LayerConstants.ENEMY));

			if (enemies.Length > 0)
			{
				//get target
				SpiderEnemy target 		= enemies[Random.Range(0, enemies.Length)].gameObject.GetComponent<SpiderEnemy>();
				target.TagTarget();
				
				Vector3 startPos 		= transform.position;
				float lerpPercent 		= 0.0f;
				// Slower than a normal dash: 20 against 30 units per second.
				float speedPerSec 		= 20;
				float totalDistance 	= Vector3.Distance(target.transform.position, startPos);
				float lerpIncrementPerSec = (1.0f / (totalDistance / speedPerSec));
				
				transform.LookAt(target.transform.position, Vector3.up);

				//wait to have last frame moves done
				yield return null;
				
				while (true)
				{
					Vector3 endPos = target.transform.position;
					
					float dist = Vector3.Distance(endPos, transform.position);
					endPos.y = 0;
					
					if (dist <= 4.0f)	//endpos is in meters
					{
						break;
					}
					
					transform.position = Vector3.Lerp(transform.position, endPos, lerpPercent);
					
					lerpPercent += (lerpIncrementPerSec * Time.deltaTime);
					
					yield return null;
				}
			
				rigidbody.velocity = Vector3.zero;
				
				// The tag is cleared before damage so the enemy can be targeted again.
				target.IsTargeted = false;
				
				target.ReceiveDamage(transform.position, 3, 120, FXManager.EHeroFX.CHARGE2_HIT, m_HeroType);
				AddComboTime(2.5f);
				++ComboCount;
				
				AddEnergy(ComboCount);
				
				--movesLeft;
				
				yield return null;
			}
			else
			{
				break;
			}
		}

		SetTrigger("StartSpecial02Out");
	}
	
	#region animator trigger handling
	
	/// use that function to rebind all to false when changing state in animator
	void SetTrigger(string aTrigger)
	{
		// Clears pending triggers first so one set earlier and not yet consumed does not fire
		// after this one.
		mAnimEventHandler.ResetTriggers();
		mAnimator.SetTrigger(aTrigger);
	}
	
	#endregion
	
	string GetHitSoundString(bool aIsForSpecial = false)
	{
		int hitIndex = aIsForSpecial ? 2 : 1;
		GameEnums.ELEMENTS heroElement = MonoSingleton<PlayerProfileManager>.Instance.GetHeroElement(m_HeroType);
		
		// Gives "hero_<element>_attack_1" for normal hits and "_attack_2" for specials, with the
		// element name in lower case.
		return "hero_" + heroElement.ToString().ToLower() + "_attack_" + hitIndex;
	}
	
	//used as it in case we need extra action/ effect to happend along with removing invincibility
	private IEnumerator WaitThenRemoveInvincibility()
	{
		// Scaled seconds, so a pause or a hit freeze delays the end.
		yield return new WaitForSeconds(1.0f);
		
		mIsInvincible = false;
	}
}
