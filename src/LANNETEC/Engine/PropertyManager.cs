using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Xml.Serialization;
using System;

using UnityEditor;

namespace LANNETEC.Engine {
    /// <summary>
    /// Static editor-side store for property records: each property lives in its own asset under
    /// the cache folder, while the shared database keeps one class/property name pair per asset so
    /// lookups by class need no folder scan.
    /// </summary>
    public static class PropertyManager {
        private static string _lastManipulatedClassName = "";
        private static string _lastManipulatedPropertyName = "";
        private static PropertiesDB _db = null;

        #region Database

        public static string LastManipulatedClassName { get { return _lastManipulatedClassName; } }
        public static string LastManipulatedPropertyName { get { return _lastManipulatedPropertyName; } }
        /// <summary>
        /// The Property Database is where we sync existing property records.
        /// </summary>
        public static PropertiesDB DB {
            // The database is loaded on first access and kept for the rest of the session, so
            // callers never see a null database.
            get {
                if (_db == null)
                    LoadDatabase();
                return _db;
            }
        }

        /// <summary>
        /// Creates the database (only when it doesn't exist).
        /// </summary>
        private static void CreateDatabase()
        {
            // After CreateAsset the instance is saved before its list is assigned, so the empty
            // list is only written to disk on the next save that dirties the database.
            _db = ScriptableObject.CreateInstance<PropertiesDB>();
            AssetDatabase.CreateAsset(_db, Path.Get("LANNETEC_Output_Cache_Properties_DB"));
            AssetDatabase.Refresh();
            EditorUtility.SetDirty(_db);
            AssetDatabase.SaveAssets();
            
            // The list is set here so Add calls made before any reload do not hit a null list.
            _db.database = new List<PropertyDBRecord>();
        }

        /// <summary>
        /// Grabs an existing database or forces the creation of a new one.
        /// </summary>
        private static void LoadDatabase()
        {
            // A missing asset, or one of another type, yields null through the "as" cast and leads
            // to a fresh database being created.
            _db = AssetDatabase.LoadAssetAtPath(Path.Get("LANNETEC_Output_Cache_Properties_DB"), typeof(PropertiesDB)) as PropertiesDB;
            
            // Creates a database if there is none
            if (_db == null)
                CreateDatabase();
            
            return;
        }
        #endregion

        /// <summary>
        /// Each value output in the LANNETEC Cache Output is a Class.
        /// Each class is divided into separate properties.
        /// Each property is stored as a ScriptableObject in this folder.
        /// </summary>
        private static string OutputCachePath {
            get {
                
                // Reading this property creates the folder when it is missing, so every caller
                // gets a directory that exists.
                string cachePath = Settings.Get(Path.Resolve("LANNETEC_Output_Cache_Properties"));

                if (!Directory.Exists(cachePath))
                    Directory.CreateDirectory(cachePath);

                return cachePath;
            }
        }
        private static ExposeFilter DefaultExposeFilter = new ExposeFilter();

        /// <summary>
        /// Defines a common filter for property-objects.
        /// </summary>
        /// <remarks>Each property has a flag called "ExposeToTemplates" and "ExposeToInstances"</remarks>
        public class ExposeFilter {
            /// <summary>
            /// The enum values give three states for each flag: No means only false passes, Yes
            /// means only true passes, DontCare lets both through.
            /// </summary>
            public enum Filter {
                /// <summary>When the filter equals No, it only permits those properties with the boolean set to false</summary>
                No       = -1,
                /// <summary>When it equals DontCare, means no filtering will be apply, properties with true OR false will be returned</summary>
                DontCare = 0,
                /// <summary>When it equals Yes, it only permits those properties with the boolean set to true</summary>
                Yes      =  1
            };

            public ExposeFilter(Filter exposeToTemplates = Filter.DontCare, Filter exposeToInstances = Filter.DontCare) {
                ExposeToTemplates = exposeToTemplates;
                ExposeToInstances = exposeToInstances;
            }
            /// <summary>Defines if the requested property has a filter</summary>
            public Filter ExposeToTemplates { get; set; }
            public Filter ExposeToInstances { get; set; }

            /// <summary>
            /// Both flags must pass at once; for example, Yes for templates with DontCare for
            /// instances accepts (true, false) and rejects (false, true).
            /// </summary>
            public bool MatchesFilter(bool exposeToTemplates, bool exposeToInstances) {
                return (ExposeToTemplates == Filter.DontCare || ExposeToTemplates == Filter.Yes && exposeToTemplates == true || ExposeToTemplates == Filter.No && exposeToTemplates == false) &&
                       (ExposeToInstances == Filter.DontCare || ExposeToInstances == Filter.Yes && exposeToInstances == true || ExposeToInstances == Filter.No && exposeToInstances == false);
            }
        }


        /// <summary>
        /// Converts a class and property machine name to a path.
        /// </summary>
        private static string NameToPath(string className, string propertyName, bool virtualTokens) {
            string path = "";

            // With virtual tokens the path keeps the unresolved token and no folder is created, so
            // it can be stored without touching the disk.
            if (!virtualTokens)
                path = OutputCachePath + "/" + className;
            else
                path = Path.Token("LANNETEC_Output_Cache_Properties") + "/" + className;

            // Make sure the directory exists
            if (!virtualTokens)
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

            // For example, class "Hero" and property "hp" give "<cache>/Hero/hp.asset".
            return path + "/" + propertyName + ".asset";
        }

        /// <summary>
        /// Returns a PropertyRecord instance based on a Class and a Property machine name.
        /// </summary>
        public static PropertyRecord GetPropertyByMachineName(string className, string propertyName) {
            // Without virtual tokens NameToPath creates the class folder, so even a lookup may
            // leave an empty folder behind.
            PropertyRecord rec = AssetDatabase.LoadAssetAtPath(NameToPath(className, propertyName, false), typeof(PropertyRecord)) as PropertyRecord;
            return rec;
        }

        public static bool PropertyExists(string className, string propertyName) {
            PropertyRecord prop = GetPropertyByMachineName(className, propertyName);
            return prop != null;
        }

        /// <summary>
        /// Creates a property in the output based on a Property and also a class name where the property will reside.
        /// </summary>
        public static bool Create(PropertyBase property, string machineClassName, string propType, bool checkForValidity = true) {

            // Make sure the output machine name is free to use
            if (machineClassName == "" || (checkForValidity && !ClassManager.ClassExists(machineClassName)))
            {
                EditorUtility.DisplayDialog("Can't create the property", "Class with the name \"" + machineClassName + "\" does not exists. Property can't be created.", "OK");
                return false;
            }

            // Makes sure the name is valid
            if (property.MachineName == "" || (checkForValidity && PropertyExists(machineClassName, property.MachineName)))
            {
                EditorUtility.DisplayDialog("Can't create the property", "A property with the name \"" + property.MachineName + "\" already exists inside this class.", "OK");
                return false;
            }

            // Generates the record
            PropertyRecord newProperty = ScriptableObject.CreateInstance<PropertyRecord>();
            newProperty.PropertySerialized = property.ToSerialized(propType);
            newProperty.ClassMachineName = machineClassName;
            newProperty.PropertyMachineName = property.MachineName;
            newProperty.PropertyType = propType;

            // Saves the record
            string exportPath = NameToPath(machineClassName, property.MachineName, false);
            // The asset has to exist on disk before the database entry is added, so every entry
            // points at a real file.
            AssetDatabase.CreateAsset(newProperty, exportPath);

            // Adds to the database
            DB.database.Add(new PropertyDBRecord(machineClassName, property.MachineName));

            // Refreshes and saves
            AssetDatabase.Refresh();
            EditorUtility.SetDirty(newProperty);
            // Both the new asset and the database are marked dirty so the single SaveAssets writes
            // the two together.
            EditorUtility.SetDirty(PropertyManager.DB);
            AssetDatabase.SaveAssets();

            // These are only updated after a successful create, so callers can read back what was
            // just added.
            _lastManipulatedClassName = machineClassName;
            _lastManipulatedPropertyName = property.MachineName;

            return true;
        }




        /// <summary>
        /// Returns all the properties belonging to a class, and optionally, filtering values.
        /// </summary>
        public static List<KeyValuePair<PropertyDBRecord, PropertyRecord>> PropertiesOfClass(string classMachineName) {
            return PropertiesOfClass(classMachineName, DefaultExposeFilter);
        }

        public static List<KeyValuePair<PropertyDBRecord, PropertyRecord>> PropertiesOfClass(string classMachineName, ExposeFilter filter) {
            List<KeyValuePair<PropertyDBRecord, PropertyRecord>> queryResult = new List<KeyValuePair<PropertyDBRecord, PropertyRecord>>();
            // Entries come back in database order; an entry whose asset is gone yields a null
            // value in the DontCare path.
            IEnumerable<PropertyDBRecord> query = PropertyManager.DB.database.Where(x => x.machineClassName == classMachineName);

            foreach (PropertyDBRecord record in query) {
                // When both filters are DontCare the stored property is not deserialized, which
                // skips the XML cost.
                if (filter.ExposeToInstances == ExposeFilter.Filter.DontCare && filter.ExposeToTemplates == ExposeFilter.Filter.DontCare) {
                    queryResult.Add(
                        new KeyValuePair<PropertyDBRecord, PropertyRecord>(record, GetPropertyByMachineName(record.machineClassName, record.machinePropertyName))
                    );
                    continue;
                }
                    
                // When filtering, each property is deserialized to read its expose flags, so a
                // missing asset fails here.
                PropertyRecord rec = GetPropertyByMachineName(record.machineClassName, record.machinePropertyName);
                PropertyBase pb = PropertyBase.FromSerialized(rec.PropertyType, rec.PropertySerialized);
                if (filter.MatchesFilter(pb.ExposeToTemplates, pb.ExposeToInstances)) {
                    queryResult.Add(
                        new KeyValuePair<PropertyDBRecord, PropertyRecord>(record, GetPropertyByMachineName(record.machineClassName, record.machinePropertyName))
                    );
                }
            }

            return queryResult;
        }

        /// <summary>
        /// Finds all those properties based on a parent key.
        /// In other words, perform all the properties that depends on a known property.
        /// A property is marked as dependant using the ValuePropagation property of each property.
        /// </summary>
        public static List<PropertyDBRecord> FindPropagation(PropertyRecord parent) {
           
            List<PropertyDBRecord> output = new List<PropertyDBRecord>();

            // Only properties of the same class are searched, so dependencies across classes are
            // never found.
            var properties = PropertiesOfClass(parent.ClassMachineName);
            PropertyBase parentProperty = PropertyBase.FromSerialized(parent.PropertyType, parent.PropertySerialized);

            foreach (var prop in properties) {

                PropertyBase pb = PropertyBase.FromSerialized(prop.Value.PropertyType, prop.Value.PropertySerialized);
                // A dependant names its parent through ValuePropagation holding the parent's
                // machine name.
                if (pb.ValuePropagation == parentProperty.MachineName) {

                    output.Add(prop.Key);
                }
            }
            
            return output;
        }

        public static void RemoveAll(string machineClassName) {
            var inClass = PropertiesOfClass(machineClassName);
            // Each removal skips the dialog and clears dependant links; the list is built
            // beforehand, so removing entries does not disturb the loop.
            foreach (var v in inClass) 
                Remove(machineClassName, v.Key.machinePropertyName, false, true);
        }

        /// <summary>
        /// Removes an existing properties record.
        /// </summary>
        public static bool Remove(string machineClassName, string machinePropertyName, bool confirmationDialog = true, bool fixPropagation = true) {

            // Get the property object
            PropertyRecord toRemove = GetPropertyByMachineName(machineClassName, machinePropertyName);
            ClassRecord rec = ClassManager.GetClassByMachineName(machineClassName);

            // When either the property or its class is missing nothing is changed and false comes
            // back.
            if (toRemove == null || rec == null)
                return false;

            PropertyBase pb = PropertyBase.FromSerialized(toRemove.PropertyType, toRemove.PropertySerialized);
            // Display the confirmation dialog
            if (confirmationDialog)
                if (!EditorUtility.DisplayDialog("Remove property "+ pb.Name + "?", "Do you wish to remove property " + pb.Name + " ("+ pb.MachineName + ") from the class "+ rec.className + "?", "Remove", "Cancel"))
                    return false;

            // Refreshes the database to make sure we have all the files
            AssetDatabase.Refresh();

            // Propage if requried
            if (fixPropagation) {
                // Dependants have their link cleared before the parent asset is deleted, so no
                // property is left pointing at a name that no longer exists.
                var list = FindPropagation(toRemove);
                foreach (var prop in list) {
                    PropertyRecord merde = GetPropertyByMachineName(machineClassName, prop.machinePropertyName);
                    PropertyBase fuck = PropertyBase.FromSerialized(merde.PropertyType, merde.PropertySerialized);
                    fuck.ValuePropagation = "";
                    merde.PropertySerialized = fuck.ToSerialized(merde.PropertyType);
                    EditorUtility.SetDirty(merde);
                }
            }

            // Find gives null when there is no match, and removing null from the list changes
            // nothing.
            PropertyDBRecord record = PropertyManager.DB.database.Find(x => x.machineClassName == machineClassName && x.machinePropertyName == machinePropertyName);
            PropertyManager.DB.database.Remove(record);
            EditorUtility.SetDirty(DB);

            AssetDatabase.DeleteAsset(NameToPath(machineClassName, machinePropertyName, false));

            // The in-memory object is destroyed after the asset is deleted, so any held reference
            // becomes a destroyed object.
            UnityEngine.Object.DestroyImmediate(toRemove);

            AssetDatabase.SaveAssets();
            return true;
        }

        public static void RenameClassRutine(string oldName, string newName) {

            if (oldName == newName)
                return;

            // The names are read under the old class name and rewritten before the folder moves,
            // so each asset's class field matches its new folder.
            var inClass = PropertiesOfClass(oldName);
            foreach (var v in inClass) {
                
                PropertyDBRecord dbRecord = v.Key;
                PropertyRecord propRecord = v.Value;

                dbRecord.machineClassName = newName;
                propRecord.ClassMachineName = newName;

                EditorUtility.SetDirty(propRecord);
            }
            EditorUtility.SetDirty(DB);
            AssetDatabase.SaveAssets();

            // Relocate the container
            string oldPath = OutputCachePath + "/" + oldName;
            string newPath = OutputCachePath + "/" + newName;
            // MoveAsset is only called when the old folder exists, since a class with no
            // properties may have none.
            if (Directory.Exists(oldPath)) {
                AssetDatabase.MoveAsset(oldPath, newPath);
            }
            AssetDatabase.SaveAssets();
        }

        /// <summary>
        /// Quite similar to the Create function but used to replace the values of a given Property.
        /// </summary>
        /// <param name="newProperty">The new properties values you wish to set</param>
        /// <param name="oldPropName">The existing machine name of the property, in the case that you wish to rename it, you can supply a <paramref name="newProperty"/> with the desired machine name.</param>
        /// <param name="machineClassName">Defines the machine name of the property's Class.</param>
        /// <param name="propType">Define wich of the <see cref="PropertyBase"/> derivatives you will be using to serialize.</param>
        public static bool Edit(PropertyBase newProperty, string oldPropName, string machineClassName, string propType, bool checkForValidity = true) {

            // Makes sure the name is valid
            PropertyRecord record = GetPropertyByMachineName(machineClassName, newProperty.MachineName);
            // A taken name is only refused when it differs from the old one, so saving under the
            // same name updates in place.
            if (newProperty.MachineName == "" || (record != null && newProperty.MachineName != oldPropName))
            {
                EditorUtility.DisplayDialog("Can't edit the attribute", "Attribute with the name \"" + newProperty.MachineName + "\" already exists for this class, or the name is invalid.", "OK");
                return false;
            }

            PropertyDBRecord dbRec = PropertyManager.DB.database.Find(x => x.machineClassName == machineClassName && x.machinePropertyName == oldPropName);

            // Refresh to make sure we are up to date
            AssetDatabase.Refresh(); 

            // A rename recreates the asset under the new path instead of moving it, so the file
            // name always equals the machine name.
            if (oldPropName != newProperty.MachineName) {
                PropertyRecord oldRecord = GetPropertyByMachineName(machineClassName, oldPropName);

                // We have to modify the other properties that depend of this property
                var list = FindPropagation(oldRecord);
                foreach (var prop in list) {
                    PropertyRecord merde = GetPropertyByMachineName(machineClassName, prop.machinePropertyName);
                    PropertyBase fuck = PropertyBase.FromSerialized(merde.PropertyType, merde.PropertySerialized);
                    fuck.ValuePropagation = newProperty.MachineName;
                    merde.PropertySerialized = fuck.ToSerialized(merde.PropertyType);
                    EditorUtility.SetDirty(merde);
                }

                PropertyBase oldProperty = PropertyBase.FromSerialized(oldRecord.PropertyType, oldRecord.PropertySerialized);

                PropertyManager.DB.database.Remove(dbRec);

                AssetDatabase.DeleteAsset(NameToPath(oldRecord.ClassMachineName, oldProperty.MachineName, false));
                UnityEngine.Object.DestroyImmediate(oldRecord);



                PropertyRecord newRecord = ScriptableObject.CreateInstance<PropertyRecord>();
                newRecord.PropertySerialized = newProperty.ToSerialized(propType);
                newRecord.ClassMachineName = machineClassName;
                newRecord.PropertyMachineName = newProperty.MachineName;
                newRecord.PropertyType = propType;

                // Saves the record
                string exportPath = NameToPath(machineClassName, newProperty.MachineName, false);
                AssetDatabase.CreateAsset(newRecord, exportPath);

                // Adds to the database
                PropertyManager.DB.database.Add(new PropertyDBRecord(machineClassName, newProperty.MachineName));

                EditorUtility.SetDirty(newRecord);
                EditorUtility.SetDirty(DB);


            } else {
                // Only the serialized value is replaced; the class, name and type fields keep
                // their old values.
                PropertyRecord oldRecord = GetPropertyByMachineName(machineClassName, oldPropName);
                oldRecord.PropertySerialized = newProperty.ToSerialized(propType);

                EditorUtility.SetDirty(oldRecord);
            }
            AssetDatabase.SaveAssets();
            return true;
        }

        /// <summary>
        /// The copy is an unsaved instance; changing it touches neither the asset nor the database.
        /// </summary>
        public static PropertyRecord ClonedProperty(PropertyRecord original) {
            PropertyRecord rec = ScriptableObject.CreateInstance<PropertyRecord>();
            rec.ClassMachineName = original.ClassMachineName;
            rec.PropertyMachineName = original.PropertyMachineName;
            rec.PropertyType = original.PropertyType;
            rec.PropertySerialized = original.PropertySerialized;
            return rec;
        }
    }
}
