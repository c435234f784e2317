/*
 * Holds each hero's color list in an asset and returns a hero's list by using the enum's integer
 * value as an index. The lookup list is built on the first call, and its last three entries reuse
 * the Tahu, Kopaka and Onua lists, so its order must follow GameEnums.HEROES.
 */
using UnityEngine;
using System.Collections.Generic;


[ExecuteInEditMode]
public class HeroColorManager : ScriptableObject{

	public List<Color> m_Tahu_Fire;
	public List<Color> m_Kopaka_Ice;
	public List<Color> m_Onua_Earth;
	public List<Color> m_Gali_Water;
	public List<Color> m_Pohatu_Stone;
	public List<Color> m_Lewa_Jungle;

	public List<List<Color>> mAllHeroesColors;


	public List<Color> GetColorListByHero(GameEnums.HEROES aHero){
		if (mAllHeroesColors == null) {
			mAllHeroesColors = new List<List<Color>> {
				m_Tahu_Fire,
				m_Kopaka_Ice,
				m_Onua_Earth,
				m_Gali_Water,
				m_Pohatu_Stone,
				m_Lewa_Jungle,
				m_Tahu_Fire,
				m_Kopaka_Ice,
				m_Onua_Earth
			};
		}
		return mAllHeroesColors [(int)aHero];
	}
}
