// Stand-in for UnityEngine.Resources / TextAsset (Unity engine): assets from the "Resources" folder next to the program; images as Texture2D or Sprite, other files as TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public byte[] bytes { get { return m_Bytes; } }
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }
        static bool IsImage(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            return ext == ".png" || ext == ".jpg" || ext == ".jpeg";
        }

        internal static void Reset() { s_Cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(full);
            List<string> files = new List<string>(Directory.GetFiles(dir, name + ".*"));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (Path.GetFileNameWithoutExtension(file) != name) continue;
                Object o = LoadFile(file, systemTypeInstance);
                if (o != null) return o;
            }
            return null;
        }

        // Every asset of the type in the folder (and its subfolders), or the file, at path.
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }
        static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> list = new List<Object>();
            string full = Path.Combine(Root, path);
            if (Directory.Exists(full))
            {
                List<string> files = new List<string>(Directory.GetFiles(full, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                {
                    Object o = LoadFile(file, systemTypeInstance);
                    if (o != null) list.Add(o);
                }
            }
            else
            {
                Object o = Load(path, systemTypeInstance);
                if (o != null) list.Add(o);
            }
            return list.ToArray();
        }

        static Object LoadFile(string file, Type type)
        {
            if (file.EndsWith(".meta", StringComparison.Ordinal)) return null;
            bool image = IsImage(file);
            Type kind;
            if (image)
                kind = type == typeof(Sprite) ? typeof(Sprite) : typeof(Texture2D);
            else
                kind = typeof(TextAsset);
            if (!type.IsAssignableFrom(kind)) return null;

            string key = kind.Name + ":" + file;
            if (s_Cache.TryGetValue(key, out Object cached) && cached != null) return cached;
            Object o;
            string name = Path.GetFileNameWithoutExtension(file);
            if (kind == typeof(Sprite))
            {
                Texture2D tex = (Texture2D)LoadFile(file, typeof(Texture2D));
                o = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            else if (kind == typeof(Texture2D))
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file));
                o = tex;
            }
            else
                o = new TextAsset(File.ReadAllBytes(file));
            o.name = name;
            s_Cache[key] = o;
            return o;
        }

        /// <summary>
        /// Only drops the cache entry and frees no data; Unity unloads the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(s_Cache))
                if (ReferenceEquals(kv.Value, assetToUnload)) s_Cache.Remove(kv.Key);
        }

        /// <summary>
        /// Frees nothing; Unity unloads assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        // Every live object of the type, inactive and prefab ones included.
        public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.FindObjects(type, true).ToArray(); }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Engine.FindObjects(typeof(T), true).ConvertAll(o => (T)o).ToArray(); }
    }
}
