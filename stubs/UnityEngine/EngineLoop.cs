// Stand-in for the Unity engine: its frame loop. Not a Unity API: the host and the tests drive it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal class PendingInvoke
        {
            public MonoBehaviour _owner;
            public string _methodName;
            public float _timeLeft;
            public int _frame = _frameCount;
        }

        // A wait counts as over when this little is left, so sums of float frame times end on the
        // frame they should.
        private const float TIME_EPSILON = 0.0001f;

        // Coroutines and calls begun during a frame first count time in the next one.
        internal static int _frameCount;

        internal static readonly List<GameObject> _gameObjects = new List<GameObject>();
        internal static readonly List<Component> _components = new List<Component>();
        internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> _invokes = new List<PendingInvoke>();

        /// <summary>
        /// Releases a key during the next frame.
        /// </summary>
        public static void ReleaseKey(KeyCode inKey)
        {
            Input._keysUp.Add(inKey);
        }

        /// <summary>
        /// One frame: Start on components that haven't started, Update on each live component in the
        /// order added, then coroutines, then due Invoke calls; the frame's key releases end with it.
        /// </summary>
        public static void RunFrame(float inDeltaTime)
        {
            Time.deltaTime = inDeltaTime;
            _frameCount++;

            foreach (Component component in _components.ToArray())
            {
                if (IsLive(component) && !component._started)
                {
                    component._started = true;
                    SendMessage(component, "Start");
                }
            }
            foreach (Component component in _components.ToArray())
            {
                if (IsLive(component) && component._started)
                {
                    SendMessage(component, "Update");
                }
            }

            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (coroutine._owner._destroyed || !coroutine._owner.gameObject.activeSelf)
                {
                    _coroutines.Remove(coroutine);
                    continue;
                }
                if (coroutine._frame == _frameCount)
                {
                    continue;
                }
                coroutine._waitLeft -= inDeltaTime;
                if (coroutine._waitLeft <= TIME_EPSILON && !Step(coroutine))
                {
                    _coroutines.Remove(coroutine);
                }
            }

            foreach (PendingInvoke invoke in _invokes.ToArray())
            {
                if (invoke._frame == _frameCount)
                {
                    continue;
                }
                invoke._timeLeft -= inDeltaTime;
                if (invoke._timeLeft <= TIME_EPSILON)
                {
                    _invokes.Remove(invoke);
                    if (!invoke._owner._destroyed)
                    {
                        SendMessage(invoke._owner, invoke._methodName);
                    }
                }
            }

            Input._keysUp.Clear();
        }

        /// <summary>
        /// Destroys every object and drops every coroutine and pending call, for a clean start.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject gameObject in _gameObjects.ToArray())
            {
                Object.Destroy(gameObject);
            }
            _coroutines.Clear();
            _invokes.Clear();
            Input._keysUp.Clear();
            Time.deltaTime = 0f;
        }

        /// <summary>
        /// Moves a coroutine on to its next yield; false once it has ended.
        /// </summary>
        internal static bool Step(Coroutine inCoroutine)
        {
            if (!inCoroutine._routine.MoveNext())
            {
                return false;
            }
            WaitForSeconds wait = inCoroutine._routine.Current as WaitForSeconds;
            inCoroutine._waitLeft = wait != null ? wait._seconds : 0f;
            return true;
        }

        private static bool IsLive(Component inComponent)
        {
            Behaviour behaviour = inComponent as Behaviour;
            return !inComponent._destroyed && inComponent._awoken && inComponent.gameObject.activeSelf && (behaviour == null || behaviour.enabled);
        }

        /// <summary>
        /// Calls the component's method of that name, of any visibility, if it has one.
        /// </summary>
        internal static void SendMessage(Component inComponent, string inMethodName)
        {
            MethodInfo method = null;
            for (Type type = inComponent.GetType(); method == null && type != null; type = type.BaseType)
            {
                method = type.GetMethod(inMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(inComponent, null);
            }
            catch (TargetInvocationException e)
            {
                // The engine logs a script's exception and goes on with the frame.
                Console.WriteLine("error in " + inComponent.GetType().Name + "." + inMethodName + ": " + e.InnerException);
            }
        }
    }
}
