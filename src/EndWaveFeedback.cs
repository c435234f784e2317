/*
 * Slides this object along four placed points, then hides it. StartFeedbackSequence activates it
 * and runs a coroutine that snaps to mStartPos and lerps through three phases of 0.1, 0.5 and 0.1
 * seconds, driven by unscaled frame time so it still moves when the game's time scale is zero.
 */
using UnityEngine;
using System.Collections;

public class EndWaveFeedback : MonoBehaviour {

	public Transform mStartPos;
	public Transform mStartSlowPos;
	public Transform mEndSlowPos;
	public Transform mEndPos;

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void StartFeedbackSequence()
	{
		gameObject.SetActive(true);
		// Activation comes first because Unity cannot start a coroutine on an inactive object.
		StartCoroutine(FeedbackSequence());
	}

	private IEnumerator FeedbackSequence()
	{
		transform.position = mStartPos.position;
		// in
		float currentTimeDone = 0;
		// At 60 frames per second the intro covers about six frames.
		float introTime = 0.1f;
		float slowTime = 0.5f;
		float outroTime = 0.1f;
		
		// The loop exits before the fraction reaches 1, so each phase stops short of its end
		// point; the next phase starts exactly there.
		while(currentTimeDone < introTime)
		{
			transform.position = Vector3.Lerp(mStartPos.position, mStartSlowPos.position, currentTimeDone / introTime);
			
			currentTimeDone += Time.unscaledDeltaTime;
			yield return null;
		}
		
		// slow time
		currentTimeDone = 0;
		while(currentTimeDone < slowTime)
		{
			transform.position = Vector3.Lerp(mStartSlowPos.position, mEndSlowPos.position, currentTimeDone / slowTime);
			
			currentTimeDone += Time.unscaledDeltaTime;
			yield return null;
		}

		// out
		currentTimeDone = 0;
		while(currentTimeDone < outroTime)
		{
			transform.position = Vector3.Lerp(mEndSlowPos.position, mEndPos.position, currentTimeDone / outroTime);
			
			currentTimeDone += Time.unscaledDeltaTime;
			yield return null;
		}
		
		Hide();
	}
}
