/*
 * Gives every child renderer a matcap texture chosen by element. The element is the current map's
 * element in game, or the hero's element otherwise. Transparent shaders get one texture and all
 * other shaders get the other. Refresh applies them again.
 */
using UnityEngine;
using FrimaEngine;

public class MatCapSetter : MonoBehaviour 
{
	private MatCapMapper mMapper;

	private Texture mTransparentMatCap;
	private Texture mOpaqueMatCap;

	// Use this for initialization
	void Start () 
	{
		RData mapperRef = new RData("Prefabs", "MatCapMapper", typeof(MatCapMapper));
		// If the loaded asset is not a MatCapMapper, the mapper stays null and SetMatCaps does
		// nothing.
		mMapper = mapperRef.target as MatCapMapper;
		mTransparentMatCap = new Texture();
		mOpaqueMatCap = new Texture();

		SetMatCaps();
	}

	public void Refresh()
	{
		SetMatCaps();
	}

	private void SetMatCaps()
	{
		if(mMapper == null) return;

		if(MonoSingleton<ApplicationManager>.Instance.m_IsInGame)
		{
			mMapper.GetMatCapsByElement(MonoSingleton<PlayerProfileManager>.Instance.m_CurrentMapElement, out mTransparentMatCap, out mOpaqueMatCap);
		}
		else
		{
			mMapper.GetMatCapsByElement(MonoSingleton<PlayerProfileManager>.Instance.GetHeroElement(GetComponent<ToaFXHandler>().m_HeroType), out mTransparentMatCap, out mOpaqueMatCap);
		}

		Renderer[] rends = GetComponentsInChildren<Renderer>();

		foreach(Renderer r in rends)
		{
			// The shader name suffix alone decides which of the two textures a renderer gets.
			bool transparentMat = r.material.shader.name.EndsWith("_Transparent");

			if(transparentMat)
			{
				r.material.SetTexture("_MatCap", mTransparentMatCap);
			}
			else
			{
				r.material.SetTexture("_MatCap", mOpaqueMatCap);
			}
		}
	}
}
