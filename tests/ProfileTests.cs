/*
 * Player profile behaviour is checked across relaunches: state is set, the save file's bytes are
 * read, and a fresh world is booted with those bytes (or altered ones) in its save folder. The
 * areas covered are level unlocks, hero choice, scores, settings, tutorial and boss flags,
 * customization loot and equipment, the daily endless mode, and the map the game returns to.
 * Launch is the single entry point, and it gives back the new profile manager after one frame.
 */
using System.IO;
using System.Linq;
using FrimaEngine;
using UnityEngine;
using Xunit;
using E = GameEnums.ELEMENTS;
using H = GameEnums.HEROES;
using P = GameEnums.CUSTOMIZATION_PART;

public class ProfileTests : GameTest
{
	// In element order: FIRE, ICE, EARTH, WATER, STONE, JUNGLE.
	static readonly H[] s_Heroes = { H.TAHU_FIRE, H.KOPAKA_ICE, H.ONUA_EARTH, H.GALI_WATER, H.POHATU_STONE, H.LEWA_JUNGLE };

	static string SavePath
	{
		// The same path the profile manager itself writes its "PlayerProfile" save to.
		get { return ProfileManager.InstanceQuick.GetFilePath("PlayerProfile"); }
	}

	/// <summary>Boots the managers on a fresh world whose save folder holds aSave (none when null).</summary>
	static PlayerProfileManager Launch(byte[] aSave = null)
	{
		// The world is reset before the file is written, so the save lands in the fresh world's
		// folder; callers read the old bytes first, as the argument is evaluated before the call.
		EngineHost.Reset();
		if (aSave != null)
		{
			File.WriteAllBytes(SavePath, aSave);
		}
		LaunchManagers();
		// One frame lets the managers finish starting and load the save before the profile is
		// used.
		EngineHost.Step();
		return PlayerProfileManager.Instance;
	}

	static void FinishEveryZoneAndBoss(PlayerProfileManager aProfile)
	{
		foreach (H lHero in s_Heroes)
		{
			// Level 4 is unlocked in each hero's element, and a boss kill is tagged for each; the
			// endless test needs both before endless play opens.
			aProfile.UnlockLevel(aProfile.GetHeroElement(lHero), 4);
			aProfile.TagLordSpiderKill(lHero);
		}
	}

	static void AssertDefaults(PlayerProfileManager aProfile)
	{
		// These are the values of a profile with no usable save; both the first launch and a
		// rejected save must show them.
		Assert.False(aProfile.IsLevelUnlocked(E.WATER, 1));
		Assert.Equal(H.TAHU_FIRE, aProfile.GetCurrentHero());
		Assert.Equal(0, aProfile.GetHighScoreData(E.WATER, 2).mBestScore);
		Assert.Equal(0, aProfile.GetAmountOfUnlockedPiece());
		Assert.Equal(1f, aProfile.GetMusicVolume());
		Assert.False(aProfile.IsTutorialPartDone(GameEnums.TUTORIAL.BASIC_MOVE));
		Assert.True(aProfile.ShouldGiveLoot(E.WATER, 2));
		Assert.Equal(new RData("Prefabs/Toas", "Tahu", typeof(GameObject)), aProfile.GetCurrentHeroRData());
	}

	[Fact]
	public void ANewManagerReadsBackTheProgressScoresAndPartsSaved()
	{
		PlayerProfileManager lProfile = Launch();
		AssertDefaults(lProfile);
		lProfile.UnlockLevel(E.WATER, 1);
		lProfile.UnlockLevel(E.WATER, 3);
		lProfile.SetCurrentHero(H.GALI_WATER);
		// The score and combo broadcasts update m_HighScore and m_BestCombo, which are then stored
		// as the high score of water map 2.
		Messenger.Broadcast(EventConstants.SCORE_CHANGED, 1234);
		Messenger.Broadcast(EventConstants.BEST_COMBO_COUNT_CHANGED, 7);
		lProfile.m_CurrentMapElement = E.WATER;
		lProfile.m_CurrentMapId = 2;
		lProfile.SetHighScoreData(new SaveHighScoreData { mBestScore = lProfile.m_HighScore, mBestCombo = lProfile.m_BestCombo });
		lProfile.SetMusicVolume(0.25f);
		lProfile.SetTutorialPartDone(GameEnums.TUTORIAL.PROTECTOR);
		lProfile.TagLordSpiderKill(H.GALI_WATER);
		lProfile.SetGaveLoot(E.WATER, 2);
		// Drawing loot unlocks one locked piece, which is the 1 piece counted after relaunch.
		CustomizationPart lLoot = lProfile.GetRandomLoot();
		lProfile.EquipPart(P.LEFT_LEG, E.STONE);

		lProfile = Launch(File.ReadAllBytes(SavePath));

		Assert.True(lProfile.IsLevelUnlocked(E.WATER, 1) && lProfile.IsLevelUnlocked(E.WATER, 3));
		// Unlocking levels 1 and 3 leaves level 2 locked; unlocks are kept one by one, not as a
		// highest level.
		Assert.False(lProfile.IsLevelUnlocked(E.WATER, 2));
		Assert.Equal(H.GALI_WATER, lProfile.GetCurrentHero());
		Assert.Equal("Protector_Water", lProfile.GetCurrentProtectorRData().name);
		Assert.Equal(1234, lProfile.GetHighScoreData(E.WATER, 2).mBestScore);
		Assert.Equal(7, lProfile.GetHighScoreData(E.WATER, 2).mBestCombo);
		// The stored music volume is pushed back into the audio controller's "MUSIC" category on
		// load.
		Assert.Equal(0.25f, AudioController.GetCategoryVolume("MUSIC"));
		Assert.True(lProfile.IsTutorialPartDone(GameEnums.TUTORIAL.PROTECTOR));
		Assert.True(lProfile.GetBossKillInfo(H.GALI_WATER).mHasKilledLordSpider);
		Assert.False(lProfile.ShouldGiveLoot(E.WATER, 2));
		Assert.Equal(1, lProfile.GetAmountOfUnlockedPiece());
		// s_Heroes is in element order, so the loot's hero element indexes the base hero owning
		// the piece.
		Assert.True(lProfile.GetPartAvailabilityInfo(s_Heroes[(int)lLoot.heroElement], lLoot.partId)[(int)lLoot.partElement].mIsUnlocked);
		Assert.Equal((int)E.STONE, lProfile.GetEquippedPart(E.WATER, P.LEFT_LEG));
		Assert.Empty(EngineHost.Errors);
	}

	[Theory]
	[InlineData("other version")]
	[InlineData("damaged")]
	public void AnUnusableSaveResetsToDefaults(string aKind)
	{
		PlayerProfileManager lProfile = Launch();
		lProfile.UnlockLevel(E.WATER, 1);
		lProfile.SetCurrentHero(H.GALI_WATER);
		lProfile.GetRandomLoot();
		byte[] lSave = File.ReadAllBytes(SavePath);
		if (aKind == "damaged")
		{
			// Cutting the file in half gives a save that cannot be read to the end.
			lSave = lSave.Take(lSave.Length / 2).ToArray();
		}
		else
		{
			lSave[4]++; // the profile's own version follows the file's header int
		}

		AssertDefaults(Launch(lSave));
	}

	[Fact]
	public void LootComesFromTheLockedPartsAndIsFlaggedUntilSeen()
	{
		PlayerProfileManager lProfile = Launch();
		// A special hero shares its base hero's element, so its loot and seen flags are those of
		// TAHU_FIRE.
		lProfile.SetCurrentHero(H.TAHU_FIRE_SPECIAL);
		Assert.True(lProfile.ShouldGiveLoot(E.FIRE, 1));
		Assert.False(lProfile.HasUnseenPartsForHero(H.TAHU_FIRE_SPECIAL));

		CustomizationPart lLoot;
		do
		{
			// Loot may belong to any hero, so pieces are drawn until one for the fire element
			// comes up; each draw unlocks a piece.
			lLoot = lProfile.GetRandomLoot();
		}
		while (lLoot.heroElement != E.FIRE);
		lProfile.SetGaveLoot(E.FIRE, 1);

		Assert.False(lProfile.ShouldGiveLoot(E.FIRE, 1));
		PartAvailabilityInfo lInfo = lProfile.GetPartAvailabilityInfo(H.TAHU_FIRE, lLoot.partId)[(int)lLoot.partElement];
		Assert.True(lInfo.mIsUnlocked && lInfo.mIsUnlockable && !lInfo.mPartSeen);
		Assert.True(lProfile.HasUnseenPartsForHeroSlot(H.TAHU_FIRE_SPECIAL, lLoot.partId));
		lProfile.FlagPartsSeenForHeroSlot(H.TAHU_FIRE_SPECIAL, lLoot.partId);
		// Flagging the slot seen through the special hero clears it for the base hero too.
		Assert.False(lProfile.HasUnseenPartsForHero(H.TAHU_FIRE));

		lProfile.EquipPart(lLoot.partId, lLoot.partElement);
		Assert.Equal((int)lLoot.partElement, lProfile.GetEquippedPart(E.FIRE, lLoot.partId));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void EveryLockablePartIsDrawnOnceAndNeverTheHerosOwn()
	{
		PlayerProfileManager lProfile = Launch();
		// The pool holds 189 lockable pieces.
		Assert.Equal(189, lProfile.GetTotalAmountOfPieceToUnlock());

		CustomizationPart[] lDrawn = Enumerable.Range(0, 189).Select(i => lProfile.GetRandomLoot()).ToArray();

		// Once all pieces are unlocked, the next draw returns null.
		Assert.Null(lProfile.GetRandomLoot());
		Assert.Equal(189, lDrawn.Select(a => (a.heroElement, a.partId, a.partElement)).Distinct().Count());
		// No piece is ever of the hero's own element, and foot pieces are never in the pool.
		Assert.DoesNotContain(lDrawn, a => a.heroElement == a.partElement || a.partId == P.FOOT);
		Assert.Equal(189, lProfile.GetAmountOfUnlockedPiece());
	}

	[Fact]
	public void TheDailyEndlessOpensOnceEverythingIsDoneAndStaysDoneForTheDay()
	{
		PlayerProfileManager lProfile = Launch();
		Assert.False(lProfile.CanPlayEndless());
		Assert.False(lProfile.IsEndlessDailyAvailable());
		FinishEveryZoneAndBoss(lProfile);
		// The daily endless element is read before the relaunch to check that it is kept.
		E lDaily = lProfile.GetElementDailyEndless();
		Assert.True(lProfile.CanPlayEndless());
		Assert.True(lProfile.IsEndlessDailyAvailable());

		lProfile.SetIsEndlessDailyDone();
		lProfile = Launch(File.ReadAllBytes(SavePath));

		// The done flag is saved, so after a relaunch the daily run stays unavailable.
		Assert.False(lProfile.IsEndlessDailyAvailable());
		Assert.Equal(lDaily, lProfile.GetElementDailyEndless());
		Assert.InRange((int)lDaily, 0, 5);
	}

	[Theory]
	[InlineData(E.FIRE, 3, false, true, GameEnums.SCREEN.MAP_FIRE)]
	[InlineData(E.FIRE, 4, true, false, GameEnums.SCREEN.MAP_REGION)]
	[InlineData(E.RUINED_CITY, 1, false, true, GameEnums.SCREEN.MAP_REGION)]
	public void BitsOfProgressUnlockTheMaskTheBossAndTheWayBack(E aMap, int aLevel, bool aBoss, bool aMask, GameEnums.SCREEN aBackTo)
	{
		PlayerProfileManager lProfile = Launch();
		lProfile.SetCurrentHero(H.TAHU_FIRE_SPECIAL);
		// Fire level 2 is unlocked in every case; each data row then adds one more unlock on aMap.
		lProfile.UnlockLevel(E.FIRE, 2);
		lProfile.UnlockLevel(aMap, aLevel);
		lProfile.m_CurrentMapElement = aMap;

		Assert.Equal(aBoss, lProfile.IsBossAvailableWithCurrentHero());
		Assert.Equal(aMask, lProfile.IsGolenMaskUnlocked());
		lProfile.LoadBackProperMap();
		// One frame lets the scene load begin before the loaded level name is checked.
		EngineHost.Step();

		Assert.Equal("HeroSelector", Application.loadedLevelName);
		Assert.Equal(aBackTo.ToRData(), ApplicationManager.Instance.m_UIToShowInHeroSelector);
	}
}
