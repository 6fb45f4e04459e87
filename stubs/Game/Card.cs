// Stand-in for the cards in the player's hand, which are not in this code: the card play that
// highlights a card is missing, so the host's set or a test gives whether one is highlighted.
public static class Card
{
    public static bool IsAnyCardHighlighted = false;
}
