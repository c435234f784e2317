/// <summary>
/// Holds two flags: lord spider killed, and lord spider token seen.
/// </summary>
public class BossKillHeroInfo
{
    public bool mHasKilledLordSpider;
    public bool mHasSeenLordSpiderToken;
}
