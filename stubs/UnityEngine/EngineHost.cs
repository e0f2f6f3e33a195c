// Not Unity's API: the one host-facing entry of the engine stand-in. The host program and the tests set the
// Resources folder and the save folder, then run frames and press keys; this plays the part of Unity's player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static Coroutine running;

        /// <summary>The folder holding the Resources files.</summary>
        public static string ResourcesPath { get; private set; }

        /// <summary>
        /// Starts a fresh world: destroys every live object, clears time and the loaded assets, and points
        /// Resources and Application.persistentDataPath at these folders.
        /// </summary>
        public static void Setup(string resourcesPath, string persistentDataPath)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            Resources.Clear();
            ResourcesPath = Path.GetFullPath(resourcesPath);
            Directory.CreateDirectory(persistentDataPath);
            Application.persistentDataPath = Path.GetFullPath(persistentDataPath);
            Time.timeScale = 1f;
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.frameCount = 0;
            Input.held = null;
            Application.isQuitting = false;
        }

        /// <summary>Holds that key down for the next frame, as a player's press (Escape is the Android back key).</summary>
        public static void PressKey(KeyCode key)
        {
            Input.held = key;
        }

        /// <summary>
        /// One frame: Start for new scripts, Update, coroutines, LateUpdate, end-of-frame coroutines, then
        /// the objects destroyed during the frame.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            // Nothing caps deltaTime here, unlike Unity, which limits Time.deltaTime to
            // Time.maximumDeltaTime, so one long frame moves Time.time further than it would in
            // Unity.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.unscaledTime += deltaTime;
            Time.time += Time.deltaTime;

            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b is MonoBehaviour m && !m.started && Runs(m))
                {
                    m.started = true;
                    SendMessage(m, "Start");
                }
            }
            // No FixedUpdate or OnGUI is ever sent here; Unity calls FixedUpdate at a fixed
            // timestep and OnGUI to draw its immediate-mode UI.
            Broadcast("Update");
            Resume(false);
            Broadcast("LateUpdate");
            Resume(true);
            FlushDestroyed();
            Input.held = null;
        }

        /// <summary>Live objects of a type, for the host's look at the screens.</summary>
        public static List<T> FindAll<T>() where T : Component
        {
            var found = new List<T>();
            foreach (Behaviour b in behaviours)
            {
                if (b is T t && b)
                {
                    found.Add(t);
                }
            }
            return found;
        }

        private static bool Runs(Behaviour b)
        {
            return b && b.enabledValue && b.gameObject.activeInHierarchy;
        }

        private static void Broadcast(string message)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b is MonoBehaviour m && m.started && Runs(b))
                {
                    SendMessage(b, message);
                }
            }
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void Awoken(Behaviour b)
        {
            behaviours.Add(b);
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            if (methods.TryGetValue((type, name, parameterCount), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == parameterCount)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            methods[(type, name, parameterCount)] = found;
            return found;
        }

        /// <summary>Calls a message method; an exception is printed and the frame goes on, as in Unity.</summary>
        internal static void SendMessage(Component target, string message)
        {
            if (!(target is MonoBehaviour))
            {
                return;
            }
            MethodInfo m = FindMethod(target.GetType(), message, 0);
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string labelPrefix = null)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == (object)owner && (labelPrefix == null || c.label != null && c.label.StartsWith(labelPrefix)))
                {
                    c.done = true;
                }
            }
        }

        internal static void LabelCurrent(string label)
        {
            if (running != null)
            {
                running.label = label;
            }
        }

        /// <summary>Runs a coroutine until it yields something to wait for, or ends.</summary>
        private static void Step(Coroutine c)
        {
            Coroutine outer = running;
            running = c;
            try
            {
                while (!c.done)
                {
                    IEnumerator top = c.stack.Peek();
                    bool moved;
                    try
                    {
                        moved = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        c.done = true;
                        break;
                    }
                    if (!moved)
                    {
                        c.stack.Pop();
                        c.done = c.stack.Count == 0;
                        continue;
                    }
                    object current = top.Current;
                    if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                    {
                        c.stack.Push(nested);
                        continue;
                    }
                    c.waitingFor = current;
                    c.yieldFrame = Time.frameCount;
                    if (current is WaitForSeconds w)
                    {
                        c.resumeTime = Time.time + w.seconds;
                    }
                    break;
                }
            }
            finally
            {
                running = outer;
            }
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.waitingFor)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case WaitForSeconds _:
                    return !endOfFrame && Time.time >= c.resumeTime;
                case Coroutine other:
                    return other.done;
                case AsyncOperation operation:
                    return operation.isDone;
                case CustomYieldInstruction custom:
                    // Custom waits are polled in both passes, after Update and again after
                    // LateUpdate, whereas Unity queries keepWaiting once each frame, after Update
                    // and before LateUpdate.
                    return !custom.keepWaiting;
                default:
                    return !endOfFrame && Time.frameCount > c.yieldFrame;
            }
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && (!c.owner || !c.owner.gameObject.activeInHierarchy))
                {
                    c.done = true;
                }
                if (!c.done && Ready(c, endOfFrame))
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void QueueDestroy(Object obj)
        {
            destroyQueue.Add(obj);
        }

        private static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] queued = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object obj in queued)
                {
                    DestroyNow(obj);
                }
            }
        }

        /// <summary>OnDestroy for the object (and a game object's children and components), then it is null.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyComponent(c);
                }
                go.destroyed = true;
                go.transform.SetParentRaw(null);
                objects.Remove(go);
            }
            else if (obj is Transform t)
            {
                // Destroying a Transform takes its whole game object here; Unity refuses to
                // destroy a Transform and logs an error.
                DestroyNow(t.gameObject);
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is Behaviour b && b.awoken)
            {
                if (b.enabledValue && b.gameObject.activeInHierarchy)
                {
                    SendMessage(b, "OnDisable");
                }
                SendMessage(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
            if (c is MonoBehaviour m)
            {
                StopCoroutines(m);
            }
        }

        /// <summary>Scene change: every root object not kept by DontDestroyOnLoad goes.</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go && go.transform.parent == null && !go.dontDestroyOnLoad)
                {
                    DestroyNow(go);
                }
            }
        }
    }
}
