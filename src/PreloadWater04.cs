/*
 * Runs the base preload, then pools each inspector-listed object. It finishes when the load
 * callback has fired once per entry, and an empty list finishes immediately. UnLoad runs the base
 * unload and then removes those same prefabs by name.
 */
using FrimaEngine;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PreloadWater04 : PreloaderData
{
    public List<PreloadObject> m_ObjectToPool;
    
    private int nbObjLoaded;

	public override IEnumerator PreLoad ()
    {
        yield return StartCoroutineAdvanced(base.PreLoad());

        nbObjLoaded = 0;
        bool preloadFinished = (m_ObjectToPool.Count == 0);

        System.Action<string> onLoadFinished = (a) =>
        {
            nbObjLoaded++;
            // Recomputed on every callback, so the flag turns true only when the count equals the
            // list size.
            preloadFinished = (m_ObjectToPool.Count == nbObjLoaded);
        };


        for (int i = 0; i < m_ObjectToPool.Count; i++)
        {
            PoolManager.Instance.AddPrefabToPool(m_ObjectToPool[i].m_ObjToPreload, onLoadFinished, m_ObjectToPool[i].m_Amount);
        }

        while (!preloadFinished)
        {
            yield return null;
        }
    }

    public override IEnumerator UnLoad()
    {
        yield return StartCoroutineAdvanced(base.UnLoad());

        for (int i = 0; i < m_ObjectToPool.Count; i++)
        {
            PoolManager.Instance.RemovePrefabFromPool(m_ObjectToPool[i].m_ObjToPreload.name, true);
        }
    }
}
