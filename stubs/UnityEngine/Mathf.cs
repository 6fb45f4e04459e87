// Stand-in for the Unity engine: Mathf.
namespace UnityEngine
{
    public static class Mathf
    {
        public static int Abs(int inValue)
        {
            return System.Math.Abs(inValue);
        }
    }
}
