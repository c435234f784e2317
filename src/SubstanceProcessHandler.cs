using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExtensionsMethods;

public class SubstanceProcessHandler : MonoBehaviour {
	Transform mTargetTransform;
	List<ProceduralMaterial> mMatList;
	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Parents this object only once every procedural material found under it has stopped
	/// processing.
	/// </summary>
	public void WaitForProcessDoneThenSetParent(Transform aTargetTransform)
	{
		mTargetTransform = aTargetTransform;
		mMatList = new List<ProceduralMaterial>();
		Renderer[] rendererList = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < rendererList.Length; i++)
		{
			ProceduralMaterial mat = rendererList[i].sharedMaterial as ProceduralMaterial;
			if (mat != null)
			{
				mMatList.Add(mat);
			}
		}
		// Started by name, so the coroutine name must match the method name exactly.
		StartCoroutine("DoWaitProcessThenSetParent");
	}

	/// <summary>
	/// Polls once per frame. With an empty list the first pass finds nothing processing, so
	/// parenting happens after a single frame.
	/// </summary>
	private IEnumerator DoWaitProcessThenSetParent()
	{
		bool allDone = false;
		while(!allDone)
		{
			allDone = true;
			for(int i = 0; i < mMatList.Count; i++)
			{
				if(mMatList[i].isProcessing)
				{
					allDone = false; // set value to false if ONE of the mat is procesing
					break; // no need to continue the loop, when the procedural mat change to not processing, this coroutine will go no task and end.
				}
			}
			yield return null;
		}

		// Runs only after the wait loop ends, so a material that never finishes processing leaves
		// the object unparented.
		transform.SetParentKeepLocalInfo(mTargetTransform);
	}
}
