/*
 * Cross-fades a pair of background sprites to the element of the current hero. On each
 * hero-changed message, the element that was last faded in becomes the current one and the profile
 * supplies the next. If the next sprite's name differs, both sprites get their element's atlas and
 * sprite, and FadeInBg1 is restarted. That coroutine lowers the current sprite's alpha while
 * raising the next one's every frame.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class HeroSelectorBackground : FrimaEngine.UIScreen
{
    public UISprite m_Background1;
    public UISprite m_Background2;

    /// <summary>
    /// m_Current is the sprite fading out and m_Next the one fading in. Start assigns them
    /// background 1 and 2.
    /// </summary>
    public UISprite m_Current;
    public UISprite m_Next;

    private GameEnums.ELEMENTS m_CurrentElement;
    private GameEnums.ELEMENTS m_NextElement;

    /// <summary>
    /// Alpha changes by 0.001 × FADE_SPEED per frame. At 10 that is 0.01, so a fade lasts about 100
    /// frames.
    /// </summary>
    public int FADE_SPEED = 10;

    // Use this for initialization
    void Start()
    {
        Messenger.AddListener( EventConstants.HERO_SELECTOR_HERO_CHANGED, OnHeroChanged );
        // Both elements start equal, so the first SetProperTexture puts the same image on both
        // sprites.
        m_CurrentElement = MonoSingleton<PlayerProfileManager>.Instance.GetHeroElement(
            MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHero());

        m_NextElement = MonoSingleton<PlayerProfileManager>.Instance.GetHeroElement(
            MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHero());

        m_Current = m_Background1;
        m_Next = m_Background2;

        SetProperTexture();
    }

    void OnDestroy()
    {
        // The coroutine is started by name, so it must be stopped by the same name.
        StopCoroutine("FadeInBg1");
        Messenger.RemoveListener(EventConstants.HERO_SELECTOR_HERO_CHANGED, OnHeroChanged);
        base.OnDestroy();
    }

    void OnHeroChanged()
    {
        // The previous target becomes the current one, so the fade starts from the image last
        // faded in.
        m_CurrentElement = m_NextElement;
        m_NextElement = MonoSingleton<PlayerProfileManager>.Instance.GetHeroElement(
            MonoSingleton<PlayerProfileManager>.Instance.GetCurrentHero()); 
        
        UpdateTexture();

    }

    void UpdateTexture()
    {
        bool mWasChanged = SetProperTexture();

        // The fade restarts only when the sprites were changed. If the next sprite already shows
        // the new element, nothing happens.
        if(mWasChanged)
        {
            StopCoroutine("FadeInBg1");
            StartCoroutine("FadeInBg1");
        }
    }
    bool SetProperTexture()
    {
        // Only the next sprite's name is compared. On a change, both sprites are reloaded from
        // their elements and activated.
        if(m_Next.spriteName != GetSpriteName(m_NextElement))
        {
            m_Current.ChangeAtlas(GetAtlasName(m_CurrentElement));
            m_Current.spriteName = GetSpriteName(m_CurrentElement);
            m_Current.SetDirty();
            m_Current.gameObject.SetActive(true);

            m_Next.ChangeAtlas(GetAtlasName(m_NextElement));
            m_Next.spriteName = GetSpriteName(m_NextElement);
            m_Next.SetDirty();
            m_Next.gameObject.SetActive(true);

            return true;
        }

        return false;
    }

    string GetAtlasName(GameEnums.ELEMENTS aElement)
    {
        // Any element not listed falls back to the fire atlas, and GetSpriteName falls back to the
        // fire sprite the same way.
        switch(aElement)
        {
            case GameEnums.ELEMENTS.FIRE:
                return "HeroSelector_Fire_Background_Atlas";
            case GameEnums.ELEMENTS.ICE:
                return "HeroSelector_Ice_Background_Atlas";
            case GameEnums.ELEMENTS.EARTH:
                return "HeroSelector_Earth_Background_Atlas";
            case GameEnums.ELEMENTS.WATER:
                return "HeroSelector_Water_Background_Atlas";
            case GameEnums.ELEMENTS.STONE:
                return "HeroSelector_Stone_Background_Atlas";
            case GameEnums.ELEMENTS.JUNGLE:
                return "HeroSelector_Jungle_Background_Atlas";
            default:
                return "HeroSelector_Fire_Background_Atlas";
        }
    }

    string GetSpriteName(GameEnums.ELEMENTS aElement)
    {
        switch (aElement)
        {
            case GameEnums.ELEMENTS.FIRE:
                return "Fire_Background";
            case GameEnums.ELEMENTS.ICE:
                return "Ice_Background";
            case GameEnums.ELEMENTS.EARTH:
                return "Earth_Background";
            case GameEnums.ELEMENTS.WATER:
                return "Water_Background";
            case GameEnums.ELEMENTS.STONE:
                return "Stone_Background";
            case GameEnums.ELEMENTS.JUNGLE:
                return "Jungle_Background";
            default:
                return "Fire_Background";
        }
    }

    IEnumerator FadeInBg1()
    {
        // The alphas reset on every run, so a restarted fade jumps to a fully shown current sprite
        // and a hidden next one.
        m_Current.alpha = 1.0f;
        m_Next.alpha = 0.0f;


        while (m_Current.alpha > 0.0f)
        {
            m_Current.alpha -= 0.001f * FADE_SPEED;
            m_Next.alpha += 0.001f * FADE_SPEED;
            yield return null;
        }

        // Steps of 0.01 can overshoot, so both alphas are set to their exact end values after the
        // loop.
        m_Next.alpha = 1.0f;
        m_Current.alpha = 0.0f;
        SwapBGInfo();
    }

    void SwapBGInfo()
    {
        if (m_Current == m_Background1)
        {
            m_Current = m_Background1;
            m_Next = m_Background2;
        }
        else
        {
            m_Current = m_Background2;
            m_Next = m_Background1;
        }
    }

    public void SwapBackground(GameEnums.ELEMENTS aElement)
    {
    }
}
