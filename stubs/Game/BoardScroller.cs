// Stand-in for the board's scrolling, which is not in this code: it keeps whether the board may scroll.
public static class BoardScroller
{
    public static bool IsScrollable = true;

    public static void SetScrollable(bool inIsScrollable)
    {
        IsScrollable = inIsScrollable;
    }
}
