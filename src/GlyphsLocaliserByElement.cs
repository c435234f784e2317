/*
 * Sets this object's UISprite name from the current hero's element. It refreshes the name when
 * enabled and whenever LOCALIZED_CHANGED fires.
 */
using UnityEngine;
using FrimaEngine;

public class GlyphsLocaliserByElement : MonoBehaviour
{
    public string m_ShortSpriteName;

	void Awake ()
    {
        Messenger.RemoveListener(EventConstants.LOCALIZED_CHANGED, UpdateContent);
        // Awake and OnEnable both run on first activation. Removing the listener before adding it
        // keeps a single subscription, so UpdateContent runs once per message.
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
        string tHeroElementName = PlayerProfileManager.Instance.GetHeroElement(PlayerProfileManager.Instance.GetCurrentHero()).ToRData().name;
        // With a short name of "A" and an element name of "B", the sprite becomes "A_B_UI". A
        // UISprite must be on the same object.
        gameObject.GetComponent<UISprite>().spriteName = m_ShortSpriteName + "_" + tHeroElementName + "_UI";
    }
}
