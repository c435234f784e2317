/*
 * Tests the hero inside a level through the hosted engine. Prefabs registers the hero, protector,
 * compass, spider, pastille and a generic preloader as assets. Load runs that preloader's PreLoad
 * coroutine and builds the level scene, and Intro steps until the hero spawns, then sends the
 * animation events that end its intro. Tests drive the hero with mouse helpers or by sending event
 * names to its Body object, and read its state machine by reflection through State. mHeard and
 * mLast record broadcast events. Prefabs must be registered before the preload, and the preload
 * must run before spiders are taken from the pool.
 */
using System.Collections.Generic;
using System.Reflection;
using FrimaEngine;
using UnityEngine;
using Xunit;

/// <summary>The hero in a level: each test builds what the level scene, its prefabs and the loading screen hold.</summary>
public class HeroTests : GameTest
{
	/// <summary>
	/// Position of the spawn point; the camera dummies and many expected positions are offsets from
	/// it.
	/// </summary>
	static readonly Vector3 SPAWN = new Vector3(10, 0, 5);
	PlayerController mHero;
	GameObject mBody;
	/// <summary>
	/// Event names in the order they were broadcast, filled by Hear.
	/// </summary>
	readonly List<string> mHeard = new List<string>();
	/// <summary>
	/// Last payload seen for each event name, filled by Keep.
	/// </summary>
	readonly Dictionary<string, object> mLast = new Dictionary<string, object>();

	/// <summary>
	/// The active flag is set before parenting, so prefab roots built inactive stay that way while
	/// children and fields are added.
	/// </summary>
	static GameObject Node(string aName, GameObject aParent = null, bool aActive = true)
	{
		GameObject lObject = new GameObject(aName);
		lObject.SetActive(aActive);
		if (aParent != null)
		{
			lObject.transform.parent = aParent.transform;
		}
		return lObject;
	}

	static Material Mat()
	{
		return new Material(Shader.Find("Unlit"));
	}

	static GameObject HeroPrefab()
	{
		// The name comes from the current hero's resource data, so pooled copies appear as
		// "Tahu(Clone)". The joint chain is always built under Master_Fire.
		GameObject lHero = Node(PlayerProfileManager.Instance.GetCurrentHeroRData().m_Name, null, false);
		lHero.tag = "Player";
		lHero.layer = LayerConstants.PLAYER;
		lHero.AddComponent<Rigidbody>().drag = 10;
		lHero.AddComponent<CapsuleCollider>();
		lHero.AddComponent<BulletTimeController>();
		lHero.AddComponent<CustomizationHandler>().m_CustoAnchorList.Clear();
		string b = "Master_Fire:jnt_";
		GameObject lJoints = Node("Master_Fire:jnts", Node("Master_Fire", lHero));
		// The head chain runs root → cog → spine_01 → torso → head; the trail test finds it along
		// this path.
		Node(b + "head", Node(b + "torso", Node(b + "spine_01", Node(b + "cog", Node(b + "root", lJoints)))));
		Node(b + "Weapon_R", lJoints);
		Node(b + "Weapon_L", lJoints);
		lHero.AddComponent<ToaFXHandler>().m_HeroType = PlayerProfileManager.Instance.GetCurrentHero();
		GameObject lBody = Node("Body", lHero);
		lBody.AddComponent<Animator>();
		AnimationEventHandler lEvents = lBody.AddComponent<AnimationEventHandler>();
		lEvents.m_HP3OnlyVisible = new List<Transform> { Node("GoldenArmour", lBody).transform };
		lEvents.m_HP3OnlyNonvisible = new List<Transform>();
		lEvents.m_Special3OnlyVisible = new List<Transform> { Node("ProtectorArms", lBody).transform };
		lEvents.m_Mask = Node("Mask", lBody).transform;
		lEvents.m_Mask.gameObject.AddComponent<MeshRenderer>().material = Mat();
		lEvents.m_Eyes = Node("Eyes", lBody);
		PlayerController lController = lHero.AddComponent<PlayerController>();
		lController.m_HeroType = PlayerProfileManager.Instance.GetCurrentHero();
		// One rule: reaching a 2-hit combo adds 3 energy. The combo test sees this as sig and
		// protector energy going from 1 to 4.
		lController.m_ComboToEnergyTable = new List<DEnergyPerComboCount> { new DEnergyPerComboCount { m_RequiredComboCount = 2, m_Energy = 3 } };
		return lHero;
	}

	/// <summary>
	/// Each asset is registered under the path it is loaded from. The generic preloader pools three
	/// spiders and three pastilles, plus whatever the FX map it references lists.
	/// </summary>
	static void Prefabs()
	{
		EngineHost.AddAsset(PlayerProfileManager.Instance.GetCurrentHeroRData().Path, HeroPrefab());
		GameObject lProtector = Node(PlayerProfileManager.Instance.GetCurrentProtectorRData().m_Name, null, false);
		lProtector.AddComponent<ProtectorController>();
		EngineHost.AddAsset(PlayerProfileManager.Instance.GetCurrentProtectorRData().Path, lProtector);
		GameObject lCompass = Node("Compass", null, false);
		lCompass.AddComponent<NavCompass>();
		Node("Compass_PartB", lCompass);
		Node("Compass_Arrow", lCompass).AddComponent<MeshRenderer>().material = Mat();
		lCompass.SetActive(true);
		EngineHost.AddAsset("Prefabs/Compass", lCompass);
		GameObject lPastille = Node("Pastille", null, false);
		lPastille.AddComponent<MeshRenderer>();
		lPastille.AddComponent<SpiderPastille>().m_MatList = new List<Material> { Mat(), Mat(), Mat() };
		EngineHost.AddAsset("Prefabs/Pastille", lPastille);
		GameObject lSpider = Node("Spider", null, false);
		lSpider.layer = LayerConstants.ENEMY;
		lSpider.AddComponent<Rigidbody>();
		lSpider.AddComponent<CapsuleCollider>().radius = 1;
		lSpider.AddComponent<Animator>();
		SpiderEnemy lEnemy = lSpider.AddComponent<SpiderEnemy>();
		lEnemy.m_SpiderPastille = new RData("Prefabs", "Pastille", typeof(GameObject));
		// Idle-look and attack cooldowns of 1000 keep a spider from turning or attacking within a
		// test's few seconds.
		lEnemy.m_IdleLookatChangeCDMin = lEnemy.m_IdleLookatChangeCDMax = lEnemy.m_AttackInternalCD = 1000;
		lEnemy.m_Shield = Node("Shield", lSpider);
		EngineHost.AddAsset("Prefabs/Spider", lSpider);
		GameObject lPreloader = Node("Generic", null, false);
		PreloadGeneric lGeneric = lPreloader.AddComponent<PreloadGeneric>();
		lGeneric.m_FXEnumToRDataMapRef = new RData("Prefabs", "FXEnumToRDataMap", typeof(FXEnumToRDataMapper));
		lGeneric.m_ObjectToPool = new List<PreloadObject>
		{
			new PreloadObject { m_ObjToPreload = new RData("Prefabs", "Spider", typeof(GameObject)), m_Amount = 3 },
			new PreloadObject { m_ObjToPreload = lEnemy.m_SpiderPastille, m_Amount = 3 },
		};
		EngineHost.AddAsset("ScenePreloading/Generic", lPreloader);
	}

	/// <summary>Runs a preloader step as the loading screen does (on a live object) until it ends.</summary>
	static void RunOnLoader(System.Collections.IEnumerator aStep)
	{
		// A coroutine needs a live component, so a fresh PreloaderData object hosts the step. The
		// assert requires the step to finish within one frame.
		Coroutine lRun = Node("Loader").AddComponent<PreloaderData>().StartCoroutine(aStep);
		EngineHost.Step();
		Assert.True(lRun.isDone);
	}

	static PreloaderData Preloader()
	{
		// Reading target loads the object registered at ScenePreloading/Generic, the
		// PreloadGeneric from Prefabs, and returns it as its PreloaderData.
		return ((GameObject)new RData("ScenePreloading", "Generic", typeof(GameObject)).target).GetComponent<PreloaderData>();
	}

	/// <summary>
	/// The main camera is later found at a dummy's offset from the hero, so the dummy's position
	/// and pitch define one camera view.
	/// </summary>
	static Camera Dummy(string aName, Vector3 aPosition, float aPitch)
	{
		GameObject lDummy = Node(aName);
		lDummy.transform.position = aPosition;
		lDummy.transform.rotation = Quaternion.Euler(aPitch, 0, 0);
		return lDummy.AddComponent<Camera>();
	}

	/// <summary>Managers, hero and prefabs preloaded, then the level scene.</summary>
	void Load(int aMapId = 2, GameEnums.HEROES aHero = GameEnums.HEROES.TAHU_FIRE)
	{
		// The hero and map are set before Prefabs, because the hero and protector prefab names
		// come from the current hero's resource data.
		LaunchManagers();
		PlayerProfileManager.Instance.SetCurrentHero(aHero);
		PlayerProfileManager.Instance.m_CurrentMapElement = GameEnums.ELEMENTS.FIRE;
		PlayerProfileManager.Instance.m_CurrentMapId = aMapId;
		Prefabs();
		RunOnLoader(Preloader().PreLoad());
		Scene();
	}

	/// <summary>The level scene: camera with its two views, spawn point.</summary>
	static void Scene()
	{
		// The camera stays inactive until both dummies are assigned, so GameCamera starts with its
		// views set. The close-up is 2 up and 6 back from spawn; gameplay is 20 up and 20 back.
		GameObject lCamera = Node("Main Camera", null, false);
		lCamera.tag = "MainCamera";
		lCamera.AddComponent<Camera>();
		GameCamera lGameCamera = lCamera.AddComponent<GameCamera>();
		lGameCamera.m_CloseUpDummy = Dummy("CloseUp", SPAWN + new Vector3(0, 2, -6), 10);
		lGameCamera.m_GameplayDummy = Dummy("Gameplay", SPAWN + new Vector3(0, 20, -20), 45);
		lCamera.SetActive(true);
		GameObject lSpawn = Node("SpawnPoint");
		lSpawn.transform.position = SPAWN;
		lSpawn.AddComponent<SpawnPoint>();
	}

	/// <summary>Load, then the intro as its clip plays it: hero placed, gameplay view, intro done.</summary>
	void Intro(GameEnums.HEROES aHero = GameEnums.HEROES.TAHU_FIRE)
	{
		Load(2, aHero);
		// 0.3 s lets the hero spawn. GotoGameplayCam with 0 and InSeqDone then end the intro, and
		// a step applies the change.
		EngineHost.StepSeconds(0.3f);
		mHero = EnemyManager.GetCurrentPlayer();
		mBody = mHero.transform.Find("Body").gameObject;
		mBody.SendMessage("GotoGameplayCam", 0f);
		mBody.SendMessage("InSeqDone");
		EngineHost.Step();
	}

	void Hear(params string[] aEvents)
	{
		foreach (string lEvent in aEvents)
		{
			// Each listener captures its own loop variable, so mHeard gets the right name for each
			// event.
			Messenger.AddListener(lEvent, () => mHeard.Add(lEvent));
		}
	}

	void Keep<T>(string aEvent)
	{
		Messenger.AddListener<T>(aEvent, a => mLast[aEvent] = a);
	}

	string State
	{
		get
		{
			// The state machine is private and read by reflection. A null state means none has
			// been entered yet, as during the intro before InSeqDone.
			StateMachine lMachine = (StateMachine)typeof(PlayerController).GetField("mStateMachine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mHero);
			return lMachine.CurrentState == null ? null : lMachine.CurrentState.ToString();
		}
	}

	static SpiderEnemy Spider(Vector3 aPosition)
	{
		// Spiders come from the pool, so Load's preload must have run first.
		GameObject lSpider = PoolManager.Instance.GetObjectForType("Spider");
		lSpider.transform.position = aPosition;
		return lSpider.GetComponent<SpiderEnemy>();
	}

	/// <summary>Puts the mouse over the world point as the main camera sees it.</summary>
	static void Point(Vector3 aWorld)
	{
		// The world point is projected by hand. lTo is expressed in camera axes, and x/z and y/z
		// are divided by the tangent of half the vertical field of view (x also by the aspect
		// ratio). The result is then mapped from -1..1 to pixels.
		Transform lCamera = Camera.main.transform;
		Vector3 lTo = aWorld - lCamera.position;
		System.Func<Vector3, float> lAlong = a => lTo.x * a.x + lTo.y * a.y + lTo.z * a.z;
		Vector3 lLocal = new Vector3(lAlong(lCamera.right), lAlong(lCamera.rotation * Vector3.up), lAlong(lCamera.forward));
		float lTan = (float)System.Math.Tan(Camera.main.fieldOfView * System.Math.PI / 360);
		float lWidth = Screen.width, lHeight = Screen.height;
		// A point straight ahead has local x = y = 0 and lands at the screen centre, (width/2,
		// height/2).
		EngineHost.MousePosition = new Vector3((lLocal.x / lLocal.z / (lTan * lWidth / lHeight) + 1) * lWidth / 2, (lLocal.y / lLocal.z / lTan + 1) * lHeight / 2, 0);
	}

	static void Tap(Vector3? aWorld = null)
	{
		// With no point given, the mouse stays where it was; the press and the release each take
		// one frame.
		if (aWorld.HasValue)
		{
			Point(aWorld.Value);
		}
		EngineHost.SetMouseButton(0, true);
		EngineHost.Step();
		EngineHost.SetMouseButton(0, false);
		EngineHost.Step();
	}

	[Fact]
	public void D1_ALevelStartPreloadsBehindTheLoadingScreenThenTheHeroSpawnsAndItsIntroStartsTheLevel()
	{
		Hear(EventConstants.SHOW_IN_LEVEL_LOADING_OVERLAY, EventConstants.HIDE_IN_LEVEL_LOADING_OVERLAY, EventConstants.LEVEL_START, EventConstants.TUTO_BASIC_MOVE);
		LaunchManagers();
		PlayerProfileManager.Instance.SetCurrentHero(GameEnums.HEROES.TAHU_FIRE);
		Prefabs();
		LoadingGeneric lLoading = Node("LoadingGENERIC", null, false).AddComponent<LoadingGeneric>();
		lLoading.m_BG = Node("BG", lLoading.gameObject).AddComponent<UISprite>();
		lLoading.m_KenBurnsMapper = new RData("Prefabs", "KenBurnsMapper", typeof(KenBurnsMapper));
		EngineHost.AddAsset(GameEnums.SCREEN.LOADING_GENERIC.ToRData().Path, lLoading.gameObject);
		EngineHost.AddScene("Fire01", Scene);

		// At 4 s the scene is not loaded yet, but two fire intro effects are pooled. At 4.2 s
		// "Fire01" is loaded and its builder has run.
		LegoScreenManager.Instance.PlayLevel(GameEnums.ELEMENTS.FIRE, 1);
		EngineHost.StepSeconds(4f);
		Assert.Equal("", Application.loadedLevelName);
		Assert.Equal(2, PoolManager.Instance.CountPooled("Fire_INTRO"));
		EngineHost.StepSeconds(0.2f);
		Assert.Equal("Fire01", Application.loadedLevelName);
		EngineHost.Step();

		// Right after loading, the hero is off the spawn and kinematic, its protector is hidden,
		// and only the show-overlay event has fired.
		mHero = EnemyManager.GetCurrentPlayer();
		Assert.Equal("Tahu(Clone)", mHero.name);
		Assert.Equal("Protector_Fire(Clone)", mHero.m_Protector.name);
		Assert.False(mHero.m_Protector.activeSelf);
		Assert.True(mHero.rigidbody.isKinematic);
		Assert.NotEqual(SPAWN, mHero.transform.position);
		Assert.Equal(new[] { "SHOW_IN_LEVEL_LOADING_OVERLAY" }, mHeard);

		// 0.25 s later the hero stands on the spawn with physics on, under the close-up camera,
		// with the LevelIntro trigger set.
		EngineHost.StepSeconds(0.25f);
		mBody = mHero.transform.Find("Body").gameObject;
		Assert.Equal(SPAWN, mHero.transform.position);
		Assert.False(mHero.rigidbody.isKinematic);
		Assert.Equal(SPAWN + new Vector3(0, 2, -6), Camera.main.transform.position);
		Assert.True(mBody.GetComponent<Animator>().IsTriggerSet("LevelIntro"));
		Assert.Null(State);

		// InSeqDone ends the intro: the state is idle, the overlay is hidden, the level starts,
		// the move tutorial is asked for and the compass is spawned.
		mBody.SendMessage("InSeqDone");
		Assert.Equal("IDLE", State);
		Assert.Equal(new[] { "SHOW_IN_LEVEL_LOADING_OVERLAY", "HIDE_IN_LEVEL_LOADING_OVERLAY", "LEVEL_START", "TUTO_BASIC_MOVE" }, mHeard);
		Assert.NotNull(GameObject.Find("Compass(Clone)"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void D2_HoldRunsTapDashesAndHitsCombosScoreAndBreak()
	{
		Intro();
		Keep<int>(EventConstants.SCORE_CHANGED);
		SpiderEnemy lSpider = Spider(SPAWN + new Vector3(0, 0, 14));
		Vector3 lStart = mHero.transform.position;

		// Holding on a point 8 to the right makes the hero run there; after 5 frames it is moving
		// and more than 2 units right.
		Point(SPAWN + new Vector3(8, 0, 0));
		EngineHost.SetMouseButton(0, true);
		EngineHost.Step(5);
		Assert.Equal("MOVING", State);
		Assert.True(mHero.transform.position.x > lStart.x + 2);
		EngineHost.SetMouseButton(0, false);
		EngineHost.Step();
		Assert.Equal("IDLE", State);

		// Tapping the spider starts an attack; 30 frames bring the hero within 4.5 of it. Hit then
		// gives combo 1, score 11 and leaves the spider at 2 HP.
		Tap(lSpider.transform.position);
		Assert.Equal("ATTACKING", State);
		EngineHost.Step(30);
		Assert.True(Vector3.Distance(mHero.transform.position, lSpider.transform.position) <= 4.5f);
		mBody.SendMessage("Hit");
		Assert.Equal(1, mHero.ComboCount);
		Assert.Equal(11, mLast[EventConstants.SCORE_CHANGED]);
		Assert.Equal(2, lSpider.HP);
		// A quarter second after the hit, a targeting window opens with time slowed.
		EngineHost.StepSeconds(0.25f);
		Assert.Equal("TARGETING_WINDOW", State);
		Assert.True(Time.timeScale < 1);

		// A tap 2.5 beside the spider still reaches it. The second hit brings the score to 35 and
		// the 2-combo rule adds 3 to both gauges on top of the 1 already held.
		Tap(lSpider.transform.position + new Vector3(2.5f, 0, 0));
		EngineHost.Step(30);
		mBody.SendMessage("Hit");
		Assert.Equal(35, mLast[EventConstants.SCORE_CHANGED]);
		Assert.Equal(1 + 3, mHero.mSigEnergy);
		Assert.Equal(1 + 3, mHero.mProtectorEnergy);

		// Three seconds without a hit end the combo: idle at normal speed, combo 0, best combo 2
		// in hero and profile, and one entry of 2 in the averages list.
		EngineHost.StepSeconds(3f);
		Assert.Equal("IDLE", State);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0, mHero.ComboCount);
		Assert.Equal(2, mHero.BestCombo);
		Assert.Equal(2, PlayerProfileManager.Instance.m_BestCombo);
		Assert.Equal(new[] { 2 }, mHero.GetAverageComboList());
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void D3_SignatureMoveProtectorAndGoldenMask()
	{
		Intro();
		PlayerProfileManager.Instance.m_CurrentMapElement = GameEnums.ELEMENTS.RUINED_CITY;
		SpiderEnemy lNear = Spider(SPAWN + new Vector3(3, 0, 3));
		SpiderEnemy lFar = Spider(SPAWN + new Vector3(0, 0, 30));

		mHero.mSigEnergy = mHero.m_ReqEnergySig1;
		Messenger.Broadcast(EventConstants.UI_SIGNATURE_BTN_CLICK);
		Assert.Equal("SPECIAL_ATTACK", State);
		// The special hit kills the spider 3 units away and leaves the one 30 away at 3 HP.
		mBody.SendMessage("SpecialHit");
		Assert.Equal(0, lNear.HP);
		Assert.Equal(3, lFar.HP);
		Assert.Equal(1, mHero.ComboCount);
		mBody.SendMessage("SpecialAttackDone");
		Assert.Equal("IDLE", State);
		Assert.Equal(0, mHero.mSigEnergy);

		mHero.mProtectorEnergy = mHero.m_ReqEnergyProtector;
		Messenger.Broadcast(EventConstants.UI_PROTECTOR_BTN_CLICK);
		GameObject lProtector = mHero.m_Protector;
		Assert.True(lProtector.activeSelf);
		// The protector appears 4 units to the hero's left, and its shot hurts the far spider.
		Assert.Equal(mHero.transform.position - mHero.transform.right * 4, lProtector.transform.position);
		Assert.Equal(0, mHero.mProtectorEnergy);
		lProtector.SendMessage("RotateAndShoot");
		lProtector.SendMessage("AnimOut");
		Assert.True(lFar.GetComponent<Animator>().IsTriggerSet("StartHurt"));
		lProtector.SendMessage("AnimOver");
		Assert.False(lProtector.activeSelf);

		// Filling only the golden mask gauge starts the power-up on the next frame: HP 3,
		// invincible, and the mask's _Golden set to 1 once activated.
		mHero.mGoldenMaskEnergy = mHero.m_ReqEnergyGoldenMask;
		EngineHost.Step();
		Assert.Equal("POWER_UP", State);
		Assert.Equal(3, mHero.HP);
		Assert.True(mHero.IsInvincible);
		mBody.SendMessage("ActivatePowerUp");
		Assert.Equal(1f, mBody.transform.Find("Mask").renderer.material.GetFloat("_Golden"));
		mBody.SendMessage("PowerUpDone");
		Assert.Equal("IDLE", State);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void D4_HitsHurtThenKnockOutSixTapsGetTheHeroUp()
	{
		// Gali: the stun effect is asked for the fire hero, whose effects this level does not pool.
		Intro(GameEnums.HEROES.GALI_WATER);
		Hear(EventConstants.ON_ENTER_KO, EventConstants.ON_KO_SPASM, EventConstants.ON_EXIT_KO);
		Vector3 lSource = mHero.transform.position + mHero.transform.forward * 2;

		// Two hits leave HP 1 in the hurt state with time frozen until HurtDone; 1.3 s later
		// invincibility ends and time runs normally.
		mHero.ReceiveHit(lSource);
		mHero.ReceiveHit(lSource);
		Assert.Equal("HURT", State);
		Assert.Equal(1, mHero.HP);
		Assert.Equal(0f, Time.timeScale);
		mBody.SendMessage("HurtDone");
		Assert.Equal("IDLE", State);
		EngineHost.StepSeconds(1.3f);
		Assert.False(mHero.IsInvincible);
		Assert.Equal(1f, Time.timeScale);

		// A third hit knocks the hero out. The tap before EnableSpasmInput does not count. Of the
		// six taps after it, the sixth sets the KO-end trigger, and each sends ON_KO_SPASM, six in
		// the heard list. Getting up restores HP 2.
		mHero.ReceiveHit(lSource);
		Assert.Equal("KO", State);
		Tap();
		mBody.SendMessage("EnableSpasmInput");
		for (int i = 0; i < 5; i++)
		{
			Tap();
		}
		Assert.False(mBody.GetComponent<Animator>().IsTriggerSet("TriggerKOEnd"));
		Tap();
		Assert.True(mBody.GetComponent<Animator>().IsTriggerSet("TriggerKOEnd"));
		mBody.SendMessage("KOOutDone");
		Assert.Equal("IDLE", State);
		Assert.Equal(2, mHero.HP);
		Assert.Equal(new[] { "ON_ENTER_KO", "ON_KO_SPASM", "ON_KO_SPASM", "ON_KO_SPASM", "ON_KO_SPASM", "ON_KO_SPASM", "ON_KO_SPASM", "ON_EXIT_KO" }, mHeard);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void D4_AMoveStartedJustAfterTheHurtKeepsTheHeroInvincible()
	{
		Intro(GameEnums.HEROES.GALI_WATER);
		mHero.ReceiveHit(mHero.transform.position + mHero.transform.forward * 2);
		mBody.SendMessage("HurtDone");
		// A signature move started right after the hurt keeps the hero invincible beyond the 1.3 s
		// that otherwise ends it.
		mHero.mSigEnergy = mHero.m_ReqEnergySig1;
		Messenger.Broadcast(EventConstants.UI_SIGNATURE_BTN_CLICK);
		Assert.Equal("SPECIAL_ATTACK", State);
		EngineHost.StepSeconds(1.3f);

		Assert.Equal("SPECIAL_ATTACK", State);
		Assert.True(mHero.IsInvincible);
	}

	/// <summary>
	/// Routes map to scenes: map → HeroSelector, replay → Fire02 (map id 2), next → Fire03, boss →
	/// RuinBridge.
	/// </summary>
	[Theory]
	[InlineData("WaitAndGotoMap", "HeroSelector")]
	[InlineData("WaitAndReplay", "Fire02")]
	[InlineData("WaitAndGotoNextLevel", "Fire03")]
	[InlineData("WaitAndGotoSpiderBoss", "RuinBridge")]
	public void D5_LevelEndPlaysTheOutroThenLeavesForTheChosenLevel(string aRoute, string aLevel)
	{
		Intro();
		Messenger.Broadcast(EventConstants.ARENA_LEVEL_COMPLETE);
		Messenger.Broadcast(EventConstants.PLAY_OUT_SEQUENCE, aRoute);
		Assert.True(mBody.GetComponent<Animator>().IsTriggerSet("Outro"));
		EngineHost.Step();
		Assert.Equal(mHero.transform.position + new Vector3(0, 2, -6), Camera.main.transform.position);
		// During the outro, taps leave the hero idle. The scene changes between 3.5 and 4.1 s.
		Tap(SPAWN + new Vector3(8, 0, 0));
		Assert.Equal("IDLE", State);
		EngineHost.StepSeconds(3.5f);
		Assert.NotEqual(aLevel, Application.loadedLevelName);
		EngineHost.StepSeconds(0.6f);
		Assert.Equal(aLevel, Application.loadedLevelName);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void D14_CameraFollowsAndTheCompassPointsToTheNextGateUntilKilledInEachArena()
	{
		Intro();
		Assert.Equal(mHero.transform.position + new Vector3(0, 20, -20), Camera.main.transform.position);
		GameObject[] lTriggers = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject lGate = Node("Gate" + i);
			// Gate i stands 30 ahead of spawn and 30·i to the right.
			lGate.transform.position = SPAWN + new Vector3(30 * i, 0, 30);
			lGate.AddComponent<ArenaGate>();
			lTriggers[i] = Node("Trigger", lGate);
			lTriggers[i].AddComponent<BoxCollider>();
			lTriggers[i].AddComponent<GateStayClosedTrigger>();
		}
		EngineHost.Step();
		Transform lCompass = GameObject.Find("Compass(Clone)").transform;
		for (int i = 0; i < 2; i++)
		{
			// After each ARENA_WON the compass sits at the hero's feet at height 0.2; entering
			// that gate's trigger sends it beyond x 1000.
			Messenger.Broadcast(EventConstants.ARENA_WON);
			EngineHost.Step();
			Assert.Equal(new Vector3(mHero.transform.position.x, 0.2f, mHero.transform.position.z), lCompass.position);
			lTriggers[i].SendMessage("OnTriggerEnter", mHero.GetComponent<Collider>());
			Assert.True(lCompass.position.x > 1000);
		}
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void D15_TrailsFollowTheIntensityAndEffectsReturnToThePool()
	{
		// The move trail is registered before Intro so the preload pools it. The high follow speed
		// brings its tip onto the head joint within 0.3 s.
		GameObject lTrail = Node("Fire_NORMAL_MOVE_TRAIL", null, false);
		Node("Tip", lTrail).AddComponent<SmoothFollow>().speed = 100;
		Node("Base", lTrail).AddComponent<SmoothFollow>().speed = 100;
		EngineHost.AddAsset("Prefabs/FX/Fire_NORMAL_MOVE_TRAIL", lTrail);
		Intro();
		EngineHost.StepSeconds(0.3f);
		Transform lWeapon = mHero.transform.Find("Master_Fire/Master_Fire:jnts/Master_Fire:jnt_Weapon_R");
		Assert.True(lWeapon.Find("Fire_NORMAL_WEAPON_TRAIL(Clone)").gameObject.activeSelf);
		Transform lTip = mHero.transform.Find("Fire_NORMAL_MOVE_TRAIL(Clone)/Tip");
		Assert.Equal(lWeapon.parent.Find("Master_Fire:jnt_root/Master_Fire:jnt_cog/Master_Fire:jnt_spine_01/Master_Fire:jnt_torso/Master_Fire:jnt_head").position, lTip.position);

		int lPooled = PoolManager.Instance.CountPooled("Fire_SPECIAL_AOE");
		// Playing the special AOE takes one copy from the pool, and after 3.1 s it is back.
		mBody.SendMessage("PlayFXSpecialAOE");
		Assert.Equal(lPooled - 1, PoolManager.Instance.CountPooled("Fire_SPECIAL_AOE"));
		EngineHost.StepSeconds(3.1f);
		Assert.Equal(lPooled, PoolManager.Instance.CountPooled("Fire_SPECIAL_AOE"));

		// A directly played effect is back after 2.1 s, and the next request reuses the same
		// object with a single PlayingFX.
		PlayingFX lFX = FXManager.Instance.PlayHeroFX(FXManager.EHeroFX.SPECIAL_AOE, GameEnums.HEROES.TAHU_FIRE, SPAWN, SPAWN);
		EngineHost.StepSeconds(2.1f);
		Assert.Same(lFX.gameObject, FXManager.Instance.PlayHeroFX(FXManager.EHeroFX.SPECIAL_AOE, GameEnums.HEROES.TAHU_FIRE, SPAWN, SPAWN).gameObject);
		Assert.Single(lFX.gameObject.GetComponents<PlayingFX>());

		// Level complete removes the weapon trail. The special Tahu edition uses the fire intro
		// data.
		Messenger.Broadcast(EventConstants.ARENA_LEVEL_COMPLETE);
		Assert.Null(lWeapon.Find("Fire_NORMAL_WEAPON_TRAIL(Clone)"));
		Assert.Equal("Fire_INTRO", FXManager.Instance.GetHeroFXData(FXManager.EHeroFX.INTRO, GameEnums.HEROES.TAHU_FIRE_SPECIAL).name);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void D15_AnUnpooledWeaponTrailStillLeavesTheMoveTrailAndTheIntro()
	{
		Load();
		// With the weapon trail taken out of the pool, the spawn still adds the move trail and
		// places the hero on the spawn.
		PoolManager.Instance.RemovePrefabFromPool("Fire_NORMAL_WEAPON_TRAIL", true);
		EngineHost.StepSeconds(0.3f);
		mHero = EnemyManager.GetCurrentPlayer();

		Assert.NotNull(mHero.transform.Find("Fire_NORMAL_MOVE_TRAIL(Clone)"));
		Assert.Equal(SPAWN, mHero.transform.position);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void D16_PreloadPoolsTheLevelsEffectsHeroProtectorAndListThenUnloadDropsTheList()
	{
		Load();
		// After the preload there are 5 spider deaths, 2 fire hits, no water hits, one hero, one
		// protector and three spiders; UnLoad drops the spiders but keeps the effects.
		Assert.Equal(5, PoolManager.Instance.CountPooled("Spider_DEATH"));
		Assert.Equal(2, PoolManager.Instance.CountPooled("Fire_NORMAL_HIT"));
		Assert.Equal(0, PoolManager.Instance.CountPooled("Water_NORMAL_HIT"));
		Assert.Equal(1, PoolManager.Instance.CountPooled("Tahu"));
		Assert.Equal(1, PoolManager.Instance.CountPooled("Protector_Fire"));
		Assert.Equal(3, PoolManager.Instance.CountPooled("Spider"));

		RunOnLoader(Preloader().UnLoad());
		Assert.Equal(0, PoolManager.Instance.CountPooled("Spider"));
		Assert.Equal(5, PoolManager.Instance.CountPooled("Spider_DEATH"));

		GameObject lWater = Node("Water04", null, false);
		PreloadWater04 lWater04 = lWater.AddComponent<PreloadWater04>();
		lWater04.m_ObjectToPool = new List<PreloadObject> { new PreloadObject { m_ObjToPreload = new RData("Prefabs", "Spider", typeof(GameObject)), m_Amount = 2 } };
		EngineHost.AddAsset("ScenePreloading/Water04", lWater);
		// Water04 pools 2 spiders. An unload then a second preload gives 2 again, not 4, and an
		// empty list preloads without errors.
		RunOnLoader(lWater04.PreLoad());
		Assert.Equal(2, PoolManager.Instance.CountPooled("Spider"));
		RunOnLoader(lWater04.UnLoad());
		RunOnLoader(lWater04.PreLoad());
		Assert.Equal(2, PoolManager.Instance.CountPooled("Spider"));
		lWater04.m_ObjectToPool.Clear();
		RunOnLoader(lWater04.PreLoad());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Energy 9 leaves the hero idle. Energy 35 gives SPECIAL_ATTACK in fire and SPECIAL_ATTACK_2
	/// in the ruined city.
	/// </summary>
	[Theory]
	[InlineData(9, GameEnums.ELEMENTS.RUINED_CITY, "IDLE")]
	[InlineData(35, GameEnums.ELEMENTS.FIRE, "SPECIAL_ATTACK")]
	[InlineData(35, GameEnums.ELEMENTS.RUINED_CITY, "SPECIAL_ATTACK_2")]
	public void SignatureLevelFollowsTheGaugeAndTheUnlock(int aEnergy, GameEnums.ELEMENTS aZone, string aState)
	{
		Intro();
		PlayerProfileManager.Instance.m_CurrentMapElement = aZone;
		mHero.mSigEnergy = aEnergy;
		Messenger.Broadcast(EventConstants.UI_SIGNATURE_BTN_CLICK);
		Assert.Equal(aState, State);
	}
}
