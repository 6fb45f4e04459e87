/*
 * Gives grid path search and move generation the king's movement, one step to any of the eight
 * surrounding cells. The constructor stores the grid size and floor used by the inherited helpers
 * and by the move checks. GetNSetNodeNeighbours fills the node's king slot in its neighbour array,
 * and NeighbourPathCost reads that slot, so neighbours must be built before costs are asked. The
 * heuristic uses the larger axis offset because diagonal and straight steps cost the same.
 * CalcPossibleMoves asks the floor whether each adjacent cell is valid for the player or for an
 * enemy.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridStratergyKing : GridStratergy {

	/// <summary>
	/// Stores the sizes and floor in the base fields; AssignNeighbour and CalcPossibleMoves depend
	/// on them.
	/// </summary>
	public GridStratergyKing(int inSizeX, int inSizeY, Floor inFloor)
    {
        _sizeX = inSizeX;
        _sizeY = inSizeY;
        _floor = inFloor;
    }
	
	public override void GetNSetNodeNeighbours(Node _node)
	{
		// A fresh list replaces any earlier one, so rebuilding a node's neighbours does not
		// duplicate entries; the four straight offsets are tried first, then the four diagonals.
		_node.neighbours[(int)eMoveType.King] = new LinkedList<Node>();
		AssignNeighbour(_node.PosX, _node.PosY + 1, _node, eMoveType.King);
		AssignNeighbour(_node.PosX, _node.PosY - 1, _node, eMoveType.King);
		AssignNeighbour(_node.PosX - 1, _node.PosY, _node, eMoveType.King);
		AssignNeighbour(_node.PosX + 1, _node.PosY, _node, eMoveType.King);
        AssignNeighbour(_node.PosX - 1, _node.PosY + 1, _node, eMoveType.King);
        AssignNeighbour(_node.PosX + 1, _node.PosY + 1, _node, eMoveType.King);
        AssignNeighbour(_node.PosX + 1, _node.PosY - 1, _node, eMoveType.King);
        AssignNeighbour(_node.PosX - 1, _node.PosY - 1, _node, eMoveType.King);
	}
	
	/// <summary>
	/// Because every king step, straight or diagonal, costs 1, this estimate never exceeds the true
	/// step count on an open grid.
	/// </summary>
	public override int HeuristicEstimatedCost(Node _curNode, Node _goalNode, Node _startNode)
	{
		// The larger of the two offsets, as a diagonal step also costs 1. For example, from (1,2)
		// to (4,0) this gives 3.
		return Mathf.Max(Mathf.Abs(_curNode.PosX - _goalNode.PosX), Mathf.Abs(_curNode.PosY - _goalNode.PosY));
	}
	
	/// <summary>
	/// Contains walks at most eight entries. A node not in the list falls back to the sum of the
	/// axis offsets, so (0,0) to (2,1) costs 3. It throws if the king list has not been built for
	/// _curNode.
	/// </summary>
	public override int NeighbourPathCost(Node _curNode, Node _neighbourNode)
	{
        // If neighbour, should only be 1
		if(_curNode.neighbours[(int)eMoveType.King].Contains(_neighbourNode))
        {
            return 1;
        }

        return Mathf.Abs(_curNode.PosX - _neighbourNode.PosX) + Mathf.Abs(_curNode.PosY - _neighbourNode.PosY);
	}
    
    /// <summary>
    /// Offsets are tried in the fixed order N, S, W, E, NW, NE, SW, SE, so the result keeps that
    /// order with rejected cells left out. The player uses IsValidMorphyMove, an enemy
    /// IsValidEnemyMove, and any other entity gets an empty array.
    /// </summary>
    public override Vector2Int[] CalcPossibleMoves(Vector2Int inPos, eMoveEntity inMoveEntity)
    {
        List<Vector2Int> ret = new List<Vector2Int>();

        // Vector2Int is a struct, so editing this copy leaves inPos unchanged for the later
        // offsets.
        Vector2Int north = inPos;
        north.y += 1;
        if(inMoveEntity == eMoveEntity.Player && _floor.IsValidMorphyMove(north))
        {
            ret.Add(north);
        }
        else if(inMoveEntity == eMoveEntity.Enemy && _floor.IsValidEnemyMove(north))
        {
            ret.Add(north);
        }

        Vector2Int south = inPos;
        south.y += -1;
        if(inMoveEntity == eMoveEntity.Player && _floor.IsValidMorphyMove(south))
        {
            ret.Add(south);
        }
        else if(inMoveEntity == eMoveEntity.Enemy && _floor.IsValidEnemyMove(south))
        {
            ret.Add(south);
        }

        Vector2Int west = inPos;
        west.x += -1;
        if(inMoveEntity == eMoveEntity.Player && _floor.IsValidMorphyMove(west))
        {
            ret.Add(west);
        }
        else if(inMoveEntity == eMoveEntity.Enemy && _floor.IsValidEnemyMove(west))
        {
            ret.Add(west);
        }

        Vector2Int east = inPos;
        east.x += 1;
        if(inMoveEntity == eMoveEntity.Player && _floor.IsValidMorphyMove(east))
        {
            ret.Add(east);
        }
        else if(inMoveEntity == eMoveEntity.Enemy && _floor.IsValidEnemyMove(east))
        {
            ret.Add(east);
        }
        
        Vector2Int northWest = inPos;
        northWest.y += 1;
        northWest.x += -1;
        if(inMoveEntity == eMoveEntity.Player && _floor.IsValidMorphyMove(northWest))
        {
            ret.Add(northWest);
        }
        else if(inMoveEntity == eMoveEntity.Enemy && _floor.IsValidEnemyMove(northWest))
        {
            ret.Add(northWest);
        }
        
        Vector2Int northEast = inPos;
        northEast.y += 1;
        northEast.x += 1;
        if(inMoveEntity == eMoveEntity.Player && _floor.IsValidMorphyMove(northEast))
        {
            ret.Add(northEast);
        }
        else if(inMoveEntity == eMoveEntity.Enemy && _floor.IsValidEnemyMove(northEast))
        {
            ret.Add(northEast);
        }
        
        Vector2Int southWest = inPos;
        southWest.y += -1;
        southWest.x += -1;
        if(inMoveEntity == eMoveEntity.Player && _floor.IsValidMorphyMove(southWest))
        {
            ret.Add(southWest);
        }
        else if(inMoveEntity == eMoveEntity.Enemy && _floor.IsValidEnemyMove(southWest))
        {
            ret.Add(southWest);
        }
        
        Vector2Int southEast = inPos;
        southEast.y += -1;
        southEast.x += 1;
        if(inMoveEntity == eMoveEntity.Player && _floor.IsValidMorphyMove(southEast))
        {
            ret.Add(southEast);
        }
        else if(inMoveEntity == eMoveEntity.Enemy && _floor.IsValidEnemyMove(southEast))
        {
            ret.Add(southEast);
        }

        // Returns an empty array, not null, when no adjacent cell is valid.
        return ret.ToArray();
    }
}
