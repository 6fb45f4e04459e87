/*
 * Reads commands from standard input, one a line, and drives the game's scene with them, printing
 * what each does. Main builds the scene once, then splits every line into words and hands them to
 * RunCommand. RunCommand dispatches to helpers that load a floor, print paths and moves, advance
 * frames, press buttons, touch the fast-forward area, or call, set and show members by reflection.
 * Words become values through ReadValue with the invariant culture, and instances come from
 * Scene's component table. Bad input surfaces as exceptions that Main reports before going on with
 * the next line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: plays the engine's part and runs the commands typed on standard input, one a line.
/// </summary>
public static class Program
{
    /// <summary>
    /// Lets Set's property lookup and Show's field listing reach public, private, static and
    /// instance members alike.
    /// </summary>
    private const BindingFlags ANY_MEMBER = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

    public static void Main()
    {
        Console.WriteLine(VersionClass.FullVersionStr);
        Scene.Build();
        // Echoes FastForwardArea's pointer events to the output whenever they fire.
        FastForwardArea.OnPointerDown += inPos => Console.WriteLine("FastForwardArea.OnPointerDown " + inPos);
        FastForwardArea.OnPointerUp += inPos => Console.WriteLine("FastForwardArea.OnPointerUp " + inPos);

        // The same reader serves commands and, through the floor command, a floor's rows, so those
        // rows are never run as commands.
        TextReader input = Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            string[] words = Split(line);
            // Blank lines and lines of only spaces split to no words and are skipped.
            if (words.Length == 0)
            {
                continue;
            }
            // End of input ends the loop too.
            if (words[0] == "quit")
            {
                break;
            }
            // Only the exception kinds listed below count as bad input: the message is printed and
            // the loop goes on, while any other exception leaves Main.
            try
            {
                RunCommand(words, input);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is InvalidOperationException || e is OverflowException)
            {
                Console.WriteLine("cannot read \"" + line.Trim() + "\": " + e.Message);
            }
        }
    }

    private static void RunCommand(string[] inWords, TextReader inInput)
    {
        // Words past those a command reads are ignored, except for call, which passes all of them
        // on.
        switch (inWords[0])
        {
            case "floor":
                // Tile rows come from the following input lines, and a second word of boss marks a
                // boss floor. The dungeon's floor is replaced only after the new one parses
                // completely.
                Scene.Get<Dungeon>().CurrentFloor = ReadFloor(inInput, inWords.Length > 1 && inWords[1] == "boss");
                break;
            case "path":
                PrintPath(ReadInt(inWords, 1), ReadInt(inWords, 2), ReadInt(inWords, 3), ReadInt(inWords, 4));
                break;
            case "moves":
                PrintMoves(ReadInt(inWords, 1), ReadInt(inWords, 2), Word(inWords, 3));
                break;
            case "wait":
                Scene.Wait(ReadFloat(inWords, 1));
                break;
            case "click":
                Click(Word(inWords, 1));
                break;
            case "key":
                // The word must be a KeyCode member name; one frame of FRAME_TIME runs after the
                // key is handed to EngineLoop.
                EngineLoop.ReleaseKey((KeyCode)ReadValue(Word(inWords, 1), typeof(KeyCode)));
                EngineLoop.RunFrame(Scene.FRAME_TIME);
                break;
            case "touch":
                Touch(Word(inWords, 1), ReadFloat(inWords, 2), ReadFloat(inWords, 3));
                break;
            case "call":
                // Everything after the Type.method word becomes the argument list.
                Call(Word(inWords, 1), inWords.Skip(2).ToArray());
                break;
            case "set":
                Set(Word(inWords, 1), Word(inWords, 2));
                break;
            case "show":
                Show(Word(inWords, 1));
                break;
            default:
                // Main catches this and reports the line as unreadable.
                throw new InvalidOperationException("unknown command");
        }
    }

    /// <summary>
    /// Splits at spaces; double quotes keep spaces in one word.
    /// </summary>
    private static string[] Split(string inLine)
    {
        List<string> words = new List<string>();
        StringBuilder word = null;
        bool quoted = false;
        foreach (char c in inLine)
        {
            // A quote starts a word even when nothing follows, so "" yields an empty word. Quotes
            // never enter a word, and one inside a word joins the text around it: a"b c"d gives ab
            // cd.
            if (c == '"')
            {
                quoted = !quoted;
                word = word ?? new StringBuilder();
            }
            else if (c == ' ' && !quoted)
            {
                // Runs of spaces outside quotes add no empty words, since only a started word is
                // added.
                if (word != null)
                {
                    words.Add(word.ToString());
                    word = null;
                }
            }
            else
            {
                word = (word ?? new StringBuilder()).Append(c);
            }
        }
        // An unclosed quote keeps the rest of the line in the last word.
        if (word != null)
        {
            words.Add(word.ToString());
        }
        return words.ToArray();
    }

    private static void Click(string inTypeAndField)
    {
        (Type type, string fieldName) = ReadTypeAndMember(inTypeAndField);
        // The field may be of any visibility and is searched up the type's base classes.
        FieldInfo field = Scene.FindField(type, fieldName) ?? throw new ArgumentException("no field " + inTypeAndField);
        // A static field needs no scene component; an instance field is read off the scene's
        // component of that type.
        Button button = field.GetValue(field.IsStatic ? null : SceneComponent(type)) as Button ?? throw new ArgumentException(inTypeAndField + " is no button");
        if (!button.interactable)
        {
            Console.WriteLine(inTypeAndField + " is not interactable");
            return;
        }
        button.onClick.Invoke();
    }

    /// <summary>
    /// The scene's event trigger over FastForwardArea's image: it passes the pointer on only while
    /// that image takes raycasts.
    /// </summary>
    private static void Touch(string inPhase, float inX, float inY)
    {
        FastForwardArea area = Scene.Get<FastForwardArea>();
        // This check runs before the phase is read, so an unknown phase goes unreported while the
        // image ignores raycasts.
        if (!Scene.Field<Image>(area, "_targetImage").raycastTarget)
        {
            Console.WriteLine("touch: nothing takes it");
            return;
        }
        // Only the position is filled in on the event data.
        PointerEventData data = new PointerEventData { position = new Vector2(inX, inY) };
        switch (inPhase)
        {
            case "down":
                area.EventTriggerOnPointerDown(data);
                break;
            case "up":
                area.EventTriggerOnPointerUp(data);
                break;
            default:
                throw new FormatException("down or up, not \"" + inPhase + "\"");
        }
    }

    private static void Call(string inTypeAndMethod, string[] inArgs)
    {
        (Type type, string methodName) = ReadTypeAndMember(inTypeAndMethod);
        Component component = Scene.Find(type);
        // Only public methods are tried, in the order reflection returns them. The first whose
        // name matches and whose counts of required and total parameters bracket the argument
        // count runs. For example, M(int a, int b = 2) accepts one or two arguments.
        foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance))
        {
            ParameterInfo[] parameters = method.GetParameters();
            // An instance method is passed over when the type has no component in the scene.
            if (method.Name != methodName || (!method.IsStatic && component == null)
                || inArgs.Length > parameters.Length || inArgs.Length < parameters.Count(p => !p.IsOptional))
            {
                continue;
            }
            object[] args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                // Missing trailing arguments take the parameter's default value. Given ones are
                // parsed to the parameter type, and a word that fails to parse ends the search
                // with an error instead of trying the next overload.
                args[i] = i < inArgs.Length ? ReadValue(inArgs[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
            }
            object result;
            try
            {
                result = method.Invoke(method.IsStatic ? null : component, args);
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown inside the method arrives wrapped, and only its inner
                // message is printed.
                Console.WriteLine("error in " + inTypeAndMethod + ": " + e.InnerException.Message);
                return;
            }
            // A void method prints nothing when it succeeds.
            if (method.ReturnType != typeof(void))
            {
                Console.WriteLine(inTypeAndMethod + " returned " + Describe(result));
            }
            return;
        }
        throw new ArgumentException("no method " + inTypeAndMethod + " takes " + inArgs.Length + " arguments here");
    }

    private static void Set(string inTypeAndMember, string inValue)
    {
        (Type type, string memberName) = ReadTypeAndMember(inTypeAndMember);
        // A field wins over a property of the same name, and fields are found on base types too.
        FieldInfo field = Scene.FindField(type, memberName);
        PropertyInfo property = type.GetProperty(memberName, ANY_MEMBER);
        // A property is static if its getter is static, or its setter when it has no getter. With
        // neither member found, this stays false.
        bool isStatic = field != null ? field.IsStatic : property != null && (property.GetMethod ?? property.SetMethod).IsStatic;
        // The owner is resolved before the member is checked, so a missing member on a type absent
        // from the scene reports the type's absence.
        object owner = isStatic ? null : SceneComponent(type);
        // A read-only property, like a missing member, ends in the error below.
        if (field != null)
        {
            field.SetValue(owner, ReadValue(inValue, field.FieldType));
        }
        else if (property != null && property.CanWrite)
        {
            property.SetValue(owner, ReadValue(inValue, property.PropertyType));
        }
        else
        {
            throw new ArgumentException("no member " + inTypeAndMember + " to set");
        }
    }

    /// <summary>
    /// Each field of the type, static ones included, and its state.
    /// </summary>
    private static void Show(string inTypeName)
    {
        Type type = ReadType(inTypeName);
        Component component = Scene.Find(type);
        Console.WriteLine(inTypeName + ":");
        // DeclaredOnly limits the list to fields declared on the type itself, not inherited ones.
        foreach (FieldInfo field in type.GetFields(ANY_MEMBER | BindingFlags.DeclaredOnly))
        {
            // Constants, delegate-typed fields such as event backing stores, and instance fields
            // when the type has no scene component are left out.
            if (field.IsLiteral || typeof(Delegate).IsAssignableFrom(field.FieldType) || (!field.IsStatic && component == null))
            {
                continue;
            }
            // A backing field of an auto-property, named like <Gems>k__BackingField, prints as
            // Gems.
            string name = field.Name.StartsWith("<") ? field.Name.Substring(1, field.Name.IndexOf('>') - 1) : field.Name;
            Console.WriteLine("  " + name + ": " + Describe(field.GetValue(field.IsStatic ? null : component)));
        }
        if (component != null)
        {
            // The component's transform follows its fields.
            Console.WriteLine("  transform: " + component.transform);
        }
    }

    private static string Describe(object inValue)
    {
        switch (inValue)
        {
            case null:
                return "null";
            // Strings are matched before IEnumerable, which they also are, so they print quoted
            // rather than as a list of characters. Newlines print as \n.
            case string text:
                return "\"" + text.Replace("\n", "\\n") + "\"";
            case float number:
                // Floats print with two decimals: 0.5f gives 0.50.
                return number.ToString("0.00", CultureInfo.InvariantCulture);
            case System.Collections.IEnumerable items:
                // Each item is described in turn and joined by "; " inside brackets, so nested
                // collections and null items print too.
                return "[" + string.Join("; ", items.Cast<object>().Select(Describe)) + "]";
            default:
                // Anything else uses its invariant-culture string form.
                return Convert.ToString(inValue, CultureInfo.InvariantCulture);
        }
    }

    private static Component SceneComponent(Type inType)
    {
        // Throws when the type has no component, for the members that need an instance.
        return Scene.Find(inType) ?? throw new ArgumentException(inType.Name + " is not in the scene");
    }

    private static (Type, string) ReadTypeAndMember(string inWord)
    {
        // The last dot splits, so a nested type name keeps its dots: A.B.c reads type A.B and
        // member c. A missing or leading dot is rejected, and a trailing dot leaves an empty
        // member name.
        int dot = inWord.LastIndexOf('.');
        if (dot <= 0)
        {
            throw new FormatException("Type.member, not \"" + inWord + "\"");
        }
        return (ReadType(inWord.Substring(0, dot)), inWord.Substring(dot + 1));
    }

    private static Type ReadType(string inName)
    {
        // Types are looked up by full name in the assembly that holds Floor.
        return typeof(Floor).Assembly.GetType(inName) ?? throw new ArgumentException("no type " + inName);
    }

    /// <summary>
    /// A word read as the given type: text, a number, true or false, an enum member's name, or x,y
    /// and x,y,z for vectors.
    /// </summary>
    private static object ReadValue(string inWord, Type inType)
    {
        // The comma split serves only the vector cases; the scalar cases use the whole word.
        string[] parts = inWord.Split(',');
        if (inType == typeof(string))
        {
            return inWord;
        }
        if (inType == typeof(int))
        {
            return int.Parse(inWord, CultureInfo.InvariantCulture);
        }
        if (inType == typeof(float))
        {
            return float.Parse(inWord, CultureInfo.InvariantCulture);
        }
        if (inType == typeof(bool))
        {
            // bool.Parse accepts true and false in any letter case.
            return bool.Parse(inWord);
        }
        if (inType.IsEnum)
        {
            // Only member names pass, so a numeric word such as 1 is refused even if a member has
            // that value.
            if (!Enum.IsDefined(inType, inWord))
            {
                throw new FormatException("no " + inType.Name + " " + inWord);
            }
            return Enum.Parse(inType, inWord);
        }
        // Vector2Int needs two integer parts: 3,4 works, while 3.5,4 fails in int.Parse.
        if (inType == typeof(Vector2Int) && parts.Length == 2)
        {
            return new Vector2Int(int.Parse(parts[0], CultureInfo.InvariantCulture), int.Parse(parts[1], CultureInfo.InvariantCulture));
        }
        // Any type not handled above reaches this point. Non-numeric parts throw here, and a wrong
        // part count or unsupported type reaches the final FormatException.
        float[] numbers = parts.Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
        if (inType == typeof(Vector2) && numbers.Length == 2)
        {
            return new Vector2(numbers[0], numbers[1]);
        }
        if (inType == typeof(Vector3) && numbers.Length == 3)
        {
            return new Vector3(numbers[0], numbers[1], numbers[2]);
        }
        throw new FormatException("cannot read \"" + inWord + "\" as " + inType.Name);
    }

    private static Floor ReadFloor(TextReader inInput, bool inIsBossFloor)
    {
        List<string> rows = new List<string>();
        string row;
        // Rows run to the first blank line or to the end of input. Surrounding spaces are trimmed,
        // so rows may be indented.
        while ((row = inInput.ReadLine()) != null && row.Trim().Length > 0)
        {
            rows.Add(row.Trim());
        }
        // All rows are read before any check runs, so a rejected floor still consumes its lines.
        if (rows.Count == 0)
        {
            throw new FormatException("a floor needs at least one row");
        }

        // The first row sets the width and the row count sets the height. Rows are y and
        // characters are x, so rows M. and #S give [0,0] Morphy, [1,0] Empty, [0,1] Blocked and
        // [1,1] Stairs.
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
        Floor floor = Scene.Get<Dungeon>().CurrentFloor;
        // NodeAt bounds-checks both ends before the search, which uses the King move type.
        LinkedList<Node> path = AStarManager.FindPath(NodeAt(floor, inX1, inY1), NodeAt(floor, inX2, inY2), floor, eMoveType.King);
        List<string> steps = new List<string>();
        // A null path and an empty one both print none.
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
        Floor floor = Scene.Get<Dungeon>().CurrentFloor;
        // Called only for its bounds check; the node is not used.
        NodeAt(floor, inX, inY);
        eMoveEntity entity = inEntity == "player" ? eMoveEntity.Player
            : inEntity == "enemy" ? eMoveEntity.Enemy
            : throw new FormatException("player or enemy, not \"" + inEntity + "\"");
        // Moves come from the King strategy for the given entity.
        Vector2Int[] moves = floor.GridStratergyForMoveType(eMoveType.King).CalcPossibleMoves(new Vector2Int(inX, inY), entity);
        Console.WriteLine("moves: " + (moves.Length > 0 ? string.Join(" ", moves) : "none"));
    }

    private static Node NodeAt(Floor inFloor, int inX, int inY)
    {
        if (!inFloor.IsOnFloor(new Vector2Int(inX, inY)))
        {
            throw new ArgumentException("tile (" + inX + "," + inY + ") is off the floor");
        }
        return inFloor.Nodes[inX, inY];
    }

    private static string Word(string[] inWords, int inIndex)
    {
        if (inIndex >= inWords.Length)
        {
            // Main reports this as unreadable input.
            throw new FormatException("too few words");
        }
        return inWords[inIndex];
    }

    private static int ReadInt(string[] inWords, int inIndex)
    {
        return int.Parse(Word(inWords, inIndex), CultureInfo.InvariantCulture);
    }

    private static float ReadFloat(string[] inWords, int inIndex)
    {
        // The invariant culture keeps the decimal mark a dot whatever the system locale.
        return float.Parse(Word(inWords, inIndex), CultureInfo.InvariantCulture);
    }
}
