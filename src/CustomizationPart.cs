/// <summary>
/// One customization part: the slot of a hero's element, drawn in the colours of another element.
/// </summary>
public class CustomizationPart
{
	public GameEnums.ELEMENTS heroElement;
	public GameEnums.CUSTOMIZATION_PART partId;
	public GameEnums.ELEMENTS partElement;

	public CustomizationPart(GameEnums.ELEMENTS aHeroElement, GameEnums.CUSTOMIZATION_PART aPartId, GameEnums.ELEMENTS aPartElement)
	{
		heroElement = aHeroElement;
		partId = aPartId;
		partElement = aPartElement;
	}
}
