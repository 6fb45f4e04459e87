using UnityEngine;

/// <summary>
/// How pieces of one move type step on a floor: neighbours, costs and possible moves.
/// </summary>
public abstract class GridStratergy
{
    protected int _sizeX;
    protected int _sizeY;
    protected Floor _floor;

    public abstract void GetNSetNodeNeighbours(Node _node);
    public abstract int HeuristicEstimatedCost(Node _curNode, Node _goalNode, Node _startNode);
    public abstract int NeighbourPathCost(Node _curNode, Node _neighbourNode);
    public abstract Vector2Int[] CalcPossibleMoves(Vector2Int inPos, eMoveEntity inMoveEntity);

    /// <summary>
    /// Appends the floor's node at (inX, inY) to the node's list for the move type; a spot off the
    /// floor is skipped.
    /// </summary>
    protected void AssignNeighbour(int inX, int inY, Node inNode, eMoveType inMoveType)
    {
        if (inX < 0 || inY < 0 || inX >= _sizeX || inY >= _sizeY)
        {
            return;
        }
        inNode.neighbours[(int)inMoveType].AddLast(_floor.Nodes[inX, inY]);
    }
}
