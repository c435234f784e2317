using FrimaEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PreloaderData : MonoBehaviour 
{
    public List< RData > m_DataToLoad = new List< RData >();

    /// <summary>
    /// The base versions return the inspector list and finish both coroutines at once. Override
    /// them to do real loading or unloading.
    /// </summary>
    public virtual List< RData > GetRDataToLoad()
    {
        return m_DataToLoad;
    }

    public virtual IEnumerator PreLoad()
    {   
        yield break;
    }

    public virtual IEnumerator UnLoad()
    {
        yield break;
    }

    /// <summary>
    /// Hands a step of a subclass (its base PreLoad or UnLoad) to the coroutine that yields on it,
    /// which runs it nested: the preloader is a prefab the loading screen reads, not a live object.
    /// </summary>
    protected IEnumerator StartCoroutineAdvanced(IEnumerator aRoutine)
    {
        return aRoutine;
    }
}
