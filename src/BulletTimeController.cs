/*
 * Eases the gameplay time scale from its current value to a target over a tween time, sending each
 * step through TimeScaleManager. Progress uses unscaled time, so the tween length is in real
 * seconds. A new SetTimeScale call restarts the tween from the current scale.
 */
using UnityEngine;
using System.Collections;

public class BulletTimeController : MonoBehaviour {

    private float mStartTimeScale;
    private float mTargetTimeScale = 1;
    private float mTotalTweenTime;
    private float mTweenTimeDone;

    public void SetTimeScale(float aTargetScale, float aTweenTime)
    {
        mStartTimeScale = Time.timeScale;
        mTargetTimeScale = aTargetScale;
        mTotalTweenTime = aTweenTime;
        StopCoroutine("TweenTimeScale");
        StartCoroutine("TweenTimeScale");
    }

    private IEnumerator TweenTimeScale()
    {
        mTweenTimeDone = 0;
        while (mTweenTimeDone < mTotalTweenTime)
        {
            float timeScale = Mathf.Lerp(mStartTimeScale, mTargetTimeScale, mTweenTimeDone / mTotalTweenTime);
            TimeScaleManager.Instance.SetTimeScale(timeScale, GameEnums.TIME_SCALE_SETTER.GAMEPLAY);
            mTweenTimeDone += Time.unscaledDeltaTime;
            yield return 0;
        }

        // Sets the exact target at the end, including when the tween time is zero or less and the
        // loop never runs.
        TimeScaleManager.Instance.SetTimeScale(mTargetTimeScale, GameEnums.TIME_SCALE_SETTER.GAMEPLAY);
    }
}
