// Stand-in for the Unity engine: vectors, colours, rects and animation curves.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float inX, float inY)
        {
            x = inX;
            y = inY;
        }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }

        public static Vector2 LerpUnclamped(Vector2 inA, Vector2 inB, float inT)
        {
            return new Vector2(Mathf.LerpUnclamped(inA.x, inB.x, inT), Mathf.LerpUnclamped(inA.y, inB.y, inT));
        }

        public static Vector2 operator +(Vector2 inA, Vector2 inB) { return new Vector2(inA.x + inB.x, inA.y + inB.y); }
        public static Vector2 operator -(Vector2 inA, Vector2 inB) { return new Vector2(inA.x - inB.x, inA.y - inB.y); }
        public static Vector2 operator *(Vector2 inA, float inB) { return new Vector2(inA.x * inB, inA.y * inB); }
        public static implicit operator Vector2(Vector3 inV) { return new Vector2(inV.x, inV.y); }
        public static implicit operator Vector3(Vector2 inV) { return new Vector3(inV.x, inV.y, 0f); }

        public override string ToString()
        {
            return "(" + Mathf.Str(x) + ", " + Mathf.Str(y) + ")";
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float inX, float inY, float inZ)
        {
            x = inX;
            y = inY;
            z = inZ;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }

        public static Vector3 operator +(Vector3 inA, Vector3 inB) { return new Vector3(inA.x + inB.x, inA.y + inB.y, inA.z + inB.z); }
        public static Vector3 operator -(Vector3 inA, Vector3 inB) { return new Vector3(inA.x - inB.x, inA.y - inB.y, inA.z - inB.z); }
        public static Vector3 operator *(Vector3 inA, float inB) { return new Vector3(inA.x * inB, inA.y * inB, inA.z * inB); }

        public override string ToString()
        {
            return "(" + Mathf.Str(x) + ", " + Mathf.Str(y) + ", " + Mathf.Str(z) + ")";
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float inR, float inG, float inB, float inA)
        {
            r = inR;
            g = inG;
            b = inB;
            a = inA;
        }

        public override string ToString()
        {
            return "RGBA(" + Mathf.Str(r) + ", " + Mathf.Str(g) + ", " + Mathf.Str(b) + ", " + Mathf.Str(a) + ")";
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float inX, float inY, float inWidth, float inHeight)
        {
            x = inX;
            y = inY;
            width = inWidth;
            height = inHeight;
        }

        public override string ToString()
        {
            // Only the size is written, unlike Unity's Rect, whose text also gives x and y.
            return "Rect " + Mathf.Str(width) + " x " + Mathf.Str(height);
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float inTime, float inValue, float inInTangent, float inOutTangent)
        {
            time = inTime;
            value = inValue;
            inTangent = inInTangent;
            outTangent = inOutTangent;
        }
    }

    public class AnimationCurve
    {
        /// <summary>
        /// This is a plain field here, so an array assigned to it is used unsorted and edits reach
        /// the curve directly, whereas Unity's keys property hands out a copy.
        /// </summary>
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] inKeys)
        {
            keys = inKeys;
            // The params array is sorted in place, so an array passed by the caller is reordered
            // too.
            Array.Sort(keys, (inA, inB) => inA.time.CompareTo(inB.time));
        }

        /// <summary>
        /// Cubic Hermite between the two keys around the time; the end keys' values outside them.
        /// </summary>
        public float Evaluate(float inTime)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            if (inTime <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (inTime <= keys[i].time)
                {
                    Keyframe from = keys[i - 1];
                    Keyframe to = keys[i];
                    float span = to.time - from.time;
                    float t = (inTime - from.time) / span;
                    float t2 = t * t;
                    float t3 = t2 * t;
                    return (2f * t3 - 3f * t2 + 1f) * from.value
                        + (t3 - 2f * t2 + t) * span * from.outTangent
                        + (-2f * t3 + 3f * t2) * to.value
                        + (t3 - t2) * span * to.inTangent;
                }
            }
            return keys[keys.Length - 1].value;
        }

        public override string ToString()
        {
            return "AnimationCurve " + keys.Length + " keys";
        }
    }
}
