// Stand-in for Unity's UnityEngine.Component and Behaviour (Unity is not here).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public void SendMessage(string methodName, object value = null)
        {
            gameObject.SendMessage(methodName, value);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;
        internal bool awoken;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (value == enabledValue)
                {
                    return;
                }
                enabledValue = value;
                if (awoken && gameObject.activeInHierarchy)
                {
                    EngineHost.SendMessage(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledValue && gameObject.activeInHierarchy; }
        }

        /// <summary>Awake once, then OnEnable, when the object first becomes active.</summary>
        internal void Activate()
        {
            if (awoken || destroyed)
            {
                return;
            }
            awoken = true;
            EngineHost.Awoken(this);
            EngineHost.SendMessage(this, "Awake");
            if (enabledValue && !destroyed)
            {
                EngineHost.SendMessage(this, "OnEnable");
            }
        }
    }
}
