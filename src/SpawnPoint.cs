/*
 * On Start, takes the current hero and protector from the pool by their profile data names, links
 * the spawn point and protector to the hero's PlayerController, and deactivates the protector.
 */
using UnityEngine;
using FrimaEngine;

public class SpawnPoint : MonoBehaviour 
{
	void Start () 
	{
		GameObject lHero = PoolManager.Instance.GetObjectForType(PlayerProfileManager.Instance.GetCurrentHeroRData().name);
		GameObject lProtector = PoolManager.Instance.GetObjectForType(PlayerProfileManager.Instance.GetCurrentProtectorRData().name);

		PlayerController lPc = lHero.GetComponent<PlayerController>();
		lPc.m_SpawnPoint = gameObject;
		lPc.m_Protector = lProtector;
		lProtector.SetActive(false);
	}
}
