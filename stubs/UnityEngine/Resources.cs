// Part of the engine stand-in: Resources (data files and prefab files under a folder; blank art placeholders) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_Bytes = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(m_Bytes); }
        }
    }

    public static class Resources
    {
        /// <summary>The folder of the game's resources (the stand-in's own setting).</summary>
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>TextAsset: the data file or null. GameObject and components: the prefab asset read from
        /// its .prefab file (or its component of that type), or null as for a missing asset. Any other
        /// asset type: a blank placeholder named after the path.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                return LoadText(path);
            }
            if (systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance)
                || systemTypeInstance.IsAbstract)
            {
                string file = FindPrefab(path);
                if (file == null)
                {
                    return null;
                }
                GameObject prefab = Prefabs.Load(file);
                return systemTypeInstance == typeof(GameObject) ? prefab : prefab.GetComponent(systemTypeInstance);
            }
            var placeholder = (Object)Activator.CreateInstance(systemTypeInstance, true);
            placeholder.name = Path.GetFileName(path);
            return placeholder;
        }

        /// <summary>The data files under the folder (and its subfolders) as TextAssets.</summary>
        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(TextAsset));
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var found = new List<Object>();
            string folder = FindEntry(path.TrimEnd('/'), true);
            if (folder == null || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                return found.ToArray();
            }
            var files = new List<string>(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (!file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                {
                    found.Add(new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file)));
                }
            }
            return found.ToArray();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static void UnloadUnusedAssets()
        {
        }

        /// <summary>The .prefab file at that path, or null.</summary>
        internal static string FindPrefab(string path)
        {
            string file = FindEntry(path, false);
            return file != null && file.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase) ? file : null;
        }

        private static TextAsset LoadText(string path)
        {
            string file = FindEntry(path, false);
            return file == null ? null : new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
        }

        /// <summary>The file (path without extension) or folder under Root, names matched ignoring case.</summary>
        private static string FindEntry(string path, bool folder)
        {
            string current = Root;
            string[] parts = path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (!Directory.Exists(current))
            {
                return null;
            }
            if (parts.Length == 0)
            {
                return folder ? current : null;
            }
            for (int i = 0; i < parts.Length; i++)
            {
                bool last = i == parts.Length - 1;
                string next = null;
                if (last && !folder)
                {
                    foreach (string file in Directory.GetFiles(current))
                    {
                        if (string.Equals(Path.GetFileNameWithoutExtension(file), parts[i], StringComparison.OrdinalIgnoreCase)
                            && !file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                        {
                            return file;
                        }
                    }
                    return null;
                }
                foreach (string dir in Directory.GetDirectories(current))
                {
                    if (string.Equals(Path.GetFileName(dir), parts[i], StringComparison.OrdinalIgnoreCase))
                    {
                        next = dir;
                        break;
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
