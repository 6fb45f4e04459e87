/*
 * Keeps one saved run as a fixed record. The constructor takes all 27 values and stores each as
 * given, with no checks or defaults, and the class has no other members that read or change them.
 * Struct fields such as the Vector2Int positions are copied in. The five arrays are held by
 * reference, so readonly fixes which array a field points at but not what the array contains.
 */
using UnityEngine;

/// <summary>
/// A run as saved between sessions: where it stands, its floor's tiles, and its capture targets.
/// </summary>
public class RunData
{
    public readonly int ChapterFloorNum;
    public readonly int Level;
    public readonly int ChapterNum;
    public readonly int FloorNum;
    public readonly bool HasWon;
    public readonly bool IsBossFloor;
    public readonly int ShopKeyTiles;
    public readonly Vector2Int PlayerMorphyTilePos;
    public readonly Vector2Int CameraTilePos;
    public readonly Floor.eStairLockType StairLockType;
    public readonly int MovesBeforeDiminish;
    public readonly int ShopMoveCountdown;
    /// <summary>
    /// The caller's array itself is kept, so later writes to its cells show through this field. A
    /// null or empty array is stored as it is.
    /// </summary>
    public readonly Floor.eTileState[,] TileStates;
    public readonly Dungeon.eShopItem ItemBeingUsed;
    public readonly Vector2Int SwapLastMorphyPos;
    /// <summary>
    /// The three CaptureTarget arrays are stored separately, so nothing here makes their lengths
    /// agree.
    /// </summary>
    public readonly Vector2Int[] CaptureTargetPos;
    public readonly eMoveType[] CaptureTargetNextMoveTypes;
    public readonly Enemy.eEnemyUnit[] CaptureTargetNextUnits;
    public readonly int EnemyDropIndex;
    public readonly int EnemyDropCard;
    public readonly bool UsedSwitcher;
    public readonly bool UsedPromoter;
    /// <summary>
    /// Like TileStates, this array is shared with whoever passed it in rather than copied.
    /// </summary>
    public readonly CardData[] CardArray;
    public readonly int ChapterPromoterFillProgress;
    public readonly int ChapterSwitchFillProgress;
    public readonly int ChapterCardsUsed;
    public readonly bool TryGetGodCardReward;

    /// <summary>
    /// The parameters run in the same order as the fields. Many neighbours share a type, such as
    /// the runs of ints and bools and the Vector2Int pairs, so swapping two arguments still
    /// compiles and quietly stores each value in the other's field.
    /// </summary>
    public RunData(
        int inChapterFloorNum,
        int inLevel,
        int inChapterNum,
        int inFloorNum,
        bool inHasWon,
        bool inIsBossFloor,
        int inShopKeyTiles,
        Vector2Int inPlayerMorphyTilePos,
        Vector2Int inCameraTilePos,
        Floor.eStairLockType inStairLockType,
        int inMovesBeforeDiminish,
        int inShopMoveCountdown,
        Floor.eTileState[,] inTileStates,
        Dungeon.eShopItem inItemBeingUsed,
        Vector2Int inSwapLastMorphyPos,
        Vector2Int[] inCaptureTargetPos,
        eMoveType[] inCaptureTargetNextMoveTypes,
        Enemy.eEnemyUnit[] inCaptureTargetNextUnits,
        int inEnemyDropIndex,
        int inEnemyDropCard,
        bool inUsedSwitcher,
        bool inUsedPromoter,
        CardData[] inCardArray,
        int inChapterPromoterFillProgress,
        int inChapterSwitchFillProgress,
        int inChapterCardsUsed,
        bool inTryGetGodCardReward)
    {
        ChapterFloorNum = inChapterFloorNum;
        Level = inLevel;
        ChapterNum = inChapterNum;
        FloorNum = inFloorNum;
        HasWon = inHasWon;
        IsBossFloor = inIsBossFloor;
        ShopKeyTiles = inShopKeyTiles;
        PlayerMorphyTilePos = inPlayerMorphyTilePos;
        CameraTilePos = inCameraTilePos;
        StairLockType = inStairLockType;
        MovesBeforeDiminish = inMovesBeforeDiminish;
        ShopMoveCountdown = inShopMoveCountdown;
        TileStates = inTileStates;
        ItemBeingUsed = inItemBeingUsed;
        SwapLastMorphyPos = inSwapLastMorphyPos;
        CaptureTargetPos = inCaptureTargetPos;
        CaptureTargetNextMoveTypes = inCaptureTargetNextMoveTypes;
        CaptureTargetNextUnits = inCaptureTargetNextUnits;
        EnemyDropIndex = inEnemyDropIndex;
        EnemyDropCard = inEnemyDropCard;
        UsedSwitcher = inUsedSwitcher;
        UsedPromoter = inUsedPromoter;
        CardArray = inCardArray;
        ChapterPromoterFillProgress = inChapterPromoterFillProgress;
        ChapterSwitchFillProgress = inChapterSwitchFillProgress;
        ChapterCardsUsed = inChapterCardsUsed;
        TryGetGodCardReward = inTryGetGodCardReward;
    }
}
