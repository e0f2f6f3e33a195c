// Not Unity's API: the stand-in's one rule for blank placeholders of missing prefabs, scenes and art.
//
// A placeholder is a game object named after the missing asset, carrying the script of that name when there
// is one. Each null public or [SerializeField] field of its components is filled, as the prefab would have:
//  - a GameObject field: a blank child object; a Transform field: the transform of a blank child;
//  - a component field named after its engine component type (CanvasGroup CanvasGroup): that component on the
//    script's own object, as in Unity a canvas group fades the object it sits on and its children;
//  - a component field: the placeholder's own (or a parent's) component of that type when there is one, else
//    a blank child carrying it (an abstract script type: its first concrete subclass by name); fields of
//    singleton scripts (with a static Instance) and scenes stay null;
//  - an art or asset field (Sprite, AudioClip, Material ...): a blank asset named after the field;
//  - a string: ""; a [Serializable] class or a struct: its fields filled by the same rule;
//  - an array or list, null or empty: ArrayLength entries filled by the same rule, or, for assets, one blank asset per line
//    of the Resources file named like the placeholder (the atlases' sprite names);
// three levels deep at most. Asked by GetComponent for a component it lacks, a placeholder object adds a
// blank one (filled by this rule). A placeholder Dropdown's options are the lines of the Resources file named like
// the dropdown in the placeholder's folder (Screens/ScreenRegister/FavouriteClub), else ArrayLength blank ones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        public const int ArrayLength = 8;
        private const int MaxDepth = 3;

        [ThreadStatic]
        private static string[] partNames;

        [ThreadStatic]
        private static string folder;

        /// <summary>A placeholder prefab (an asset) for a missing prefab or scene at this Resources path.</summary>
        public static GameObject Create(string path, Type wanted, bool asAsset)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            var go = new GameObject(name, asAsset) { placeholder = true };
            partNames = Resources.ReadLines(path);
            folder = path.Substring(0, path.LastIndexOf('/') + 1);
            try
            {
                Type script = FindScript(name);
                if (script != null)
                {
                    go.AddComponent(script);
                }
                if (wanted != null && typeof(Component).IsAssignableFrom(wanted) && !wanted.IsAbstract)
                {
                    go.GetComponent(wanted);
                }
            }
            finally
            {
                partNames = null;
                folder = null;
            }
            return go;
        }

        private static Dictionary<string, Type> scripts;

        /// <summary>The loaded script type of that name, looked up once across the loaded assemblies.</summary>
        public static Type FindScript(string name)
        {
            scripts ??= AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && a.GetName().Name != "xunit.core")
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                .GroupBy(t => t.Name)
                .ToDictionary(g => g.Key, g => g.First());
            return scripts.TryGetValue(name, out Type script) ? script : null;
        }

        public static void Fill(Component c, int depth)
        {
            if (depth >= MaxDepth)
            {
                return;
            }
            foreach (FieldInfo f in Object.InstanceFields(c.GetType(), true))
            {
                object value = f.GetValue(c);
                if (value == null || value is ICollection collection && collection.Count == 0 || f.FieldType.IsValueType && !f.FieldType.IsPrimitive && !f.FieldType.IsEnum)
                {
                    f.SetValue(c, Make(f.FieldType, f.Name, c.gameObject, depth, value));
                }
            }
        }

        private static object Make(Type type, string name, GameObject owner, int depth, object existing = null)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type == typeof(GameObject))
            {
                return Child(name, owner);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (name == type.Name && !typeof(MonoBehaviour).IsAssignableFrom(type))
                {
                    return owner.GetComponent(type);
                }
                for (Transform t = owner.transform; t != null; t = t.parent)
                {
                    foreach (Component c in t.gameObject.components)
                    {
                        if (type.IsInstanceOfType(c))
                        {
                            return c;
                        }
                    }
                }
                Type concrete = type.IsAbstract ? ConcreteSubclass(type) : type;
                if (concrete == null || IsSingleton(concrete))
                {
                    return null;
                }
                GameObject child = Child(name, owner);
                Component added = child.CreateComponent(concrete);
                Fill(added, depth + 1);
                return added;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return type.IsAbstract ? null : Asset(type, name);
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                string[] names = typeof(Object).IsAssignableFrom(element) && !typeof(Component).IsAssignableFrom(element) ? partNames : null;
                int length = names?.Length ?? ArrayLength;
                Array array = Array.CreateInstance(element, length);
                for (int i = 0; i < length; i++)
                {
                    array.SetValue(names != null ? Asset(element, names[i]) : Make(element, name + i, owner, depth), i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                string[] options = type == typeof(List<UI.Dropdown.OptionData>) ? Resources.ReadLines(folder + owner.name) : null;
                for (int i = 0; i < (options?.Length ?? ArrayLength); i++)
                {
                    list.Add(options != null ? new UI.Dropdown.OptionData { text = options[i] } : Make(type.GetGenericArguments()[0], name + i, owner, depth));
                }
                return list;
            }
            if (type.IsPrimitive || type.IsEnum || typeof(Delegate).IsAssignableFrom(type))
            {
                return existing;
            }
            if (type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object value = existing ?? Activator.CreateInstance(type);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (f.GetValue(value) == null || f.FieldType.IsValueType && !f.FieldType.IsPrimitive && !f.FieldType.IsEnum && depth + 1 < MaxDepth)
                    {
                        f.SetValue(value, Make(f.FieldType, f.Name, owner, depth + 1, f.GetValue(value)));
                    }
                }
                return value;
            }
            return existing;
        }

        private static GameObject Child(string name, GameObject owner)
        {
            var child = new GameObject(name, owner.isAsset) { placeholder = true };
            child.transform.SetParentRaw(owner.transform);
            return child;
        }

        internal static Object Asset(Type type, string name)
        {
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        private static bool IsSingleton(Type type)
        {
            return type.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic) != null
                || FindScript("Scene") is Type scene && scene.IsAssignableFrom(type);
        }

        private static Type ConcreteSubclass(Type type)
        {
            return type.Assembly.GetTypes().Where(t => type.IsAssignableFrom(t) && !t.IsAbstract).OrderBy(t => t.Name).FirstOrDefault();
        }
    }
}
