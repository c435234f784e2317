/*
 * Shows a ground compass whose arrow points from the player toward the nearest arena exit gate. It
 * stays parked far away until ShowArenaExit is called, and mPlayerRef must be set first. The
 * compass then follows the player and pulses the arrow's alpha. Reaching the gate, a KILL_COMPASS
 * message, or destruction calls StopShowing, which stops both coroutines and parks the compass
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class NavCompass : MonoBehaviour
{
	private Transform mRotatingRunes;
	private Transform mHand;
	public Transform mPlayerRef;

	void Start()
	{
		mRotatingRunes = transform.Find("Compass_PartB");
		mHand = transform.Find("Compass_Arrow");
		
		transform.position = new Vector3(1000000.0f, 1000000.0f, 1000000.0f);
	}

	public void SetPlayerRef(Transform aPlayerRef)
	{
		mPlayerRef = aPlayerRef;
	}

	/// <summary>
	/// Listens for the kill event while showing; StopShowing removes the listener.
	/// </summary>
	public void ShowArenaExit()
	{
		Messenger.AddListener(EventConstants.KILL_COMPASS, OnKillCompass);
		// The coroutines are started by name, so StopShowing's StopAllCoroutines ends both.
		StartCoroutine("ShowNextGate");
		StartCoroutine("TweenHandAlpha");
	}
	
	IEnumerator ShowNextGate()
	{
		if (EnemyManager.GetGateList().Count <= 0)
		{
			// With no gates, only the alpha pulse runs and the compass stays parked, until
			// StopShowing is called.
			yield break;
		}
		
		List<GameObject> gateList = EnemyManager.GetGateList();
		Vector3 targetGatepos = new Vector3();
		float currentDist = 100000.0f;
		
		// The nearest gate is chosen once, from the player's position at this moment. It is not
		// re-picked while the player moves.
		for (int i = 0; i < gateList.Count; i++)
		{
			if (i == 0)
			{
				targetGatepos = gateList[i].transform.position;
				currentDist = Vector3.Distance(mPlayerRef.position, targetGatepos);
			}
			else
			{
				Vector3 tempPos = gateList[i].transform.position;
				float tempDist = Vector3.Distance (mPlayerRef.position, tempPos);
				
				if (tempDist < currentDist)
				{
					currentDist = tempDist;
					targetGatepos = tempPos;
				}
			}
		}

		targetGatepos.y = 0.2f;
		
		// The target is flattened to y = 0.2 but the player's position is not, so the 5-unit
		// radius is measured in 3D.
		while (Vector3.Distance(mPlayerRef.position, targetGatepos) > 5.0f)
		{
			Vector3 targetPos = mPlayerRef.position;
			targetPos.y = 0.2f;
			transform.position = targetPos;
			mHand.LookAt(targetGatepos, Vector3.up);
			// After LookAt, fixed -90° turns about the local Y and then the local X axis are
			// applied to the arrow.
			mHand.Rotate(Vector3.up, -90.0f);
			mHand.Rotate(-90.0f, 0, 0);
			yield return null;
		}
		
		StopShowing();
	}
	
	IEnumerator TweenHandAlpha()
	{
		Color color = mHand.renderer.material.GetColor("_TintColor");
		color.a = 1.0f;
		mHand.renderer.material.SetColor("_TintColor", color);
		
		float maxTime = 0.4f;
		float fullAlphaTime = 0.25f;
		float timeDone = maxTime;
		bool goingUp = false;
		
		while (true)
		{
			mRotatingRunes.transform.Rotate(0, 0, 0.1f);
			
			if (goingUp)
			{
				if (timeDone >= maxTime)
				{
					goingUp = false;
				}
				else
				{
					timeDone += Time.unscaledDeltaTime;	
				}
			}
			else
			{
				if (timeDone <= 0)
				{
					goingUp = true;
				}
				else
				{
					timeDone -= Time.unscaledDeltaTime;
				}
			}
			
			color.a = Mathf.Lerp(0.35f, 1.0f, timeDone / fullAlphaTime);
			
			mHand.renderer.material.SetColor("_TintColor", color);
			
			yield return null;
		}
	}
	
	void OnKillCompass()
	{
		StopShowing();
	}

	public void StopShowing()
	{
		Messenger.RemoveListener(EventConstants.KILL_COMPASS, OnKillCompass);
		StopAllCoroutines();
		
		transform.position = new Vector3(1000000.0f, 1000000.0f, 1000000.0f);
	}
	
	void OnDestroy()
	{
		StopShowing();
	}
}
