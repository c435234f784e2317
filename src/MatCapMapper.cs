/*
 * Maps each element value to a pair of textures, one transparent and one opaque, held as fields of
 * a Unity asset. GetMatCapsByElement picks the pair with a switch and returns both through out
 * parameters, so a caller gets matching textures from one call.
 */
using UnityEngine;


public class MatCapMapper : ScriptableObject
{
    public Texture FireTransparent;
    public Texture FireOpaque;
    public Texture IceTransparent;
    public Texture IceOpaque;

    public Texture EarthTransparent;
    public Texture EarthOpaque;
    public Texture WaterTransparent;
    public Texture WaterOpaque;

    public Texture StoneTransparent;
    public Texture StoneOpaque;
    public Texture JungleTransparent;
    public Texture JungleOpaque;
    public Texture RuinTransparent;
    public Texture RuinOpaque;

    /// <summary>
    /// Both out parameters are assigned on every path. A texture field left unassigned in the asset
    /// comes back as null.
    /// </summary>
    public void GetMatCapsByElement( GameEnums.ELEMENTS aWantedElement, out Texture aTransparent, out Texture aOpaque )
    {
        switch( aWantedElement )
        {
            case GameEnums.ELEMENTS.FIRE:
                aTransparent = FireTransparent;
                aOpaque = FireOpaque;
                break;
            case GameEnums.ELEMENTS.ICE:
                aTransparent = IceTransparent;
                aOpaque = IceOpaque;
                break;
            case GameEnums.ELEMENTS.EARTH:
                aTransparent = EarthTransparent;
                aOpaque = EarthOpaque;
                break;
            case GameEnums.ELEMENTS.WATER:
                aTransparent = WaterTransparent;
                aOpaque = WaterOpaque;
                break;
            case GameEnums.ELEMENTS.STONE:
                aTransparent = StoneTransparent;
                aOpaque = StoneOpaque;
                break;
            case GameEnums.ELEMENTS.JUNGLE:
                aTransparent = JungleTransparent;
                aOpaque = JungleOpaque;
                break;
            case GameEnums.ELEMENTS.RUINED_CITY:
                aTransparent = RuinTransparent;
                aOpaque = RuinOpaque;
                break;
            // Any element without its own case above gets the fire pair, not nulls.
            default:
                aTransparent = FireTransparent;
                aOpaque = FireOpaque;
                break;
        }
    }
}
