/*
 * Lets a level run on its own. Awake creates the ApplicationManager from its prefab when no object
 * of that name exists. After the managers launch, the loaded level is played by name, with a
 * shared static flag making that happen once.
 */
using UnityEngine;
using FrimaEngine;

public class StandaloneStarter : MonoBehaviour 
{
	public RData m_ApplicationManagerPrefab;

	void Start () 
	{
		if( ManagerLauncher.Instance.IsInit )
		{				
			ManagerLauncher_OnManagersLaunched();
		}
		else
		{
			ManagerLauncher.OnManagersLaunched += ManagerLauncher_OnManagersLaunched;
		}
	}

	void Awake()
	{
		if( !GameObject.Find("ApplicationManager") )
		{
			GameObject lAM = (GameObject)Instantiate(m_ApplicationManagerPrefab.target);
			lAM.name = "ApplicationManager";
		}
	}

	void ManagerLauncher_OnManagersLaunched()
	{
		// Unsubscribing here keeps the handler from running again on a later launch event.
		ManagerLauncher.OnManagersLaunched -= ManagerLauncher_OnManagersLaunched;
		if( !ApplicationManager.StarterDone )
		{
			ApplicationManager.StarterDone = true;
			LegoScreenManager.Instance.PlayLevelByName_DEBUG_FUNCTION(Application.loadedLevelName);
		}
	}

	void OnDestroy()
	{
		ManagerLauncher.OnManagersLaunched -= ManagerLauncher_OnManagersLaunched;
	}
}
