/*
 * Starts game levels. The public entry points set the map element and id on PlayerProfileManager,
 * then StartLevel broadcasts LEVEL_SELECTED, resets the time scale and shows the loading screen.
 * It then loads a scene chosen from those profile values, shows the HUD and marks the app as in
 * game.
 */
using UnityEngine;
using FrimaEngine;

[FrimaManager]
public class LegoScreenManager : MonoSingleton<LegoScreenManager>
{
	protected override void Init() {}

	/// <summary>
	/// Incrementing past the region's highest regular map makes StartLevel load the endless scene.
	/// </summary>
	public void PlayNextLevel()
	{
		PlayerProfileManager.Instance.m_CurrentMapId++;
		StartLevel ();
	}

	public void ReplayLevel() {
		StartLevel ();
	}

	private void StartLevel() {
		Messenger.Broadcast(EventConstants.LEVEL_SELECTED);
		TimeScaleManager.Instance.SetTimeScale(1, GameEnums.TIME_SCALE_SETTER.START_LEVEL);

		ScreenManager.Instance.LoadingScreen_SetLoading(GameEnums.SCREEN.LOADING_GENERIC.ToRData());

		// Scene choice: the Ruined City region always loads "RuinBridge". An id above the region's
		// highest map loads the level name plus "Endless"; otherwise the scene is the name plus
		// "0" and the id, so id 3 gives the name followed by "03".
		if(PlayerProfileManager.Instance.m_CurrentMapElement == GameEnums.ELEMENTS.RUINED_CITY)
			ScreenManager.Instance.ChangeLevel("RuinBridge");
		else if(PlayerProfileManager.Instance.m_CurrentMapId > GameEnums.GetHighestMapLevel(PlayerProfileManager.Instance.m_CurrentMapElement)) {
			ScreenManager.Instance.ChangeLevel (GameEnums.GetLevelName (PlayerProfileManager.Instance.m_CurrentMapElement) + "Endless");
		} else {
			ScreenManager.Instance.ChangeLevel (GameEnums.GetLevelName (PlayerProfileManager.Instance.m_CurrentMapElement) + "0" + PlayerProfileManager.Instance.m_CurrentMapId.ToString ());
		}

		ScreenManager.Instance.ShowScreen (GameEnums.SCREEN.HUD.ToRData ());
		ApplicationManager.Instance.m_IsInGame = true;
	}

	public void PlayLevelByName_DEBUG_FUNCTION(string aLevelName){
		ScreenManager.Instance.LoadingScreen_SetLoading(GameEnums.SCREEN.LOADING_GENERIC.ToRData());
		ScreenManager.Instance.ChangeLevel (aLevelName);
	}

	public void PlayLevel(GameEnums.ELEMENTS aRegionElementId, int aID) {
		PlayerProfileManager.Instance.m_CurrentMapId = aID;
		PlayerProfileManager.Instance.m_CurrentMapElement = aRegionElementId;
		StartLevel ();
	}

	public void PlayEndless(GameEnums.ELEMENTS aRegionElementId) {
		PlayerProfileManager.Instance.m_CurrentMapElement = aRegionElementId;
		// Setting the id one past the highest map level is what routes StartLevel into the endless
		// branch.
		PlayerProfileManager.Instance.m_CurrentMapId = GameEnums.GetHighestMapLevel(aRegionElementId) + 1;

		StartLevel ();
	}

	/// <summary>
	/// Turns off input on the screen's cameras before hiding it; screens that ScreenManager does
	/// not hold are ignored.
	/// </summary>
	public void HideScreen(RData aScreen){
		if (ScreenManager.Instance.ContainsScreen(aScreen)) {
			ScreenManager.Instance.GetScreen(aScreen).m_ScreenCameras.ForEach(a => a.GetComponent<UICamera>().AllowInputs = false);
			ScreenManager.Instance.HideScreen(aScreen);
		}
	}
}
