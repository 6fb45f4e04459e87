// Stand-in for the Unity engine: objects, components and game objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name = "";

        internal bool _destroyed;

        /// <summary>
        /// At once rather than at the frame's end: calls OnDestroy and takes the object out of the
        /// frame loop.
        /// </summary>
        public static void Destroy(Object inObject)
        {
            if (inObject is GameObject gameObject)
            {
                foreach (Component component in gameObject._components.ToArray())
                {
                    Destroy(component);
                }
                gameObject._destroyed = true;
                EngineLoop._gameObjects.Remove(gameObject);
            }
            else if (inObject is Component component && !component._destroyed)
            {
                component._destroyed = true;
                component.gameObject._components.Remove(component);
                EngineLoop._components.Remove(component);
                if (component._awoken)
                {
                    EngineLoop.SendMessage(component, "OnDestroy");
                }
            }
        }

        /// <summary>
        /// There is only one scene, so nothing needs keeping apart.
        /// </summary>
        public static void DontDestroyOnLoad(Object inObject)
        {
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        internal bool _awoken;
        internal bool _started;

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        public override string ToString()
        {
            return gameObject.name + " (" + GetType().Name + ")";
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(System.Collections.IEnumerator inRoutine)
        {
            Coroutine coroutine = new Coroutine(this, inRoutine);
            // Runs to its first yield at once, as the engine does; a destroyed object runs none.
            if (!_destroyed && EngineLoop.Step(coroutine))
            {
                // An inactive object still starts a coroutine here and runs it to its first yield,
                // whereas Unity refuses it and logs an error.
                EngineLoop._coroutines.Add(coroutine);
            }
            return coroutine;
        }

        public void Invoke(string inMethodName, float inTime)
        {
            EngineLoop._invokes.Add(new EngineLoop.PendingInvoke { _owner = this, _methodName = inMethodName, _timeLeft = inTime });
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string inName = "GameObject")
        {
            name = inName;
            EngineLoop._gameObjects.Add(this);
            // Every transform is a RectTransform, so UI lookups find one.
            transform = AddComponent<RectTransform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            component.name = name;
            _components.Add(component);
            EngineLoop._components.Add(component);
            if (activeSelf)
            {
                Awaken(component);
            }
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in _components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Activating calls Awake on the components that were added while inactive.
        /// </summary>
        public void SetActive(bool inActive)
        {
            // No OnEnable or OnDisable is sent here, unlike Unity, which calls them as the object
            // turns on or off.
            activeSelf = inActive;
            if (inActive)
            {
                foreach (Component component in _components.ToArray())
                {
                    if (!component._awoken && !component._destroyed)
                    {
                        Awaken(component);
                    }
                }
            }
        }

        private static void Awaken(Component inComponent)
        {
            inComponent._awoken = true;
            EngineLoop.SendMessage(inComponent, "Awake");
        }

        public override string ToString()
        {
            return "GameObject " + name + (activeSelf ? " active" : " inactive");
        }
    }
}
