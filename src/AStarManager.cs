/*
 * Runs an A* search from an Enemy tile to the Morphy tile, with a move-type strategy supplying
 * step costs and the heuristic. Costs and parent links live on the nodes themselves. The start
 * node seeds a shared min-heap, and each popped node relaxes its walkable neighbours before it is
 * closed. Once the goal is closed, ConvertToPath walks the parent links back from it to the start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AStarManager
{
    /// <summary>
    /// The open and closed lists are static and reused by every call, so FindPath clears both
    /// before searching.
    /// </summary>
    private static NodeBinaryHeap           openBHList = new NodeBinaryHeap(HeapType.MinHeap);
    private static HashSet<Node>            closedList = new HashSet<Node>();

    //Based on path from curr node to root parent
    private static LinkedList<Node> ConvertToPath(Node _node)
    {
        //create empty path
        LinkedList<Node> _path = new LinkedList<Node>();
        //loop to go through each parent
        for (; _node != null; _node = _node.parent)
        {
            //Add parent to path
            _path.AddFirst(_node);
        }
        //return path
        return _path;
    }

    //finds path returns it as a list of Nodes
    public static LinkedList<Node> FindPath(Node _startNode, Node _goalNode, Floor inFloor, eMoveType inMoveType)
    {
        // Only a search from an Enemy tile to the Morphy tile is allowed; any other pair returns
        // null before any node is touched.
        if (_startNode.State != Floor.eTileState.Enemy || _goalNode.State != Floor.eTileState.Morphy)
        {
            return null;
        }

        GridStratergy myGridStratergy = inFloor.GridStratergyForMoveType(inMoveType);
        // Every floor node is reset before costs and parents are written, since those values stay
        // on the nodes between calls.
        foreach (Node node in inFloor.Nodes)
        {
            node.Reset();
        }
        
        openBHList.Clear();
        openBHList.Insert(_startNode);
        _startNode.nodePathCost = 0;
        _startNode.totalCost = myGridStratergy.HeuristicEstimatedCost(_startNode, _goalNode, _startNode);
        closedList.Clear();
        Node currNode = null;
        while (openBHList.Count > 0)
        {
            // The goal is checked at the top of the loop. It only enters the closed set as the
            // last step of the iteration that popped it, so currNode is still the goal here and
            // the path is traced from it.
            if (closedList.Contains(_goalNode))
            {
                return ConvertToPath(currNode);
            }
            currNode = openBHList.PopRoot();

            for(LinkedListNode<Node> child = currNode.neighbours[(int)inMoveType].First; child != null; child = child.Next)
            {
                Node node = child.Value;
                // Only Empty and Morphy tiles can be entered, so other enemies and every other
                // tile state block the way.
                if(node.State != Floor.eTileState.Empty && node.State != Floor.eTileState.Morphy)
                {
                    continue;
                }

                if (!(closedList.Contains(node)))
                {
                    float neighPathCost = myGridStratergy.NeighbourPathCost(currNode, node);
                    float currNodePathCost = currNode.nodePathCost + neighPathCost;
                    float heuristicEstimatedCost = myGridStratergy.HeuristicEstimatedCost(node, _goalNode, _startNode);
                    if (openBHList.Contains(node))
                    {
                        // An open node is only re-parented when this route is strictly cheaper; on
                        // a tie it keeps the first parent found.
                        if(currNodePathCost < node.nodePathCost)
                        {
                            node.nodePathCost = currNodePathCost;
                            node.parent = currNode;
                            node.totalCost = currNodePathCost + heuristicEstimatedCost;
                        }
                    }
                    else
                    {
                        node.nodePathCost = currNodePathCost;
                        node.parent = currNode;
                        node.totalCost = currNodePathCost + heuristicEstimatedCost;
                        openBHList.Insert(node);
                    }
                }
            }
            closedList.Add(currNode);
        }

        //Return null if no path is found
        if (closedList.Contains(_goalNode))
        {
            return ConvertToPath(currNode);
        }
        return null;
    }
}
