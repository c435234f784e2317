/*
 * Runs the loading screen shown before a level. Start picks a comic background from the current
 * map element and id, then pans it with a six-second position tween whose end point comes from a
 * per-element anchor list. When the intro animation finishes, StartLoading loads the assets a
 * preloader prefab lists, in batches, and runs its PreLoad step. It then runs an unload pass,
 * restores the time scale and pads the wait so the load phase lasts about four seconds before
 * EndLoading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class LoadingGeneric : UIScreenLoading
{
	public RData m_KenBurnsMapper;
	public UISprite m_BG;
	public GameObject m_TapToContinue;
	/// <summary>
	/// This is the batch size for concurrent loads; a batch is awaited once its count exceeds the
	/// limit, so up to m_LoadFrameLimit + 1 loads run together.
	/// </summary>
	public int m_LoadFrameLimit = 50;
	/// <summary>
	/// This is the target length of the load phase; StartLoading waits out whatever part of it the
	/// loading did not use.
	/// </summary>
	private float m_TotalTimeLoading = 4.0f;

	void Start()
	{
		// The literal "0" pads only single-digit map ids, e.g. id 3 gives "...03_Atlas".
		string atlasName = "Loading_Comic_" + GameEnums.GetLevelName(PlayerProfileManager.Instance.m_CurrentMapElement) + "0" + PlayerProfileManager.Instance.m_CurrentMapId + "_Atlas";
		string spriteName = "Loading_Comic_" + GameEnums.GetLevelName(PlayerProfileManager.Instance.m_CurrentMapElement) + "0" + PlayerProfileManager.Instance.m_CurrentMapId + "_UI";
		// Ids past the element's highest level use the endless art; the ruined-city check below
		// runs afterwards and overrides either choice.
		if(PlayerProfileManager.Instance.m_CurrentMapId > GameEnums.GetHighestMapLevel(PlayerProfileManager.Instance.m_CurrentMapElement))
		{
			atlasName = GetEndlessBackgroundAtlasName();
			spriteName = GetEndlessBackgroundSpriteName();
		}
		if(PlayerProfileManager.Instance.m_CurrentMapElement == GameEnums.ELEMENTS.RUINED_CITY)
		{
			atlasName = "Loading_Comic_RuinedCity01_Atlas";
			spriteName = "Loading_Comic_RuinedCity01_UI";
		}
		
		m_BG.ChangeAtlas(atlasName);
		m_BG.spriteName = spriteName;
		m_BG.SetDirty();
		m_BG.gameObject.SetActive(true);
		
		m_BG.gameObject.AddComponent<TweenPosition>();
		TweenPosition tween = m_BG.gameObject.GetComponent<TweenPosition>();
		tween.duration = 6.0f;
		tween.from = Vector3.zero;
		//Logic of Ken Burns effect
		KenBurnsMapper.TARGET_ANCHOR anchor = (m_KenBurnsMapper.target as KenBurnsMapper).GetListByElement(PlayerProfileManager.Instance.m_CurrentMapElement)[PlayerProfileManager.Instance.m_CurrentMapId - 1];
		// The anchor list is indexed with map id minus 1, so level 1 reads entry 0.
		tween.to = GetToFromDirection(anchor);
		tween.PlayForward();
	}

	/// <summary>
	/// Each anchor maps to an offset of 350 on x and 200 on y, with signs opposite the anchor's
	/// side; TOP_LEFT, for example, ends at (350, -200). Values outside the nine cases give no
	/// movement.
	/// </summary>
	Vector3 GetToFromDirection(KenBurnsMapper.TARGET_ANCHOR aDirection)
	{
		switch (aDirection)
		{
		case KenBurnsMapper.TARGET_ANCHOR.TOP_LEFT:
		{
			return new Vector3(350, -200, 0);
		}
		case KenBurnsMapper.TARGET_ANCHOR.TOP_CENTER:
		{
			return new Vector3(0, -200, 0);
		}
		case KenBurnsMapper.TARGET_ANCHOR.TOP_RIGHT:
		{
			return new Vector3(-350, -200, 0);
		}
		case KenBurnsMapper.TARGET_ANCHOR.MIDDLE_LEFT:
		{
			return new Vector3(350, 0, 0);
		}
		case KenBurnsMapper.TARGET_ANCHOR.MIDDLE_CENTER:
		{
			return new Vector3(0, 0, 0);
		}
		case KenBurnsMapper.TARGET_ANCHOR.MIDDLE_RIGHT:
		{
			return new Vector3(-350, 0, 0);
		}
		case KenBurnsMapper.TARGET_ANCHOR.BOTTOM_LEFT:
		{
			return new Vector3(350, 200, 0);
		}
		case KenBurnsMapper.TARGET_ANCHOR.BOTTOM_CENTER:
		{
			return new Vector3(0, 200, 0);
		}
		case KenBurnsMapper.TARGET_ANCHOR.BOTTOM_RIGHT:
		{
			return new Vector3(-350, 200, 0);
		}
		}
		return Vector3.zero;
	}
	
	/// <summary>
	/// Elements without a case, such as RUINED_CITY, fall back to the fire art, though Start
	/// replaces the ruined-city names anyway.
	/// </summary>
	string GetEndlessBackgroundAtlasName()
	{
		switch(PlayerProfileManager.Instance.m_CurrentMapElement)
		{
		case GameEnums.ELEMENTS.EARTH:
			return "Loading_Comic_EarthEndless_Atlas";
		case GameEnums.ELEMENTS.FIRE:
			return "Loading_Comic_FireEndless_Atlas";
		case GameEnums.ELEMENTS.ICE:
			return "Loading_Comic_IceEndless_Atlas";
		case GameEnums.ELEMENTS.JUNGLE:
			return "Loading_Comic_JungleEndless_Atlas";
		case GameEnums.ELEMENTS.STONE:
			return "Loading_Comic_StoneEndless_Atlas";
		case GameEnums.ELEMENTS.WATER:
			return "Loading_Comic_WaterEndless_Atlas";
		}
		return "Loading_Comic_FireEndless_Atlas";
	}
	
	string GetEndlessBackgroundSpriteName()
	{
		switch(PlayerProfileManager.Instance.m_CurrentMapElement)
		{
		case GameEnums.ELEMENTS.EARTH:
			return "Loading_Comic_EarthEndless_UI";
		case GameEnums.ELEMENTS.FIRE:
			return "Loading_Comic_FireEndless_UI";
		case GameEnums.ELEMENTS.ICE:
			return "Loading_Comic_IceEndless_UI";
		case GameEnums.ELEMENTS.JUNGLE:
			return "Loading_Comic_JungleEndless_UI";
		case GameEnums.ELEMENTS.STONE:
			return "Loading_Comic_StoneEndless_UI";
		case GameEnums.ELEMENTS.WATER:
			return "Loading_Comic_WaterEndless_UI";
		}
		return "Loading_Comic_FireEndless_UI";
	}
	
	protected override void OnAnimationDoneCall(bool a_IsIntro)
	{
		base.OnAnimationDoneCall(a_IsIntro);
		
		// Loading starts only once the intro animation ends, so the transition plays out before
		// any asset work.
		if(a_IsIntro)
		{
			StartCoroutine(StartLoading());
		}
	}

	#region loading

	IEnumerator StartLoading()
	{
		float time = Time.realtimeSinceStartup;
		// Stop the sound category so it does not keep playing in the level
		AudioController.StopCategory(GameEnums.AUDIO.SON.ToString(), 0.0f);

		// Preload things
		RData preloader = new RData("ScenePreloading", "Generic", typeof(GameObject));
		if (!RData.IsNullOrEmpty(preloader))
		{
			yield return preloader.Load();

			PreloaderData pData = (preloader.target as GameObject).GetComponent<PreloaderData>();
            
			List<Coroutine> thingsToLoad = new List<Coroutine>();
            
			foreach (RData data in pData.GetRDataToLoad())
			{
				thingsToLoad.Add(data.Load());

                // Loads start as they are added; when more than m_LoadFrameLimit are pending, that
                // batch is awaited and cleared, and the remainder is awaited after the loop,
                // before PreLoad runs.
                if (thingsToLoad.Count > m_LoadFrameLimit)
                {
                    yield return MultiRoutine.StartCoroutines(this, thingsToLoad.ToArray());
					thingsToLoad.Clear();
                }
			}
			yield return MultiRoutine.StartCoroutines(this, thingsToLoad.ToArray());
            
			yield return StartCoroutine(pData.PreLoad());

			preloader.Dispose();
		}

		// Unload things
		RData unloader = new RData("", "", typeof(GameObject));
		if (!RData.IsNullOrEmpty(unloader))
		{
			// Load unloader
			yield return unloader.Load();

			// Get the preloader data out of this prefab
			PreloaderData pData = (unloader.target as GameObject).GetComponent<PreloaderData>();

			// Dispose assets
			foreach (RData data in pData.GetRDataToLoad())
			{
				// Each listed asset is disposed before UnLoad runs, and the unloader prefab is
				// disposed last.
				data.Dispose();
			}

			// Call unload
			yield return StartCoroutine(pData.UnLoad());

			unloader.Dispose();
		}
		
		// Wait so animation is proper timing
		float currentLoadDuration = Time.realtimeSinceStartup - time;
		// The remaining time is the four-second target minus the elapsed real time; 1.5 s of
		// loading leaves 2.5 s, and a load longer than 4 s goes negative, which the wait below
		// clamps to zero.
		currentLoadDuration = m_TotalTimeLoading - currentLoadDuration;
		
		// Get back time normaly
		TimeScaleManager.Instance.SetTimeScale(1.0f, GameEnums.TIME_SCALE_SETTER.START_LEVEL);
		

		// WaitForSeconds counts scaled time, which is why the time scale is reset to 1 first, so
		// the wait lasts its real length.
		yield return new WaitForSeconds(Mathf.Max(0.0f, currentLoadDuration));
		
		EndLoading();
	}

	#endregion
	
}
