/*
 * Runs the 3D hero selection scene. On start it opens the background and the UI screen named in
 * ApplicationManager, registers the main camera on the Gameplay layer and destroys the
 * customization UI parts. On each hero change it activates that hero's object, reapplies its
 * customization and tweens the main camera's x to -60 × slot. Moves between slot 0 and slot 5 get
 * special handling. m_IsInTransition stays true during a tween, and HeroSelector2 reads it to
 * refuse opening the description.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using FrimaEngine;

public class HeroSelectorLevel : MonoBehaviour
{
    /// <summary>
    /// Length in seconds of a normal slot-to-slot tween. Each leg of a wrap-around move takes half
    /// of it.
    /// </summary>
    float TWEEN_TIME = 0.4f;
    /// <summary>
    /// Length of the running tween. It is 0 when the destination did not change, so TweenRotation
    /// jumps straight to the end.
    /// </summary>
    float mTotalTweenTime = 0;
    float mTweenTimeDone = 0;
    /// <summary>
    /// Last requested camera x. The wrap-around checks also use it.
    /// </summary>
    float m_FinalRotationDestination = 0;

    public List<GameObject> mAllCustoUIParts;
    public List<GameObject> mAllCustoHeroParts;
    /// <summary>
    /// Indexed by the integer value of the profile's current hero, so every such value must fall
    /// within the list.
    /// </summary>
    public List<GameObject> mAllHeroes;
    /// <summary>
    /// Indexed the same way as mAllHeroes.
    /// </summary>
    public List<float> mAllHeroesTimePause;

    public float m_RotateValue = 5.0f;
    public bool m_IsInTransition = false;


    // Use this for initialization
    void Start()
    {
        Messenger.AddListener(EventConstants.HERO_SELECTOR_HERO_CHANGED, OnHeroChanged);
        Messenger.AddListener(EventConstants.LEVEL_SELECTED, OnLevelSelected);

        ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.HERO_SELECTOR_BACKGROUND.ToRData(), ScreenManager.Instance.GetLayerByName("Background"));

        ScreenManager.Instance.AddCamera(Camera.main.GetComponent<UIScreen>(), ScreenManager.Instance.GetLayerByName("Gameplay"));

        ScreenManager.Instance.ShowScreen(MonoSingleton<ApplicationManager>.Instance.m_UIToShowInHeroSelector, ScreenManager.Instance.GetLayerByName("MainMenu"));
 

        // Every object in mAllCustoUIParts is destroyed at start.
        mAllCustoUIParts.ForEach(part => Destroy(part));

        // Run once directly so the camera and hero match the saved hero without waiting for a
        // broadcast.
        OnHeroChanged();
    }

  
    
    public GameObject GetCurrentHero()
    {
        return mAllHeroes[(int)MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHero()];
    }

    public float GetCurrentHeroTimePause()
    {
        return mAllHeroesTimePause[(int)MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHero()];
    }

    void OnDestroy()
    {
        Messenger.RemoveListener(EventConstants.HERO_SELECTOR_HERO_CHANGED, OnHeroChanged);
        Messenger.RemoveListener(EventConstants.LEVEL_SELECTED, OnLevelSelected);
    }
    void OnLevelSelected()
    { 
    }

    void ClearCacheForGO(GameObject aGO)
    {
        // Clears the cache of every ProceduralMaterial used as a shared material in the object's
        // renderers. Other material types are skipped.
        Renderer[] renderList = aGO.GetComponentsInChildren<Renderer>();

        for (int i = 0; i < renderList.Length; i++)
        {
            ProceduralMaterial proceduralMaterial = renderList[i].sharedMaterial as ProceduralMaterial;
            if (proceduralMaterial != null)
            {
                proceduralMaterial.ClearCache();
            }
        }
    }

    void AddMatsToList(GameObject aGO, List<ProceduralMaterial> aList)
    {
        // Appends to the caller's list without clearing it, so a material shared by several
        // renderers is added once per renderer.
        Renderer[] renderList = aGO.GetComponentsInChildren<Renderer>();

        for (int i = 0; i < renderList.Length; i++)
        {
            ProceduralMaterial proceduralMaterial = renderList[i].sharedMaterial as ProceduralMaterial;
            if (proceduralMaterial != null)
            {
                aList.Add(proceduralMaterial);
            }
        }
    }

    int GetCurrentHeroPosition()
    {
        // Both variants share their base hero's slot. Any value not listed goes to slot 0.
        switch(MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHero())
        {
            case GameEnums.HEROES.TAHU_FIRE:
                return 0;
            case GameEnums.HEROES.TAHU_FIRE_SPECIAL:
                return 0;
            case GameEnums.HEROES.KOPAKA_ICE_SPECIAL:
                return 1;
            case GameEnums.HEROES.KOPAKA_ICE:
                return 1;
            case GameEnums.HEROES.ONUA_EARTH:
                return 2;
            case GameEnums.HEROES.ONUA_EARTH_SPECIAL:
                return 2;
            case GameEnums.HEROES.GALI_WATER:
                return 3;
            case GameEnums.HEROES.POHATU_STONE:
                return 4;
            case GameEnums.HEROES.LEWA_JUNGLE:
                return 5;
            default:
                return 0;
        }
    }

    void TweenCameraTo(float aFinalRotationPos, float aTweenTime)
    {
        StartTweenRotation(aFinalRotationPos, aTweenTime);
    }

    void StartTweenRotation(float aRotation, float aTweenTime)
    {
        // Requesting the same destination again gives a duration of 0, which ends the tween in one
        // step.
        mTotalTweenTime = (m_FinalRotationDestination == aRotation) ? 0 : aTweenTime;
        m_FinalRotationDestination = aRotation;
        // Started by name so the wrap-around coroutines can stop it with
        // StopCoroutine("TweenRotation").
        StartCoroutine("TweenRotation");
    }

    private void OnHeroChanged()
    {
        // The hero is activated first because GameObject.Find only returns active objects.
        if (!mAllHeroes[(int)MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHero()].activeSelf)
        {
            mAllHeroes[(int)MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHero()].SetActive(true);
        }

        if (MonoSingleton<PlayerProfileManager>.Instance != null && MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHeroRData() != null)
        {
            GameObject mHero = GameObject.Find(MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHeroRData().name);
            CustomizationHandler mCustomHandler = mHero.GetComponent<CustomizationHandler>();
            if (mCustomHandler)
            {
                mCustomHandler.LoadAndSetCustomization();
            }
        }

        // For example, slot 3 gives 180, so the camera target is x = -180.
        float mRotateValue = 60 * GetCurrentHeroPosition();
        // Stops any running tween or wrap-around sequence, so the new move starts from wherever
        // the camera is now.
        StopAllCoroutines();

        // Moving between slot 0 and slot 5 would cross the whole circle, so the camera tweens one
        // step past the edge, then jumps 360 along x to the same view.
        if (IsExtremeTweenLeft())
        {
            StartCoroutine("StartTweenExtremeLeft");
        }
        else if (IsExtremeTweenRight())
        {
            StartCoroutine("StartTweenExtremeRight");
        }
        else
        {
            TweenCameraTo(-mRotateValue, TWEEN_TIME);
        }
    }

    IEnumerator StartTweenExtremeLeft()
    {
        float halfTweenTime = TWEEN_TIME / 2.0f;
        // From 0 it goes to 60, the same view as -300 (slot 5), jumps there, and ends at -300.
        TweenCameraTo(360 - 300, halfTweenTime);
        // Waits a little longer than the leg, 0.2 × 1.1 = 0.22 s, so the first tween reaches its
        // end before it is stopped.
        yield return new WaitForSeconds(halfTweenTime * 1.1f);
        StopCoroutine("TweenRotation");

        Vector3 pos = Camera.main.transform.localPosition;
        // Jumps to slot 5's position, which shows the same view, before the final short tween.
        pos.x = -300;
        Camera.main.transform.localPosition = pos;

        TweenCameraTo( -300, halfTweenTime);

    }

    IEnumerator StartTweenExtremeRight()
    {
        float halfTweenTime = TWEEN_TIME / 2.0f;
        // From -300 it goes to -360, the same view as 0 (slot 0), jumps there, and ends at 0.
        TweenCameraTo( -360, halfTweenTime);
        yield return new WaitForSeconds(halfTweenTime * 1.1f);
        StopCoroutine("TweenRotation");

        Vector3 pos = Camera.main.transform.localPosition;
        pos.x = 0;
        Camera.main.transform.localPosition = pos;

        TweenCameraTo(0, halfTweenTime);

    }

    private bool IsExtremeTweenRight()
    {
        // True when moving from slot 5 (x = -300) to slot 0.
        return GetCurrentHeroPosition() == 0 && m_FinalRotationDestination == -300;
    }

    private bool IsExtremeTweenLeft()
    {
        // True when moving from slot 0 (x = 0) to slot 5.
        return GetCurrentHeroPosition() == 5 && m_FinalRotationDestination == 0;
    }

    /// <summary>
    /// Lerps the camera from its position at start to the destination, with t = time done / total
    /// time. When the total is 0 the loop is skipped and the camera snaps. When the tween ends,
    /// every hero object except the one at the current hero's index is deactivated.
    /// </summary>
    IEnumerator TweenRotation()
    {
        mTweenTimeDone = 0;
        Vector3 originalPosition = Camera.main.transform.localPosition;
        Vector3 finalPosition = originalPosition;
        finalPosition.x = m_FinalRotationDestination;
        m_IsInTransition = true;

        while (mTweenTimeDone < mTotalTweenTime)
        {
            Camera.main.transform.localPosition = Vector3.Lerp(originalPosition, finalPosition, mTweenTimeDone / mTotalTweenTime);
            mTweenTimeDone += Time.deltaTime;
            yield return null;
        }

        m_IsInTransition = false;
        Camera.main.transform.localPosition = finalPosition;

        for (int i = 0; i < mAllHeroes.Count; i++)
        {
            if ((int)MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHero() != i)
            {
                mAllHeroes[i].SetActive(false);
            }
            else
            {
                mAllHeroes[i].SetActive(true);
            }
        }
    }
}
