/*
 * Sets this object's UISprite name from the current hero. It refreshes the name when enabled and
 * whenever LOCALIZED_CHANGED fires. Unless m_UseSpecialIFavailable is set, the three special hero
 * variants use their base hero's name, so they share its sprite.
 */
using UnityEngine;
using FrimaEngine;

public class GlyphsLocaliserByHero : MonoBehaviour
{
    public string m_ShortSpriteName;
    public bool m_UseSpecialIFavailable = false;

	void Awake ()
    {
        // Awake and OnEnable both run on first activation. Removing the listener before adding it
        // keeps only one subscription.
        Messenger.RemoveListener(EventConstants.LOCALIZED_CHANGED, UpdateContent);
        Messenger.AddListener(EventConstants.LOCALIZED_CHANGED, UpdateContent);

        UpdateContent();
	}

    void OnEnable()
    {
        Messenger.RemoveListener(EventConstants.LOCALIZED_CHANGED, UpdateContent);
        Messenger.AddListener(EventConstants.LOCALIZED_CHANGED, UpdateContent);

        UpdateContent();
    }

    void OnDisable()
    {
        Messenger.RemoveListener(EventConstants.LOCALIZED_CHANGED, UpdateContent);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener(EventConstants.LOCALIZED_CHANGED, UpdateContent);
    }

    private void UpdateContent()
    {
        if (m_UseSpecialIFavailable)
        {
            string tHeroName = PlayerProfileManager.Instance.GetCurrentHeroRData().name;
            // Uses the current hero's own name, special variants included. With a short name of
            // "A" and a hero name of "H", the sprite becomes "A_H_UI".
            gameObject.GetComponent<UISprite>().spriteName = m_ShortSpriteName + "_" + tHeroName + "_UI";
        }
            
        // No special here
        else
        {
            string tHeroName = GetHeroNameNoSpecial();
            gameObject.GetComponent<UISprite>().spriteName = m_ShortSpriteName + "_" + tHeroName + "_UI";
        }

    }

    /// <summary>
    /// Maps each of the three special heroes to its base hero. Every other hero, including any
    /// later added, falls through to its own name.
    /// </summary>
    private string GetHeroNameNoSpecial()
    {
        GameEnums.HEROES currentHeroEnum = PlayerProfileManager.Instance.GetCurrentHero();
        switch (currentHeroEnum)
        {
            case GameEnums.HEROES.KOPAKA_ICE_SPECIAL:
                return GameEnums.HEROES.KOPAKA_ICE.ToRData().name;

            case GameEnums.HEROES.ONUA_EARTH_SPECIAL:
                return GameEnums.HEROES.ONUA_EARTH.ToRData().name;

            case GameEnums.HEROES.TAHU_FIRE_SPECIAL:
                return GameEnums.HEROES.TAHU_FIRE.ToRData().name;

            default:
                return currentHeroEnum.ToRData().name;
        }
    }
}
