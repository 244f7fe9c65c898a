// Stand-in for Unity's AssetDatabase, EditorUtility.SetDirty, EditorPrefs and PrefabUtility (not
// Unity): assets are JSON files at paths relative to the working directory (see AssetJson.cs),
// with one in-memory object per file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityStandIn;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        // Full path of the file -> the object stored there. Keyed by full path, so that assets of
        // different working directories never mix.
        private static readonly Dictionary<string, UnityEngine.Object> _assets = new Dictionary<string, UnityEngine.Object>();

        public static void CreateAsset(UnityEngine.Object asset, string path)
        {
            if (ReferenceEquals(asset, null))
            {
                throw new ArgumentNullException(nameof(asset));
            }
            string key = Key(path);
            Attach(asset, key);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(key));
            Write(asset);
        }

        public static T LoadAssetAtPath<T>(string assetPath) where T : UnityEngine.Object
        {
            return LoadAssetAtPath(assetPath, typeof(T)) as T;
        }

        // The same instance each time; read from its file on first use; null when the file is
        // missing or holds another type.
        public static UnityEngine.Object LoadAssetAtPath(string assetPath, Type type)
        {
            if (string.IsNullOrEmpty(assetPath))
            {
                return null;
            }
            string key = Key(assetPath);
            if (_assets.TryGetValue(key, out UnityEngine.Object known))
            {
                if (!File.Exists(key))
                {
                    // Removed from disk behind the database's back: the asset is gone.
                    Forget(known, true);
                    return null;
                }
                return type == null || type.IsInstanceOfType(known) ? known : null;
            }
            if (!File.Exists(key))
            {
                return null;
            }
            return AssetJson.Read(key, type, loaded => Remember(loaded, key));
        }

        // Writes every asset in memory to its file.
        public static void SaveAssets()
        {
            DropMissing();
            foreach (UnityEngine.Object asset in _assets.Values.ToArray())
            {
                Write(asset);
                asset.Dirty = false;
            }
        }

        // Deletes a file or a folder; the assets it held are destroyed.
        public static bool DeleteAsset(string path)
        {
            string key = Key(path);
            bool found = false;
            if (File.Exists(key))
            {
                File.Delete(key);
                found = true;
            }
            else if (Directory.Exists(key))
            {
                Directory.Delete(key, true);
                found = true;
            }
            foreach (UnityEngine.Object asset in Under(key))
            {
                Forget(asset, false);
                asset.Destroyed = true;
                found = true;
            }
            return found;
        }

        // Moves a file or a whole folder; returns "" on success, otherwise the error.
        public static string MoveAsset(string oldPath, string newPath)
        {
            string from = Key(oldPath);
            string to = Key(newPath);
            bool isFile = File.Exists(from);
            if (!isFile && !Directory.Exists(from))
            {
                return "Source asset does not exist: " + oldPath;
            }
            if (File.Exists(to) || Directory.Exists(to))
            {
                return "Destination already exists: " + newPath;
            }
            if (!Directory.Exists(System.IO.Path.GetDirectoryName(to)))
            {
                return "Destination folder does not exist: " + newPath;
            }
            if (isFile)
            {
                File.Move(from, to);
            }
            else
            {
                Directory.Move(from, to);
            }
            foreach (UnityEngine.Object asset in Under(from))
            {
                _assets.Remove(asset.AssetKey);
                Remember(asset, to + asset.AssetKey.Substring(from.Length));
            }
            return "";
        }

        // Notes a script under Assets/, so that the host reloads the scripts.
        public static void ImportAsset(string path)
        {
            if (UnityStandIn.Scripts.IsScript(Key(path)))
            {
                UnityStandIn.Scripts.Changed = true;
            }
        }

        // Forgets assets whose files are gone and notes changed scripts under Assets/.
        public static void Refresh()
        {
            DropMissing();
            if (UnityStandIn.Scripts.DifferFromSnapshot())
            {
                UnityStandIn.Scripts.Changed = true;
            }
        }

        // The path of an asset relative to the working directory ('/' separated); null when the
        // object is not a live asset.
        internal static string PathOf(UnityEngine.Object obj)
        {
            if (!obj || obj.AssetKey == null)
            {
                return null;
            }
            return System.IO.Path.GetRelativePath(Directory.GetCurrentDirectory(), obj.AssetKey).Replace('\\', '/');
        }

        // Drops an asset from the map (and, when asked, deletes its file).
        internal static void Forget(UnityEngine.Object asset, bool deleteFile)
        {
            string key = asset.AssetKey;
            if (key == null)
            {
                return;
            }
            if (_assets.TryGetValue(key, out UnityEngine.Object known) && ReferenceEquals(known, asset))
            {
                _assets.Remove(key);
            }
            asset.AssetKey = null;
            if (deleteFile && File.Exists(key))
            {
                File.Delete(key);
            }
        }

        // Makes the object the asset at that key (a prefab placeholder too); an object stored
        // there before is no longer an asset.
        internal static void Attach(UnityEngine.Object asset, string key)
        {
            if (asset.AssetKey != null)
            {
                _assets.Remove(asset.AssetKey);
            }
            if (_assets.TryGetValue(key, out UnityEngine.Object previous) && !ReferenceEquals(previous, asset))
            {
                previous.AssetKey = null;
            }
            Remember(asset, key);
        }

        private static void Remember(UnityEngine.Object asset, string key)
        {
            _assets[key] = asset;
            asset.AssetKey = key;
            asset.name = System.IO.Path.GetFileNameWithoutExtension(key);
        }

        internal static string Key(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("An asset path is required.", nameof(path));
            }
            string full = System.IO.Path.GetFullPath(path.Replace('\\', '/'));
            return System.IO.Path.TrimEndingDirectorySeparator(full);
        }

        private static void Write(UnityEngine.Object asset)
        {
            // Only ScriptableObjects are written here; a prefab's file is written by PrefabUtility.
            if (asset is ScriptableObject)
            {
                AssetJson.Write(asset.AssetKey, asset);
            }
        }

        // The assets stored at the key or inside the folder it names.
        private static List<UnityEngine.Object> Under(string key)
        {
            string folder = key + System.IO.Path.DirectorySeparatorChar;
            return _assets
                .Where(pair => pair.Key == key || pair.Key.StartsWith(folder, StringComparison.Ordinal))
                .Select(pair => pair.Value)
                .ToList();
        }

        // An asset whose file was removed outside the database is gone (destroyed).
        private static void DropMissing()
        {
            foreach (UnityEngine.Object asset in _assets.Values.ToArray())
            {
                if (!File.Exists(asset.AssetKey))
                {
                    Forget(asset, false);
                    asset.Destroyed = true;
                }
            }
        }
    }

    public static partial class EditorUtility
    {
        // Marks the object changed; SaveAssets writes every asset anyway.
        public static void SetDirty(UnityEngine.Object target)
        {
            if (ReferenceEquals(target, null))
            {
                throw new ArgumentNullException(nameof(target));
            }
            target.Dirty = true;
        }
    }

    // Editor preferences, kept for the editor session (the process).
    public static class EditorPrefs
    {
        private static readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public static bool HasKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            _values.Remove(key);
        }

        public static void SetString(string key, string value)
        {
            _values[key] = value;
        }
    }

    public enum ReplacePrefabOptions
    {
        ConnectToPrefab = 1
    }

    public static class PrefabUtility
    {
        // An object standing for the (still empty) prefab asset at that path; its file is written.
        public static UnityEngine.Object CreateEmptyPrefab(string path)
        {
            string key = AssetDatabase.Key(path);
            var prefab = new UnityEngine.Object();
            AssetDatabase.Attach(prefab, key);
            WritePrefab(key, prefab.name, new List<string>());
            return prefab;
        }

        // Writes the prefab file: the object's name and the full names of its components' types.
        public static void ReplacePrefab(GameObject go, UnityEngine.Object targetPrefab, ReplacePrefabOptions options)
        {
            if (!go)
            {
                throw new ArgumentNullException(nameof(go));
            }
            if (!targetPrefab || targetPrefab.AssetKey == null)
            {
                throw new ArgumentException("The target is not a prefab asset.", nameof(targetPrefab));
            }
            var components = new List<string>();
            foreach (Component component in go.Components)
            {
                components.Add(component.GetType().FullName);
            }
            WritePrefab(targetPrefab.AssetKey, go.name, components);
        }

        private static void WritePrefab(string key, string name, List<string> components)
        {
            var json = new JsonObject
            {
                ["name"] = name,
                ["components"] = new JsonArray(components.Select(c => (JsonNode)JsonValue.Create(c)).ToArray())
            };
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(key));
            File.WriteAllText(key, json.ToJsonString(AssetJson.Options));
        }
    }
}
