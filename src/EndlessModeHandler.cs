/*
 * When ON_ENTER_KO is received, broadcasts ARENA_LEVEL_COMPLETE and shows the result screen. The
 * listener is removed when the object is destroyed.
 */
using UnityEngine;
using FrimaEngine;

public class EndlessModeHandler : MonoBehaviour 
{
    
	// Use this for initialization
	void Start ()
    {
        Messenger.AddListener(EventConstants.ON_ENTER_KO, OnEnterKO);
	}

    void OnEnterKO()
    {
        Messenger.Broadcast(EventConstants.ARENA_LEVEL_COMPLETE);
        ScreenManager.Instance.ShowScreen(GameEnums.SCREEN.RESULT_SCREEN.ToRData());
    }
  

    void OnDestroy()
    {
        Messenger.RemoveListener(EventConstants.ON_ENTER_KO, OnEnterKO);
    }
}
