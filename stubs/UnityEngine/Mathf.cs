// Stand-in for the Unity engine: Mathf, Random, Time, Screen, Input, Debug and LayerMask.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class Mathf
    {
        public static int Abs(int inValue)
        {
            return System.Math.Abs(inValue);
        }

        public static float Abs(float inValue)
        {
            return System.Math.Abs(inValue);
        }

        public static int Max(int inA, int inB)
        {
            return System.Math.Max(inA, inB);
        }

        public static float Clamp01(float inValue)
        {
            return inValue < 0f ? 0f : inValue > 1f ? 1f : inValue;
        }

        public static float Lerp(float inA, float inB, float inT)
        {
            return LerpUnclamped(inA, inB, Clamp01(inT));
        }

        // Exact at both ends.
        public static float LerpUnclamped(float inA, float inB, float inT)
        {
            return inA * (1f - inT) + inB * inT;
        }

        // The stand-in's own: how its ToString lines write a float.
        internal static string Str(float inValue)
        {
            return inValue.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        public static float Range(float inMin, float inMax)
        {
            // NextDouble stays below 1, so inMax is never returned, unlike Unity, whose float
            // Range may return it.
            return inMin + (float)_random.NextDouble() * (inMax - inMin);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> _keysUp = new HashSet<KeyCode>();

        public static bool GetKeyUp(KeyCode inKey)
        {
            return _keysUp.Contains(inKey);
        }
    }

    public static class Debug
    {
        public static void Log(object inMessage)
        {
            System.Console.WriteLine(inMessage);
        }

        public static void LogWarning(object inMessage)
        {
            System.Console.WriteLine("warning: " + inMessage);
        }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string inLayerName)
        {
            switch (inLayerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                // Only the built-in layer names are known here; a layer defined in the project
                // gives -1, where Unity gives its index.
                default: return -1;
            }
        }
    }
}
