/*
 * Provides an editor-side store of string keys and values, saved as a ScriptableObject asset at a
 * fixed project path. Settings loads the asset the first time it is needed, creates it if it is
 * missing, and keeps it cached. Get, GetOrSet and Set look up the first record whose key matches
 * exactly, and Set saves assets after every call. Set deletes a key when given null and never adds
 * a record with a null value.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace LANNETEC
{
    [Serializable]
    public class SettingsDatabase : ScriptableObject
    {
        [SerializeField]
        public List<SettingsRecord> database;
    }

    [Serializable]
    public class SettingsRecord
    {
        [SerializeField]
        public string key;

        [SerializeField]
        public string value = null;

        public SettingsRecord(string newKey, string newValue)
        {
            key = newKey;
            value = newValue;
        }
    }

    public static class Settings
    {
        public static readonly string SETTINGS_DB_PATH = "Assets/Unity++/Settings/Data/Database.asset";

        /// <summary>
        /// This is the cached asset; it is loaded again only while it is null.
        /// </summary>
        private static SettingsDatabase _settings = null;
        
        private static void CreateDatabase()
        {
            _settings = ScriptableObject.CreateInstance<SettingsDatabase>();
            AssetDatabase.CreateAsset(_settings, SETTINGS_DB_PATH);
            AssetDatabase.Refresh();
            EditorUtility.SetDirty(_settings);
            AssetDatabase.SaveAssets();

            // The list is assigned after the first save, so it is written out by the next Set,
            // which marks the asset dirty and saves again.
            _settings.database = new List<SettingsRecord>();
        }

        public static List<SettingsRecord> GetAll()
        {
            if (_settings == null)
                LoadDatabase();

            if (_settings == null)
            {
                Debug.LogError("There was an error creating Unity++ settings database.");
                return null;
            }

            return _settings.database;
        }

        static void LoadDatabase()
        {
            // A null result, meaning the asset is missing or of another type, leads to creating a
            // new one.
            _settings = (SettingsDatabase)AssetDatabase.LoadAssetAtPath(SETTINGS_DB_PATH, typeof(SettingsDatabase));
            if (_settings == null)
                CreateDatabase();
        }

        public static string Get(string key)
        {
            return Get(key, (string)null);
        }

        /// <summary>
        /// A missing key stores the default and returns it; Set ignores a null default. A key that
        /// exists returns its stored value: for example, the first GetOrSet("k","5") stores "5",
        /// and after Set("k","7") the same call returns "7".
        /// </summary>
        public static string GetOrSet(string key, string defValue)
        {
            if (_settings == null)
                LoadDatabase();

            if (_settings == null)
            {
                Debug.LogError("There was an error creating Unity++ settings database.");
                return null;
            }

            var set = _settings.database.Find(x => x.key == key);
            if (set == null)
            {
                Set(key, defValue);
                return defValue;
            }

            return set.value;
        }

        /// <summary>
        /// The fallback is returned only when no record has the key; a record whose value is null
        /// returns null.
        /// </summary>
        public static string Get(string key, string valueIfNotFound)
        {
            if (_settings == null)
                LoadDatabase();

            if (_settings == null)
            {
                Debug.LogError("There was an error creating Unity++ settings database.");
                return null;
            }

            var set = _settings.database.Find(x => x.key == key);
            if (set == null)
                return valueIfNotFound;
            return set.value;
        }

        /// <summary>
        /// There are four cases: an existing key with null is removed, an existing key with a value
        /// is overwritten, a new key with a value is appended, and a new key with null changes
        /// nothing. The assets are saved in all four cases.
        /// </summary>
        public static void Set(string key, string value)
        {
            if (_settings == null)
                LoadDatabase();

            if (_settings == null)
            {
                Debug.LogError("There was an error creating Unity++ settings database.");
                return;
            }

            var set = _settings.database.Find(x => x.key == key);

            if (set != null)
            {
                if (value == null)
                    _settings.database.Remove(set);
                else
                    set.value = value;
            }
            else if (value != null)
            {
                _settings.database.Add(new SettingsRecord(key, value));
            }

            AssetDatabase.Refresh();
            EditorUtility.SetDirty(_settings);
            AssetDatabase.SaveAssets();
        }
    }
}
