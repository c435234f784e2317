/*
 * Plays pooled visual effects chosen by enum. Init names the FXEnumToRDataMapper asset and Start
 * resolves it, so play calls depend on Start having run. A play call looks up the effect's RData
 * in that map and takes an object of that name from PoolManager. It attaches a PlayingFX if none
 * is present, then places and shows the object; PlayingFX sends it back to the pool after its
 * duration.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using AppContext;

[FrimaManager]
public class FXManager : MonoSingleton<FXManager> {

	public enum ESpiderFX {
		DEATH,
		STUN,
		ATTACK_CHARGE,
		ATTACK_HIT,
		TARGETED_BEAM,
		BOSS_TELEGRAPH,
		BOSS_AOE_KNOCKBACK,
		SHIELD_IN,
		SHIELD_BREAK,
		SHIELD_OUT,
		BOSS_DIVEBOMB_IMPACT,
		PROTECTOR_FX,
		PROTECTOR_TOA_FX
	};

	public enum EHeroFX {
		AOE_KNOCKBACK,
		STUN,
		NORMAL_WEAPON_TRAIL,
		CHARGE1_WEAPON_TRAIL,
		CHARGE2_WEAPON_TRAIL,
		NORMAL_MOVE_TRAIL,
		CHARGE1_MOVE_TRAIL,
		CHARGE2_MOVE_TRAIL,
		NORMAL_HIT,
		CHARGE1_HIT,
		CHARGE2_HIT,
		SPECIAL_AOE,
		SPECIAL_TRAIL,
		INTRO,
		OUTRO

	};

	public RData m_FXEnumToRDataMapRef;
	private FXEnumToRDataMapper mFXEnumToRDataMap;

	PoolManager mPoolManagerInstance;

	void Start() {
		mFXEnumToRDataMap = m_FXEnumToRDataMapRef.target as FXEnumToRDataMapper;
	}

	protected override void Init() {
		// The launcher creates this manager on a new object: the map asset is named here.
		m_FXEnumToRDataMapRef = new RData("Prefabs", "FXEnumToRDataMap", typeof(FXEnumToRDataMapper));
	}

	public void Initialize() {
	}

	public void AddToPool(GameObject aGO)
	{
		PoolManager.Instance.PoolObject(aGO);
	}
	
	public GameObject GetFromPool(RData aRData)
	{
		// A null RData gives null here, and the play methods then return null without showing
		// anything.
		if (aRData == null)
		{
			return null;
		}
		return PoolManager.Instance.GetObjectForType(aRData.name, false);
	}

	public PlayingFX PlaySpiderFX(ESpiderFX aSpiderFX, Vector3 aPos, Vector3 aOrientation, float aDuration = 2f, bool aIsMandatory = false){
		RData lSpiderFXRData = mFXEnumToRDataMap.GetSpiderFXRData (aSpiderFX);
		return PlayFXByRData (lSpiderFXRData, aPos, aOrientation, aDuration, aIsMandatory);
	}

	/// <summary>
	/// Only looks up the RData; nothing is taken from the pool or shown.
	/// </summary>
	public RData GetHeroFXData(EHeroFX aHeroFX, GameEnums.HEROES aHeroType){
		return mFXEnumToRDataMap.GetHeroFXRData (aHeroFX, aHeroType);
	}

	public PlayingFX PlayHeroFX(EHeroFX aHeroFX, GameEnums.HEROES aHeroType, Vector3 aPos, Vector3 aOrientation, float aDuration = 2f, bool aIsMandatory = false){
		RData lHeroFXRData = mFXEnumToRDataMap.GetHeroFXRData (aHeroFX, aHeroType);

		return PlayFXByRData (lHeroFXRData, aPos, aOrientation, aDuration, aIsMandatory);
	}

	private PlayingFX PlayFXByRData(RData aRData, Vector3 aPos, Vector3 aOrientation, float aDuration, bool aIsMandatory){
		GameObject lPooledObject = GetFromPool (aRData);
		if (lPooledObject != null) {
			// ENGINE: attach the component you want to the pooled game obj (once: a reused object keeps it), play it with the requiered parameters
			PlayingFX lFX = lPooledObject.GetComponent<PlayingFX>();
			if (lFX == null) {
				lFX = lPooledObject.AddComponent<PlayingFX>();
			}
			lFX.Play(aPos, aOrientation, aDuration);

			return lFX;
		}

		return null;
	}

}

public class PlayingFX : MonoBehaviour {

	public void Play(Vector3 aPos, Vector3 aOrientation, float aDuration) {
		transform.position = aPos;
		// Faces the object along aOrientation by looking at a point offset from aPos by that
		// vector.
		transform.LookAt(aPos + aOrientation, Vector3.up);
		gameObject.SetActive(true);

		// A duration of 0 or less leaves the effect active with no automatic return to the pool.
		if (aDuration > 0) {
			StartCoroutine("AutoKillAfterTime", aDuration);
		}
	}

	/// <summary>
	/// Cancels the pending return to the pool. The coroutine was started by name, which is what
	/// lets StopCoroutine find it by name.
	/// </summary>
	public void KillCoroutine() {
		StopCoroutine("AutoKillAfterTime");
	}

	IEnumerator AutoKillAfterTime(float aDuration) {
		yield return new WaitForSeconds(aDuration);
		FXManager.Instance.AddToPool(gameObject);
	}
}

/// <summary>
/// Pairs an effect reference with a preload count.
/// </summary>
[Serializable]
public class FXConfig {
	public RData m_RData;
	public int m_PreloadCount;
}
