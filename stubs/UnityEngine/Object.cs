// Stand-in for Unity's UnityEngine.Object (Unity is not here): names, cloning, destruction and Unity's null rule.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public string name
        {
            get { return this is Component c && (object)c.gameObject != null ? c.gameObject.name : objectName; }
            set { if (this is Component c && (object)c.gameObject != null) c.gameObject.name = value; else objectName = value; }
        }

        public int GetInstanceID()
        {
            // The id here is the runtime's object hash code, which two live objects can share;
            // Unity gives each object a unique instance id.
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            // Only the short type name is used here, giving "Player (GameObject)", where Unity
            // prints the full type name with its namespace, as in "Player
            // (UnityEngine.GameObject)".
            return name + " (" + GetType().Name + ")";
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && !this;
        }

        public override int GetHashCode()
        {
            return GetInstanceID();
        }

        /// <summary>A destroyed object, like a missing one, is false and equals null.</summary>
        public static implicit operator bool(Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !x, yNull = !y;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            T clone = (T)Clone(original, false);
            GameObject go = clone is GameObject g ? g : ((Component)(Object)clone).gameObject;
            go.transform.SetParent(parent, worldPositionStays);
            Awaken(go);
            return clone;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = (T)Clone(original, false);
            GameObject go = clone is GameObject g ? g : ((Component)(Object)clone).gameObject;
            go.transform.position = position;
            go.transform.rotation = rotation;
            Awaken(go);
            return clone;
        }

        public static Object Instantiate(Object original)
        {
            Object clone = Clone(original, false);
            if (clone is GameObject g)
            {
                Awaken(g);
            }
            else if (clone is Component c)
            {
                Awaken(c.gameObject);
            }
            return clone;
        }

        /// <summary>Objects are destroyed at the end of the frame; OnDestroy runs then.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            // The delay t is ignored here, so the object always goes at the end of the current
            // frame; Unity waits t seconds before destroying it.
            if (obj)
            {
                EngineHost.QueueDestroy(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
            {
                EngineHost.DestroyNow(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is GameObject g ? g : (target as Component)?.gameObject;
            if (go)
            {
                go.transform.root.gameObject.dontDestroyOnLoad = true;
            }
        }

        private static void Awaken(GameObject go)
        {
            if (!go.isAsset)
            {
                go.AwakeTree();
            }
        }

        /// <summary>
        /// Copies an object as Unity's Instantiate does: a game object with its children and components,
        /// serialized fields copied, references inside the copied tree pointed at the copies.
        /// </summary>
        internal static Object Clone(Object original, bool asAsset)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject || original is Component)
            {
                GameObject source = original is GameObject sg ? sg : ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>();
                GameObject copy = CloneTree(source, map, asAsset);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map)
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        CopyFields(from, (Component)pair.Value, map);
                    }
                }
                return map[original];
            }
            // Other objects are copied field by field here, with non-serialized fields and shared
            // references carried over; Unity's Instantiate copies only their serialized state.
            Object asset = (Object)original.MemberwiseClone();
            asset.destroyed = false;
            return asset;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, bool asAsset)
        {
            var copy = new GameObject(source.name, asAsset);
            copy.placeholder = source.placeholder;
            copy.activeSelfValue = source.activeSelfValue;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyLocalFrom(source.transform);
            foreach (Component component in source.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component c = copy.CreateComponent(component.GetType());
                map[component] = c;
                if (component is Behaviour b)
                {
                    ((Behaviour)c).enabledValue = b.enabledValue;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, map, asAsset).transform.SetParentRaw(copy.transform);
            }
            return copy;
        }

        internal static IEnumerable<FieldInfo> InstanceFields(Type type, bool serializedOnly)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                if (t == typeof(Behaviour) || t == typeof(MonoBehaviour))
                {
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!serializedOnly || IsSerialized(f))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsLiteral && (f.Attributes & FieldAttributes.NotSerialized) == 0
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                && !typeof(Delegate).IsAssignableFrom(f.FieldType);
        }

        /// <summary>The engine's own components copy all their state; scripts copy their serialized fields.</summary>
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool engineType = from.GetType().Namespace != null && from.GetType().Namespace.StartsWith("UnityEngine");
            foreach (FieldInfo f in InstanceFields(from.GetType(), !engineType))
            {
                if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                {
                    continue;
                }
                object value = CopyValue(f.GetValue(from), map, engineType, out bool copied);
                if (copied)
                {
                    f.SetValue(to, value);
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, bool engineType, out bool copied)
        {
            copied = true;
            switch (value)
            {
                case null:
                case string _:
                    return value;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array array:
                    var newArray = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CopyValue(array.GetValue(i), map, engineType, out _), i);
                    }
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(CopyValue(item, map, engineType, out _));
                    }
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
            {
                return value;
            }
            if (type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false) && !engineType)
            {
                object copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    f.SetValue(copy, CopyValue(f.GetValue(value), map, engineType, out _));
                }
                return copy;
            }
            // other class instances (events, dictionaries) keep what the copy's constructor made
            copied = false;
            return value;
        }
    }
}
