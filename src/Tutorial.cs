/*
 * Shows the illustration for the tutorial that TutorialManager has selected: the tutorial id is
 * mapped to an atlas base name and a sprite base name, suffixed with "_Atlas" and "_UI", and
 * applied to the image sprite. Closing hides the tutorial screen and sets the time scale back to 1
 * under the TUTORIAL setter id.
 */
using FrimaEngine;

public class Tutorial : UIScreen
{
	public UISprite m_ImageContainer;

	private string GetAtlasName(GameEnums.TUTORIAL aTutoId)
	{
		switch (aTutoId)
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
		// Ids not listed fall back to the attack images, as GetSpriteName does; MASK, for example,
		// gives "HowToPlay_MaskRecovery_Atlas" with "TutorialMaskRecovery_UI".
		default:
			return "HowToPlay_Attack";
		}
	}

	private string GetSpriteName(GameEnums.TUTORIAL aTutoId)
	{
		switch (aTutoId)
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
		default:
			return "TutorialAttack";
		}
	}

	/// <summary>
	/// The image is chosen once here, so m_TutorialToShow has to be set before this screen wakes.
	/// </summary>
	private void Awake()
	{
		SetImage();
	}

	public void OnBackClick()
	{
		MonoSingleton<LegoScreenManager>.Instance.HideScreen(ERDataUtil.ToRData(GameEnums.SCREEN.TUTORIAL));
		MonoSingleton<TimeScaleManager>.Instance.SetTimeScale(1f, GameEnums.TIME_SCALE_SETTER.TUTORIAL);
	}

	private void SetImage()
	{
		m_ImageContainer.ChangeAtlas(GetAtlasName(MonoSingleton<TutorialManager>.Instance.m_TutorialToShow) + "_Atlas");
		m_ImageContainer.spriteName = GetSpriteName(MonoSingleton<TutorialManager>.Instance.m_TutorialToShow) + "_UI";
		m_ImageContainer.gameObject.SetActive(value: true);
	}
}
