/*
 * A pooled marker that tracks a target's position at a fixed height of 0.05 every frame and shows
 * one of three materials picked by a hit-point count.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class SpiderPastille : MonoBehaviour, IPoolObject
{	
	public List<Material> m_MatList;

	private Transform mTarget;

	public void SetTarget(Transform aTarget)
	{
		// The running follow loop is stopped first, so a new target never leaves two loops moving
		// the marker.
		StopCoroutine("FollowTarget");
		mTarget = aTarget;
		StartCoroutine("FollowTarget");
	}

	IEnumerator FollowTarget()
	{
		while(mTarget != null)
		{
			Vector3 targetPos = mTarget.transform.position;
			targetPos.y = .05f;
			transform.position = targetPos;
			yield return null;
		}
	}

	public void SetHp(int aHp)
	{
		// Out-of-range counts are clamped, so 0 picks m_MatList[0] and 5 picks m_MatList[2].
		aHp = Mathf.Clamp(aHp, 1, 3);
		renderer.material = m_MatList[aHp-1];
	}
	
	#region IPoolObject implementation
	
	public void OnPool ()
	{
		mTarget = null;
		StopAllCoroutines();
	}

	public void OnUnpool ()
	{
		
	}
	
	#endregion
}
