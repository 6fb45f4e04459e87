// Stand-in for the Unity engine: Vector2Int.
namespace UnityEngine
{
    public struct Vector2Int : System.IEquatable<Vector2Int>
    {
        public int x;
        public int y;

        public Vector2Int(int inX, int inY)
        {
            x = inX;
            y = inY;
        }

        public bool Equals(Vector2Int inOther)
        {
            return x == inOther.x && y == inOther.y;
        }

        public override bool Equals(object inOther)
        {
            return inOther is Vector2Int other && Equals(other);
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(x, y);
        }

        public static bool operator ==(Vector2Int inA, Vector2Int inB)
        {
            return inA.Equals(inB);
        }

        public static bool operator !=(Vector2Int inA, Vector2Int inB)
        {
            return !inA.Equals(inB);
        }

        public override string ToString()
        {
            // There is no space after the comma, unlike Unity's text for Vector2Int.
            return "(" + x + "," + y + ")";
        }
    }
}
