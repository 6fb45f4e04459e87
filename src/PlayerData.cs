/// <summary>
/// What is saved of the player between runs: gems, the soul's purification and the no-ads purchase.
/// </summary>
public class PlayerData
{
    public const int MAX_PURIFICATION_TIER = 4;

    public int Gems { get; private set; }
    /// <summary>
    /// 1 to 4; tier 4 unlocks endless mode.
    /// </summary>
    public int PurificationTier { get; private set; }
    /// <summary>
    /// 0 to 1 within the tier.
    /// </summary>
    public float PurificationFill { get; private set; }
    /// <summary>
    /// Only the saved data can make this true; nothing in this code buys it.
    /// </summary>
    public bool NoAdsPurchased { get; private set; }

    public bool IsEndlessModeUnlocked
    {
        get { return PurificationTier >= MAX_PURIFICATION_TIER; }
    }

    public PlayerData(int inGems = 0, int inPurificationTier = 1, float inPurificationFill = 0f, bool inNoAdsPurchased = false)
    {
        Gems = inGems;
        PurificationTier = inPurificationTier;
        PurificationFill = inPurificationFill;
        NoAdsPurchased = inNoAdsPurchased;
    }

    /// <summary>
    /// One gem per 100 points of score, times the multiplier; added to the total and returned.
    /// </summary>
    public int AwardGems(int inScore, int inMultiplier)
    {
        int gems = (inScore / 100) * inMultiplier;
        Gems += gems;
        return gems;
    }

    /// <summary>
    /// The fill grows by the power / 100; each full bar below the last tier raises the tier and the
    /// rest carries over. The last tier's bar stays full.
    /// </summary>
    public void IncreasePurification(int inPurifyingPower)
    {
        PurificationFill += inPurifyingPower / 100f;
        while (PurificationFill >= 1f && PurificationTier < MAX_PURIFICATION_TIER)
        {
            PurificationFill -= 1f;
            PurificationTier++;
        }
        if (PurificationTier >= MAX_PURIFICATION_TIER)
        {
            PurificationFill = 1f;
        }
    }
}
