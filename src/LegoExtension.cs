/*
 * Extension method that turns a hero enum value into its asset name prefix.
 */
using FrimaEngine;
using UnityEngine;

public static class LegoExtension
{
	public static string Prepend(
		this GameEnums.HEROES aHero)
	{
		// Special heroes get the base name plus "_Exclusive"; base names match
		// GameEnums.GetHeroNameByElement.
		switch (aHero)
		{
			case GameEnums.HEROES.TAHU_FIRE:
				return "Master_Fire";

			case GameEnums.HEROES.TAHU_FIRE_SPECIAL:
				return "Master_Fire_Exclusive";

			case GameEnums.HEROES.GALI_WATER:
				return "Master_Water";
                
			case GameEnums.HEROES.LEWA_JUNGLE:
				return "Master_Jungle";
                
			case GameEnums.HEROES.KOPAKA_ICE:
				return "Master_Ice";
                
			case GameEnums.HEROES.KOPAKA_ICE_SPECIAL:
				return "Master_Ice_Exclusive";
                
			case GameEnums.HEROES.ONUA_EARTH:
				return "Master_Earth";
                
			case GameEnums.HEROES.ONUA_EARTH_SPECIAL:
				return "Master_Earth_Exclusive";

			case GameEnums.HEROES.POHATU_STONE:
				return "Master_Stone";

			default:
				// COUNT and any other unlisted value fall back to the fire hero.
				return "Master_Fire";
		}
	}
}
