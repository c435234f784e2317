/*
 * Attaches pooled trail effects to a hero rig. Awake finds the head, spine, root and both weapon
 * joints by path under the hero's name. Setting TrailIntensity to a new value returns the current
 * trails to the pool. It then asks FXManager for new trails for that intensity and hero. Weapon
 * trails are attached to each weapon joint and shown after 0.3 s. A move trail's Tip and Base
 * follow the head and a chosen joint.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class ToaFXHandler : MonoBehaviour 
{
	public GameEnums.HEROES m_HeroType;

	private Transform mHead;
	private Transform mSpine;
	private Transform mRoot;
	private Transform mWeaponR;
	private Transform mWeaponL;
	
	private GameObject mMoveTrail;
	private GameObject mWeaponTrailR;
	private GameObject mWeaponTrailL;

	private GameEnums.FXIntensity mTrailIntensity;
	public GameEnums.FXIntensity TrailIntensity
	{
		get
		{
			return mTrailIntensity;
		}

		set
		{
			// Only a changed value rebuilds the trails, and they are rebuilt before the new value
			// is stored.
			if( mTrailIntensity != value )
			{
				UpdateTrailVisual(value);
				mTrailIntensity = value;
			}
		}
	}

	void Awake() 
	{
		// Every joint path is built from this name; with name X the root is found at
		// "X/X:jnts/X:jnt_root". A joint that is not found leaves its field null.
		string lHeroName = m_HeroType.Prepend();

		mHead = transform.Find(lHeroName+"/"+lHeroName+":jnts/"+lHeroName+":jnt_root/"+lHeroName+":jnt_cog/"+lHeroName+":jnt_spine_01/"+lHeroName+":jnt_torso/"+lHeroName+":jnt_head");
		mSpine = transform.Find(lHeroName+"/"+lHeroName+":jnts/"+lHeroName+":jnt_root/"+lHeroName+":jnt_cog/"+lHeroName+":jnt_spine_01");
		mRoot = transform.Find(lHeroName+"/"+lHeroName+":jnts/"+lHeroName+":jnt_root");
		mWeaponR = transform.Find(lHeroName+"/"+lHeroName+":jnts/"+lHeroName+":jnt_Weapon_R");
		mWeaponL = transform.Find(lHeroName+"/"+lHeroName+":jnts/"+lHeroName+":jnt_Weapon_L");
	}

	void UpdateTrailVisual(GameEnums.FXIntensity aIntensity)
	{
		// Old trails are pooled and cleared first, so the previous effect is not left attached
		// when the new one is added.
		if( mMoveTrail != null )
		{
			PoolManager.Instance.PoolObject(mMoveTrail);
			mMoveTrail = null;
		}

		if( mWeaponTrailR != null )
		{
			PoolManager.Instance.PoolObject(mWeaponTrailR);
			mWeaponTrailR = null;
		}

		if( mWeaponTrailL != null )
		{
			PoolManager.Instance.PoolObject(mWeaponTrailL);
			mWeaponTrailL = null;
		}

		switch( aIntensity )
		{
		case GameEnums.FXIntensity.NORMAL:
			AddWeaponFX(FXManager.Instance.GetHeroFXData(FXManager.EHeroFX.NORMAL_WEAPON_TRAIL, m_HeroType));
			AddMoveFX(FXManager.Instance.GetHeroFXData(FXManager.EHeroFX.NORMAL_MOVE_TRAIL, m_HeroType), mSpine); 
			break;

		case GameEnums.FXIntensity.SIGNATURE_ONE_READY: 
			AddWeaponFX(FXManager.Instance.GetHeroFXData(FXManager.EHeroFX.CHARGE1_WEAPON_TRAIL, m_HeroType));
			AddMoveFX(FXManager.Instance.GetHeroFXData(FXManager.EHeroFX.CHARGE1_MOVE_TRAIL, m_HeroType), mSpine); 
			break;

		case GameEnums.FXIntensity.SIGANTURE_TWO_READY: 
			AddWeaponFX(FXManager.Instance.GetHeroFXData(FXManager.EHeroFX.CHARGE2_WEAPON_TRAIL, m_HeroType));
			// At the second charge level, the trail base follows the root instead of the spine.
			AddMoveFX(FXManager.Instance.GetHeroFXData(FXManager.EHeroFX.CHARGE2_MOVE_TRAIL, m_HeroType), mRoot); 
			break;

		// A dash adds no weapon trails. Any intensity not listed here leaves the hero with no
		// trails once they are cleared.
		case GameEnums.FXIntensity.DASH_TRAIL:
			AddMoveFX(FXManager.Instance.GetHeroFXData(FXManager.EHeroFX.SPECIAL_TRAIL, m_HeroType), mSpine);
			break;
		}
	}

	void AddWeaponFX(RData aWantedTrailPrefab)
	{
		if( mWeaponL != null )
		{
			mWeaponTrailL = FXManager.Instance.GetFromPool(aWantedTrailPrefab);
			if(mWeaponTrailL != null)
			{
				// Each weapon trail stays hidden until EnableTrails shows it.
				mWeaponTrailL.SetActive(false);
				mWeaponTrailL.transform.parent = mWeaponL;
				mWeaponTrailL.transform.localPosition = Vector3.zero;
				mWeaponTrailL.transform.localRotation = Quaternion.Euler(0,0,0);				
			}
		}
		if( mWeaponR != null )
		{
			mWeaponTrailR = FXManager.Instance.GetFromPool(aWantedTrailPrefab);
			if(mWeaponTrailR != null)
			{
				mWeaponTrailR.SetActive(false);
				mWeaponTrailR.transform.parent = mWeaponR;
				mWeaponTrailR.transform.localPosition = Vector3.zero;
				// The right trail is turned 180 degrees about Y relative to its joint, mirroring
				// the left one.
				mWeaponTrailR.transform.localRotation = Quaternion.Euler(0,180,0);				
			}
		}

		StartCoroutine("EnableTrails");
	}

	IEnumerator EnableTrails()
	{
		// The weapon trails appear only after this 0.3 s delay; null fields are skipped.
		yield return new WaitForSeconds(.3f);

		if(mWeaponTrailL != null)
		{
			mWeaponTrailL.gameObject.SetActive(true);
		}

		if(mWeaponTrailR != null)
		{
			mWeaponTrailR.gameObject.SetActive(true);
		}
	}

	void AddMoveFX(RData aWantedTrailPrefab, Transform aBaseParent)
	{
		mMoveTrail = FXManager.Instance.GetFromPool(aWantedTrailPrefab);
		if(mMoveTrail == null)
		{
			return;
		}

		mMoveTrail.SetActive(false);
		mMoveTrail.transform.parent = transform;
		mMoveTrail.transform.localPosition = Vector3.zero;
		mMoveTrail.transform.localRotation = Quaternion.Euler(Vector3.zero);
		// Unlike the weapon trails, the move trail is shown at once after being reset to this
		// object's origin.
		mMoveTrail.SetActive(true);


		Transform lTrailTip  = mMoveTrail.transform.Find("Tip");
		Transform lTrailBase = mMoveTrail.transform.Find("Base");

		// A missing Tip or Base child is skipped. Otherwise the Tip follows the head and the Base
		// follows aBaseParent through its SmoothFollow.
		if(lTrailTip != null)
		{
			SmoothFollow lFollowTarget = lTrailTip.gameObject.GetComponent<SmoothFollow>();
			lFollowTarget.Target = mHead;
		}

		if(lTrailBase)
		{
			SmoothFollow lFollowTarget = lTrailBase.gameObject.GetComponent<SmoothFollow>();
			lFollowTarget.Target = aBaseParent;	
		}
	}
}
