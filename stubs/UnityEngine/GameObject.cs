// Stand-in for Unity's UnityEngine.GameObject (Unity is not here): components, activity and the transform tree.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool dontDestroyOnLoad;
        /// <summary>A prefab or asset loaded from Resources: it gets no messages until it is instantiated.</summary>
        internal bool isAsset;
        /// <summary>Made by the stand-in in place of a missing prefab or scene (see Placeholders).</summary>
        internal bool placeholder;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            // Every object carries a RectTransform here; in Unity only UI objects have one, and
            // others have a plain Transform.
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            if (!asset)
            {
                EngineHost.Register(this);
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get { return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (isAsset)
            {
                return;
            }
            if (!wasActive && activeInHierarchy)
            {
                AwakeTree();
            }
            else if (wasActive && !activeInHierarchy)
            {
                foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>(true))
                {
                    b.StopAllCoroutines();
                    if (b.awoken && b.enabled)
                    {
                        EngineHost.SendMessage(b, "OnDisable");
                    }
                }
            }
        }

        /// <summary>Awake (and OnEnable) for every component of this active tree that has not had it.</summary>
        internal void AwakeTree()
        {
            if (!activeInHierarchy || isAsset)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                if (c is Behaviour b)
                {
                    b.Activate();
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.AwakeTree();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component c = CreateComponent(componentType);
            if (placeholder)
            {
                Placeholders.Fill(c, 0);
            }
            AwakeTree();
            return c;
        }

        internal Component CreateComponent(Type componentType)
        {
            if (componentType == typeof(Transform) || componentType == typeof(RectTransform))
            {
                return transform;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        /// <summary>
        /// Finds a component of that type; a placeholder that has none is given a blank one, since the
        /// missing prefab would have carried it.
        /// </summary>
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && c)
                {
                    return c;
                }
            }
            if (placeholder && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type))
            {
                return AddComponent(type);
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>(false);
            // When nothing is found in an active tree, this falls back to the object's own
            // component, even on an inactive object; Unity returns one only from an active object.
            return found.Length > 0 ? found[0] : GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        private void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (c is T t && c)
                {
                    list.Add(t);
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(list, includeInactive);
            }
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && c)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
            {
                // A non-null value finds only one-parameter methods, and a message with no
                // receiver does nothing; Unity also calls a parameterless method and by default
                // logs an error when no component receives it.
                MethodInfo m = EngineHost.FindMethod(c.GetType(), methodName, value == null ? 0 : 1);
                m?.Invoke(c, value == null ? null : new[] { value });
            }
        }
    }
}
