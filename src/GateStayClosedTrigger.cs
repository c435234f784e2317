/*
 * Sits inside an arena gate, is registered with EnemyManager for its lifetime and, the first time
 * the player enters it with no enemies left, tells the parent gate to stay closed.
 */
using UnityEngine;
using FrimaEngine;

public class GateStayClosedTrigger : MonoBehaviour 
{
	ArenaGate mParentGate;

	private void Start()
	{
		EnemyManager.RegisterGate(gameObject);
		// Searches this object and its parents, so the trigger may sit on a child of the gate.
		mParentGate = gameObject.GetComponentInParent<ArenaGate>();
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player" && EnemyManager.EnemyCount() == 0)
		{
			mParentGate.mStayClosed = true;
			Messenger.Broadcast(EventConstants.KILL_COMPASS);
			// Removing only this component leaves the collider but stops further triggers, and it
			// runs OnDestroy, which unregisters the gate.
			Destroy(GetComponent<GateStayClosedTrigger>());
		}
	}

	private void OnDestroy()
	{
		EnemyManager.UnRegisterGate(gameObject);
	}
}
