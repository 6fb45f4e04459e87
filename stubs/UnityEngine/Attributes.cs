// Stand-in for the Unity engine: inspector attributes and coroutine yields.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// This stub drops the header text, unlike Unity, whose HeaderAttribute keeps it in its
        /// header field.
        /// </summary>
        public HeaderAttribute(string inHeader)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
    }

    public class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float inSeconds)
        {
            _seconds = inSeconds;
        }
    }

    public class Coroutine
    {
        internal readonly MonoBehaviour _owner;
        internal readonly System.Collections.IEnumerator _routine;
        internal float _waitLeft;
        internal readonly int _frame = EngineLoop._frameCount;

        internal Coroutine(MonoBehaviour inOwner, System.Collections.IEnumerator inRoutine)
        {
            _owner = inOwner;
            _routine = inRoutine;
        }
    }
}
