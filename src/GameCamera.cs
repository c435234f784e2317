/*
 * Moves the camera each frame to a target's position plus an offset and rotation, with optional
 * screen shake. Awake copies the close-up dummy camera's pose and field of view. Initialize must
 * then run to turn the two dummy cameras' positions into offsets from the target and hide the
 * dummies. Update calls FollowTarget, which hands the target position to SetCamProperties, which
 * positions the camera. The tween coroutines only rewrite mTargetOffset and mTargetRotation and
 * leave the positioning to SetCamProperties; SetTarget's smooth mode drives SetCamProperties
 * itself while mTarget is null.
 */
using UnityEngine;
using System.Collections;
using System;
using FrimaEngine.ScreenManager;

public class GameCamera : MonoBehaviour
{
    public Camera m_CloseUpDummy;
    public Camera m_GameplayDummy;

    [HideInInspector]
    public Camera mHudCamera;
        
    /// <summary>
    /// While this is null, FollowTarget does nothing and the camera holds still; SetTarget also
    /// leaves it null while SmoothChangeTarget runs.
    /// </summary>
    Transform mTarget;
    /// <summary>
    /// The close-up and gameplay offsets are relative to the target's position at Initialize time,
    /// so each view keeps the same framing wherever the target moves.
    /// </summary>
    Vector3 mCloseUpOffset;
    Quaternion mCloseUpRotation;
    Vector3 mGameplayOffset;
    Quaternion mGameplayRotation;
    /// <summary>
    /// The offset and rotation SetCamProperties applies every frame; the tween coroutines blend
    /// these between the two stored views.
    /// </summary>
    Vector3 mTargetOffset;
    Vector3 mResultScreenOffset;
    Quaternion mTargetRotation;
    /// <summary>
    /// Shake state set by AddCameraShake; duration counts down in unscaled seconds and intensity is
    /// multiplied by the damping once per frame.
    /// </summary>
    float mShakeDuration;
    float mShakeIntensity;
    float mShakeDamping;
    /// <summary>
    /// True in gameplay view: the target's height is dropped, so the camera height comes only from
    /// the offsets and does not follow jumps.
    /// </summary>
    bool mIgnoreY;

    void Update()
    {
        FollowTarget();        
    }
    void Awake()
    {
        mResultScreenOffset = new Vector3(0, 0, 0);

        // Until Initialize sets a target, the camera rests at the close-up dummy's pose.
        transform.position = m_CloseUpDummy.transform.position;
        transform.rotation = m_CloseUpDummy.transform.rotation;
        camera.fieldOfView = m_CloseUpDummy.fieldOfView;        
    }

    public void SetResultScreenOffset(Vector3 aOffset)
    {
        mResultScreenOffset = aOffset;
    }

    public void SetTarget(GameObject aTarget, bool aSmooth = false)
    {
        if (aTarget != null)
        {
            // A smooth change needs a current target to start from; with none, the new target is
            // taken at once.
            if (aSmooth && mTarget)
            {
                StartCoroutine(SmoothChangeTarget(aTarget.transform, mTarget.position));
                // Cleared so FollowTarget stops positioning the camera while the coroutine does;
                // the coroutine restores mTarget when done.
                mTarget = null;
            }
            else
            {
                mTarget = aTarget.transform;
            }
        }
        else
        {
            mTarget = null;
        }
    }

    private IEnumerator SmoothChangeTarget(
        Transform aTarget,
        Vector3 aOldTargetPos)
    {
        const float totalTime = .5f;
        float timeDone = 0.0f;
        Vector3 startPos = aOldTargetPos;

        while (timeDone < totalTime)
        {
            // The new target's position is read each frame, so a moving target is still reached.
            // Example: 0.25 s in, the point is halfway between the old position and the new
            // target. Time.deltaTime is scaled, so with a time scale of 0 the blend does not
            // advance.
            Vector3 targetPos = Vector3.Lerp(startPos, aTarget.transform.position, timeDone / totalTime);
            SetCamProperties(targetPos);
            timeDone += Time.deltaTime;
            yield return null;
        }

        // If SetTarget is called again during the blend, this still overwrites mTarget when the
        // 0.5 s are up.
        mTarget = aTarget;
    }

    public GameObject GetTarget()
    {
        return mTarget.gameObject;
    }

    public void Initialize(Transform aTarget, bool aStartInCloseUp)
    {
        mTarget = aTarget;
        // Example: dummy at (0, 5, -10) and target at (2, 0, 0) give an offset of (-2, 5, -10).
        mGameplayOffset = m_GameplayDummy.transform.position - mTarget.position;
        mGameplayRotation = m_GameplayDummy.transform.rotation;
        // Hidden so only the real camera renders; their poses now live in the stored offsets and
        // rotations.
        m_GameplayDummy.gameObject.SetActive(false);

        mCloseUpOffset = m_CloseUpDummy.transform.position - mTarget.position;
        mCloseUpRotation = m_CloseUpDummy.transform.rotation;        
        m_CloseUpDummy.gameObject.SetActive(false);

        if (aStartInCloseUp)
        {
            mTargetOffset = mCloseUpOffset;
            mTargetRotation = mCloseUpRotation;
        }
        else
        {
            mTargetOffset = mGameplayOffset;
            mTargetRotation = mGameplayRotation;
        }
    }

    void FollowTarget()
    {
        if (mTarget != null)
        {
            SetCamProperties(mTarget.position);
        }
    }

    void SetCamProperties(Vector3 aNewPos)
    {
        if (mIgnoreY)
        {
            // Zeroing the height happens before the offsets are added, so the camera height comes
            // only from the two offsets' y values.
            aNewPos.y = 0;
        }

        // Apply the offset so that camera can properly follow the target.
        aNewPos += mTargetOffset;

        // Apply the result screen offset so that we place the character on center when the result screen appear.
        aNewPos += mResultScreenOffset;

        // Apply ScreenShake
        Vector3 shake = Vector3.zero;
        // Example: intensity 1 and damping 0.9 give a random offset of up to 1, then 0.9, then
        // 0.81 on following frames until the duration runs out. Each call to SetCamProperties,
        // including from SmoothChangeTarget, advances the shake.
        if (mShakeDuration > 0)
        {
            // Lowering duration at runtime
            mShakeDuration -= Time.unscaledDeltaTime;

            // Shaking the camera
            shake = UnityEngine.Random.insideUnitSphere * mShakeIntensity;
            // Lowering intesity at runtime
            mShakeIntensity *= mShakeDamping;
        }

        // Set Position and Rotaion
        transform.position = aNewPos + shake;
        transform.rotation = mTargetRotation;
    }

    // Switch between the gameplay view and the closeup view.        
    public void GotoGameplayView(
        float aTweenTime)
    {
        mIgnoreY = true;

        // Stopping by name only works for coroutines started by name, which is why StartCoroutine
        // is given a string here.
        StopCoroutine("TweenToCloseUpView");
        StopCoroutine("TweenToGameplayView");

        StartCoroutine("TweenToGameplayView",
            aTweenTime);
    }

    private IEnumerator TweenToGameplayView(
        float aTweenTime)
    {
        // The blend starts from the current offset and rotation, so an interrupted tween or a
        // repeated call does not jump.
        Vector3 startOffset = mTargetOffset;
        Quaternion startRotation = transform.rotation;

        float timeDone = 0.0f;
        while (timeDone < aTweenTime)
        {
            // Example: aTweenTime 0.5 and timeDone 0.25 give ratio 0.5. With aTweenTime 0 or less,
            // the loop is skipped and the values below are set at once, so no division by zero
            // happens.
            float ratio = timeDone / aTweenTime;
            // Vector3.Slerp swings the offset around the target and blends its length, instead of
            // moving in a straight line.
            mTargetOffset = Vector3.Slerp(startOffset, mGameplayOffset,
                ratio);
            mTargetRotation = Quaternion.Slerp(startRotation,
                mGameplayRotation, ratio);
            timeDone += Time.unscaledDeltaTime;
            yield return null;
        }

        // The last ratio in the loop is below 1, so the exact end values are set here.
        mTargetOffset = mGameplayOffset;
        mTargetRotation = mGameplayRotation;
    }

    public void GotoCloseUpView(
        float aTweenTime)
    {
        // Close-up view keeps the target's real height, unlike gameplay view.
        mIgnoreY = false;

        StopCoroutine("TweenToCloseUpView");
        StopCoroutine("TweenToGameplayView");

        StartCoroutine("TweenToCloseUpView",
            aTweenTime);
    }

    private IEnumerator TweenToCloseUpView(
        float aTweenTime)
    {
        Vector3 startOffset = mTargetOffset;
        Quaternion startRotation = transform.rotation;

        float timeDone = 0.0f;
        while (timeDone < aTweenTime)
        {
            float ratio = timeDone / aTweenTime;
            mTargetOffset = Vector3.Slerp(startOffset, mCloseUpOffset,
                ratio);
            mTargetRotation = Quaternion.Slerp(startRotation, mCloseUpRotation,
                ratio);
            timeDone += Time.unscaledDeltaTime;
            yield return null;
        }

        // As in the gameplay tween, the last loop ratio is below 1, so the exact close-up pose is
        // set here.
        mTargetOffset = mCloseUpOffset;
        mTargetRotation = mCloseUpRotation;
    }

    /// <summary>
    /// Replaces any shake in progress instead of adding to it; a damping above 1 would make the
    /// shake grow until the duration ends.
    /// </summary>
    public void AddCameraShake(float aDuration, float aIntensity, float aDamping)
    {
        // Setup variables
        mShakeDuration = aDuration;
        mShakeIntensity = aIntensity;
        mShakeDamping = aDamping;
    }
}
