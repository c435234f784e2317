/*
 * Shows paged tutorial images, stepping a page index from 0 to 5 with next and previous buttons.
 * Each index is cast to the tutorial enum, mapped to an atlas and sprite name, and applied by
 * SetImage. Awake shows the first page and logs a page view.
 */
using UnityEngine;
using FrimaEngine;

public class HowToPlay : UIScreen
{
	private const int MIN_ATLAS = 0;
	private const int MAX_ATLAS = 5;
	public UISprite m_ImageContainer;

	private int mCurrentAtlasId;
	private string mAtlasName;
	public UIButton m_LeftButton;
	public UIButton m_RightButton;

	/// <summary>
	/// Any value without a case falls back to the attack names, both here and in GetSpriteName, so
	/// the atlas and sprite still match.
	/// </summary>
	private string GetAtlasName(GameEnums.TUTORIAL aTutoId)
	{
		switch(aTutoId)
		{
		case GameEnums.TUTORIAL.BASIC_ATTACK:
			return "HowToPlay_Attack";
		case GameEnums.TUTORIAL.BASIC_MOVE:
			return "HowToPlay_Move";
		case GameEnums.TUTORIAL.COMBO_STREAK:
			return "HowToPlay_Combo";
		case GameEnums.TUTORIAL.MASK:
			return "HowToPlay_MaskRecovery";
		case GameEnums.TUTORIAL.PROTECTOR:
			return "HowToPlay_Protector";
		case GameEnums.TUTORIAL.SIGNATURE_MOVE:
			return "HowToPlay_SignatureMove1";
		}
		return  "HowToPlay_Attack";
	}
	private string GetSpriteName(GameEnums.TUTORIAL aTutoId)
	{
		switch(aTutoId)
		{
		case GameEnums.TUTORIAL.BASIC_ATTACK:
			return "TutorialAttack";
		case GameEnums.TUTORIAL.BASIC_MOVE:
			return "TutorialMove";
		case GameEnums.TUTORIAL.COMBO_STREAK:
			return "TutorialCombo";
		case GameEnums.TUTORIAL.MASK:
			return "TutorialMaskRecovery";
		case GameEnums.TUTORIAL.PROTECTOR:
			return "TutorialProtector";
		case GameEnums.TUTORIAL.SIGNATURE_MOVE:
			return "TutorialSignatureMove1";
		}
		return  "TutorialAttack";
	}
	private void Awake()
	{
		mCurrentAtlasId = 0;

		UpdateButtonEnabled();
		SetImage();
		
		AnalycticManager.Instance.LogPageView("HowToPlay");
	}

	private void UpdateButtonEnabled()
	{
		// Disabling the buttons at the bounds keeps clicks within 0 to 5; the Min/Max clamps in
		// the click handlers guard the same range.
		m_LeftButton.isEnabled = (mCurrentAtlasId == MIN_ATLAS) ? false : true;
		m_RightButton.isEnabled = (mCurrentAtlasId == MAX_ATLAS) ? false : true;

	}

	public void OnBackClick()
	{
		// The pause screen is shown again only when it is recorded as the last screen; clearing
		// the record keeps a later back from reopening it.
		if(ApplicationManager.Instance.m_LastUIRData == ERDataUtil.ToRData(GameEnums.SCREEN.PAUSE))
		{
			ScreenManager.Instance.ShowScreen(ERDataUtil.ToRData(GameEnums.SCREEN.PAUSE));
			ApplicationManager.Instance.m_LastUIRData = null;
		}
		LegoScreenManager.Instance.HideScreen(ERDataUtil.ToRData(GameEnums.SCREEN.HOW_TO_PLAY));
	}
	void SetImage()
	{
		// Page order follows the enum's numeric values; a page whose value is COMBO_STREAK loads
		// "HowToPlay_Combo_Atlas" with sprite "TutorialCombo_UI".
		m_ImageContainer.ChangeAtlas( GetAtlasName((GameEnums.TUTORIAL)mCurrentAtlasId) + "_Atlas");
		m_ImageContainer.spriteName = GetSpriteName((GameEnums.TUTORIAL)mCurrentAtlasId) + "_UI";
		m_ImageContainer.gameObject.SetActive(true);
	}


	public void OnNextClick()
	{
		// The index is incremented and then clamped, so from 5 it goes to 6 and back to 5.
		mCurrentAtlasId = Mathf.Min(MAX_ATLAS, ++mCurrentAtlasId);
		UpdateButtonEnabled();
		SetImage();

	}

	public void OnPreviousClick()
	{
		mCurrentAtlasId = Mathf.Max(MIN_ATLAS, --mCurrentAtlasId);
		UpdateButtonEnabled();
		SetImage();
	}
}
