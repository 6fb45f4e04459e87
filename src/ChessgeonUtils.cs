using System.Globalization;

/// <summary>
/// How figures are written on screen.
/// </summary>
public static class ChessgeonUtils
{
    /// <summary>
    /// Digits with thousands separators, whatever the culture: 12345 gives "12,345".
    /// </summary>
    public static string FormatScoreString(int inScore)
    {
        return inScore.ToString("N0", CultureInfo.InvariantCulture);
    }

    public static string FormatGemString(int inGems)
    {
        return inGems.ToString("N0", CultureInfo.InvariantCulture);
    }
}
