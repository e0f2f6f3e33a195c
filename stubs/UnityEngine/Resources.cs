// Stand-in for Unity's UnityEngine.Resources (Unity is not here): reads the files under the Resources folder
// that EngineHost.Setup names; a prefab, scene or art that is not there is a blank placeholder (Placeholders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        internal static void Clear()
        {
            loaded.Clear();
        }

        private static string FindFile(string path)
        {
            string full = Path.Combine(EngineHost.ResourcesPath, path);
            string folder = Path.GetDirectoryName(full);
            if (!Directory.Exists(folder))
            {
                return null;
            }
            return Directory.GetFiles(folder, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault();
        }

        /// <summary>The non-empty lines of the file at this path, or null when there is none.</summary>
        internal static string[] ReadLines(string path)
        {
            string file = FindFile(path);
            return file == null ? null : File.ReadAllLines(file).Where(l => l.Trim().Length > 0).Select(l => l.Trim()).ToArray();
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        /// <summary>
        /// Unlike Unity, which returns null when nothing is at the path, a missing asset does not
        /// give null here: a GameObject, Object or component type gets a placeholder prefab, and
        /// any other type gets a blank asset named after the path.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (loaded.TryGetValue((path, type), out Object asset) && asset)
            {
                return asset;
            }
            string file = FindFile(path);
            if (file != null && (type == typeof(TextAsset) || type == typeof(Object)))
            {
                asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
            {
                GameObject prefab = Placeholders.Create(path, type == typeof(Object) ? null : type, true);
                asset = type == typeof(GameObject) || type == typeof(Object) ? prefab : prefab.GetComponent(type);
            }
            else
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = Path.GetFileName(path);
            }
            loaded[(path, type)] = asset;
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string[] names = ReadLines(path) ?? new string[0];
            return names.Select(n => (T)Placeholders.Asset(typeof(T), n)).ToArray();
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest();
            request.completing = () => request.loaded = Load(path, type);
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unity frees unreferenced assets here, but this only returns a new operation and
            // removes nothing from the loaded cache.
            return new AsyncOperation();
        }
    }
}
