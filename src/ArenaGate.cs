/*
 * Moves a gate vertically in response to arena messages. ARENA_BEGIN slides it to y = 0, and
 * ARENA_WON slides it to y = -8 unless mStayClosed is set. Each move stops the running tween
 * first, so only one tween moves the gate at a time, and it starts from wherever the gate
 * currently is.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class ArenaGate : MonoBehaviour
{
    [HideInInspector]
    public bool mStayClosed = false;
    private float m_TweenTime = 0.5f;

	// Use this for initialization
	void Start ()
    {
        Messenger.AddListener(EventConstants.ARENA_WON, OnOpenGate);
        Messenger.AddListener(EventConstants.ARENA_BEGIN, OnCloseGate);
	}

    void OnOpenGate()
    {
        if (!mStayClosed)
        {
            StopAllCoroutines();
            StartCoroutine(TweenGatePos(-8.0f));
        }
    }

    void OnCloseGate()
    {
        StopAllCoroutines();
        StartCoroutine(TweenGatePos(0));
    }

    /// <summary>
    /// Interpolates over 0.5 s of scaled time, so slow motion stretches the move. The final
    /// assignment snaps exactly to the target, because the loop can exit one frame short of t = 1.
    /// </summary>
    IEnumerator TweenGatePos(float aTargetY)
    {
        MonoSingleton<CustomAudioManager>.Instance.PlaySFX("door_movement");
        Vector3 beginPos = transform.position;
        Vector3 endPos = beginPos;
        endPos.y = aTargetY;

        float tweenTimeDone = 0;
        float totalTweenTime = m_TweenTime;

        while (tweenTimeDone < totalTweenTime)
        {
            transform.position = Vector3.Slerp(beginPos, endPos, tweenTimeDone / totalTweenTime);
            tweenTimeDone += Time.deltaTime;
            yield return null;
        }

        transform.position = endPos;
    }

    void OnDestroy()
    {
        StopAllCoroutines();
        Messenger.RemoveListener(EventConstants.ARENA_WON, OnOpenGate);
        Messenger.RemoveListener(EventConstants.ARENA_BEGIN, OnCloseGate);
    }
}
