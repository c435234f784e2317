/*
 * Holds the player's saved profile as a singleton manager: settings, current hero, per-element
 * level progress kept as bit masks, high scores, loot flags, customization parts, tutorial flags,
 * boss kills and the daily endless state. At launch it allocates its tables, registers OnLoad,
 * OnSave and OnReset with ProfileManager under one save name, loads the file or resets it, and
 * then rebuilds the hero prefab references. OnSave and OnLoad stream the saved fields in one fixed
 * order, so the two must always change together. Most setters write to disk at once through
 * SaveAll. The volume setters and the messenger handlers change memory only, until the next save.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FrimaEngine;
using System.IO;
using OptimizedSerialization;

[FrimaManager]
public class PlayerProfileManager : MonoSingleton<PlayerProfileManager>
{
	/// <summary>
	/// Written first in every save. OnLoad stops reading when the stored value differs, and Init
	/// then calls OnReset, so such a save is discarded rather than misread.
	/// </summary>
	const int SAVE_VERSION       = 1010;
	/// <summary>
	/// Key under which the callbacks are registered with ProfileManager, and under which every
	/// load, reset and save of this profile is requested.
	/// </summary>
	const string s_ProfileSaveName = "PlayerProfile";

	/// <summary>
	/// Read from or written to the head of the save. OnReset sets it to SAVE_VERSION, so after any
	/// reset it matches.
	/// </summary>
	private int m_SaveVersionId;
	/// <summary>
	/// Element of the map being played; it is not saved. The high-score overloads without an
	/// element, and IsProtectorUnlocked with its two sibling checks, index by it.
	/// </summary>
	public GameEnums.ELEMENTS m_CurrentMapElement { get; set; }
	/// <summary>
	/// One-based level id within m_CurrentMapElement; it is not saved. Level 1 maps to high-score
	/// column 0.
	/// </summary>
	public int m_CurrentMapId { get; set; }
	
	/// <summary>
	/// Volumes are pushed to AudioManager on load, on reset and in the setters, but reach disk only
	/// with the next SaveAll.
	/// </summary>
	private float m_MusicVolume;
	private float m_SoundVolume;
	/// <summary>
	/// Saved as its int value. SetCurrentHero derives the two prefab references below from it.
	/// </summary>
	private GameEnums.HEROES m_CurrentHero;
	/// <summary>
	/// Each progression field is a bit mask for one element: level n is unlocked when bit n-1 is
	/// set. A value of 5 (binary 101) means levels 1 and 3 are unlocked.
	/// </summary>
	private int m_WaterProgression;
	private int m_FireProgression;
	private int m_EarthProgression;
	private int m_IceProgression;
	private int m_JungleProgression;
	private int m_StoneProgression;
	private int m_RuinedCityProgression;
	/// <summary>
	/// Last value broadcast on the best-combo event. It is kept in memory only and is not written
	/// by OnSave.
	/// </summary>
	public int m_BestCombo;
	/// <summary>
	/// Last value broadcast on the score event, assigned without any comparison. OnSave does not
	/// write it.
	/// </summary>
	public int m_HighScore;
	/// <summary>
	/// Text of the parts CSV loaded in Init. GenerateLockedPartsList parses it on every reset.
	/// </summary>
	public string m_UnlockablePartsCSV;

	/// <summary>
	/// Resource references rebuilt by SetCurrentHero. They are not saved, which is why Init calls
	/// SetCurrentHero after loading.
	/// </summary>
	FrimaEngine.RData mCurrentHeroRData;
	FrimaEngine.RData mCurrentProtectorRData;

	/// <summary>
	/// Best combo and score, indexed by element value and by level id minus one: seven rows by six
	/// columns. Each element is replaced with a fresh object on reset.
	/// </summary>
	private SaveHighScoreData[,] m_HighScoreData = new SaveHighScoreData[7, 6];

	//Customization parts
	private bool[,] m_ShouldGiveLootOnThisLevel;
	/// <summary>
	/// Flat indices (see GetUnlockedCustoIndex) of parts that may still drop as loot. The list is
	/// built by GenerateLockedPartsList on reset or read back from the save, and GetRandomLoot
	/// shrinks it.
	/// </summary>
	private List<int> m_CustomizationPartsLocked;
	/// <summary>
	/// Serves only as a length prefix. WriteLockedCustomization refreshes it from the list, and
	/// ReadLockedCustomization uses it to know how many indices follow.
	/// </summary>
	private int m_LockedCustomizationPartsCount;

	/// <summary>
	/// Fixed total reported by the two piece counters. GetAmountOfUnlockedPiece subtracts the
	/// remaining locked list from it.
	/// </summary>
	private const int TOTAL_NB_PIECE = 189; 

	/// <summary>
	/// One availability record per hero element, slot and part element, flattened into 6 × slot
	/// count × 6 entries.
	/// </summary>
	private PartAvailabilityInfo[] m_CustomizationPartsUnlocked;
	/// <summary>
	/// One kill/token record per hero element, indexed by the element value of the hero.
	/// </summary>
	private BossKillHeroInfo[] m_BossKillHeroInfo;

	/// <summary>
	/// Number of hero elements used for customization, endless rolls and boss records. The loot
	/// table uses one row more, and the high-score table uses seven rows.
	/// </summary>
	private int ELEMENT_COUNT = 6;

	/// <summary>
	/// Equipped part for each hero element and slot, holding the element index of the equipped
	/// part.
	/// </summary>
	private int[,] m_CustomizationParts;

	//Daily endless
	private int m_DateLastEndlessCustomization;
	/// <summary>
	/// Element rolled for today's endless run, from 0 to 5.
	/// </summary>
	private int m_CurrentEndlessElement;
	/// <summary>
	/// Cleared each time a new day's element is rolled, and set by SetIsEndlessDailyDone.
	/// </summary>
	private bool m_IsEndlessDailyDone;

	/// <summary>
	/// One seen flag per TUTORIAL value; all are false after a reset.
	/// </summary>
	private bool[] m_TutorialSeen;

	public int GetTotalAmountOfPieceToUnlock()
	{
		return TOTAL_NB_PIECE;
	}
	/// <summary>
	/// Counts handed-out pieces as the fixed total minus what is still locked: with 20 indices left
	/// the result is 169. The locked list must already be built by a load or reset.
	/// </summary>
	public int GetAmountOfUnlockedPiece()
	{
		return TOTAL_NB_PIECE - m_CustomizationPartsLocked.Count;
	}

	/// <summary>
	/// Sets the bit for aLevel in the element's mask, then saves; level 4 ORs in 1 &lt;&lt; 3 = 8.
	/// An element with no case only triggers the save. Unlocking an already unlocked level changes
	/// nothing but still saves.
	/// </summary>
	public void UnlockLevel(GameEnums.ELEMENTS aElement, int aLevel)
	{
		switch( aElement )
		{
		case GameEnums.ELEMENTS.EARTH:
			m_EarthProgression |= ( 1 << ( aLevel - 1 ) );
			break;
		case GameEnums.ELEMENTS.FIRE:
			m_FireProgression |= ( 1 << ( aLevel - 1 ) );
			break;
		case GameEnums.ELEMENTS.ICE:
			m_IceProgression |= ( 1 << ( aLevel - 1 ) );
			break;
		case GameEnums.ELEMENTS.JUNGLE:
			m_JungleProgression |= ( 1 << ( aLevel - 1 ) );
			break;
		case GameEnums.ELEMENTS.RUINED_CITY:
			m_RuinedCityProgression |= ( 1 << ( aLevel - 1 ) );
			break;
		case GameEnums.ELEMENTS.STONE:
			m_StoneProgression |= ( 1 << ( aLevel - 1 ) );
			break;
		case GameEnums.ELEMENTS.WATER:
			m_WaterProgression |= ( 1 << ( aLevel - 1 ) );
			break;
		}
		SaveAll();
	}

	/// <summary>
	/// Tests the one-based level pos against the mask: pos 3 becomes 1 &lt;&lt; 2 = 4, and the
	/// result is true when that bit is set.
	/// </summary>
	private bool IsBitSet( int aSaveData, int pos )
	{
		pos -=1;
		pos = ( 1 << pos );
		return !( ( aSaveData & pos ) == 0 );
	}

	/// <summary>
	/// A hero's boss counts as available once the highest map level of the hero's element is
	/// unlocked. Special editions share their base hero's element.
	/// </summary>
	public bool IsBossAvailableWithCurrentHero()
	{
		return IsLevelUnlocked( GetHeroElement(m_CurrentHero) , GameEnums.GetHighestMapLevel(GetHeroElement(m_CurrentHero)) );
	}

	public bool IsBossAvailable(GameEnums.HEROES aHero)
	{
		return IsLevelUnlocked( GetHeroElement(aHero) , GameEnums.GetHighestMapLevel(GetHeroElement(aHero)) );
	}

	/// <summary>
	/// Reads the level's bit from the element's mask. Elements without a mask return false.
	/// </summary>
	public bool IsLevelUnlocked( GameEnums.ELEMENTS aElement , int aLevel )
	{
		switch( aElement )
		{
		case GameEnums.ELEMENTS.EARTH:
			return IsBitSet( m_EarthProgression , aLevel );
		case GameEnums.ELEMENTS.FIRE:
			return IsBitSet( m_FireProgression , aLevel );
		case GameEnums.ELEMENTS.ICE:
			return IsBitSet( m_IceProgression , aLevel );
		case GameEnums.ELEMENTS.JUNGLE:
			return IsBitSet( m_JungleProgression , aLevel );
		case GameEnums.ELEMENTS.RUINED_CITY:
			return IsBitSet( m_RuinedCityProgression , aLevel );
		case GameEnums.ELEMENTS.STONE:
			return IsBitSet( m_StoneProgression , aLevel );
		case GameEnums.ELEMENTS.WATER:
			return IsBitSet( m_WaterProgression , aLevel );
		default:
			return false;
		}
	}

	/// <summary>
	/// Special editions share the map of their base hero. Any hero without a case falls back to the
	/// tutorial screen.
	/// </summary>
	public GameEnums.SCREEN GetMapFromCurrentHero()
	{
		switch( m_CurrentHero )
		{
		case GameEnums.HEROES.GALI_WATER:
			return GameEnums.SCREEN.MAP_WATER;
		case GameEnums.HEROES.KOPAKA_ICE:
			return GameEnums.SCREEN.MAP_ICE;
		case GameEnums.HEROES.KOPAKA_ICE_SPECIAL:
			return GameEnums.SCREEN.MAP_ICE;
		case GameEnums.HEROES.LEWA_JUNGLE:
			return GameEnums.SCREEN.MAP_JUNGLE;
		case GameEnums.HEROES.ONUA_EARTH:
			return GameEnums.SCREEN.MAP_EARTH;
		case GameEnums.HEROES.ONUA_EARTH_SPECIAL:
			return GameEnums.SCREEN.MAP_EARTH;
		case GameEnums.HEROES.POHATU_STONE:
			return GameEnums.SCREEN.MAP_STONE;
		case GameEnums.HEROES.TAHU_FIRE:
			return GameEnums.SCREEN.MAP_FIRE;
		case GameEnums.HEROES.TAHU_FIRE_SPECIAL:
			return GameEnums.SCREEN.MAP_FIRE;
		}
		return GameEnums.SCREEN.TUTORIAL;
	}

	/// <summary>
	/// Same test as IsBossAvailableWithCurrentHero, reached through the singleton instance.
	/// LoadBackProperMap uses it to pick the screen to return to.
	/// </summary>
	public bool IsMyLevel4Complete()
	{
		GameEnums.HEROES lHero = PlayerProfileManager.Instance.GetCurrentHero();
		GameEnums.ELEMENTS lElement = PlayerProfileManager.Instance.GetHeroElement( lHero );

		return PlayerProfileManager.Instance.IsLevelUnlocked( lElement , GameEnums.GetHighestMapLevel( lElement ) );
	}

	/// <summary>
	/// Applies the volume to the music category at once. The value reaches disk only on the next
	/// SaveAll.
	/// </summary>
	public void SetMusicVolume( float aVolume )
	{
		AudioManager.Instance.SetVolumeCategory( GameEnums.AUDIO.MUSIC.ToString(), aVolume );
		m_MusicVolume = aVolume;
	}

	public void SetSoundVolume( float aVolume )
	{
		AudioManager.Instance.SetVolumeCategory( GameEnums.AUDIO.SON.ToString(), aVolume );
		m_SoundVolume = aVolume;
	}

	/// <summary>
	/// True once the bit for the element's highest map level is set.
	/// </summary>
	public bool IsLastLevelUnlocked( GameEnums.ELEMENTS aElement )
	{
		return IsLevelUnlocked( aElement , GameEnums.GetHighestMapLevel(aElement) );
	}

	
	public bool IsLastLevelUnlocked( GameEnums.HEROES aHero )
	{
		return IsLevelUnlocked( GetHeroElement(aHero) , GameEnums.GetHighestMapLevel(GetHeroElement(aHero)) );
	}

	public float GetMusicVolume()
	{
		return m_MusicVolume;
	}

	public float GetSoundVolume()
	{
		return m_SoundVolume;
	}

	/// <summary>
	/// Launch hook. If the manager launcher is already initialized, setup runs now; otherwise it
	/// waits for the launch event, so setup runs once either way.
	/// </summary>
	void Start()
	{
		if( ManagerLauncher.Instance.IsInit )
		{
			ManagerLauncher_OnManagersLaunched();
		}
		else
		{
			ManagerLauncher.OnManagersLaunched += ManagerLauncher_OnManagersLaunched;
		}
	}

	protected override void Init()
	{
		// The launcher creates this manager on a new object: the parts CSV ships in Resources.
		m_UnlockablePartsCSV = ((TextAsset)Resources.Load("UnlockableParts", typeof(TextAsset))).text;
	}

	/// <summary>
	/// Full setup: hooks the two messenger events, allocates the tables the read helpers write
	/// into, then registers with ProfileManager and loads. The arrays must therefore exist before
	/// LoadDataFromFile runs.
	/// </summary>
	void ManagerLauncher_OnManagersLaunched()
	{
		// Unsubscribing first keeps the handler from running again. In C#, removing a handler that
		// was never added does nothing.
		ManagerLauncher.OnManagersLaunched -= ManagerLauncher_OnManagersLaunched;

		Messenger.AddListener<int>( EventConstants.BEST_COMBO_COUNT_CHANGED , OnBestComboCountChanged);

		Messenger.AddListener<int>( EventConstants.SCORE_CHANGED , OnScoreChanged);

		// Every high-score element is created before loading, because ReadHighScore writes into
		// the elements' fields by ref.
		for ( int l_i = 0 ; l_i < 7 ; l_i++ )
		{
			for ( int l_j = 0 ; l_j < 6 ; l_j++ )
			{
				m_HighScoreData[l_i,l_j] = new SaveHighScoreData();
			}
		}

		// Seven element rows by five levels, one row more than ELEMENT_COUNT.
		m_ShouldGiveLootOnThisLevel = new bool[ELEMENT_COUNT+1,5];
		m_CustomizationParts = new int[ELEMENT_COUNT,(int)GameEnums.CUSTOMIZATION_PART.COUNT];
		
		// The record count equals hero elements × slots × part elements, which matches the range
		// of GetUnlockedCustoIndex.
		int lNbBitTotalToToggle = ELEMENT_COUNT * (int)GameEnums.CUSTOMIZATION_PART.COUNT * ELEMENT_COUNT;
		m_CustomizationPartsUnlocked = new PartAvailabilityInfo[lNbBitTotalToToggle];
		
		for( int l_j = 0 ; l_j < lNbBitTotalToToggle ; l_j++ )
		{
			m_CustomizationPartsUnlocked[l_j] = new PartAvailabilityInfo();
		}

		m_TutorialSeen = new bool[(int)GameEnums.TUTORIAL.COUNT];
		m_BossKillHeroInfo = new BossKillHeroInfo[ELEMENT_COUNT];
		for ( int l_j = 0 ; l_j < ELEMENT_COUNT ; l_j++ )
		{
			m_BossKillHeroInfo[l_j] = new BossKillHeroInfo();
		}

		// The callbacks supply the load, save and reset steps for this profile under
		// s_ProfileSaveName.
		ProfileManager.InstanceQuick.Register( s_ProfileSaveName , OnLoad , OnSave , OnReset , 0 );

		// When nothing could be loaded, the data file is reset instead.
		if( !ProfileManager.InstanceQuick.LoadDataFromFile( s_ProfileSaveName ) )
		{
			ProfileManager.InstanceQuick.ResetDataFile( s_ProfileSaveName );
		}

        // If the stored id differs, OnLoad returns right after reading it, so the id stays unequal
        // here. OnReset then rebuilds the profile defaults and writes them.
        if( m_SaveVersionId != SAVE_VERSION )
		{
			OnReset();
        }

		// Load and reset restore the hero only: its hero and protector prefabs follow from it.
		SetCurrentHero( m_CurrentHero );
	}

	/// <summary>
	/// Removes the two listeners added at launch. It is an ordinary method, not a Unity message, so
	/// the listeners stay registered until something calls it.
	/// </summary>
	public void Destroy()
	{
		Messenger.RemoveListener<int>( EventConstants.BEST_COMBO_COUNT_CHANGED , OnBestComboCountChanged);
		Messenger.RemoveListener<int>( EventConstants.SCORE_CHANGED , OnScoreChanged);
	}

	void OnScoreChanged( int aScore )
	{
		m_HighScore = aScore;
	}
	void OnBestComboCountChanged( int aBestCombo )
	{
		m_BestCombo = aBestCombo;
	}
	void OnComboCountChanged( int aCombo )
	{
	}

	/// <summary>
	/// Reads fields in exactly the order OnSave writes them. A field moved in one method but not
	/// the other shifts every later value.
	/// </summary>
	void OnLoad(BinaryReader aReader, int aVersion )
	{
		OptzSerializer<int>.Read( aReader, ref m_SaveVersionId );
        // On a mismatch only the version id has been read, and every other field keeps its current
        // value. Init sees the mismatch and resets.
        if( m_SaveVersionId != SAVE_VERSION ) {
            Debug.Log("[OnLoad] Not loading as save version mismatch " + m_SaveVersionId.ToString() + " NEED "+ SAVE_VERSION);
            return;
        }

		OptzSerializer<float>.Read( aReader, ref m_MusicVolume );
		OptzSerializer<float>.Read( aReader, ref m_SoundVolume );
		int l_CurrentHero = 0;
		OptzSerializer<int>.Read( aReader, ref l_CurrentHero );
		m_CurrentHero = (GameEnums.HEROES)l_CurrentHero;
		OptzSerializer<int>.Read( aReader, ref m_FireProgression );
		OptzSerializer<int>.Read( aReader, ref m_WaterProgression );
		OptzSerializer<int>.Read( aReader, ref m_IceProgression );
		OptzSerializer<int>.Read( aReader, ref m_JungleProgression );
		OptzSerializer<int>.Read( aReader, ref m_StoneProgression );
		OptzSerializer<int>.Read( aReader, ref m_EarthProgression );
		OptzSerializer<int>.Read( aReader, ref m_RuinedCityProgression );
		// The block readers run in the same order as their writers in OnSave: high scores, loot
		// flags, equipped parts, unlock records, tutorials, locked list, then boss records.
		ReadHighScore(aReader);
		ReadShouldGiveLoot( aReader );
		ReadCustomization(aReader);
		ReadUnlockedCustomization(aReader);
		ReadSeenTutorial(aReader);
		ReadLockedCustomization(aReader);
		ReadBossKillInfo( aReader );
		OptzSerializer<int>.Read( aReader, ref m_DateLastEndlessCustomization );
		OptzSerializer<int>.Read( aReader, ref m_CurrentEndlessElement );
		OptzSerializer<bool>.Read( aReader, ref m_IsEndlessDailyDone );

		//Just in case its the 2nd+ day in a row player plays.
		CheckAndSetDailyEndless();

		// Loaded volumes are only fields until they are pushed to AudioManager here.
		AudioManager.Instance.SetVolumeCategory( GameEnums.AUDIO.MUSIC.ToString() , m_MusicVolume );
		AudioManager.Instance.SetVolumeCategory( GameEnums.AUDIO.SON.ToString() , m_SoundVolume );
	}

	/// <summary>
	/// Decodes a flat availability index into hero element, slot and part element. GetRandomLoot
	/// uses it to describe the dropped part.
	/// </summary>
	private CustomizationPart GetCustomizationPart(int aIdx)
	{
		int i = 0;
		int j = 0;
		int k = 0;
		GetIJKFromCustoIndex(aIdx , out i , out j , out k );
		return new CustomizationPart((GameEnums.ELEMENTS)i,(GameEnums.CUSTOMIZATION_PART)j,(GameEnums.ELEMENTS)k);
	}

	/// <summary>
	/// Reads 7 × 6 pairs row by row, combo before score.
	/// </summary>
	private void ReadHighScore(BinaryReader aReader)
	{
		for ( int l_i = 0 ; l_i < 7 ; l_i++ )
		{
			for ( int l_j = 0 ; l_j < 6 ; l_j++ )
			{
				OptzSerializer<int>.Read( aReader, ref m_HighScoreData[l_i,l_j].mBestCombo );
				OptzSerializer<int>.Read( aReader, ref m_HighScoreData[l_i,l_j].mBestScore );
			}
		}
	}

	private void ReadCustomization( BinaryReader aReader)
	{
		for ( int lHeroElement = 0 ; lHeroElement < ELEMENT_COUNT ; ++lHeroElement )
		{
			for ( int lPart = 0 ; lPart < (int)GameEnums.CUSTOMIZATION_PART.COUNT ; ++lPart )
			{
				OptzSerializer<int>.Read( aReader, ref m_CustomizationParts[lHeroElement,lPart] );
			}
		}
	}
	private void ReadShouldGiveLoot( BinaryReader aReader )
	{
		for ( int lElement = 0 ; lElement < ELEMENT_COUNT + 1 ; ++lElement )
		{
			for ( int lLevel = 0 ; lLevel < 5 ; ++lLevel )
			{
				OptzSerializer<bool>.Read( aReader, ref m_ShouldGiveLootOnThisLevel[lElement,lLevel] );
			}
		}
	}
	/// <summary>
	/// Walks hero element, slot and part element in nested loops and reads three flags per record
	/// at its flat index. WriteUnlockedCustomization uses the same walk, so the file follows loop
	/// order, not index order.
	/// </summary>
	private void ReadUnlockedCustomization( BinaryReader aReader )
	{
		int lIdx = 0 ; 
		for ( int lHeroElement = 0 ; lHeroElement < ELEMENT_COUNT ; ++lHeroElement )
		{
			for ( int lSlot = 0 ; lSlot < (int)GameEnums.CUSTOMIZATION_PART.COUNT ; lSlot++ )
			{
				for ( int lPart = 0 ; lPart < ELEMENT_COUNT; lPart++  )
				{
					lIdx = GetUnlockedCustoIndex(lHeroElement,lSlot,lPart);
					OptzSerializer<bool>.Read( aReader, ref m_CustomizationPartsUnlocked[lIdx].mIsUnlocked );
					OptzSerializer<bool>.Read( aReader, ref m_CustomizationPartsUnlocked[lIdx].mIsUnlockable );
					OptzSerializer<bool>.Read( aReader, ref m_CustomizationPartsUnlocked[lIdx].mPartSeen );
				}
			}
		}
	}
	private void ReadSeenTutorial(BinaryReader aReader)
	{
		for ( int l_i = 0 ; l_i < (int)GameEnums.TUTORIAL.COUNT ; l_i++ )
		{
			OptzSerializer<bool>.Read( aReader, ref m_TutorialSeen[l_i] );
		}
	}

	/// <summary>
	/// Reads a count prefix followed by that many indices; a count of 0 leaves an empty list.
	/// </summary>
	private void ReadLockedCustomization( BinaryReader aReader )
	{
		OptzSerializer<int>.Read( aReader, ref m_LockedCustomizationPartsCount );
		// The list is replaced rather than appended to, so entries from before the load are
		// dropped.
		m_CustomizationPartsLocked = new List<int>( m_LockedCustomizationPartsCount );

		int lIdx = 0;
		for ( int lPart = 0 ; lPart < m_LockedCustomizationPartsCount  ; lPart++ )
		{
			OptzSerializer<int>.Read( aReader, ref lIdx );
			m_CustomizationPartsLocked.Add( lIdx );
		}
	}

	private void ReadBossKillInfo( BinaryReader aReader )
	{
		for ( int lHeroElement = 0 ; lHeroElement < ELEMENT_COUNT ; ++lHeroElement )
		{
			OptzSerializer<bool>.Read( aReader, ref m_BossKillHeroInfo[lHeroElement].mHasKilledLordSpider );
			OptzSerializer<bool>.Read( aReader, ref m_BossKillHeroInfo[lHeroElement].mHasSeenLordSpiderToken );
		}
	}

	/// <summary>
	/// Writes m_SaveVersionId as it stands, so a profile is saved under SAVE_VERSION only after a
	/// reset or a matching load.
	/// </summary>
	private void OnSave(BinaryWriter aWriter)
	{
		OptzSerializer<int>.Write( aWriter, m_SaveVersionId );

		OptzSerializer<float>.Write(aWriter, m_MusicVolume);
		OptzSerializer<float>.Write(aWriter, m_SoundVolume);
		OptzSerializer<int>.Write(aWriter, ((int)m_CurrentHero));
		OptzSerializer<int>.Write(aWriter, m_FireProgression);
		OptzSerializer<int>.Write(aWriter, m_WaterProgression);
		OptzSerializer<int>.Write(aWriter, m_IceProgression);
		OptzSerializer<int>.Write(aWriter, m_JungleProgression);
		OptzSerializer<int>.Write(aWriter, m_StoneProgression);
		OptzSerializer<int>.Write(aWriter, m_EarthProgression);
		OptzSerializer<int>.Write(aWriter, m_RuinedCityProgression);

		WriteHighScore(aWriter);
		WriteShouldGiveLoot( aWriter );
		WriteCustomization(aWriter);
		WriteUnlockedCustomization(aWriter);
		WriteSeenTutorial(aWriter);
		WriteLockedCustomization(aWriter);
		WriteBossKillInfo( aWriter );
		OptzSerializer<int>.Write( aWriter, m_DateLastEndlessCustomization );
		OptzSerializer<int>.Write( aWriter, m_CurrentEndlessElement );
		OptzSerializer<bool>.Write( aWriter, m_IsEndlessDailyDone );
	}

	private void WriteHighScore(BinaryWriter aWriter)
	{
		for ( int l_i = 0 ; l_i < 7 ; l_i++ )
		{
			for ( int l_j = 0 ; l_j < 6 ; l_j++ )
			{
				OptzSerializer<int>.Write(aWriter, m_HighScoreData[l_i,l_j].mBestCombo);
				OptzSerializer<int>.Write(aWriter, m_HighScoreData[l_i,l_j].mBestScore);
			}
		}
	}

	private void WriteCustomization( BinaryWriter aWriter)
	{
		for ( int lHeroElement = 0 ; lHeroElement < ELEMENT_COUNT ; ++lHeroElement )
		{
			for ( int lPart = 0 ; lPart < (int)GameEnums.CUSTOMIZATION_PART.COUNT ; ++lPart )
			{
				OptzSerializer<int>.Write( aWriter, m_CustomizationParts[lHeroElement,lPart] );
			}
		}
	}
	private void WriteShouldGiveLoot( BinaryWriter aWriter )
	{
		for ( int lElement = 0 ; lElement < ELEMENT_COUNT + 1 ; ++lElement )
		{
			for ( int lLevel = 0 ; lLevel < 5 ; ++lLevel )
			{
				OptzSerializer<bool>.Write( aWriter, m_ShouldGiveLootOnThisLevel[lElement,lLevel] );
			}
		}
	}
	private void WriteUnlockedCustomization( BinaryWriter aWriter )
	{
		int lIdx = 0;
		for ( int lHeroElement = 0 ; lHeroElement < ELEMENT_COUNT ; ++lHeroElement )
		{
			for ( int lSlot = 0 ; lSlot < (int)GameEnums.CUSTOMIZATION_PART.COUNT ; lSlot++ )
			{
				for ( int lPart = 0 ; lPart < ELEMENT_COUNT; lPart++  )
				{
					lIdx = GetUnlockedCustoIndex(lHeroElement,lSlot,lPart);
					OptzSerializer<bool>.Write( aWriter, m_CustomizationPartsUnlocked[lIdx].mIsUnlocked );
					OptzSerializer<bool>.Write( aWriter, m_CustomizationPartsUnlocked[lIdx].mIsUnlockable );
					OptzSerializer<bool>.Write( aWriter, m_CustomizationPartsUnlocked[lIdx].mPartSeen );
				}
			}
		}
	}
	private void WriteSeenTutorial( BinaryWriter aWriter)
	{
		for ( int l_i = 0 ; l_i < (int)GameEnums.TUTORIAL.COUNT ; l_i++ )
		{
			OptzSerializer<bool>.Write( aWriter, m_TutorialSeen[l_i] );
		}
	}
	private void WriteLockedCustomization( BinaryWriter aWriter )
	{
		// The prefix is refreshed from the list, so the count read back matches the number of
		// indices written.
		m_LockedCustomizationPartsCount = m_CustomizationPartsLocked.Count;
		OptzSerializer<int>.Write( aWriter, m_LockedCustomizationPartsCount );

		for ( int lPart = 0 ; lPart < m_CustomizationPartsLocked.Count ; lPart++ )
		{
			OptzSerializer<int>.Write( aWriter, m_CustomizationPartsLocked[lPart] );
		}
	}

	private void WriteBossKillInfo( BinaryWriter aWriter )
	{
		for ( int lHeroElement = 0 ; lHeroElement < ELEMENT_COUNT ; ++lHeroElement )
		{
			OptzSerializer<bool>.Write( aWriter, m_BossKillHeroInfo[lHeroElement].mHasKilledLordSpider );
			OptzSerializer<bool>.Write( aWriter, m_BossKillHeroInfo[lHeroElement].mHasSeenLordSpiderToken );
		}
	}

	/// <summary>
	/// True when all zones are done, every hero has beaten the boss, at least one part is still
	/// locked, and today's run is not flagged done.
	/// </summary>
	public bool IsEndlessDailyAvailable()
	{
		bool isAllOtherQuestsDone = IsEndlessDailyPossible();
		return isAllOtherQuestsDone && !m_IsEndlessDailyDone;
	}

	private bool IsEndlessDailyPossible()
	{
		return AllZoneAreDone() && IsBossBeatenWithAllHeroes() && LootStillAvailable();
	}

	/// <summary>
	/// Relies on m_CustomizationPartsLocked having been built by a load or a reset.
	/// </summary>
	private bool LootStillAvailable()
	{
		return  m_CustomizationPartsLocked.Count != 0;
	}

	/// <summary>
	/// Saves at once, so a restart on the same day keeps the run marked done.
	/// </summary>
	public void SetIsEndlessDailyDone()
	{
		m_IsEndlessDailyDone = true;
        SaveAll();
	}

	/// <summary>
	/// Rolls a new element first if the day has changed, so once endless is open the caller gets
	/// the current day's value.
	/// </summary>
	public GameEnums.ELEMENTS GetElementDailyEndless()
	{
		CheckAndSetDailyEndless();
		return (GameEnums.ELEMENTS)m_CurrentEndlessElement;
	}

	/// <summary>
	/// Compares today's number with the stored one. On a new day, SetTodayEndlessCustomization may
	/// roll a new element.
	/// </summary>
	private void CheckAndSetDailyEndless()
	{
		// Month and day take two digits each, so 2024-1-15 gives 20240115 and 2024-11-5 gives
		// 20241105; a date an older version saved unpadded (2024115) reads as another day, once.
		string lCurrentDate = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00");
		
		// When the roll below is gated off, the stored date stays old, and this check repeats on
		// each call until the gate opens.
		if( m_DateLastEndlessCustomization != int.Parse(lCurrentDate) )
		{
			SetTodayEndlessCustomization();
		}
	}

	/// <summary>
	/// Stamps today, clears the done flag and rolls an element only once all zones are done and all
	/// bosses are killed. Otherwise it changes nothing.
	/// </summary>
	private void SetTodayEndlessCustomization()
	{
		if( AllZoneAreDone() && IsBossBeatenWithAllHeroes() )
		{
			string lCurrentDate = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00");
			m_DateLastEndlessCustomization = int.Parse(lCurrentDate);
			m_IsEndlessDailyDone = false;
			// Unity's int Range excludes the upper bound, so the roll is 0 to 5.
			m_CurrentEndlessElement = UnityEngine.Random.Range(0,ELEMENT_COUNT);
		}
	}
	/// <summary>
	/// Restores a new profile and saves it. Beyond the defaults, it rebuilds the customization
	/// tables and regenerates the locked loot list from the CSV.
	/// </summary>
	private void OnReset()
	{
		// Stamped here so the next load of this save passes the version check.
		m_SaveVersionId = SAVE_VERSION;
		m_MusicVolume = 1f;
		m_SoundVolume = 1f;
		m_CurrentHero = GameEnums.HEROES.TAHU_FIRE;
		m_FireProgression = 0;
		m_WaterProgression = 0;
		m_IceProgression = 0;
		m_JungleProgression = 0;
		m_StoneProgression = 0;
		m_EarthProgression = 0;
		m_RuinedCityProgression = 0;
		// Runs after the masks are cleared, so the zone check fails and the daily endless fields
		// keep their previous values.
		SetTodayEndlessCustomization();
		for ( int l_i = 0 ; l_i < 7 ; l_i++ )
		{
			for ( int l_j = 0 ; l_j < 6 ; l_j++ )
			{
				m_HighScoreData[l_i,l_j] = new SaveHighScoreData();
			}
		}
		//Customization
		for ( int lHeroElement = 0 ; lHeroElement < ELEMENT_COUNT ; ++lHeroElement )
		{
			for ( int lPart = 0 ; lPart < (int)GameEnums.CUSTOMIZATION_PART.COUNT ; ++lPart )
			{
				// Every slot but 4 starts with the hero's own element equipped: hero element 3
				// gets 3 in each such slot.
				if( lPart != 4 )
				{
					m_CustomizationParts[lHeroElement,lPart] = lHeroElement;
				}
				else
				{
					//Protectors for others
					if( lHeroElement == 2 )
					{
						// Slot 4 starts on element 2 for hero element 2, and on element 0 for
						// every other hero. The unlock records below match these choices.
						m_CustomizationParts[lHeroElement,lPart] = 2;
					}else
					{
						m_CustomizationParts[lHeroElement,lPart] = 0;
					}
				}
			}
		}

		//This is because in zone[0] there are 5 levels but 4 + boss.
		for ( int l_i = 0 ; l_i < ELEMENT_COUNT + 1 ; l_i++ )
		{
			// Every level starts able to give loot. The flag drops per level once SetGaveLoot
			// runs.
			for ( int l_j = 0 ; l_j < 5 ; l_j++ )
			{
				m_ShouldGiveLootOnThisLevel[l_i,l_j] = true;
			}
		}
	
		// The record array is rebuilt fresh, so no flag from an earlier profile survives.
		int lNbBitTotalToToggle = ELEMENT_COUNT * (int)GameEnums.CUSTOMIZATION_PART.COUNT * ELEMENT_COUNT;
		m_CustomizationPartsUnlocked = new PartAvailabilityInfo[lNbBitTotalToToggle];
		for( int l_j = 0 ; l_j < lNbBitTotalToToggle  ; l_j++ )
		{
			m_CustomizationPartsUnlocked[l_j] = new PartAvailabilityInfo();
		}
		
		// For slot 4, only the starting protector record is fully unlocked. For the other slots,
		// the record whose part element equals the hero element is unlocked, unlockable and seen,
		// and the rest are cleared before the CSV marks some of them unlockable.
		for( int lHeroElem = 0 ; lHeroElem < ELEMENT_COUNT  ; lHeroElem++)
		{
			for( int lPartIdx = 0 ; lPartIdx < (int)GameEnums.CUSTOMIZATION_PART.COUNT ; lPartIdx++ )
			{
				//Specific to starting protectors 
				if( lPartIdx == 4 )
				{
					int lIdx = 0;
					if( lHeroElem == 2 )
					{
						lIdx = GetUnlockedCustoIndex(lHeroElem,lPartIdx, 2);
						m_CustomizationPartsUnlocked[lIdx].mIsUnlocked 	  = true;
						m_CustomizationPartsUnlocked[lIdx].mIsUnlockable  = true;
						m_CustomizationPartsUnlocked[lIdx].mPartSeen	  = true;
					}
					else
					{
						lIdx = GetUnlockedCustoIndex(lHeroElem,lPartIdx, 0);
						m_CustomizationPartsUnlocked[lIdx].mIsUnlocked    = true;
						m_CustomizationPartsUnlocked[lIdx].mIsUnlockable  = true;
						m_CustomizationPartsUnlocked[lIdx].mPartSeen	  = true; 
					}
					continue;
				}

				for( int lPart = 0 ; lPart < ELEMENT_COUNT ; lPart++ )
				{
					bool lBelongsToHero = lHeroElem == lPart;
					int lIdx = GetUnlockedCustoIndex(lHeroElem,lPartIdx,lPart);
 					m_CustomizationPartsUnlocked[lIdx].mIsUnlocked = lBelongsToHero;
					m_CustomizationPartsUnlocked[lIdx].mIsUnlockable = lBelongsToHero;
					m_CustomizationPartsUnlocked[lIdx].mPartSeen = lBelongsToHero;

				}
			}
		}
		// Must run after the records are reset, since it only ever sets mIsUnlockable to true and
		// adds indices.
		GenerateLockedPartsList();

		//Cinematiques
		for( int l_j = 0 ; l_j < (int)GameEnums.TUTORIAL.COUNT ; l_j++ )
		{
			m_TutorialSeen[l_j] = false;
		}

		AudioManager.Instance.SetVolumeCategory( GameEnums.AUDIO.MUSIC.ToString() , m_MusicVolume );
		AudioManager.Instance.SetVolumeCategory( GameEnums.AUDIO.SON.ToString() , m_SoundVolume );

		// Boss records are replaced last; until this point they still hold the old profile's
		// values.
		m_BossKillHeroInfo = new BossKillHeroInfo[ELEMENT_COUNT];
		for ( int l_j = 0 ; l_j < ELEMENT_COUNT ; l_j++ )
		{
			m_BossKillHeroInfo[l_j] = new BossKillHeroInfo();
		}

		// Saving here means a reset reaches disk without a separate call.
		SaveAll();
	}

	/// <summary>
	/// Parses the parts CSV in ten-line blocks: a hero name line, eight part lines, and a line that
	/// is skipped. Each part line names a slot and then lists part entries. Every entry whose
	/// element differs from the block's hero is marked unlockable, and its flat index is added to
	/// the locked list.
	/// </summary>
	private void GenerateLockedPartsList()
	{
		m_CustomizationPartsLocked = new List<int>();

		// Where the file uses CRLF and the platform newline is a lone line feed, splitting on
		// Environment.NewLine leaves a trailing carriage return on each line. The '\r' test below
		// skips such a leftover field.
		string[] lHeroesPartsStrings = m_UnlockablePartsCSV.Split( new string[] { System.Environment.NewLine }, StringSplitOptions.None );
		
		GameEnums.HEROES lCurrentHero = GameEnums.HEROES.TAHU_FIRE;

		for( int i = 0 ; i < lHeroesPartsStrings.Length ; ++i )
		{	
			if( lHeroesPartsStrings[i] == string.Empty ){
				continue;
			}
			
			if( ( i % 10 ) == 0 )
			{
				// Only the first ';' field of the header is read as the hero name. Unknown names
				// fall back to the fire hero with a warning.
				lCurrentHero = GetCurrentHeroFromCSV( lHeroesPartsStrings[i].Split( new string[] { ";" }, StringSplitOptions.None )[0] );
			}
			else if( ( i % 10 ) == 9 )
			{
				continue;
			}
			else 
			{
				string[] lpartSlotAndElementStrings = lHeroesPartsStrings[i].Split( new string[] { ";" }, StringSplitOptions.None );
				// The first field names the slot. An unknown name logs a warning and yields FOOT.
				GameEnums.CUSTOMIZATION_PART lPart = GetUnlockablePartTypeFromCSV( lpartSlotAndElementStrings[0] );
				
				for( int j = 1 ; j < lpartSlotAndElementStrings.Length ; ++j )
				{
					// Empty fields and a lone carriage return are ignored. Other fields are part
					// names whose prefix before '_' gives the element.
					if( lpartSlotAndElementStrings[j] != string.Empty && lpartSlotAndElementStrings[j] != "\r" )
					{
						GameEnums.ELEMENTS lElementAppar = GetUnlockablePartElementFromCSV( lpartSlotAndElementStrings[j] );
						// The hero's own element is skipped because OnReset has already unlocked
						// that record.
						if( GetHeroElement(lCurrentHero) != lElementAppar )
						{
							int lIdx = GetUnlockedCustoIndex( (int)GetHeroElement(lCurrentHero),(int)lPart, (int)lElementAppar );
							m_CustomizationPartsUnlocked[lIdx].mIsUnlockable = true;
							// GetRandomLoot draws from the indices in this list.
							m_CustomizationPartsLocked.Add(GetUnlockedCustoIndex((int)GetHeroElement(lCurrentHero),(int)lPart, (int)lElementAppar ));
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Maps the upper-case header names to base heroes, so special editions never come from the
	/// CSV.
	/// </summary>
	private GameEnums.HEROES GetCurrentHeroFromCSV( string aString )
	{
		switch( aString )
		{
		case "TAHU":
			return GameEnums.HEROES.TAHU_FIRE;
		case "KOPAKA":
			return GameEnums.HEROES.KOPAKA_ICE;
		case "ONUA":
			return GameEnums.HEROES.ONUA_EARTH;
		case "GALI":
			return GameEnums.HEROES.GALI_WATER;
		case "LEWA":
			return GameEnums.HEROES.LEWA_JUNGLE;
		case "POHATU":
			return GameEnums.HEROES.POHATU_STONE;
		default:
			Debug.LogWarning("Error in loot generation, hero " + aString + " not handled.");
			return GameEnums.HEROES.TAHU_FIRE;
		}
	}

	/// <summary>
	/// Maps the eight arm, forearm, thigh and leg names to slots. Anything else logs a warning and
	/// returns FOOT.
	/// </summary>
	private GameEnums.CUSTOMIZATION_PART GetUnlockablePartTypeFromCSV( string aString )
	{
		switch( aString )
		{
		case "UpperArm Left":
			return GameEnums.CUSTOMIZATION_PART.LEFT_UPPER_ARM;
		case "UpperArm Right":
			return GameEnums.CUSTOMIZATION_PART.RIGHT_UPPER_ARM;
		case "ForeArm Left":
			return GameEnums.CUSTOMIZATION_PART.LEFT_FOREARM;
		case "ForeArm Right":
			return GameEnums.CUSTOMIZATION_PART.RIGHT_FOREARM;
		case "Thigh Left":
			return GameEnums.CUSTOMIZATION_PART.LEFT_THIGH;
		case "Thigh Right":
			return GameEnums.CUSTOMIZATION_PART.RIGHT_THIGH;
		case "Leg Left":
			return GameEnums.CUSTOMIZATION_PART.LEFT_LEG;
		case "Leg Right":
			return GameEnums.CUSTOMIZATION_PART.RIGHT_LEG;
		default:
			Debug.LogWarning("Could not determine part type for string " + aString);
			return GameEnums.CUSTOMIZATION_PART.FOOT;
		}
	}

	/// <summary>
	/// Uses the lower-case text before the first '_' to find the hero, then returns that hero's
	/// element. An unknown prefix logs a warning and returns the earth element.
	/// </summary>
	private GameEnums.ELEMENTS GetUnlockablePartElementFromCSV( string aString )
	{
		string[] lNameParts = aString.Split( new string[] { "_" }, StringSplitOptions.None );

		switch( lNameParts[0] )
		{
		case "tahu" :
			return GetHeroElement( GameEnums.HEROES.TAHU_FIRE );
		case "gali" :
			return GetHeroElement( GameEnums.HEROES.GALI_WATER );
		case "kopaka" :
			return GetHeroElement( GameEnums.HEROES.KOPAKA_ICE );
		case "lewa" :
			return GetHeroElement( GameEnums.HEROES.LEWA_JUNGLE );
		case "pohatu" :
			return GetHeroElement( GameEnums.HEROES.POHATU_STONE );
		case "onua" :
			return GetHeroElement( GameEnums.HEROES.ONUA_EARTH );
		default:
			Debug.LogWarning("Could not find hero type for string " + lNameParts[0] );
			return GetHeroElement( GameEnums.HEROES.ONUA_EARTH );
		}
	}

	/// <summary>
	/// Builds six new records for the hero's element and slot, ordered by part element, with the
	/// flags copied from the stored ones.
	/// </summary>
	public List<PartAvailabilityInfo> GetPartAvailabilityInfo(GameEnums.HEROES aHero , GameEnums.CUSTOMIZATION_PART aPart)
	{
		List<PartAvailabilityInfo> lPartAvailabilityInfo = new List<PartAvailabilityInfo>();

		for ( int lNbPart = 0 ; lNbPart < ELEMENT_COUNT ; lNbPart++ )
		{
			PartAvailabilityInfo lInfos = new PartAvailabilityInfo();
			int lIdx = GetUnlockedCustoIndex((int)GetHeroElement(aHero),(int)aPart,lNbPart);
			lInfos.mIsUnlocked = m_CustomizationPartsUnlocked[lIdx].mIsUnlocked;
			lInfos.mIsUnlockable = m_CustomizationPartsUnlocked[lIdx].mIsUnlockable;
			lInfos.mPartSeen = m_CustomizationPartsUnlocked[lIdx].mPartSeen;
			lPartAvailabilityInfo.Add(lInfos);
		}

		return lPartAvailabilityInfo;
	}

	/// <summary>
	/// Single save path: every setter that persists goes through this one request to
	/// ProfileManager.
	/// </summary>
	public void SaveAll()
    {
		ProfileManager.InstanceQuick.SaveDataToFile( s_ProfileSaveName );
	}

	private void Update()
	{
	}

	/// <summary>
	/// Sets every mask to 127 (bits 0 to 6, so levels 1 to 7), unlocks each unlockable record,
	/// clears all loot flags, marks every tutorial seen and records a boss kill for each base hero.
	/// The locked loot list is left unchanged.
	/// </summary>
	private void UnlockAll()
	{
		m_WaterProgression = 127;
		m_FireProgression = 127;
		m_EarthProgression = 127;
		m_IceProgression = 127;
		m_JungleProgression = 127;
		m_StoneProgression = 127;
		m_RuinedCityProgression = 127;
		
		for( int lHeroElem = 0 ; lHeroElem < ELEMENT_COUNT  ; lHeroElem++)
		{
			for( int lPartIdx = 0 ; lPartIdx < (int)GameEnums.CUSTOMIZATION_PART.COUNT ; lPartIdx++ )
			{
				for( int lPart = 0 ; lPart < ELEMENT_COUNT ; lPart++ )
				{
					int lIdx = GetUnlockedCustoIndex(lHeroElem,lPartIdx,lPart);

					// Only records that are already unlockable are opened; mPartSeen is left
					// untouched.
					if( m_CustomizationPartsUnlocked[lIdx].mIsUnlockable )
					{
						m_CustomizationPartsUnlocked[lIdx].mIsUnlocked = true;
					}
				}
			}
		}

		for ( int l_i = 0 ; l_i < ELEMENT_COUNT + 1 ; l_i++ )
		{
			for ( int l_j = 0 ; l_j < 5 ; l_j++ )
			{
				m_ShouldGiveLootOnThisLevel[l_i,l_j] = false;
			}
		}

		for( int l_j = 0 ; l_j < (int)GameEnums.TUTORIAL.COUNT; l_j++ )
		{
			m_TutorialSeen[l_j] = true;
		}

		// Each kill call saves on its own when it changes a record, in addition to the final save.
		TagLordSpiderKill( GameEnums.HEROES.GALI_WATER );
		TagLordSpiderKill( GameEnums.HEROES.KOPAKA_ICE );
		TagLordSpiderKill( GameEnums.HEROES.LEWA_JUNGLE );
		TagLordSpiderKill( GameEnums.HEROES.ONUA_EARTH );
		TagLordSpiderKill( GameEnums.HEROES.POHATU_STONE );
		TagLordSpiderKill( GameEnums.HEROES.TAHU_FIRE );

		SaveAll();
	}
	
	/// <summary>
	/// Special editions share their base hero's element. Any other value maps to fire.
	/// </summary>
	public GameEnums.ELEMENTS GetHeroElement( GameEnums.HEROES aHero )
	{
		switch( aHero )
		{
		case GameEnums.HEROES.TAHU_FIRE:
		case GameEnums.HEROES.TAHU_FIRE_SPECIAL:
			return GameEnums.ELEMENTS.FIRE;
		case GameEnums.HEROES.GALI_WATER:
			return GameEnums.ELEMENTS.WATER;
		case GameEnums.HEROES.ONUA_EARTH:
		case GameEnums.HEROES.ONUA_EARTH_SPECIAL:
			return GameEnums.ELEMENTS.EARTH;
		case GameEnums.HEROES.LEWA_JUNGLE:
			return GameEnums.ELEMENTS.JUNGLE;
		case GameEnums.HEROES.KOPAKA_ICE:
		case GameEnums.HEROES.KOPAKA_ICE_SPECIAL:
			return GameEnums.ELEMENTS.ICE;
		case GameEnums.HEROES.POHATU_STONE:
			return GameEnums.ELEMENTS.STONE;
		default:
			return GameEnums.ELEMENTS.FIRE;
		}
	}

	/// <summary>
	/// Stores the hero, picks the hero and protector prefab names from it, builds the resource
	/// references and saves. Special editions use their own hero prefab but the base hero's
	/// protector.
	/// </summary>
	public void SetCurrentHero( GameEnums.HEROES aHero )
	{
		m_CurrentHero = aHero;

		string prefabHeroName;
		string prefabProtectorName = "Protector_";
		switch(m_CurrentHero)
		{
		case GameEnums.HEROES.TAHU_FIRE:
			prefabHeroName = "Tahu";
			prefabProtectorName += "Fire";
			break;
		case GameEnums.HEROES.TAHU_FIRE_SPECIAL:
			prefabHeroName = "Tahu_Exclusive";
			prefabProtectorName += "Fire";
			break;
		case GameEnums.HEROES.GALI_WATER:
			prefabHeroName = "Gali";
			prefabProtectorName += "Water";
			break;
		case GameEnums.HEROES.ONUA_EARTH:
			prefabHeroName = "Onua";
			prefabProtectorName += "Earth";
			break;
		case GameEnums.HEROES.ONUA_EARTH_SPECIAL:
			prefabHeroName = "Onua_Exclusive";
			prefabProtectorName += "Earth";
			break;
		case GameEnums.HEROES.LEWA_JUNGLE:
			prefabHeroName = "Lewa";
			prefabProtectorName += "Jungle";
			break;
		case GameEnums.HEROES.KOPAKA_ICE:
			prefabHeroName = "Kopaka";
			prefabProtectorName += "Ice";
			break;
		case GameEnums.HEROES.KOPAKA_ICE_SPECIAL:
			prefabHeroName = "Kopaka_Exclusive";
			prefabProtectorName += "Ice";
			break;
		case GameEnums.HEROES.POHATU_STONE:
			prefabHeroName = "Pohatu";
			prefabProtectorName += "Stone";
			break;
		// Unmatched heroes use the fire hero and the fire protector.
		default:
			prefabHeroName = "Tahu";
			prefabProtectorName += "Fire";
			break;
		}

		// Hero prefabs are looked up under Prefabs/Toas, protectors directly under Prefabs.
		mCurrentHeroRData = new FrimaEngine.RData("Prefabs/Toas", prefabHeroName, typeof(GameObject));
		mCurrentProtectorRData = new FrimaEngine.RData("Prefabs", prefabProtectorName, typeof(GameObject));

		// Because Init calls this after every load, each launch also writes the profile back to
		// disk.
		SaveAll();
	}
	
	public GameEnums.HEROES GetCurrentHero()
	{
		return m_CurrentHero;
	}

	public FrimaEngine.RData GetCurrentHeroRData()
	{
		return mCurrentHeroRData;
	}

	public FrimaEngine.RData GetCurrentProtectorRData()
	{
		return mCurrentProtectorRData;
	}

	/// <summary>
	/// Uses the current map: the element value picks the row, and m_CurrentMapId 1 picks column 0,
	/// so the id must be 1 to 6.
	/// </summary>
	public SaveHighScoreData GetHighScoreData()
	{
		return m_HighScoreData[(int)m_CurrentMapElement,m_CurrentMapId-1];
	}

	public SaveHighScoreData GetHighScoreData( GameEnums.ELEMENTS aElement , int aLevelId )
	{
		return m_HighScoreData[(int)aElement,aLevelId-1];
	}

	/// <summary>
	/// Copies the two values into the stored record instead of keeping aData, then saves.
	/// </summary>
	public void SetHighScoreData( GameEnums.ELEMENTS aElement , int aLevelId , SaveHighScoreData aData )
	{
		m_HighScoreData[(int)aElement,aLevelId-1].mBestCombo = aData.mBestCombo;
		m_HighScoreData[(int)aElement,aLevelId-1].mBestScore = aData.mBestScore;
		
		SaveAll();
	}

	public void SetHighScoreData( SaveHighScoreData aData )
	{
		m_HighScoreData[(int)m_CurrentMapElement,m_CurrentMapId-1].mBestCombo = aData.mBestCombo;
		m_HighScoreData[(int)m_CurrentMapElement,m_CurrentMapId-1].mBestScore = aData.mBestScore;
		SaveAll();
    }

    /// <summary>
    /// Level 1 of the current map's element decides, and the ruined city always returns true. The
    /// next two checks work the same way with levels 2 and 3.
    /// </summary>
    public bool IsProtectorUnlocked()
    {
        return IsLevelUnlocked( m_CurrentMapElement , 1 ) || m_CurrentMapElement == GameEnums.ELEMENTS.RUINED_CITY;
	}

	public bool IsSM2Unlocked()
	{
		return IsLevelUnlocked( m_CurrentMapElement , 2 ) || m_CurrentMapElement == GameEnums.ELEMENTS.RUINED_CITY;
	}

	public bool IsGolenMaskUnlocked()
	{
		return IsLevelUnlocked( m_CurrentMapElement , 3 ) || m_CurrentMapElement == GameEnums.ELEMENTS.RUINED_CITY;
	}

	/// <summary>
	/// Records the part's element in the current hero's row and saves. No unlock check is made
	/// here.
	/// </summary>
	public void EquipPart( GameEnums.CUSTOMIZATION_PART aPart , GameEnums.ELEMENTS aElement)
	{
		m_CustomizationParts[(int)GetHeroElement(m_CurrentHero),(int)aPart] = (int)aElement;
		SaveAll();
	}

	/// <summary>
	/// Returns the element index of the part equipped in that slot for that hero element.
	/// </summary>
	public int GetEquippedPart( GameEnums.ELEMENTS aHeroElement , GameEnums.CUSTOMIZATION_PART aPart )
	{
		return m_CustomizationParts[(int)aHeroElement,(int)aPart];
	}


	public void UnlockPart( GameEnums.ELEMENTS aHeroElement , GameEnums.CUSTOMIZATION_PART aPart , GameEnums.ELEMENTS aPartElement )
	{
		UnlockPart( GetUnlockedCustoIndex((int)aHeroElement,(int)aPart, (int)aPartElement ));
	}

	/// <summary>
	/// Stops at the first record that is unlocked but not yet seen, skipping slot 4.
	/// </summary>
	public bool HasUnseenPartsForHero( GameEnums.HEROES aHero)
	{
		int lHeroElemIdx = (int)GetHeroElement(aHero);
		for ( int lPartSlot = 0 ; lPartSlot < (int)GameEnums.CUSTOMIZATION_PART.COUNT ; lPartSlot++ )
		{
			//Its permanently on no need to verify
			if( lPartSlot == 4 )
			{
				continue;
			}

			for( int lPart = 0 ; lPart < ELEMENT_COUNT; lPart++ )
			{
				int lIdx = GetUnlockedCustoIndex(lHeroElemIdx,lPartSlot,lPart);
				if( m_CustomizationPartsUnlocked[lIdx].mIsUnlocked && !m_CustomizationPartsUnlocked[lIdx].mPartSeen )
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool HasUnseenPartsForHeroSlot( GameEnums.HEROES aHero , GameEnums.CUSTOMIZATION_PART aPart )
	{
		int lHeroElemIdx = (int)GetHeroElement(aHero);
		int lPartSlot = (int)aPart;
		for ( int lPartElem = 0 ; lPartElem < ELEMENT_COUNT ; lPartElem++ )
		{
			int lIdx = GetUnlockedCustoIndex( lHeroElemIdx,lPartSlot, lPartElem);
			if( m_CustomizationPartsUnlocked[lIdx].mIsUnlocked && !m_CustomizationPartsUnlocked[lIdx].mPartSeen )
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Marks every unlocked record in the slot as seen. It saves whenever any record there is
	/// unlocked, even if all were already seen.
	/// </summary>
	public void FlagPartsSeenForHeroSlot( GameEnums.HEROES aHero , GameEnums.CUSTOMIZATION_PART aPart )
	{
		bool saveIt = false;
		int lHeroElemIdx = (int)GetHeroElement(aHero);
		int lPartSlot = (int)aPart;
		for ( int lPartElem = 0 ; lPartElem < ELEMENT_COUNT ; lPartElem++ )
		{
			int lIdx = GetUnlockedCustoIndex( lHeroElemIdx,lPartSlot, lPartElem);
			if( m_CustomizationPartsUnlocked[lIdx].mIsUnlocked ){
				m_CustomizationPartsUnlocked[lIdx].mPartSeen = true;
				saveIt = true;
			}
		}
		if(saveIt)
		{
			SaveAll();
		}
	}

	/// <summary>
	/// Opens a record only if it is unlockable, and marks it unseen so the unseen-part checks
	/// report it. The save runs either way.
	/// </summary>
	public void UnlockPart( int aIdx )
	{
		if( m_CustomizationPartsUnlocked[aIdx].mIsUnlockable )	
		{
			m_CustomizationPartsUnlocked[aIdx].mIsUnlocked = true;
			m_CustomizationPartsUnlocked[aIdx].mPartSeen = false;
		}
		SaveAll();
	}

	/// <summary>
	/// Sets the flag and saves at once.
	/// </summary>
	public void SetTutorialPartDone( GameEnums.TUTORIAL aTutorialPart )
	{
		m_TutorialSeen[(int)aTutorialPart] = true;
		SaveAll();
	}
	
	public bool IsTutorialPartDone( GameEnums.TUTORIAL aTutorialPart )
	{
		return m_TutorialSeen[(int)aTutorialPart];
	}
	
	/// <summary>
	/// Endless opens after every zone's last level and all six boss kills. Unlike
	/// IsEndlessDailyAvailable, it ignores remaining loot and the done flag.
	/// </summary>
	public bool CanPlayEndless()
	{
		return AllZoneAreDone() && IsBossBeatenWithAllHeroes();
	}

	//this would be the toa tablet
	public bool IsBossBeatenWithAllHeroes()
	{
        // Looks up the six base heroes, which through GetHeroElement cover fire, water, earth,
        // jungle, ice and stone, and requires each one to have killed the boss.
        BossKillHeroInfo lInfoGali = PlayerProfileManager.Instance.GetBossKillInfo(GameEnums.HEROES.GALI_WATER);
        BossKillHeroInfo lInfoKopaka = PlayerProfileManager.Instance.GetBossKillInfo(GameEnums.HEROES.KOPAKA_ICE);
        BossKillHeroInfo lInfoLewa = PlayerProfileManager.Instance.GetBossKillInfo(GameEnums.HEROES.LEWA_JUNGLE);
        BossKillHeroInfo lInfoOnua = PlayerProfileManager.Instance.GetBossKillInfo(GameEnums.HEROES.ONUA_EARTH);
        BossKillHeroInfo lInfoPohatu = PlayerProfileManager.Instance.GetBossKillInfo(GameEnums.HEROES.POHATU_STONE);
        BossKillHeroInfo lInfoTahu = PlayerProfileManager.Instance.GetBossKillInfo(GameEnums.HEROES.TAHU_FIRE);

        return lInfoGali.mHasKilledLordSpider && lInfoKopaka.mHasKilledLordSpider && lInfoLewa.mHasKilledLordSpider && lInfoOnua.mHasKilledLordSpider && lInfoPohatu.mHasKilledLordSpider && lInfoTahu.mHasKilledLordSpider;
    }



	//this would be gold mask
	public bool AllZoneAreDone()
	{
        // Requires the highest map level of earth, fire, ice, jungle, stone and water; the ruined
        // city is not checked.
        return PlayerProfileManager.Instance.IsLevelUnlocked( GameEnums.ELEMENTS.EARTH , GameEnums.GetHighestMapLevel( GameEnums.ELEMENTS.EARTH) ) &&
			PlayerProfileManager.Instance.IsLevelUnlocked( GameEnums.ELEMENTS.FIRE , GameEnums.GetHighestMapLevel( GameEnums.ELEMENTS.FIRE ) ) &&
			PlayerProfileManager.Instance.IsLevelUnlocked( GameEnums.ELEMENTS.ICE , GameEnums.GetHighestMapLevel( GameEnums.ELEMENTS.ICE ) ) &&
			PlayerProfileManager.Instance.IsLevelUnlocked( GameEnums.ELEMENTS.JUNGLE , GameEnums.GetHighestMapLevel( GameEnums.ELEMENTS.JUNGLE ) ) &&
			PlayerProfileManager.Instance.IsLevelUnlocked( GameEnums.ELEMENTS.STONE , GameEnums.GetHighestMapLevel( GameEnums.ELEMENTS.STONE ) ) &&
			PlayerProfileManager.Instance.IsLevelUnlocked( GameEnums.ELEMENTS.WATER , GameEnums.GetHighestMapLevel( GameEnums.ELEMENTS.WATER ) );
    }

    /// <summary>
    /// Returns false for level ids past the element's highest map level. Otherwise it reads the
    /// flag at level id minus one, so level 3 reads column 2.
    /// </summary>
    public bool ShouldGiveLoot( GameEnums.ELEMENTS aElement , int aLevelId )
	{
		bool lAnswer = false;
		if( ( aLevelId - 1 ) < GameEnums.GetHighestMapLevel( aElement ) )
		{
			lAnswer = m_ShouldGiveLootOnThisLevel[(int)aElement,aLevelId-1];
		}
		return lAnswer;
	}
	/// <summary>
	/// Clears the flag and saves only for levels within the same range that ShouldGiveLoot accepts.
	/// </summary>
	public void SetGaveLoot( GameEnums.ELEMENTS aElement , int aLevelId )
	{
		if( ( aLevelId - 1 ) < GameEnums.GetHighestMapLevel( aElement ) )
		{
			m_ShouldGiveLootOnThisLevel[(int)aElement,aLevelId-1] = false;
			
			SaveAll();	
		}
	}

	/// <summary>
	/// Flattens hero element i, slot j and part element k, with i varying fastest: i 2, j 4, k 0
	/// gives 2 + 4 × 6 = 26.
	/// </summary>
	private int GetUnlockedCustoIndex(int i , int j , int k ){
		return i + j * ELEMENT_COUNT + k * ELEMENT_COUNT * (int)GameEnums.CUSTOMIZATION_PART.COUNT;
	}

	/// <summary>
	/// Inverse of GetUnlockedCustoIndex. For 26 with at least five slots, k = 26 / (6 × slots) = 0,
	/// j = 26 / 6 = 4 and i = 26 − 24 = 2.
	/// </summary>
	private void GetIJKFromCustoIndex( int aIdx , out int i , out int j , out int k )
	{
		k = aIdx / ( ELEMENT_COUNT * (int)GameEnums.CUSTOMIZATION_PART.COUNT );
		j = ( aIdx - k*ELEMENT_COUNT * (int)GameEnums.CUSTOMIZATION_PART.COUNT ) /ELEMENT_COUNT ;
		i = aIdx - k*ELEMENT_COUNT * (int)GameEnums.CUSTOMIZATION_PART.COUNT - j*ELEMENT_COUNT;
	}

	/// <summary>
	/// Draws a random index from the locked list, removes it, unlocks it (which saves) and returns
	/// the decoded part. An empty list returns null.
	/// </summary>
	public CustomizationPart GetRandomLoot()
	{
        if( m_CustomizationPartsLocked.Count > 0 )
		{
			int lRandomIdxInList = UnityEngine.Random.Range(0,m_CustomizationPartsLocked.Count);
			int lIdxNotUnlocked = m_CustomizationPartsLocked[lRandomIdxInList];
			// Removing the index before unlocking means this drop cannot be picked again, and the
			// save made by UnlockPart already holds the shorter list.
			m_CustomizationPartsLocked.RemoveAt(lRandomIdxInList);
			UnlockPart(lIdxNotUnlocked);

			return GetCustomizationPart(lIdxNotUnlocked);
		}
		return null;
    }

	/// <summary>
	/// The ruined city and any element without a case show the region map.
	/// </summary>
	public FrimaEngine.RData GetMapScreenFromElement( GameEnums.ELEMENTS aElement )
	{
		switch( aElement )
		{
		case GameEnums.ELEMENTS.EARTH:
			return GameEnums.SCREEN.MAP_EARTH.ToRData();
		case GameEnums.ELEMENTS.FIRE:
			return GameEnums.SCREEN.MAP_FIRE.ToRData();
		case GameEnums.ELEMENTS.ICE:
			return GameEnums.SCREEN.MAP_ICE.ToRData();
		case GameEnums.ELEMENTS.JUNGLE:
			return GameEnums.SCREEN.MAP_JUNGLE.ToRData();
		case GameEnums.ELEMENTS.RUINED_CITY:
			return GameEnums.SCREEN.MAP_REGION.ToRData();
		case GameEnums.ELEMENTS.STONE:
			return GameEnums.SCREEN.MAP_STONE.ToRData();
		case GameEnums.ELEMENTS.WATER:
			return GameEnums.SCREEN.MAP_WATER.ToRData();
		default:
			return GameEnums.SCREEN.MAP_REGION.ToRData();
		}
	}

	/// <summary>
	/// Only the first kill changes anything: it sets the kill flag, clears the token-seen flag so
	/// the token counts as unseen, and saves. Later kills do not save.
	/// </summary>
	public void TagLordSpiderKill( GameEnums.HEROES aHero )
	{
        int l_idxHero = (int)GetHeroElement(aHero);
		if( m_BossKillHeroInfo[l_idxHero].mHasKilledLordSpider == false )
		{
			m_BossKillHeroInfo[l_idxHero].mHasKilledLordSpider = true;
			m_BossKillHeroInfo[l_idxHero].mHasSeenLordSpiderToken = false;
			SaveAll();
		}
	}

	/// <summary>
	/// Indexed by the hero's element, so a special edition reads its base hero's record.
	/// </summary>
	public BossKillHeroInfo GetBossKillInfo( GameEnums.HEROES aHero )
	{
		int l_idxHero = (int)GetHeroElement(aHero);
		return m_BossKillHeroInfo[l_idxHero];
	}

	/// <summary>
	/// Saves only when the flag actually changes.
	/// </summary>
	public void TagLordSpiderTokenSeen( GameEnums.HEROES aHero )
	{
		int l_idxHero = (int)GetHeroElement(aHero);
		if( m_BossKillHeroInfo[l_idxHero].mHasSeenLordSpiderToken == false )
		{
			m_BossKillHeroInfo[l_idxHero].mHasSeenLordSpiderToken = true;
			SaveAll();
		}
	}

	/// <summary>
	/// Once the current hero's last level is unlocked, the hero selector opens on the region map.
	/// Otherwise it opens on the map of m_CurrentMapElement.
	/// </summary>
	public void LoadBackProperMap()
	{
		if( IsMyLevel4Complete() )
		{
            ApplicationManager.Instance.m_UIToShowInHeroSelector = GameEnums.SCREEN.MAP_REGION.ToRData();
            ScreenManager.Instance.ChangeLevel("HeroSelector");
        }
		else
		{
			ApplicationManager.Instance.m_UIToShowInHeroSelector = this.GetMapScreenFromElement(PlayerProfileManager.Instance.m_CurrentMapElement);
			ScreenManager.Instance.ChangeLevel("HeroSelector");
		}
	}

	/// <summary>
	/// True for the three special-edition hero values.
	/// </summary>
	public bool IsCurrentHeroSpecialEdition()
	{
		return m_CurrentHero == GameEnums.HEROES.KOPAKA_ICE_SPECIAL || m_CurrentHero == GameEnums.HEROES.ONUA_EARTH_SPECIAL || m_CurrentHero == GameEnums.HEROES.TAHU_FIRE_SPECIAL;
	}
}
