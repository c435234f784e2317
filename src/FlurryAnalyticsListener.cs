/*
 * On Awake, hands its object and a shared static flag to the agent's retain call, then calls
 * FlurryAnalytics.Instance().
 */
using UnityEngine;

public class FlurryAnalyticsListener : MonoBehaviour
{
	private static bool _instanceFound = false;

	void Awake()
	{
		FlurryAnalyticsAgent.RetainGameObject( ref _instanceFound, gameObject);
		FlurryAnalytics.Instance();
	}
}
