/*
 * Flashes a set of renderers to one colour for a given time, then restores them. Awake records
 * each renderer's starting _Color by list index. StartBlinking restarts the Blink coroutine by
 * name, with its two arguments packed into an object array. StopAndReset halts it and restores the
 * colours at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlinkScript : MonoBehaviour
{
	public Color m_BlinkColor;

	public List<Renderer> m_TargetRenderers;

	private List<Color> mBaseColorList;
	private Color mSpiderHeadBaseColor;

	void Awake()
	{
		mBaseColorList = new List<Color>();
		for(int i = 0; i < m_TargetRenderers.Count; i++)
			mBaseColorList.Add(m_TargetRenderers[i].material.GetColor("_Color"));
	}

	public void SetSpiderHeadBaseColor(Color aColor)
	{
		mSpiderHeadBaseColor = aColor;
	}

	public void StartBlinking(float aTotalDuration, float aCoolDown)
	{
		StopCoroutine("Blink");

		StartCoroutine("Blink", new object[2]{aTotalDuration, aCoolDown});
	}

	public void StopAndReset()
	{
		StopCoroutine("Blink");

		ResetColors();
	}

	private IEnumerator Blink(object[] aParams)
	{
		float lTimeLeft = (float)aParams[0];
		float lCoolDown = (float)aParams[1];

		// Each flash takes the remaining time down by its flash and cool-down waits.
		while( lTimeLeft > 0 )
		{
			for(int i = 0; i < m_TargetRenderers.Count; i++)
			{
				m_TargetRenderers[i].material.SetColor("_Color", m_BlinkColor);
			}

			yield return new WaitForSeconds(0.05f);

			ResetColors();

			// For example, a cool-down of 0.2 takes about 0.25 off the remaining time with each
			// flash.
			lTimeLeft -= 0.05f + lCoolDown;

			yield return new WaitForSeconds(lCoolDown);
		}
	}

	private void ResetColors()
	{
		for(int i = 0; i < m_TargetRenderers.Count; i++)
		{
			// This renderer is restored to the colour given through SetSpiderHeadBaseColor, not to
			// the one recorded in Awake.
			if(m_TargetRenderers[i].name == "SkullSpiderHead")
			{
				m_TargetRenderers[i].material.SetColor("_Color", mSpiderHeadBaseColor);
			}
			else
				m_TargetRenderers[i].material.SetColor("_Color", mBaseColorList[i]);
		}
	}
}
