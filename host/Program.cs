using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part and runs the commands typed on standard input, one a line.
/// </summary>
public static class Program
{
    private static Floor _floor;

    public static void Main()
    {
        Console.WriteLine(VersionClass.FullVersionStr);
        TextReader input = Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            try
            {
                RunCommand(words, input);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is InvalidOperationException)
            {
                Console.WriteLine("cannot read \"" + line.Trim() + "\": " + e.Message);
            }
        }
    }

    private static void RunCommand(string[] inWords, TextReader inInput)
    {
        switch (inWords[0])
        {
            case "floor":
                _floor = ReadFloor(inInput, inWords.Length > 1 && inWords[1] == "boss");
                break;
            case "path":
                PrintPath(ReadInt(inWords, 1), ReadInt(inWords, 2), ReadInt(inWords, 3), ReadInt(inWords, 4));
                break;
            case "moves":
                PrintMoves(ReadInt(inWords, 1), ReadInt(inWords, 2), Word(inWords, 3));
                break;
            default:
                throw new InvalidOperationException("unknown command");
        }
    }

    private static Floor ReadFloor(TextReader inInput, bool inIsBossFloor)
    {
        List<string> rows = new List<string>();
        string row;
        while ((row = inInput.ReadLine()) != null && row.Trim().Length > 0)
        {
            rows.Add(row.Trim());
        }
        if (rows.Count == 0)
        {
            throw new FormatException("a floor needs at least one row");
        }

        Floor.eTileState[,] states = new Floor.eTileState[rows[0].Length, rows.Count];
        for (int y = 0; y < rows.Count; y++)
        {
            if (rows[y].Length != rows[0].Length)
            {
                throw new FormatException("row " + y + " is not as long as the first");
            }
            for (int x = 0; x < rows[y].Length; x++)
            {
                states[x, y] = ReadTile(rows[y][x]);
            }
        }
        return new Floor(states, inIsBossFloor);
    }

    private static Floor.eTileState ReadTile(char inTile)
    {
        switch (inTile)
        {
            case '.': return Floor.eTileState.Empty;
            case '#': return Floor.eTileState.Blocked;
            case 'E': return Floor.eTileState.Enemy;
            case 'M': return Floor.eTileState.Morphy;
            case 'S': return Floor.eTileState.Stairs;
            default: throw new FormatException("unknown tile '" + inTile + "'");
        }
    }

    private static void PrintPath(int inX1, int inY1, int inX2, int inY2)
    {
        Floor floor = CurrentFloor();
        LinkedList<Node> path = AStarManager.FindPath(NodeAt(floor, inX1, inY1), NodeAt(floor, inX2, inY2), floor, eMoveType.King);
        List<string> steps = new List<string>();
        if (path != null)
        {
            foreach (Node node in path)
            {
                steps.Add(new Vector2Int(node.PosX, node.PosY).ToString());
            }
        }
        Console.WriteLine("path: " + (steps.Count > 0 ? string.Join(" ", steps) : "none"));
    }

    private static void PrintMoves(int inX, int inY, string inEntity)
    {
        Floor floor = CurrentFloor();
        NodeAt(floor, inX, inY);
        eMoveEntity entity = inEntity == "player" ? eMoveEntity.Player
            : inEntity == "enemy" ? eMoveEntity.Enemy
            : throw new FormatException("player or enemy, not \"" + inEntity + "\"");
        Vector2Int[] moves = floor.GridStratergyForMoveType(eMoveType.King).CalcPossibleMoves(new Vector2Int(inX, inY), entity);
        Console.WriteLine("moves: " + (moves.Length > 0 ? string.Join(" ", moves) : "none"));
    }

    private static Floor CurrentFloor()
    {
        if (_floor == null)
        {
            throw new InvalidOperationException("no floor yet");
        }
        return _floor;
    }

    private static Node NodeAt(Floor inFloor, int inX, int inY)
    {
        if (inX < 0 || inY < 0 || inX >= inFloor.Nodes.GetLength(0) || inY >= inFloor.Nodes.GetLength(1))
        {
            throw new ArgumentException("tile (" + inX + "," + inY + ") is off the floor");
        }
        return inFloor.Nodes[inX, inY];
    }

    private static string Word(string[] inWords, int inIndex)
    {
        if (inIndex >= inWords.Length)
        {
            throw new FormatException("too few words");
        }
        return inWords[inIndex];
    }

    private static int ReadInt(string[] inWords, int inIndex)
    {
        return int.Parse(Word(inWords, inIndex), CultureInfo.InvariantCulture);
    }
}
