/*
 * Turns a mouse press-and-release into a horizontal swipe message. A press records the start time
 * and position. A release within 0.5 s that moved more than 50 pixels broadcasts SWIPE_RIGHT or
 * SWIPE_LEFT through Messenger. Vertical swipes send nothing.
 */
using UnityEngine;
using FrimaEngine;


public class SwipeDetector : MonoBehaviour
{
	private Vector3 fingerStartPos  = Vector3.zero;
	private float   minSwipeDist    = 50.0f;
	private float   maxSwipeTime    = 0.5f;
	private float   fingerStartTime;
	private bool    isSwipe;
	
	
	void Update(){
		if (Input.GetMouseButtonUp (0) && isSwipe) {
			float gestureTime = Time.time - fingerStartTime;
			float gestureDist = (Input.mousePosition - fingerStartPos).magnitude;    
			if (isSwipe && gestureTime < maxSwipeTime && gestureDist > minSwipeDist) {
				Vector2 direction = (Vector2) (Input.mousePosition - fingerStartPos);
				Vector2 swipeType = Vector2.zero;
				// The larger axis wins: a move of (80, -30) means right, while (20, 90) counts as
				// up and is dropped.
				if (Mathf.Abs (direction.x) > Mathf.Abs (direction.y)) {
					swipeType = Vector2.right * Mathf.Sign (direction.x);
				} else {
					swipeType = Vector2.up * Mathf.Sign (direction.y);
				}
				if (swipeType.x != 0.0f) {
					if (swipeType.x > 0.0f) {
						Messenger.Broadcast(EventConstants.SWIPE_RIGHT);
					} else {
						Messenger.Broadcast(EventConstants.SWIPE_LEFT);
					}
				}
			}
			// This is reset on every release, fast or slow, so the next press starts a new
			// gesture.
			isSwipe = false;
		}
		if (Input.GetMouseButtonDown (0) && !isSwipe) {
			isSwipe = true;
			fingerStartTime = Time.time;
			fingerStartPos = Input.mousePosition;
		}
	}
}
