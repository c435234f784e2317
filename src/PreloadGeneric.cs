/*
 * Fills object pools before a level. It registers spider FX with a positive preload count, the FX
 * list for the current hero's element, the inspector list, and one copy each of the current hero
 * and protector. Every request increments a total, and the shared callback increments a loaded
 * counter. The coroutine ends when the two counters match.
 */
using FrimaEngine;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PreloadGeneric : PreloaderData
{
    public List<PreloadObject> m_ObjectToPool;
    public RData m_FXEnumToRDataMapRef;

    /// <summary>
    /// Read from m_FXEnumToRDataMapRef's target at the start of PreLoad. The reference must point
    /// to an FXEnumToRDataMapper.
    /// </summary>
    private FXEnumToRDataMapper mFXEnumToRDataMap;

    private int nbObjLoaded;
    private int mTotalObjToLoad;

    public override IEnumerator PreLoad()
    {
        // The wait below assumes one callback per AddPrefabToPool request.
        System.Action<string> onLoadFinished = (a) =>
        {
            nbObjLoaded++;
        };

        mFXEnumToRDataMap = m_FXEnumToRDataMapRef.target as FXEnumToRDataMapper;

        foreach (SpiderFXData tSpiderFX in mFXEnumToRDataMap.m_SpiderFXData)
        {
            if (tSpiderFX.m_PreloadCount > 0)
            {
                PoolManager.Instance.AddPrefabToPool(tSpiderFX.m_RData, onLoadFinished, tSpiderFX.m_PreloadCount);
                mTotalObjToLoad++;
            }
        }

        List<HeroFXData> tHeroToPreload = new List<HeroFXData>();
        GameEnums.HEROES enumSelected = PlayerProfileManager.Instance.GetCurrentHero();
        // Special heroes share their base hero's FX list. Any hero not listed falls back to the
        // earth list and logs a warning.
        switch (enumSelected)
        {
            case GameEnums.HEROES.TAHU_FIRE:
            case GameEnums.HEROES.TAHU_FIRE_SPECIAL:
                tHeroToPreload = mFXEnumToRDataMap.m_FireFXData;
                break;
            case GameEnums.HEROES.GALI_WATER:
                tHeroToPreload = mFXEnumToRDataMap.m_WaterFXData;
                break;
            case GameEnums.HEROES.KOPAKA_ICE:
            case GameEnums.HEROES.KOPAKA_ICE_SPECIAL:
                tHeroToPreload = mFXEnumToRDataMap.m_IceFXData;
                break;
            case GameEnums.HEROES.LEWA_JUNGLE:
                tHeroToPreload = mFXEnumToRDataMap.m_JungleFXData;
                break;
            case GameEnums.HEROES.POHATU_STONE:
                tHeroToPreload = mFXEnumToRDataMap.m_StoneFXData;
                break;
            case GameEnums.HEROES.ONUA_EARTH:
            case GameEnums.HEROES.ONUA_EARTH_SPECIAL:
                tHeroToPreload = mFXEnumToRDataMap.m_EarthFXData;
                break;
            default:
                tHeroToPreload = mFXEnumToRDataMap.m_EarthFXData;
                Debug.LogWarning("HERO ELEMENT ENUM NOT HANDLED");
                break;


        }

        foreach (HeroFXData tHeroFX in tHeroToPreload)
        {
            if (tHeroFX.m_PreloadCount > 0)
            {
                PoolManager.Instance.AddPrefabToPool(tHeroFX.m_RData, onLoadFinished, tHeroFX.m_PreloadCount);
                mTotalObjToLoad++;
            }
        }

        for (int i = 0; i < m_ObjectToPool.Count; i++)
        {
            PoolManager.Instance.AddPrefabToPool(m_ObjectToPool[i].m_ObjToPreload, onLoadFinished, m_ObjectToPool[i].m_Amount);
            mTotalObjToLoad++;
        }

        //Preload player selected character
        PoolManager.Instance.AddPrefabToPool(PlayerProfileManager.Instance.GetCurrentHeroRData(), onLoadFinished, 1);
        mTotalObjToLoad++;

        PoolManager.Instance.AddPrefabToPool(PlayerProfileManager.Instance.GetCurrentProtectorRData(), onLoadFinished, 1);
        mTotalObjToLoad++;

        // Comparison starts only after every request has been made, so callbacks arriving before
        // the total is complete do not end the wait early. For example, 2 spider FX, 3 hero FX and
        // 4 list entries give 2 + 3 + 4 + 2 = 11.
        while (mTotalObjToLoad != nbObjLoaded)
        {
            yield return null;
        }
    }

    public override IEnumerator UnLoad()
    {
        yield return StartCoroutineAdvanced(base.UnLoad());

        // Only the inspector-list prefabs are removed here, by name.
        for (int i = 0; i < m_ObjectToPool.Count; i++)
        {
            PoolManager.Instance.RemovePrefabFromPool(m_ObjectToPool[i].m_ObjToPreload.name, true);
        }
    }
}
