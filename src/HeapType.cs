/// <summary>
/// Orderings NodeBinaryHeap can take; MinHeap puts the lowest totalCost first.
/// </summary>
public enum HeapType
{
    MinHeap
}
