/*
 * Models one dungeon floor as a grid of nodes, one for each tile state passed in, indexed [x, y].
 * The constructor builds every node first, then creates the King grid strategy and has it set each
 * node's King neighbours. Other move types get no strategy, so GridStratergyForMoveType returns
 * null for them. The move checks combine IsOnFloor with a tile's current state, and
 * CheckBossDefeated scans all tiles for enemies.
 */
using UnityEngine;

/// <summary>
/// One dungeon floor: its tiles as nodes, indexed [x, y], and the move strategies on them.
/// </summary>
public class Floor
{
    public enum eTileState
    {
        Empty,
        Blocked,
        Enemy,
        Morphy,
        Stairs
    }

    public enum eStairLockType
    {
        Unlocked
    }

    private readonly int _sizeX;
    private readonly int _sizeY;
    private readonly bool _isBossFloor;
    private readonly GridStratergy[] _gridStratergies;

    public Node[,] Nodes { get; private set; }

    public Floor(eTileState[,] inTileStates, bool inIsBossFloor)
    {
        // Dimension 0 is the width in x and dimension 1 the height in y, matching Nodes.
        _sizeX = inTileStates.GetLength(0);
        _sizeY = inTileStates.GetLength(1);
        _isBossFloor = inIsBossFloor;

        Nodes = new Node[_sizeX, _sizeY];
        for (int x = 0; x < _sizeX; x++)
        {
            for (int y = 0; y < _sizeY; y++)
            {
                Nodes[x, y] = new Node(x, y, inTileStates[x, y]);
            }
        }

        // King is the one strategy there is; the other move types have none.
        _gridStratergies = new GridStratergy[System.Enum.GetValues(typeof(eMoveType)).Length];
        _gridStratergies[(int)eMoveType.King] = new GridStratergyKing(_sizeX, _sizeY, this);
        // Runs once per node after the whole grid exists, since neighbour links read nodes from
        // this floor.
        foreach (Node node in Nodes)
        {
            _gridStratergies[(int)eMoveType.King].GetNSetNodeNeighbours(node);
        }
    }

    public GridStratergy GridStratergyForMoveType(eMoveType inMoveType)
    {
        return _gridStratergies[(int)inMoveType];
    }

    public bool IsValidMorphyMove(Vector2Int inPos)
    {
        if (!IsOnFloor(inPos))
        {
            return false;
        }
        eTileState state = Nodes[inPos.x, inPos.y].State;
        // Moving onto an enemy captures it.
        return state == eTileState.Empty || state == eTileState.Enemy || state == eTileState.Stairs;
    }

    public bool IsValidEnemyMove(Vector2Int inPos)
    {
        if (!IsOnFloor(inPos))
        {
            return false;
        }
        eTileState state = Nodes[inPos.x, inPos.y].State;
        // Enemies cannot enter stairs, blocked tiles or other enemies' tiles, but they may move
        // onto Morphy.
        return state == eTileState.Empty || state == eTileState.Morphy;
    }

    /// <summary>
    /// True on a boss floor with no enemy left.
    /// </summary>
    public bool CheckBossDefeated
    {
        get
        {
            if (!_isBossFloor)
            {
                return false;
            }
            foreach (Node node in Nodes)
            {
                if (node.State == eTileState.Enemy)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public bool IsOnFloor(Vector2Int inPos)
    {
        return inPos.x >= 0 && inPos.y >= 0 && inPos.x < _sizeX && inPos.y < _sizeY;
    }
}
