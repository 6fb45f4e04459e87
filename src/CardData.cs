/*
 * Plain value holding one card's tier, type, move type and clone flag; the move type defaults to
 * Pawn when omitted.
 */
using UnityEngine;

public struct CardData
{
    public eCardTier cardTier;
    public eCardType cardType;
    public eMoveType cardMoveType;
    public bool isCloned;

    public CardData(eCardTier inCardTier, eCardType inCardType, bool inIsCloned, eMoveType inMoveType = eMoveType.Pawn)
    {
        cardTier = inCardTier;
        cardType = inCardType;
        isCloned = inIsCloned;
        cardMoveType = inMoveType;
    }
}
