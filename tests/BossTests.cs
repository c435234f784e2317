/*
 * Drives the spider boss fight through its states in the engine host. The constructor builds the
 * boss level and starts the battle. Event and Hit stand in for the animation events and the hero's
 * blows, and the tests check the boss's state machine by name after each step. The order of events
 * and the lengths of the StepSeconds waits in RoundToKnockOut and PoundUntilIdle decide which
 * state the boss is in, so changing either can break the asserts that follow. HP ratios the boss
 * broadcasts are gathered in mHpRatios for the whole test.
 */
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;
using Xunit;

public class BossTests : LevelTest
{
	BossLordSkullSpider mBoss;
	/// <summary>
	/// Gets each ratio broadcast on BOSS_LORD_SKULL_SPIDER_HP_CHANGED; the fight test expects
	/// exactly three, one per knock-out.
	/// </summary>
	List<float> mHpRatios = new List<float>();

	/// <summary>The boss level: the boss (with its end sequence, as the death animation calls it), a minion
	/// spawner, an arch, the walk-out points, a gate and the starter trigger.</summary>
	public BossTests()
	{
		// The boss level is entered through LegoScreenManager's level start, which sets the flag.
		ApplicationManager.Instance.m_IsInGame = true;
		Gate();
		mBoss = new GameObject("Boss").AddComponent<BossLordSkullSpider>();
		mBoss.gameObject.AddComponent<Animator>();
		mBoss.m_EnemyToSpawn = EnemyData("Spider");
		// The minions come from this one spawner, which has no parent; Spider is the prefab that
		// LevelTest pools.
		mBoss.m_SpwanPointList = new List<EnemySpawner> { Spawner(null, new Vector3(15f, 0f, 0f)) };
		mBoss.m_ArchList = new List<GameObject> { new GameObject("Arch") };
		BossLevelEndSequence lEnd = mBoss.gameObject.AddComponent<BossLevelEndSequence>();
		lEnd.m_FirstEndPointRef = new GameObject("End1").transform;
		lEnd.m_FirstEndPointRef.position = new Vector3(0f, 0f, 10f);
		lEnd.m_SecondEndPointRef = new GameObject("End2").transform;
		lEnd.m_SecondEndPointRef.position = new Vector3(10f, 0f, 10f);
		GameObject lStarter = new GameObject("BossStart");
		lStarter.AddComponent<BoxCollider>();
		lStarter.AddComponent<BossBattleStarter>();
		Messenger.AddListener<float>(EventConstants.BOSS_LORD_SKULL_SPIDER_HP_CHANGED, mHpRatios.Add);
		// One step lets the new components start, then the hero entering the starter's trigger
		// begins the fight, which opens in Scream as RoundToKnockOut expects.
		EngineHost.Step();
		lStarter.SendMessage("OnTriggerEnter", HeroCollider);
	}

	/// <summary>
	/// SendMessage calls the method of that name on every component of the boss's object, so the
	/// end sequence on the same object also hears events such as OnDeathDone.
	/// </summary>
	void Event(string aName)
	{
		mBoss.gameObject.SendMessage(aName);
	}

	void Hit(int aDamage)
	{
		// Damage comes from the hero's position with the hero's type; the tests use 1 for a charge
		// hit and 4 on a knocked-out boss.
		mBoss.ReceiveDamage(mHero.transform.position, aDamage, 0f, FXManager.EHeroFX.NORMAL_HIT, mHero.m_HeroType);
	}

	/// <summary>Scream and its minions, killed; the jump to the arch, the telegraph and the ground pound; the
	/// charge hit three times down to the knock-out.</summary>
	void RoundToKnockOut()
	{
		Assert.Equal("Scream", State(mBoss));
		Event("ScreamEvent");
		// ScreamEvent summons five minions, all killed here before the boss jumps to the arch.
		Assert.Equal(5, KillAll());
		Event("JumpOutDone");
		Assert.Equal("OnArch", State(mBoss));
		EngineHost.StepSeconds(1.1f);
		Event("ArchOutDone");
		EngineHost.StepSeconds(2.1f);
		// The ground pound trigger is checked after 1.1 s more on the arch and then 2.1 s past
		// ArchOutDone.
		Assert.True(mBoss.GetComponent<Animator>().IsTriggerSet("StartGroundPound"));
		Event("GroundPoundHit");
		EngineHost.StepSeconds(0.8f);
		// Each of three charge hits sends the boss to Hurt and, after HurtDone, back to Charge, on
		// the BOSS_SPIDER layer; after the third it is in KO.
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal("Charge", State(mBoss));
			Assert.Equal(LayerConstants.BOSS_SPIDER, mBoss.gameObject.layer);
			Hit(1);
			Assert.Equal("Hurt", State(mBoss));
			Event("HurtDone");
		}
		Assert.Equal("KO", State(mBoss));
	}

	[Fact]
	public void BossFightGoesThroughThreeKnockOutsToDeathAndTheHeroWalksOut()
	{
		for (int lRound = 0; lRound < 3; lRound++)
		{
			RoundToKnockOut();
			Assert.Equal(1, mHero.HP);
			// Four damage on the knocked-out boss takes 20 of its 60 HP: 60 to 40, 40 to 20, 20 to
			// 0, which is the 40/60, 20/60, 0 seen in mHpRatios. After the third round the boss is
			// Dead, so it gets no KOOutDone.
			Hit(4);
			if (lRound < 2)
			{
				Event("KOOutDone");
			}
		}
		Assert.Equal("Dead", State(mBoss));
		Assert.Equal(new[] { 40f / 60f, 20f / 60f, 0f }, mHpRatios);
		// Clearing the flag in memory and reloading the profile from file shows the kill was
		// saved, not only set.
		PlayerProfileManager.Instance.GetBossKillInfo(mHero.m_HeroType).mHasKilledLordSpider = false;
		ProfileManager.InstanceQuick.LoadDataFromFile("PlayerProfile");
		Assert.True(PlayerProfileManager.Instance.GetBossKillInfo(mHero.m_HeroType).mHasKilledLordSpider);

		// OnDeathDone starts the end sequence; 5 s later the hero is within 1 unit of the second
		// end point (10, 0, 10) and the result screen is up.
		Event("OnDeathDone");
		EngineHost.StepSeconds(5f);
		Assert.True(Vector3.Distance(mHero.transform.position, new Vector3(10f, 0f, 10f)) <= 1f);
		Assert.True(ScreenManager.Instance.ContainsScreen(GameEnums.SCREEN.RESULT_SCREEN.ToRData()));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Takes the boss from JumpOut onto the arch and through four ground pounds, each a 2.1 s wait,
	/// the hit and 1.6 s after; where it ends depends on whether minions are alive.
	/// </summary>
	void PoundUntilIdle()
	{
		Event("JumpOutDone");
		EngineHost.StepSeconds(1.1f);
		Event("ArchOutDone");
		for (int i = 0; i < 4; i++)
		{
			EngineHost.StepSeconds(2.1f);
			Event("GroundPoundHit");
			EngineHost.StepSeconds(1.6f);
		}
	}

	[Fact]
	public void BossSummonsUpToTwelveHidesAtTheCapAndRunsOffWhenHitWithMinionsAlive()
	{
		// Three screams would bring 15 spiders, but only 12 are in play, so summons stop at the
		// cap of 12.
		for (int i = 0; i < 3; i++)
		{
			Event("ScreamEvent");
		}
		Assert.Equal(12, EnemyManager.EnemyCount());
		PoundUntilIdle();
		// With minions still alive, the pounds end in JumpOut rather than a charge.
		Assert.Equal("JumpOut", State(mBoss));

		KillAll();
		Event("ScreamEvent");
		PoundUntilIdle();
		Assert.Equal("Charge", State(mBoss));
		// A hit while minions live sends the boss off to JumpOut without using one of its three
		// hits to go down.
		Hit(1);
		Event("HurtDone");
		Assert.Equal("JumpOut", State(mBoss));
		Assert.Equal(3, (int)Field(mBoss, "mHitsLeftToGoDown"));
		Assert.Empty(EngineHost.Errors);
	}
}
