// Stand-in for Unity's AssetBundle: the stand-in format is a zip whose entries are the named assets
// ("x.txt" and unknown kinds -> TextAsset, "x.wav"/"x.ogg" -> AudioClip, "x.png" -> Texture2D or Sprite placeholder).
// The same placeholders serve Resources.Load of a "path.png" under the resources root (the game's missing art).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly List<KeyValuePair<string, byte[]>> entries = new List<KeyValuePair<string, byte[]>>();
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        private AssetBundle()
        {
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            return binary == null ? null : Open(new MemoryStream(binary), "");
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError($"Unable to open archive file: {path}");
                return null;
            }
            return Open(File.OpenRead(path), Path.GetFileName(path));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            foreach (var entry in entries)
            {
                string file = Path.GetFileName(entry.Key);
                // Only the entry's file name is compared here, with or without its extension and
                // ignoring case, so a name that includes a folder part gives null in this stub,
                // whereas Unity also accepts an asset's full path.
                if (!file.Equals(name, StringComparison.OrdinalIgnoreCase) && !Path.GetFileNameWithoutExtension(file).Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string key = entry.Key + "|" + typeof(T).Name;
                if (!loaded.TryGetValue(key, out var asset))
                {
                    asset = Create(entry.Key, entry.Value, typeof(T));
                    if (asset == null)
                    {
                        continue;
                    }
                    loaded[key] = asset;
                }
                return asset as T;
            }
            return null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (var asset in loaded.Values)
                {
                    Destroy(asset);
                }
            }
            loaded.Clear();
            entries.Clear();
        }

        private static AssetBundle Open(Stream stream, string bundleName)
        {
            try
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Read))
                {
                    var bundle = new AssetBundle { name = bundleName };
                    foreach (var entry in zip.Entries)
                    {
                        if (entry.FullName.EndsWith("/"))
                        {
                            continue;
                        }
                        var bytes = new MemoryStream();
                        using (var input = entry.Open())
                        {
                            input.CopyTo(bytes);
                        }
                        bundle.entries.Add(new KeyValuePair<string, byte[]>(entry.FullName, bytes.ToArray()));
                    }
                    return bundle;
                }
            }
            catch (InvalidDataException)
            {
                Debug.LogError($"Failed to decompress data for the AssetBundle '{(bundleName == "" ? "Memory" : bundleName)}'.");
                return null;
            }
            finally
            {
                stream.Dispose();
            }
        }

        // The asset of the asked type made from one entry, or null when the entry cannot be that type.
        private static Object Create(string entryName, byte[] bytes, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(entryName);
            string extension = Path.GetExtension(entryName).ToLowerInvariant();
            if (extension == ".wav" || extension == ".ogg")
            {
                return type.IsAssignableFrom(typeof(AudioClip)) ? AudioClip.FromBytes(bytes, name) : null;
            }
            if (extension == ".png")
            {
                if (type.IsAssignableFrom(typeof(Sprite)) && type != typeof(Object))
                {
                    return BlankSprite(name, bytes);
                }
                return type.IsAssignableFrom(typeof(Texture2D)) ? BlankTexture(name, bytes) : null;
            }
            return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(bytes) { name = name } : null;
        }

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void RegisterImageLoader()
        {
            var next = Engine.LoadAsset;
            Engine.LoadAsset = (path, type) =>
            {
                string file = type != typeof(Object) ? Resources.FindEntry(path, ".png") : null;
                return (file != null ? Create(file, File.ReadAllBytes(file), type) : null) ?? next?.Invoke(path, type);
            };
        }
#pragma warning restore CA2255

        private static Texture2D BlankTexture(string name, byte[] png)
        {
            var texture = new Texture2D(1, 1) { name = name };
            texture.LoadImage(png);
            return texture;
        }

        private static Sprite BlankSprite(string name, byte[] png)
        {
            var texture = BlankTexture(name, png);
            var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
            sprite.name = name;
            return sprite;
        }
    }
}
