/*
 * When a Player-tagged collider enters, plays the arena start sound, removes this object's
 * BoxCollider, then broadcasts boss-begin with the player's transform and arena-begin.
 */
using UnityEngine;
using FrimaEngine;

public class BossBattleStarter : MonoBehaviour
{
	private void OnTriggerEnter (Collider other)
	{
		if (other.tag == "Player") {

			CustomAudioManager.Instance.PlaySFX ("arena start");
			Destroy (gameObject.GetComponent<BoxCollider>());

			Messenger.Broadcast<Transform> (EventConstants.ARENA_BOSS_BEGIN, other.transform);
			Messenger.Broadcast(EventConstants.ARENA_BEGIN);
		}
	}
}
