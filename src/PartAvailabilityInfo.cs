/// <summary>
/// Holds three independent flags for a part: unlocked, unlockable and seen.
/// </summary>
public class PartAvailabilityInfo
{
    public bool mIsUnlocked;
    public bool mIsUnlockable;
    public bool mPartSeen;
}
