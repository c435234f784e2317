using UnityEngine;

public class SmoothFollow : MonoBehaviour 
{
	public float speed = 0.0f;
	
	private Transform mTarget;

	public Transform Target
	{
		get{ return mTarget; }
		// Null is ignored, and a new target snaps the position at once before the smooth following
		// starts.
		set{ 
			if (value != null)
			{
				mTarget = value;
				transform.position = mTarget.position;
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The step size is equal to speed times frame time.
		float step = speed * Time.deltaTime;
		
		if(mTarget != null)
		{
			// Move our position a step closer to the target.
			transform.position = Vector3.MoveTowards(transform.position, mTarget.position, step);
		}
	}
}
