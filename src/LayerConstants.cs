/*
 * Gives names to Unity layer numbers, which run from 0 to 31; UI is Unity's built-in layer 5.
 */
using UnityEngine;

public class LayerConstants 
{
	public static int UI					= 5;
	public static int PLAYER				= 8;
	public static int ENEMY					= 9;
	public static int IGNORE_PLAYER 		= 10;
	public static int ENEMY_DAMAGE 			= 12;
	public static int IGNORE_ENEMY 			= 13;
	public static int GROUND 				= 14;
	public static int IGNORE_ALL 			= 15;
	public static int SWIPE_SPHERE 			= 16;
	public static int BOSS_SPIDER			= 17;
}
