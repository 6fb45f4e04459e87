// Stand-in for the dungeon's HUD, which is not in this code: it keeps whether the health bar and the
// extra-draw icon are shown.
public static class DungeonDisplay
{
    public static bool IsHealthBarShown = true;
    public static bool IsExtraDrawIconShown = true;

    public static void HideHealthBar()
    {
        IsHealthBarShown = false;
    }

    public static void HideExtraDrawIcon()
    {
        IsExtraDrawIconShown = false;
    }
}
