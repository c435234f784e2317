/*
 * Holds the game's shared enums and the lookups that turn them into names. SCREEN and HEROES
 * entries carry ERDataAttribute data: a folder, an asset name and a GameObject type. SCREEN
 * entries also carry a layer name through EScreenLayerAttribute, and ELEMENTS entries carry only a
 * name with an empty folder. The static switch methods map CUSTOMIZATION_PART and ELEMENTS values
 * to fixed strings and level counts. Each method has a default case, so any value not listed,
 * including an integer cast to the enum, returns a fallback instead of throwing.
 */
using FrimaEngine;
using FrimaEngine.ScreenManager;
using UnityEngine;

public class GameEnums
{
	/// <summary>
	/// All entries use the "MainMenu" layer except HERO_SELECTOR_BACKGROUND ("Background") and
	/// POP_UP and TERMS_OF_USE ("PopUp"). The order of the two attributes varies and is not
	/// significant in C#.
	/// </summary>
	public enum SCREEN
	{
		[EScreenLayerAttribute("MainMenu")]
		[ERDataAttribute("Screens", "HeroSelector2", typeof(GameObject))]
		HERO_SELECTOR,

		[EScreenLayerAttribute("Background")]
		[ERDataAttribute("Screens", "HeroSelector_BG", typeof(GameObject))]
		HERO_SELECTOR_BACKGROUND,

		[ERDataAttribute("Screens", "Hud", typeof(GameObject))]
		[EScreenLayerAttribute("MainMenu")]
		HUD,

		[ERDataAttribute("Screens", "LoadingCOMIC", typeof(GameObject))]
		[EScreenLayerAttribute("MainMenu")]
		LOADING_COMIC,

		[EScreenLayerAttribute("MainMenu")]
		[ERDataAttribute("Screens", "LoadingGENERIC", typeof(GameObject))]
		LOADING_GENERIC,

		[ERDataAttribute("Screens", "LoadingPREGAME", typeof(GameObject))]
		[EScreenLayerAttribute("MainMenu")]
		LOADING_PREGAME,

		[EScreenLayerAttribute("MainMenu")]
		[ERDataAttribute("Screens", "MapDetailViewEarth", typeof(GameObject))]
		MAP_EARTH,

		[ERDataAttribute("Screens", "MapDetailViewFire", typeof(GameObject))]
		[EScreenLayerAttribute("MainMenu")]
		MAP_FIRE,

		[EScreenLayerAttribute("MainMenu")]
		[ERDataAttribute("Screens", "MapDetailViewIce", typeof(GameObject))]
		MAP_ICE,

		[ERDataAttribute("Screens", "MapDetailViewJungle", typeof(GameObject))]
		[EScreenLayerAttribute("MainMenu")]
		MAP_JUNGLE,

		[ERDataAttribute("Screens", "MapDetailViewStone", typeof(GameObject))]
		[EScreenLayerAttribute("MainMenu")]
		MAP_STONE,

		[EScreenLayerAttribute("MainMenu")]
		[ERDataAttribute("Screens", "MapDetailViewWater", typeof(GameObject))]
		MAP_WATER,

		[EScreenLayerAttribute("MainMenu")]
		[ERDataAttribute("Screens", "MapDetailViewRuinedCity", typeof(GameObject))]
		MAP_RUINED_CITY,

		[EScreenLayerAttribute("MainMenu")]
		[ERDataAttribute("Screens", "MapRegion", typeof(GameObject))]
		MAP_REGION,

		[ERDataAttribute("Screens", "ResultScreen", typeof(GameObject))]
		[EScreenLayerAttribute("MainMenu")]
		RESULT_SCREEN,

		[ERDataAttribute("Screens", "SettingPage", typeof(GameObject))]
		[EScreenLayerAttribute("MainMenu")]
		SETTING,

		[EScreenLayerAttribute("MainMenu")]
		[ERDataAttribute("Screens", "HowToPlay", typeof(GameObject))]
		HOW_TO_PLAY,

		[EScreenLayerAttribute("MainMenu")]
		[ERDataAttribute("Screens", "Tutorial", typeof(GameObject))]
		TUTORIAL,
        
		[ERDataAttribute("Screens", "Customization", typeof(GameObject))]
		[EScreenLayerAttribute("MainMenu")]
		CUSTOMIZATION,
        
        [EScreenLayerAttribute("MainMenu")]
        [ERDataAttribute("Screens", "PauseMenu", typeof(GameObject))]
		PAUSE,
        
		[ERDataAttribute("Screens", "WhiteFade", typeof(GameObject))]
        [EScreenLayerAttribute("MainMenu")]
        WHITE_FADE,
        
        [EScreenLayerAttribute("MainMenu")]
		[ERDataAttribute("Screens", "TitleScreen", typeof(GameObject))]
		TITLE_SCREEN,

		[EScreenLayerAttribute("PopUp")]
        [ERDataAttribute("Screens", "PopUp", typeof(GameObject))]
		POP_UP,


		[EScreenLayerAttribute("PopUp")]
        [ERDataAttribute("Screens", "TermsOfUse", typeof(GameObject))]
		TERMS_OF_USE,
	}

	public enum AUDIO
	{
		MUSIC,
		SON,
	}

	public enum FXIntensity
	{
		NONE,
		NORMAL,
		SIGNATURE_ONE_READY,
		SIGANTURE_TWO_READY,
		DASH_TRAIL
	}

	public enum ATTACK_TYPES
	{
		Normal,
		PowerAttack,
	}

	/// <summary>
	/// An instance field, unlike the other members here, so it can only be read through a GameEnums
	/// instance.
	/// </summary>
	public int MAX_WATER_LEVEL = 4;

	public enum TIME_SCALE_SETTER
	{
		NONE,
		GAMEPLAY,
		TUTORIAL,
		PAUSE_MENU,
		START_LEVEL
	}

    /// <summary>
    /// The three _SPECIAL entries name the same prefab assets as their base heroes;
    /// LegoExtension.Prepend tells them apart by adding an "_Exclusive" suffix.
    /// </summary>
    public enum HEROES
    {
		[ERDataAttribute("Prefabs/Toas", "Tahu", typeof(GameObject))]
        TAHU_FIRE,

		[ERDataAttribute("Prefabs/Toas", "Kopaka", typeof(GameObject))]
        KOPAKA_ICE,

		[ERDataAttribute("Prefabs/Toas", "Onua", typeof(GameObject))]
        ONUA_EARTH,

		[ERDataAttribute("Prefabs/Toas", "Gali", typeof(GameObject))]
        GALI_WATER,

		[ERDataAttribute("Prefabs/Toas", "Pohatu", typeof(GameObject))]
        POHATU_STONE,

		[ERDataAttribute("Prefabs/Toas", "Lewa", typeof(GameObject))]
        LEWA_JUNGLE,

		[ERDataAttribute("Prefabs/Toas", "Tahu", typeof(GameObject))]
        TAHU_FIRE_SPECIAL,

		[ERDataAttribute("Prefabs/Toas", "Kopaka", typeof(GameObject))]
        KOPAKA_ICE_SPECIAL,

		[ERDataAttribute("Prefabs/Toas", "Onua", typeof(GameObject))]
        ONUA_EARTH_SPECIAL,

        /// <summary>
        /// Has no attribute and sits after the nine heroes, so its value is 9, the number of
        /// heroes.
        /// </summary>
        COUNT
    }

    public enum CUSTOMIZATION_PART
    {
        LEFT_UPPER_ARM,
        LEFT_FOREARM,
        LEFT_THIGH,
        LEFT_LEG,
        FOOT,
        RIGHT_UPPER_ARM,
        RIGHT_FOREARM,
        RIGHT_THIGH,
        RIGHT_LEG,
        /// <summary>
        /// Equals 9, the number of parts listed before it.
        /// </summary>
        COUNT
    }

    public static string GetCustomizationPartName(
        CUSTOMIZATION_PART aPartId)
    {
		// The result does not follow the enum order; each part maps to a "High"/"Low" arm or leg
		// name with an _L or _R side suffix.
		switch (aPartId)
		{
			case GameEnums.CUSTOMIZATION_PART.LEFT_FOREARM:
				return "LowArm_L";
			case GameEnums.CUSTOMIZATION_PART.LEFT_LEG:
				return "LowLeg_L";
			case GameEnums.CUSTOMIZATION_PART.LEFT_THIGH:
				return "HighLeg_L";
			case GameEnums.CUSTOMIZATION_PART.LEFT_UPPER_ARM:
				return "HighArm_L";
			case GameEnums.CUSTOMIZATION_PART.RIGHT_FOREARM:
				return "LowArm_R";
			case GameEnums.CUSTOMIZATION_PART.RIGHT_LEG:
				return "LowLeg_R";
			case GameEnums.CUSTOMIZATION_PART.RIGHT_THIGH:
				return "HighLeg_R";
			case GameEnums.CUSTOMIZATION_PART.RIGHT_UPPER_ARM:
				return "HighArm_R";
			case GameEnums.CUSTOMIZATION_PART.FOOT:
				// FOOT is the only part without a side and maps to the right-hand foot name.
				return "Foot_R";

			default:
				// Adding the enum to a string appends its name, so COUNT gives
				// "ERROR_GetCustomizationPartNameCOUNT".
				return "ERROR_GetCustomizationPartName" + aPartId;

        }
	}

	public static string GetHeroNameByElement(
		ELEMENTS aElement)
	{
		// These match the base-hero strings from LegoExtension.Prepend.
		switch (aElement)
		{
		case GameEnums.ELEMENTS.FIRE:
			return "Master_Fire";

		case GameEnums.ELEMENTS.WATER:
			return "Master_Water";
            
		case GameEnums.ELEMENTS.JUNGLE:
			return "Master_Jungle";
            
		case GameEnums.ELEMENTS.ICE:
			return "Master_Ice";
            
		case GameEnums.ELEMENTS.EARTH:
			return "Master_Earth";
            
		case GameEnums.ELEMENTS.STONE:
			return "Master_Stone";

		default:
			// RUINED_CITY has no case of its own and gets the fire hero's name.
			return "Master_Fire";
		}
	}

    public enum TUTORIAL
    {
        BASIC_MOVE,
        BASIC_ATTACK,
        COMBO_STREAK,
        SIGNATURE_MOVE,
        PROTECTOR,
        MASK,
        COUNT
    }

    /// <summary>
    /// Each attribute name matches the string GetLevelName returns for the same element.
    /// </summary>
    public enum ELEMENTS
    {
		[ERDataAttribute("", "Fire",        typeof(GameObject))]
        FIRE,

		[ERDataAttribute("", "Ice",         typeof(GameObject))]
        ICE,

		[ERDataAttribute("", "Earth",       typeof(GameObject))]
        EARTH,

		[ERDataAttribute("", "Water",       typeof(GameObject))]
        WATER,
        
		[ERDataAttribute("", "Stone",       typeof(GameObject))]
        STONE,

		[ERDataAttribute("", "Jungle",      typeof(GameObject))]
        JUNGLE,

		[ERDataAttribute("", "RuinedCity",  typeof(GameObject))]
        RUINED_CITY,
    }

    /// <summary>
    /// Each value is a distinct bit, so several level ids can be OR-ed into one integer without
    /// overlap; bit value 1 is never used. Example: FIRE_01 | FIRE_03 gives 10.
    /// </summary>
    public enum FIRE_LEVEL_ID 
    { 
        FIRE_01 = 2, 
        FIRE_02 = 4,
        FIRE_03 = 8, 
        FIRE_04 = 16, 
        FIRE_ENDLESS = 32
    };

    public enum WATER_LEVEL_ID 
    { 
        WATER_01 = 2, 
        WATER_02 = 4,
        WATER_03 = 8, 
        WATER_04 = 16, 
        WATER_ENDLESS = 32
    };

    public enum JUNGLE_LEVEL_ID 
    { 
        JUNGLE_01 = 2, 
        JUNGLE_02 = 4,
        JUNGLE_03 = 8, 
        JUNGLE_04 = 16, 
        JUNGLE_ENDLESS = 32
    };

    public enum ICE_LEVEL_ID 
    { 
        ICE_01 = 2, 
        ICE_02 = 4, 
        ICE_03 = 8, 
        ICE_04 = 16,
        ICE_ENDLESS = 32
    };

    public enum STONE_LEVEL_ID 
    { 
        STONE_01 = 2, 
        STONE_02 = 4, 
        STONE_03 = 8, 
        STONE_04 = 16,
        STONE_ENDLESS = 32
    };

    public enum EARTH_LEVEL_ID 
    { 
        EARTH_01 = 2, 
        EARTH_02 = 4, 
        EARTH_03 = 8, 
        EARTH_04 = 16,
        EARTH_ENDLESS = 32
    };

    /// <summary>
    /// This region has five numbered levels, so its endless level moves up to 64.
    /// </summary>
    public enum RUINED_CITY_LEVEL_ID
    {
        RUINED_CITY_01  = 2,
        RUINED_CITY_02  = 4,
        RUINED_CITY_03  = 8,
        RUINED_CITY_04  = 16,
        RUINED_CITY_05  = 32,
        RUINED_CITY_ENDLESS  = 64,
    };

    /// <summary>
    /// The number of numbered levels in each *_LEVEL_ID enum, not counting the endless level: 4, or
    /// 5 for RUINED_CITY.
    /// </summary>
    internal static int GetHighestMapLevel(ELEMENTS aElementId)
    {
        switch (aElementId)
        {
            case ELEMENTS.EARTH:
                return 4;

            case ELEMENTS.FIRE:
                return 4;

            case ELEMENTS.ICE:
                return 4;

            case ELEMENTS.JUNGLE:
                return 4;

            case ELEMENTS.RUINED_CITY:
                return 5;

            case ELEMENTS.STONE:
                return 4;

            case ELEMENTS.WATER:
                return 4;

            default:
                // 0 tells callers that the value names no known region.
                return 0;
        }
    }

    public static string GetLevelName(ELEMENTS aRegionElementId)
    {
        switch (aRegionElementId)
        {
            case ELEMENTS.EARTH:
                return "Earth";

            case ELEMENTS.FIRE:
                return "Fire";

            case ELEMENTS.ICE:
                return "Ice";

            case ELEMENTS.JUNGLE:
                return "Jungle";

            case ELEMENTS.STONE:
                return "Stone";

            case ELEMENTS.WATER:
                return "Water";

            case ELEMENTS.RUINED_CITY:
                return "RuinedCity";

            default:
                // Only reached for values outside ELEMENTS, since each of its seven members has a
                // case.
                return "ERROR";
        }
    }
}
