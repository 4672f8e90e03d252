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

        public TextAsset(string text)
        {
            data = Encoding.UTF8.GetBytes(text);
        }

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

        public byte[] bytes
        {
            get { return data; }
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
            string dir = FindEntry(path, true);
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
            string file = FindEntry(path, false);
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }

        // Finds the folder (directory == true) or the text file at a Resources path, ignoring case and the file's extension.
        private static string FindEntry(string path, bool directory)
        {
            string current = Engine.ResourcesRoot;
            string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(current))
                {
                    return null;
                }
                bool last = i == parts.Length - 1;
                string next = null;
                if (!last || directory)
                {
                    foreach (string d in Directory.GetDirectories(current))
                    {
                        if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase))
                        {
                            next = d;
                            break;
                        }
                    }
                }
                else
                {
                    foreach (string f in Directory.GetFiles(current))
                    {
                        string ext = Path.GetExtension(f).ToLowerInvariant();
                        if (Array.IndexOf(textExtensions, ext) >= 0 && string.Equals(Path.GetFileNameWithoutExtension(f), parts[i], StringComparison.OrdinalIgnoreCase))
                        {
                            next = f;
                            break;
                        }
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }
    }
}
