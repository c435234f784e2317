// Stand-in for the NGUI widget library (not its code): widgets keep text, sprite, atlas and alpha, buttons and sliders run their delegates, tweens move over unscaled time; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A callback that a button or slider runs.</summary>
[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	private Callback m_Callback;

	public EventDelegate(Callback aCallback)
	{
		m_Callback = aCallback;
	}

	/// <summary>Runs the callback; false when there is none.</summary>
	public bool Execute()
	{
		if (m_Callback == null)
		{
			return false;
		}
		m_Callback();
		return true;
	}

	/// <summary>Runs every delegate of the list, from a copy, so a callback may replace or edit the list.</summary>
	public static void Execute(List<EventDelegate> aList)
	{
		if (aList == null)
		{
			return;
		}
		foreach (EventDelegate lDelegate in aList.ToArray())
		{
			if (lDelegate != null)
			{
				lDelegate.Execute();
			}
		}
	}
}

public class UIWidget : MonoBehaviour
{
	private float m_Alpha = 1f;
	private bool m_IsDirty;

	public float alpha
	{
		get { return m_Alpha; }
		set { m_Alpha = value; SetDirty(); }
	}

	/// <summary>Stand-in read-back: true from a change (or SetDirty) until the widget is redrawn at the end of the frame.</summary>
	public bool isDirty
	{
		get { return m_IsDirty; }
	}

	public void SetDirty()
	{
		m_IsDirty = true;
	}

	protected virtual void LateUpdate()
	{
		m_IsDirty = false;
	}
}

public class UISprite : UIWidget
{
	private string m_SpriteName;
	private string m_AtlasName;

	public string spriteName
	{
		get { return m_SpriteName; }
		set { m_SpriteName = value; SetDirty(); }
	}

	/// <summary>The atlas last given to ChangeAtlas (art is never loaded).</summary>
	public string atlasName
	{
		get { return m_AtlasName; }
	}

	/// <summary>Studio addition to NGUI: switches the sprite to the atlas of that name.</summary>
	public void ChangeAtlas(string aAtlasName)
	{
		m_AtlasName = aAtlasName;
		SetDirty();
	}
}

public class UILabel : UIWidget
{
	private string m_Text = "";

	public string text
	{
		get { return m_Text; }
		set { m_Text = value; SetDirty(); }
	}
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	private bool m_IsEnabled = true;

	public bool isEnabled
	{
		get { return m_IsEnabled; }
		set { m_IsEnabled = value; }
	}

	/// <summary>Stand-in for a press: runs the onClick delegates when the button is enabled and active; true when they ran.</summary>
	public bool Click()
	{
		if (!m_IsEnabled || !enabled || !gameObject.activeInHierarchy)
		{
			return false;
		}
		EventDelegate.Execute(onClick);
		return true;
	}

	/// <summary>NGUI delivers a press as the OnClick message.</summary>
	void OnClick()
	{
		Click();
	}
}

public class UISlider : MonoBehaviour
{
	/// <summary>Run after each change of value (the inspector wires the game's handlers here).</summary>
	public List<EventDelegate> onChange = new List<EventDelegate>();
	private float m_Value = 1f;
	private float m_Alpha = 1f;

	/// <summary>Between 0 and 1; a change runs onChange.</summary>
	public float value
	{
		get { return m_Value; }
		set
		{
			float lValue = System.Math.Min(1f, System.Math.Max(0f, value));
			if (lValue != m_Value)
			{
				m_Value = lValue;
				EventDelegate.Execute(onChange);
			}
		}
	}

	public float alpha
	{
		get { return m_Alpha; }
		set { m_Alpha = value; }
	}
}

public class UICamera : MonoBehaviour
{
	/// <summary>Studio addition to NGUI: whether this camera's UI takes input.</summary>
	public bool AllowInputs = true;
}

/// <summary>Moves a factor from 0 to 1 over duration seconds of unscaled time once played.</summary>
public class UITweener : MonoBehaviour
{
	public float duration = 1f;
	private float m_Factor;
	private bool m_IsPlaying;

	public float tweenFactor
	{
		get { return m_Factor; }
	}

	public bool isPlaying
	{
		get { return m_IsPlaying; }
	}

	/// <summary>Plays toward the end from where the tween stands, applying that point at once.</summary>
	public void PlayForward()
	{
		m_IsPlaying = true;
		enabled = true;
		OnUpdate(m_Factor);
	}

	void Update()
	{
		if (!m_IsPlaying)
		{
			return;
		}
		m_Factor = duration > 0f ? System.Math.Min(1f, m_Factor + Time.unscaledDeltaTime / duration) : 1f;
		OnUpdate(m_Factor);
		if (m_Factor >= 1f)
		{
			m_IsPlaying = false;
			enabled = false;
		}
	}

	protected virtual void OnUpdate(float aFactor)
	{
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float aFactor)
	{
		transform.localPosition = Vector3.Lerp(from, to, aFactor);
	}
}
