/*
 * Shared level setup and tests for spiders, arenas, gates and the hero's knock-out. LevelTest
 * builds the camera rig, the compass prefab and a hero that has finished its intro, then pools the
 * spider, its marker and the spider effects. Its static helpers build gates, spawners and waves,
 * read private fields by reflection and hit every live spider. Each test places its objects, steps
 * the engine host by frames or seconds, then checks states by name, positions, pool counts,
 * screens and the host's error list.
 */
using System.Collections.Generic;
using System.Reflection;
using FrimaEngine;
using UnityEngine;
using Xunit;

/// <summary>What a level holds: managers, the camera rig, the compass prefab and the hero brought through its
/// intro; the preloader's spider effects; the spider and its marker pooled as the level's preload lists them.</summary>
public abstract class LevelTest : GameTest
{
	/// <summary>
	/// The hero every test acts through: HeroCollider enters triggers with it, its HP and position
	/// are checked, and Hit and KillAll use its type and position.
	/// </summary>
	protected PlayerController mHero;

	protected LevelTest()
	{
		LaunchManagers();
		// The camera stays inactive while its components are added and is switched on last, so
		// GameCamera starts with both dummies already set.
		GameObject lCam = new GameObject("Main Camera");
		lCam.tag = "MainCamera";
		lCam.SetActive(false);
		lCam.AddComponent<Camera>();
		GameCamera lGameCam = lCam.AddComponent<GameCamera>();
		lGameCam.m_CloseUpDummy = new GameObject("CloseUp").AddComponent<Camera>();
		lGameCam.m_GameplayDummy = new GameObject("Gameplay").AddComponent<Camera>();
		lCam.SetActive(true);
		GameObject lCompass = new GameObject("Compass");
		lCompass.AddComponent<NavCompass>();
		// The compass prefab has the PartB and Arrow children and a named arrow material.
		new GameObject("Compass_PartB").transform.parent = lCompass.transform;
		MeshRenderer lArrow = new GameObject("Compass_Arrow").AddComponent<MeshRenderer>();
		lArrow.material = Mat("Arrow");
		lArrow.transform.parent = lCompass.transform;
		EngineHost.AddAsset("Prefabs/Compass", lCompass);

		GameObject lHero = new GameObject("Hero");
		// The hero is also built inactive and switched on only once its model, event handler and
		// PlayerController are in place.
		lHero.SetActive(false);
		lHero.tag = "Player";
		lHero.layer = LayerConstants.PLAYER;
		lHero.AddComponent<Rigidbody>().drag = 15f;
		lHero.AddComponent<CapsuleCollider>();
		GameObject lModel = new GameObject("Model");
		lModel.transform.parent = lHero.transform;
		lModel.AddComponent<Animator>();
		lModel.AddComponent<ToaFXHandler>();
		AnimationEventHandler lEvents = lModel.AddComponent<AnimationEventHandler>();
		// The event handler gets empty lists, a mask with a material and eyes.
		lEvents.m_HP3OnlyVisible = new List<Transform>();
		lEvents.m_HP3OnlyNonvisible = new List<Transform>();
		lEvents.m_Special3OnlyVisible = new List<Transform>();
		MeshRenderer lMask = new GameObject("Mask").AddComponent<MeshRenderer>();
		lMask.material = Mat("Mask");
		lEvents.m_Mask = lMask.transform;
		lEvents.m_Eyes = new GameObject("Eyes");
		mHero = lHero.AddComponent<PlayerController>();
		mHero.m_SpawnPoint = new GameObject("SpawnPoint");
		lHero.SetActive(true);
		// After 0.3 s of steps, InSeqDone, the intro's end event, is sent to the model, so each
		// test starts past the intro; any engine error so far fails here.
		EngineHost.StepSeconds(0.3f);
		lModel.SendMessage("InSeqDone");
		Assert.Empty(EngineHost.Errors);

		MeshRenderer lTelegraph = new GameObject("Spider_BOSS_TELEGRAPH").AddComponent<MeshRenderer>();
		lTelegraph.material = Mat("Telegraph");
		EngineHost.AddAsset("Prefabs/FX/Spider_BOSS_TELEGRAPH", lTelegraph.gameObject);
		FXEnumToRDataMapper lMap = new RData("Prefabs", "FXEnumToRDataMap", typeof(FXEnumToRDataMapper)).target as FXEnumToRDataMapper;
		// The spider effects listed in the FX map are pooled with each entry's own preload count.
		lMap.m_SpiderFXData.ForEach(a => PoolManager.Instance.AddPrefabToPool(a.m_RData, null, a.m_PreloadCount));
		GameObject lMarker = new GameObject("SpiderPastille");
		lMarker.AddComponent<MeshRenderer>();
		// The three materials Hp1 to Hp3 show the spider's HP; the first test sees Hp2 at 2 HP.
		lMarker.AddComponent<SpiderPastille>().m_MatList = new List<Material> { Mat("Hp1"), Mat("Hp2"), Mat("Hp3") };
		Pool(lMarker);
		GameObject lSpider = new GameObject("Spider");
		lSpider.layer = LayerConstants.ENEMY;
		lSpider.AddComponent<Animator>();
		lSpider.AddComponent<Rigidbody>();
		lSpider.AddComponent<CapsuleCollider>();
		GameObject lShield = new GameObject("Shield");
		lShield.transform.parent = lSpider.transform;
		lShield.SetActive(false);
		SpiderEnemy lEnemy = lSpider.AddComponent<SpiderEnemy>();
		lEnemy.m_SpiderPastille = EnemyData("SpiderPastille");
		lEnemy.m_Shield = lShield;
		// The spider looks around once before it moves, and its shield lasts exactly 1 s, as min
		// and max are equal.
		lEnemy.m_LookAtCountBeforeMoveMax = 1;
		lEnemy.m_ShieldDurationMin = lEnemy.m_ShieldDurationMax = 1f;
		Pool(lSpider);
	}

	/// <summary>
	/// The same path Pool registers prefabs under, so pooling and spawning by this data find the
	/// asset.
	/// </summary>
	protected static RData EnemyData(string aName)
	{
		return new RData("Prefabs/Enemies", aName, typeof(GameObject));
	}

	static void Pool(GameObject aPrefab)
	{
		// Two copies are preloaded, so a pool counts 2 again once its spawned object comes back.
		EngineHost.AddAsset("Prefabs/Enemies/" + aPrefab.name, aPrefab);
		PoolManager.Instance.AddPrefabToPool(EnemyData(aPrefab.name), null, 2);
	}

	/// <summary>
	/// A material with no shader; its name is all the tests check.
	/// </summary>
	static Material Mat(string aName)
	{
		Material lMat = new Material((Shader)null);
		lMat.name = aName;
		return lMat;
	}

	protected static object Field(object aOwner, string aName)
	{
		// With these flags GetField does not see private fields declared on a base class, so aName
		// must be declared on the object's own type; a name not found gives null and GetValue
		// throws.
		return aOwner.GetType().GetField(aName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(aOwner);
	}

	protected static string State(object aOwner)
	{
		// The state as a string such as "Idle" or "Charge"; spiders and the boss both keep their
		// state machine in mStateMachine.
		return ((StateMachine)Field(aOwner, "mStateMachine")).CurrentState.ToString();
	}

	protected static SpiderEnemy Spawn(Vector3 aPos)
	{
		// Taken from the pool and moved; the first test expects EnemyManager to count it at once.
		SpiderEnemy lSpider = PoolManager.Instance.GetObjectForType("Spider").GetComponent<SpiderEnemy>();
		lSpider.transform.position = aPos;
		return lSpider;
	}

	protected Collider HeroCollider
	{
		get { return mHero.GetComponent<Collider>(); }
	}

	/// <summary>An open gate (down at y -8) with its stay-closed trigger, as the level places it.</summary>
	protected static ArenaGate Gate()
	{
		ArenaGate lGate = new GameObject("Gate").AddComponent<ArenaGate>();
		// y -8 is the open position and y 0 closed, as the arena and gate tests check.
		lGate.transform.position = new Vector3(0f, -8f, 30f);
		GameObject lTrigger = new GameObject("StayClosed");
		lTrigger.transform.parent = lGate.transform;
		lTrigger.AddComponent<BoxCollider>();
		lTrigger.AddComponent<GateStayClosedTrigger>();
		return lGate;
	}

	/// <summary>
	/// A null parent leaves the spawner at the root, as the boss's is; the arena tests parent
	/// theirs to the arena.
	/// </summary>
	protected static EnemySpawner Spawner(Transform aParent, Vector3 aPos)
	{
		EnemySpawner lSpawner = new GameObject("Spawner").AddComponent<EnemySpawner>();
		lSpawner.transform.parent = aParent;
		lSpawner.transform.position = aPos;
		new GameObject("SmokePoof").transform.parent = lSpawner.transform;
		return lSpawner;
	}

	/// <summary>
	/// The endless test passes -1 for a wave that never runs out.
	/// </summary>
	protected static WaveData Wave(int aCount)
	{
		return new WaveData { m_EnemyRData = EnemyData("Spider"), m_SpawnCount = aCount };
	}

	/// <summary>
	/// Deals 3 damage, a spider's full HP (the first test sees 3, then 2, then death), to every
	/// active spider and counts them; inactive pooled spiders are skipped.
	/// </summary>
	protected static int KillAll()
	{
		int lKilled = 0;
		foreach (GameObject lObject in EngineHost.AllObjects)
		{
			SpiderEnemy lSpider = lObject.GetComponent<SpiderEnemy>();
			if (lSpider != null && lObject.activeInHierarchy)
			{
				lSpider.ReceiveDamage(Vector3.zero, 3, 0f, FXManager.EHeroFX.NORMAL_HIT, GameEnums.HEROES.ONUA_EARTH);
				lKilled++;
			}
		}
		return lKilled;
	}
}

public class EnemyTests : LevelTest
{
	static ArenaScript Arena(int aCap, params EnemyGroupData[] aGroups)
	{
		// The box collider is the arena's entry trigger; the arena removes it once started by the
		// hero or once won, as the tests check.
		ArenaScript lArena = new GameObject("Arena").AddComponent<ArenaScript>();
		lArena.gameObject.AddComponent<BoxCollider>();
		lArena.m_MaxEnemyCount = aCap;
		lArena.m_EnemyGroups = new List<EnemyGroupData>(aGroups);
		return lArena;
	}

	static EnemyGroupData Group(params WaveData[] aWaves)
	{
		return new EnemyGroupData { m_EnemyRDataList = new List<WaveData>(aWaves) };
	}

	[Fact]
	public void SpiderWalksToTheHeroHitsItAndDiesIntoThePool()
	{
		SpiderEnemy lSpider = Spawn(new Vector3(10f, 0f, 0f));
		SpiderPastille lMarker = (SpiderPastille)Field(lSpider, "mPastille");
		Assert.Equal(1, EnemyManager.EnemyCount());
		Assert.Equal("Idle", State(lSpider));

		// Steps up to 200 frames until the spider attacks; the bound only keeps the loop from
		// running forever, and the distance check then fails.
		for (int i = 0; i < 200 && State(lSpider) != "Attack"; i++)
		{
			EngineHost.Step();
		}
		Assert.True(Vector3.Distance(lSpider.transform.position, mHero.transform.position) <= 3f);
		// The marker follows the spider on x and z at height 0.05.
		Assert.Equal(new Vector3(lSpider.transform.position.x, 0.05f, lSpider.transform.position.z), lMarker.transform.position);
		// The attack trigger is set once the charge time has passed; the Hit event then leaves the
		// hero at 1 HP and the spider Idle.
		EngineHost.StepSeconds(lSpider.m_AttackChargeTime + 0.1f);
		Assert.True(lSpider.GetComponent<Animator>().IsTriggerSet("StartAttacking"));
		lSpider.gameObject.SendMessage("Hit");
		Assert.Equal(1, mHero.HP);
		Assert.Equal("Idle", State(lSpider));

		// 1 damage with knockback 5 takes the spider from 3 to 2 HP, switches the marker to Hp2
		// and knocks it back.
		lSpider.ReceiveDamage(mHero.transform.position, 1, 5f, FXManager.EHeroFX.NORMAL_HIT, mHero.m_HeroType);
		Assert.Equal(2, lSpider.HP);
		Assert.Equal("Hp2", lMarker.renderer.sharedMaterial.name);
		Assert.Equal("Knockback", State(lSpider));
		PlayerProfileManager.Instance.m_CurrentMapId = 1;
		// The tutorial's kill count is read first, so the kill below can be checked to raise it by
		// exactly one.
		int lTutoKills = (int)Field(TutorialManager.Instance, "m_EnnemyKilled");
		lSpider.ReceiveDamage(mHero.transform.position, 2, 5f, FXManager.EHeroFX.NORMAL_HIT, mHero.m_HeroType);

		// Death returns both the spider and its marker to their pools, back to the two preloaded,
		// and counts one destroyed enemy for analytics.
		Assert.False(lSpider.gameObject.activeSelf);
		Assert.Equal(2, PoolManager.Instance.CountPooled("Spider"));
		Assert.Equal(2, PoolManager.Instance.CountPooled("SpiderPastille"));
		Assert.Equal(0, EnemyManager.EnemyCount());
		Assert.Equal(1, (int)Field(AnalycticManager.Instance, "mNbEnemyDestroyed"));
		Assert.Equal(lTutoKills + 1, (int)Field(TutorialManager.Instance, "m_EnnemyKilled"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ArenaClosesItsGatesSpawnsWavesUnderTheCapAndUnlocksTheLevel()
	{
		PlayerProfileManager.Instance.m_CurrentMapElement = GameEnums.ELEMENTS.STONE;
		PlayerProfileManager.Instance.m_CurrentMapId = 2;
		ArenaGate lGate = Gate();
		// Cap 2; the groups (2, 1) and (2) make five spiders, at most two alive at once.
		ArenaScript lArena = Arena(2, Group(Wave(2), Wave(1)), Group(Wave(2)));
		lArena.m_IsLastArena = true;
		EnemySpawner lFirst = Spawner(lArena.transform, new Vector3(15f, 0f, 0f));
		EnemySpawner lSecond = Spawner(lArena.transform, new Vector3(-15f, 0f, 0f));
		EngineHost.Step();

		// The hero entering the trigger raises the gate to y 0 and brings the first two spiders,
		// the first spawner before the second.
		lArena.gameObject.SendMessage("OnTriggerEnter", HeroCollider);
		EngineHost.StepSeconds(2f);

		Assert.Equal(0f, lGate.transform.position.y);
		Assert.Equal(2, EnemyManager.EnemyCount());
		Assert.True(lFirst.mLastSpawnTime > 0f && lSecond.mLastSpawnTime > lFirst.mLastSpawnTime);
		int lKilled = 0;
		// Six rounds of killing and waiting 1 s clear all five; the spawners alternate first,
		// second, first, second, first, so the first spawned last.
		for (int i = 0; i < 6; i++)
		{
			lKilled += KillAll();
			EngineHost.StepSeconds(1f);
			Assert.True(EnemyManager.EnemyCount() <= 2);
		}
		Assert.Equal(5, lKilled);
		Assert.True(lFirst.mLastSpawnTime > lSecond.mLastSpawnTime);
		Assert.Null(lArena.GetComponent<BoxCollider>());

		// 3 s after the win the gate is back at -8, stone level 2 is unlocked, the result screen
		// is up and time runs at normal speed.
		EngineHost.StepSeconds(3f);
		Assert.Equal(-8f, lGate.transform.position.y);
		Assert.True(PlayerProfileManager.Instance.IsLevelUnlocked(GameEnums.ELEMENTS.STONE, 2));
		Assert.True(ScreenManager.Instance.ContainsScreen(GameEnums.SCREEN.RESULT_SCREEN.ToRData()));
		Assert.True(mHero.mShowingResulScreen);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ArenaKeepsItsTriggerForTheHeroWhenAnEnemyCrossesItFirst()
	{
		ArenaGate lGate = Gate();
		ArenaScript lArena = Arena(1, Group(Wave(1)));
		Spawner(lArena.transform, new Vector3(15f, 0f, 0f));
		EngineHost.Step();

		// A spider crossing the trigger first does not start the arena: the box stays, and only
		// the hero's entry raises the gate and removes it.
		lArena.gameObject.SendMessage("OnTriggerEnter", Spawn(new Vector3(10f, 0f, 0f)).GetComponent<Collider>());
		EngineHost.Step();
		Assert.NotNull(lArena.GetComponent<BoxCollider>());
		lArena.gameObject.SendMessage("OnTriggerEnter", HeroCollider);
		EngineHost.StepSeconds(1f);
		Assert.Equal(0f, lGate.transform.position.y);
		Assert.Null(lArena.GetComponent<BoxCollider>());
	}

	[Fact]
	public void KnockOutEndsTheEndlessRunWithTheResultScreen()
	{
		new GameObject("Endless").AddComponent<EndlessModeHandler>();
		EngineHost.Step();

		// Two forced hits knock the hero out; in endless mode that ends the run with the result
		// screen and one KO counted for analytics.
		mHero.ReceiveHit(Vector3.zero, true);
		mHero.ReceiveHit(Vector3.zero, true);
		EngineHost.Step();

		Assert.True(ScreenManager.Instance.ContainsScreen(GameEnums.SCREEN.RESULT_SCREEN.ToRData()));
		Assert.True(mHero.mShowingResulScreen);
		Assert.Equal(1, (int)Field(AnalycticManager.Instance, "mNbTimeKO"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ShieldRisesAfterItsBlinkHoldsWhileTargetedAndLetsDamageThrough()
	{
		SpiderEnemy lSpider = Spawn(new Vector3(10f, 0f, 0f));
		lSpider.m_CanShield = true;
		// With m_CanShield set, 2.2 s takes the spider past its blink into Shield with the shield
		// shown.
		EngineHost.StepSeconds(2.2f);
		Assert.Equal("Shield", State(lSpider));
		Assert.True(lSpider.m_Shield.activeSelf);

		// Targeting reports the spider shielded and keeps the shield up past its 1 s duration; a
		// hit still takes 1 HP and drops the shield.
		Assert.True(lSpider.TagTarget().mIsShielded);
		EngineHost.StepSeconds(1.5f);
		Assert.True(lSpider.IsShielded());
		lSpider.ReceiveDamage(mHero.transform.position, 1, 0f, FXManager.EHeroFX.NORMAL_HIT, mHero.m_HeroType);
		Assert.Equal(2, lSpider.HP);
		Assert.False(lSpider.m_Shield.activeSelf);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void SpidersHoldWhileTheHeroIsKnockedOut()
	{
		SpiderEnemy lSpider = Spawn(new Vector3(10f, 0f, 0f));
		mHero.ReceiveHit(Vector3.zero, true);
		mHero.ReceiveHit(Vector3.zero, true);
		// 4 s after the knock-out the spider is still Idle at its spawn point.
		EngineHost.StepSeconds(4f);

		Assert.True(mHero.IsKO());
		Assert.Equal("Idle", State(lSpider));
		Assert.Equal(new Vector3(10f, 0f, 0f), lSpider.transform.position);
	}

	[Fact]
	public void StunDuringTheLastGlanceHoldsTheSpiderUntilItEnds()
	{
		SpiderEnemy lSpider = Spawn(new Vector3(10f, 0f, 0f));
		Quaternion lHeading = lSpider.transform.rotation;
		// Steps until the spider's heading first changes, its one look around before moving; a 2 s
		// stun there leaves it Stunned and unmoved 1 s later.
		for (int i = 0; i < 200 && lSpider.transform.rotation.Equals(lHeading); i++)
		{
			EngineHost.Step();
		}
		lSpider.Stun(2f);
		EngineHost.StepSeconds(1f);

		Assert.Equal("Stunned", State(lSpider));
		Assert.Equal(new Vector3(10f, 0f, 0f), lSpider.transform.position);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void GatePassedWithTheArenaClearStaysClosed(bool aEnemyAlive)
	{
		ArenaGate lGate = Gate();
		EngineHost.Step();
		if (aEnemyAlive)
		{
			// A live spider means the arena is not clear when the hero passes the gate.
			Spawn(new Vector3(10f, 0f, 0f));
		}
		GameObject lTrigger = lGate.gameObject.GetComponentInChildren<GateStayClosedTrigger>().gameObject;
		lTrigger.SendMessage("OnTriggerEnter", HeroCollider);
		Messenger.Broadcast(EventConstants.ARENA_BEGIN);
		EngineHost.StepSeconds(1f);
		Messenger.Broadcast(EventConstants.ARENA_WON);
		EngineHost.StepSeconds(1f);

		// Passed with the arena clear, the gate stays closed at 0 after the win; with a spider
		// alive it opens to -8 and its trigger stays in EnemyManager's gate list.
		Assert.Equal(aEnemyAlive ? -8f : 0f, lGate.transform.position.y);
		Assert.Equal(aEnemyAlive, EnemyManager.GetGateList().Contains(lTrigger));
	}

	[Fact]
	public void EndlessGroupKeepsSpawningAndTheArenaIsNeverWon()
	{
		ArenaGate lGate = Gate();
		// With cap 1 and a wave of -1, every 0.6 s there is exactly one spider to kill, five times
		// over, and the gate stays closed because the arena is never won.
		ArenaScript lArena = Arena(1, Group(Wave(-1)));
		Spawner(lArena.transform, new Vector3(15f, 0f, 0f));
		EngineHost.Step();
		lArena.gameObject.SendMessage("OnTriggerEnter", HeroCollider);

		for (int i = 0; i < 5; i++)
		{
			EngineHost.StepSeconds(0.6f);
			Assert.Equal(1, KillAll());
		}
		Assert.Equal(0f, lGate.transform.position.y);
	}
}
