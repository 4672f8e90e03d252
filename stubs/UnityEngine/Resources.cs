// Stand-in for UnityEngine.Resources and TextAsset: text assets are read from files under StandIn.Engine.ResourcesRoot
// (any of Unity's text extensions, path matched without case); every other kind of asset comes from the StandIn.Engine.LoadAsset hook.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] data;

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
        }

        public string text
        {
            get
            {
                bool bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF;
                return bom ? Encoding.UTF8.GetString(data, 3, data.Length - 3) : Encoding.UTF8.GetString(data);
            }
        }
    }

    public static class Resources
    {
        private static readonly string[] textExtensions = { ".txt", ".html", ".htm", ".xml", ".bytes", ".json", ".csv", ".yaml", ".fnt" };
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + "|" + path.ToLowerInvariant();
            if (cache.TryGetValue(key, out Object cached) && cached != null)
            {
                return cached;
            }
            Object asset = Engine.LoadAsset?.Invoke(path, systemTypeInstance);
            if (asset == null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                asset = LoadTextAsset(path);
            }
            if (asset != null)
            {
                cache[key] = asset;
            }
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            string dir = FindEntry(path);
            if (dir == null)
            {
                T single = Load<T>(path);
                return single != null ? new[] { single } : new T[0];
            }
            HashSet<string> seen = new HashSet<string>();
            foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
            {
                if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string rel = Path.GetRelativePath(Engine.ResourcesRoot, Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file))).Replace('\\', '/');
                if (seen.Add(rel) && Load<T>(rel) is T asset)
                {
                    found.Add(asset);
                }
            }
            return found.ToArray();
        }

        private static TextAsset LoadTextAsset(string path)
        {
            string file = FindEntry(path, textExtensions);
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }

        // Finds the file at a Resources path whose extension is one of those given (with none given: the folder), ignoring case.
        internal static string FindEntry(string path, params string[] extensions)
        {
            string current = Engine.ResourcesRoot;
            string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
            for (int i = 0; i < parts.Length && current != null; i++)
            {
                if (!Directory.Exists(current))
                {
                    return null;
                }
                bool file = i == parts.Length - 1 && extensions.Length > 0;
                string found = null;
                foreach (string entry in file ? Directory.GetFiles(current) : Directory.GetDirectories(current))
                {
                    string name = file ? Path.GetFileNameWithoutExtension(entry) : Path.GetFileName(entry);
                    if (name.Equals(parts[i], StringComparison.OrdinalIgnoreCase) && (!file || Array.IndexOf(extensions, Path.GetExtension(entry).ToLowerInvariant()) >= 0))
                    {
                        found = entry;
                        break;
                    }
                }
                current = found;
            }
            return current;
        }
    }
}
