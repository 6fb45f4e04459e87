/*
 * Keeps nodes in a list laid out as a binary tree, where the children of index i sit at 2i+1 and
 * 2i+2, so the lowest totalCost is always at index 0. Insert adds at the end and sifts up, while
 * PopRoot moves the last node to the root and sifts down.
 */
using System.Collections.Generic;

/// <summary>
/// A binary heap of nodes keyed on totalCost; a MinHeap pops the lowest first.
/// </summary>
public class NodeBinaryHeap
{
    private readonly List<Node> _nodes = new List<Node>();
    private readonly HeapType _heapType;

    public NodeBinaryHeap(HeapType inHeapType)
    {
        _heapType = inHeapType;
    }

    public int Count
    {
        get { return _nodes.Count; }
    }

    public void Insert(Node inNode)
    {
        _nodes.Add(inNode);
        int index = _nodes.Count - 1;
        while (index > 0)
        {
            // Inserting costs 5 then 3: the 3 lands at index 1, its parent is (1-1)/2 = 0, and
            // since 3 < 5 the two swap.
            int parentIndex = (index - 1) / 2;
            if (!IsBefore(_nodes[index], _nodes[parentIndex]))
            {
                break;
            }
            Swap(index, parentIndex);
            index = parentIndex;
        }
    }

    /// <summary>
    /// Needs Count above zero, since an empty list fails on _nodes[0].
    /// </summary>
    public Node PopRoot()
    {
        Node root = _nodes[0];
        int last = _nodes.Count - 1;
        _nodes[0] = _nodes[last];
        _nodes.RemoveAt(last);

        int index = 0;
        while (true)
        {
            int left = index * 2 + 1;
            int right = left + 1;
            int first = index;
            if (left < _nodes.Count && IsBefore(_nodes[left], _nodes[first]))
            {
                first = left;
            }
            if (right < _nodes.Count && IsBefore(_nodes[right], _nodes[first]))
            {
                first = right;
            }
            if (first == index)
            {
                break;
            }
            Swap(index, first);
            index = first;
        }
        return root;
    }

    public bool Contains(Node inNode)
    {
        // A linear scan over the list, not a heap lookup.
        return _nodes.Contains(inNode);
    }

    public void Clear()
    {
        _nodes.Clear();
    }

    private bool IsBefore(Node inA, Node inB)
    {
        // MinHeap is the only kind there is.
        return inA.totalCost < inB.totalCost;
    }

    private void Swap(int inA, int inB)
    {
        Node temp = _nodes[inA];
        _nodes[inA] = _nodes[inB];
        _nodes[inB] = temp;
    }
}
