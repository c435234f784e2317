/*
 * Turns serialized lists of effect entries into lookup tables from an effect to its RData.
 * OnEnable fills a spider table keyed by enum and one hero table keyed by text, and the getters
 * then index them directly, throwing on a missing key.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;

[System.Serializable]
public class HeroFXData
{
	public RData m_RData;
	public FXManager.EHeroFX m_HeroFX;
	public int m_PreloadCount = 2;
}

[System.Serializable]
public class SpiderFXData
{
	public RData m_RData;
	public FXManager.ESpiderFX m_SpiderFX;
	public int m_PreloadCount = 5;
}

public class FXEnumToRDataMapper : ScriptableObject
{
	public List<SpiderFXData> m_SpiderFXData;
	public List<HeroFXData> m_FireFXData;
	public List<HeroFXData> m_WaterFXData;
	public List<HeroFXData> m_IceFXData;
	public List<HeroFXData> m_StoneFXData;
	public List<HeroFXData> m_EarthFXData;
	public List<HeroFXData> m_JungleFXData;

	public Dictionary<FXManager.ESpiderFX, RData> m_SpiderDictionary = new Dictionary<FXManager.ESpiderFX, RData>();
	/// <summary>
	/// Keys are the effect enum name followed directly, with no separator, by the hero enum name,
	/// as built in OnEnable.
	/// </summary>
	public Dictionary<string, RData> m_HeroDictionary = new Dictionary<string, RData>();

	public RData GetSpiderFXRData(FXManager.ESpiderFX aEnum)
	{
		return m_SpiderDictionary[aEnum];

	}
	public RData GetHeroFXRData(FXManager.EHeroFX aEnum, GameEnums.HEROES aWantedHero)
	{
		// Builds the same key as OnEnable, then deletes every _SPECIAL in it, so a special effect
		// reads the entry stored under its plain name.
		string fxName = aEnum.ToString() + aWantedHero.ToString();
		fxName = fxName.Replace("_SPECIAL", string.Empty);

		return m_HeroDictionary[fxName];
	}

	void OnEnable()
	{
		// Dictionary.Add throws on a repeated key, so each spider effect may appear only once in
		// its list.
		for(int i = 0;i < m_SpiderFXData.Count; i++){
			m_SpiderDictionary.Add( m_SpiderFXData[i].m_SpiderFX, m_SpiderFXData[i].m_RData);
		}

		for(int i = 0;i < m_FireFXData.Count; i++){
			// Each list is tied to one hero by its position in this method, not by data in the
			// entry; the Fire list always keys under TAHU_FIRE.
			m_HeroDictionary.Add( m_FireFXData[i].m_HeroFX.ToString() + GameEnums.HEROES.TAHU_FIRE.ToString(), m_FireFXData[i].m_RData);
		}

		for(int i = 0;i < m_WaterFXData.Count; i++){
			m_HeroDictionary.Add( m_WaterFXData[i].m_HeroFX.ToString() + GameEnums.HEROES.GALI_WATER.ToString(), m_WaterFXData[i].m_RData);
		}

		for(int i = 0;i < m_IceFXData.Count; i++){
			m_HeroDictionary.Add( m_IceFXData[i].m_HeroFX.ToString() + GameEnums.HEROES.KOPAKA_ICE.ToString(), m_IceFXData[i].m_RData);
		}

		for(int i = 0;i < m_StoneFXData.Count; i++){
			m_HeroDictionary.Add( m_StoneFXData[i].m_HeroFX.ToString() + GameEnums.HEROES.POHATU_STONE.ToString(), m_StoneFXData[i].m_RData);
		}

		for(int i = 0;i < m_EarthFXData.Count; i++){
			m_HeroDictionary.Add( m_EarthFXData[i].m_HeroFX.ToString() + GameEnums.HEROES.ONUA_EARTH.ToString(), m_EarthFXData[i].m_RData);
		}

		for(int i = 0;i < m_JungleFXData.Count; i++){
			m_HeroDictionary.Add( m_JungleFXData[i].m_HeroFX.ToString() + GameEnums.HEROES.LEWA_JUNGLE.ToString(), m_JungleFXData[i].m_RData);
		}


	}

}
