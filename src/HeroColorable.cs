/*
 * Pushes a palette chosen by hero into the renderer's procedural material, and redoes it whenever
 * the selected hero changes, even in the editor.
 */
using UnityEngine;

using FrimaEngine;

[ExecuteInEditMode]
public class HeroColorable : MonoBehaviour 
{
	public GameEnums.HEROES				m_WantedColor;
	private GameEnums.HEROES			mCurrentSelection;
	private RData			mColorDefScriptObj;
	private HeroColorManager	mColorDef;
	private ProceduralMaterial	mMat;
	
	void Start()
	{
		// Start loads the colour manager, and Update and UpdateSubstanceColor rely on mColorDef
		// having been set here.
		mColorDefScriptObj 		= 	new RData("Prefabs", "HeroColorManager", typeof(HeroColorManager));	
        mColorDef 				= 	mColorDefScriptObj.target as HeroColorManager;
		mCurrentSelection		= 	m_WantedColor;
		
		UpdateSubstanceColor();
	}
	
	void Update()
	{
		if (mCurrentSelection != m_WantedColor)
		{
			mCurrentSelection = m_WantedColor;
			
			UpdateSubstanceColor();
		}
	}
	
	public void UpdateSubstanceColor()
	{
		ProceduralMaterial 				lMat 				= 	renderer.sharedMaterial as ProceduralMaterial;
		System.Collections.Generic.List<Color> 	lColorPalette	=	mColorDef.GetColorListByHero(m_WantedColor);
		
		for(int i = 0; i < lColorPalette.Count; ++i)
		{
			// Palette entries map to inputs named Color1, Color2 and so on, so entry 0 sets
			// "Color1".
			lMat.SetProceduralColor("Color" + (i + 1), lColorPalette[i]);
		}

		lMat.RebuildTextures();
		
		// Kept so that IsProcessing can report whether the rebuild is still running; it returns
		// false before the first update.
		mMat = lMat;
	}
	
	// Implemented as an editor utility, we need to make sure our testing tool has generated the new color for us before going forth.
	public bool IsProcessing()
	{
		if (mMat != null)
		{
			return mMat.isProcessing;
		}
		
		return false;
	}
}
