/*
 * Builds small floors from text rows and checks A* pathfinding, the per-entity move lists,
 * boss-defeat detection and the node heap's ordering, along with a few version and card defaults.
 * Paths are searched with king moves from an enemy tile to the player tile and returned as
 * coordinate pairs. They are then checked step by step rather than against one expected route, so
 * any route that keeps the rules passes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PathfindingTests
{
    // Rows are y, characters are x, as the host reads a floor.
    internal static Floor MakeFloor(bool inIsBossFloor, params string[] inRows)
    {
        // Width comes from the first row and height from the row count, so all rows must be the
        // same length. A longer row throws, and a shorter one leaves default states at its end.
        var states = new Floor.eTileState[inRows[0].Length, inRows.Length];
        for (int y = 0; y < inRows.Length; y++)
        {
            for (int x = 0; x < inRows[y].Length; x++)
            {
                // '.' and any unlisted character both become Empty, since the IndexOf results 0
                // and -1 both fall to the default arm.
                states[x, y] = ".#EMS".IndexOf(inRows[y][x]) switch
                {
                    1 => Floor.eTileState.Blocked,
                    2 => Floor.eTileState.Enemy,
                    3 => Floor.eTileState.Morphy,
                    4 => Floor.eTileState.Stairs,
                    _ => Floor.eTileState.Empty,
                };
            }
        }
        return new Floor(states, inIsBossFloor);
    }

    private static List<(int, int)> Path(Floor inFloor, int inX1, int inY1, int inX2, int inY2)
    {
        LinkedList<Node> path = AStarManager.FindPath(inFloor.Nodes[inX1, inY1], inFloor.Nodes[inX2, inY2], inFloor, eMoveType.King);
        // A failed search yields null, which is kept as null rather than turned into an empty
        // list.
        return path?.Select(n => (n.PosX, n.PosY)).ToList();
    }

    private static void AssertKingWalk(Floor inFloor, List<(int, int)> inPath)
    {
        // Each step moves at most one square in x and at most one in y, which is a king's step.
        for (int i = 1; i < inPath.Count; i++)
        {
            Assert.True(System.Math.Abs(inPath[i].Item1 - inPath[i - 1].Item1) <= 1 && System.Math.Abs(inPath[i].Item2 - inPath[i - 1].Item2) <= 1);
        }
        // Only the squares between start and goal must be Empty, because the start holds the enemy
        // and the goal holds the player.
        foreach (var (x, y) in inPath.Skip(1).SkipLast(1))
        {
            Assert.Equal(Floor.eTileState.Empty, inFloor.Nodes[x, y].State);
        }
    }

    [Fact]
    public void FindPath_RoutesEnemyToPlayerAroundBlocks()
    {
        Floor floor = MakeFloor(false, "E.#.", ".##.", "...M");
        List<(int, int)> path = Path(floor, 0, 0, 3, 2);
        Assert.Equal((0, 0), path.First());
        Assert.Equal((3, 2), path.Last());
        AssertKingWalk(floor, path);
    }

    [Fact]
    public void FindPath_RoutesAroundOtherEnemiesAndFailsWhenWalledIn()
    {
        // Enemies at (0,0), (2,0) and (2,1) and blocks at (1,1) and (4,1) mean the route must
        // cross column 2 on the bottom row before climbing to the player at (4,0).
        Floor floor = MakeFloor(false, "E.E.M", ".#E.#", ".....");
        List<(int, int)> path = Path(floor, 0, 0, 4, 0);
        Assert.DoesNotContain((2, 0), path);
        AssertKingWalk(floor, path);
        // Searching again on the same floor starts from clean costs.
        Assert.Equal(path, Path(floor, 0, 0, 4, 0));

        // The player at (4,0) is boxed in by blocks at (3,0), (3,1) and (4,1), so no path exists.
        Floor walled = MakeFloor(false, "E..#M", "...##", ".....");
        Assert.Null(Path(walled, 0, 0, 4, 0));
    }

    [Fact]
    public void FindPath_NeedsEnemyStartAndPlayerGoal()
    {
        Floor floor = MakeFloor(false, "E..M", "....");
        // A start that is not an enemy tile, or a goal that is not the player tile, gives no path.
        Assert.Null(Path(floor, 1, 0, 3, 0));
        Assert.Null(Path(floor, 0, 0, 2, 0));
    }

    [Fact]
    public void CalcPossibleMoves_KeepsOrderAndTileRulesPerEntity()
    {
        Floor floor = MakeFloor(false, "ME.", "#S.", "...");
        // The move strategy is taken from the floor for a given move type. The rules for which
        // squares are open then depend on the entity passed in.
        GridStratergy king = floor.GridStratergyForMoveType(eMoveType.King);
        // From (0,0): N (0,1) blocked, E (1,0) enemy, NE (1,1) stairs.
        Assert.Equal(new[] { new Vector2Int(1, 0), new Vector2Int(1, 1) }, king.CalcPossibleMoves(new Vector2Int(0, 0), eMoveEntity.Player));
        // From the enemy at (1,0): N stairs and W player; only Empty and Morphy squares.
        Assert.Equal(new[] { new Vector2Int(0, 0), new Vector2Int(2, 0), new Vector2Int(2, 1) }, king.CalcPossibleMoves(new Vector2Int(1, 0), eMoveEntity.Enemy));
    }

    [Fact]
    public void CheckBossDefeated_OnlyOnBossFloorWithNoEnemy()
    {
        Assert.False(MakeFloor(true, "E.M").CheckBossDefeated);
        Assert.True(MakeFloor(true, "..M").CheckBossDefeated);
        Assert.False(MakeFloor(false, "..M").CheckBossDefeated);
    }

    [Fact]
    public void NodeBinaryHeap_PopsLowestTotalCostFirst()
    {
        // The costs go in out of order, and a min-heap must hand them back in ascending order.
        var heap = new NodeBinaryHeap(HeapType.MinHeap);
        foreach (float cost in new[] { 5f, 1f, 4f, 2f, 3f })
        {
            heap.Insert(new Node(0, 0, Floor.eTileState.Empty) { totalCost = cost });
        }
        var popped = new List<float>();
        while (heap.Count > 0)
        {
            popped.Add(heap.PopRoot().totalCost);
        }
        Assert.Equal(new[] { 1f, 2f, 3f, 4f, 5f }, popped);
    }

    [Fact]
    public void Version_StringAndPerCharacterCompare()
    {
        Assert.Equal("n1.0.0r6", VersionClass.FullVersionStr);
        // The result is 0 for 1.0.0, negative for 1.0.1 and positive for 0.9.9. The comparison
        // goes character by character, so, as the plain ordinal check shows, 1.0.10 ranks below
        // 1.0.9.
        Assert.Equal(0, VersionClass.OrdinalCompareBundleVersion("1.0.0"));
        Assert.True(VersionClass.OrdinalCompareBundleVersion("1.0.1") < 0);
        Assert.True(string.CompareOrdinal("1.0.10", "1.0.9") < 0);
        Assert.True(VersionClass.OrdinalCompareBundleVersion("0.9.9") > 0);
    }

    [Fact]
    public void CardData_DefaultsToPawn()
    {
        Assert.Equal(eMoveType.Pawn, new CardData(default, default, false).cardMoveType);
    }
}
