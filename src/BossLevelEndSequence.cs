/*
 * Plays the exit after a boss win. The boss-won event stores the player's controller, disables its
 * controls and records the kill for its hero type. OnDeathDone needs that stored controller: it
 * broadcasts arena-won, shakes the camera and starts PlaySequence. PlaySequence walks the player
 * to the first end point and then the second, and shows the result screen.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class BossLevelEndSequence : MonoBehaviour 
{

	public Transform m_FirstEndPointRef = null;
	public Transform m_SecondEndPointRef = null;
	private PlayerController mPlayerController = null;

	// Use this for initialization
	void Start () 
	{
		Messenger.AddListener<Transform>(EventConstants.BOSS_BATTLE_WON, InitSequence);
	}

	private void InitSequence(Transform aPlayerRef)
	{
		mPlayerController = aPlayerRef.GetComponent<PlayerController>();
		mPlayerController.DisableControls();
		PlayerProfileManager.Instance.TagLordSpiderKill(mPlayerController.m_HeroType);
	}

	private void OnDeathDone()
	{
		Messenger.Broadcast(EventConstants.ARENA_WON);
		Camera.main.GetComponent<GameCamera>().AddCameraShake(0.8f, 0.2f, 0.99f);
		StartCoroutine("PlaySequence");
	}

	private IEnumerator PlaySequence()
	{
		GameCamera cam = Camera.main.GetComponent<GameCamera>();
		mPlayerController.ForceMoveToStateless(m_FirstEndPointRef.position);

		// Polls once per frame until the player is within 1 unit of the point.
		while(Vector3.Distance(mPlayerController.transform.position, m_FirstEndPointRef.position) > 1f)
			yield return null;

		cam.SetTarget(null, false);
		mPlayerController.ForceMoveToStateless(m_SecondEndPointRef.position);

		while(Vector3.Distance(mPlayerController.transform.position, m_SecondEndPointRef.position) > 1f)
			yield return null;

		mPlayerController.ForceStopMoveToStateless();
		ScreenManager.Instance.ShowScreen(ERDataUtil.ToRData(GameEnums.SCREEN.RESULT_SCREEN));
	}

	void OnDestroy()
	{
		// Removes the subscription made in Start.
		Messenger.RemoveListener<Transform>(EventConstants.BOSS_BATTLE_WON, InitSequence);
	}
}
