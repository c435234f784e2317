/*
 * Names the program's events as shared strings, grouped into arena flow, UI buttons, combo and
 * score, health and KO, tutorial steps, boss, level flow, animation callbacks, localization, swipe
 * and loading-overlay signals. The fields are static but neither const nor readonly, so each use
 * reads the current value from the class.
 */
using UnityEngine;

public class EventConstants {
	public static string ARENA_LEVEL_COMPLETE = "ArenaLevelComplete";
	/// <summary>
	/// Refer to this field rather than retyping the text; default string equality is case-sensitive
	/// and this value's casing differs from its field name's.
	/// </summary>
	public static string PLAY_OUT_SEQUENCE = "PLayOutSequence";
	/// <summary>
	/// Field name and value differ here: ARENA_WON holds ArenaOpenGates and ARENA_BEGIN holds
	/// ArenaCloseGates, so a search for the raw text finds the other name.
	/// </summary>
	public static string ARENA_WON = "ArenaOpenGates";
	public static string ARENA_BEGIN = "ArenaCloseGates";
	public static string BOSS_BATTLE_WON = "BossBattleWon";
	public static string ARENA_BOSS_BEGIN = "ArenaBossBegin";
	
	// UI Event
	public static string UI_PAUSE_BTN_CLICK 		= "PauseBtnClick";
	/// <summary>
	/// The UI values, like this one, drop the UI_ prefix and the casing of their field names.
	/// </summary>
	public static string UI_SIGNATURE_BTN_CLICK 	= "SignatureBtnClick";
	public static string UI_PROTECTOR_BTN_CLICK 	= "ProtectorBtnClick";
	
	// game event
	public static string COMBO_COUNT_CHANGED		= "COMBO_COUNT_CHANGED";
	/// <summary>
	/// From here to the end, every value repeats its field name exactly.
	/// </summary>
	public static string BEST_COMBO_COUNT_CHANGED	= "BEST_COMBO_COUNT_CHANGED";
	public static string PROTECTOR_ENERGY_CHANGED	= "PROTECTOR_ENERGY_CHANGED";
	public static string COMBO_CHANGED				= "COMBO_CHANGED";
	public static string SCORE_CHANGED				= "SCORE_CHANGED";
	public static string POWER_UP_PROTECTOR_ANIM_DONE = "POWER_UP_PROTECTOR_ANIM_DONE";
	public static string GOLDEN_MASK_ENERY			=	"GOLDEN_MASK_ENERY";
	
	public static string HP_CHANGED 				= "HP_CHANGED";
	public static string ON_ENTER_KO 				= "ON_ENTER_KO";
	public static string ON_EXIT_KO 				= "ON_EXIT_KO";
	
	public static string TUTO_BASIC_MOVE			= "TUTO_BASIC_MOVE";
	public static string TUTO_BASIC_ATTACK			= "TUTO_BASIC_ATTACK";
	public static string TUTO_COMBO_STREAK			= "TUTO_COMBO_STREAK";
	public static string TUTO_ENNEMY_KILLED			= "TUTO_ENNEMY_KILLED";
	public static string TUTO_SIGNATURE_MOVE		= "TUTO_SIGNATURE_MOVE";
	public static string TUTO_PROTECTOR				= "TUTO_PROTECTOR";
	public static string TUTO_MASK					= "TUTO_MASK";
	
	public static string BOSS_LORD_SKULL_SPIDER_HP_CHANGED = "BOSS_LORD_SKULL_SPIDER_HP_CHANGED";
	public static string BOSS_START = "BOSS_START";
	
	public static string GAME_RESUME				= "GAME_RESUME"; // the game just resume (without pausemenu)
	public static string HERO_SELECTOR_HERO_CHANGED = "HERO_SELECTOR_HERO_CHANGED"; // changé d'élément en cours de partie par condition spéciale
	
	public static string LEVEL_START				= "LEVEL_START"; // donne l'info que le level a vraiment COMMENCER
	public static string LEVEL_SELECTED				= "LEVEL_SELECTED"; // donne l'info que le level a été SELECTIONNÉ (appuyer sur le bouton pour accéder au stage en cours)
	
	public static string MAKE_PLAYER_INVINCIBLE     = "MAKE_PLAYER_INVINCIBLE"; //act updater
	public static string REACTIVATE_ATTACK     		= "REACTIVATE_ATTACK"; //act updater
	public static string HIT 						= "HIT";
	public static string HURT_DONE 					= "HURT_DONE";
	public static string SPECIAL_HIT				= "SPECIAL_HIT";
	public static string SPECIAL_DONE				= "SPECIAL_DONE";
	public static string SPECIAL2IN_DONE			= "SPECIAL2IN_DONE";
	public static string SPECIAL2OUT_DONE			= "SPECIAL2OUT_DONE";
	/// <summary>
	/// SPECIAL_HIT and SPECIAL2IN_HIT are distinct values despite their shared start.
	/// </summary>
	public static string SPECIAL2IN_HIT				= "SPECIAL2IN_HIT";
	
	//Localized manager event
	public static string LOCALIZED_CHANGED = "LOCALIZED_CHANGED";
	
	//KOPEffect
	public static string KILL_COMPASS = "KILL_COMPASS";
	
	
	public static string ON_KO_SPASM = "ON_KO_SPASM";
	
	
	
	public static string SWIPE_LEFT = "SWIPE_LEFT";
	public static string SWIPE_RIGHT = "SWIPE_RIGHT";
	public static string SHOW_IN_LEVEL_LOADING_OVERLAY = "SHOW_IN_LEVEL_LOADING_OVERLAY";
	public static string HIDE_IN_LEVEL_LOADING_OVERLAY = "HIDE_IN_LEVEL_LOADING_OVERLAY";
}
