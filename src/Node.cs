using System.Collections.Generic;

/// <summary>
/// One tile of a floor as the pathfinding sees it.
/// </summary>
public class Node
{
    public int PosX { get; private set; }
    public int PosY { get; private set; }
    public Floor.eTileState State { get; set; }

    public Node parent;
    public float nodePathCost;
    public float totalCost;

    /// <summary>
    /// One list of neighbours per eMoveType, indexed by the move type.
    /// </summary>
    public LinkedList<Node>[] neighbours;

    public Node(int inPosX, int inPosY, Floor.eTileState inState)
    {
        PosX = inPosX;
        PosY = inPosY;
        State = inState;
        neighbours = new LinkedList<Node>[System.Enum.GetValues(typeof(eMoveType)).Length];
        for (int i = 0; i < neighbours.Length; i++)
        {
            neighbours[i] = new LinkedList<Node>();
        }
    }

    /// <summary>
    /// Clears what a previous search left.
    /// </summary>
    public void Reset()
    {
        parent = null;
        nodePathCost = 0;
        totalCost = 0;
    }
}
