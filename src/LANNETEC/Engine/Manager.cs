/*
 * Keeps a registry of class records as editor assets. Each ClassRecord is its own asset, named by
 * its machine name in a cache folder, and a single ClassesDB asset lists name pairs so that every
 * class can be enumerated. The DB property loads that list lazily and creates it when the asset is
 * missing. Create, Edit and Remove change both the per-class asset and the list entry, mark them
 * dirty and save; on success each stores the machine name it acted on. Lookups by machine name go
 * straight to the asset path. Finding children walks the list and loads each asset to compare its
 * parent name.
 */
using UnityEngine;

using UnityEditor;

using System;


using System.Collections.Generic;

using System.IO;



using System.Xml.Serialization;



using LANNETEC;

using LANNETEC.Engine;





namespace LANNETEC.Engine

{
    /// <summary>
    /// One entry of the class list: the machine name is the key that Remove and Edit match on, and
    /// className holds the display name.
    /// </summary>
    [Serializable]

    public class ClassDBRecord

    {

        [SerializeField]

        public string machineName;

        [SerializeField]

        public string className;



        /// <summary>
        /// The display name comes first, then the machine name; for example, ("MC Class 0",
        /// "mcClass0") sets className to "MC Class 0".
        /// </summary>
        public ClassDBRecord(string name, string machineName)

        {

            className = name;

            this.machineName = machineName;
        }
    }



    public static class ClassManager

    {

        /// <summary>
        /// Stays null until DB is first read.
        /// </summary>
        private static ClassesDB _db = null;

        /// <summary>
        /// The first read loads the asset, or creates it if loading returns null. Later reads
        /// return the cached instance without touching the asset database.
        /// </summary>
        public static ClassesDB DB
        {

            get
            {
                if (_db == null)

                {
                    LoadDatabase();
                }



                return _db;
            }
        }



        /// <summary>
        /// The asset is written at the same path that LoadDatabase reads from. The list is assigned
        /// last, so callers get an empty, non-null list that is ready for Add.
        /// </summary>
        private static void CreateDatabase()

        {

            _db = ScriptableObject.CreateInstance<ClassesDB>();

            AssetDatabase.CreateAsset(_db, Path.Get("LANNETEC_Output_Cache_Classes_DB"));

            AssetDatabase.Refresh();

            EditorUtility.SetDirty(_db);

            AssetDatabase.SaveAssets();

            _db.database = new List<ClassDBRecord>();
        }



        private static void LoadDatabase()

        {

            _db = AssetDatabase.LoadAssetAtPath<ClassesDB>(Path.Get("LANNETEC_Output_Cache_Classes_DB"));



            if (_db == null)

            {
                CreateDatabase();
            }
        }



        /// <summary>
        /// Stays empty until Create, Edit or Remove succeeds; each one sets it to the machine name
        /// it was given.
        /// </summary>
        private static string _lastManipulatedClassName = "";

        public static string LastManipulatedClassName
        {

            get
            {

                return _lastManipulatedClassName;
            }
        }



        /// <summary>
        /// Resolves the folder through Settings and creates it if it is absent, so every read of
        /// this property may touch the file system.
        /// </summary>
        private static string OutputCachePath

        {

            get
            {

                string root = Settings.Get(Path.Resolve("LANNETEC_Output_Cache_Classes"));


                if (!Directory.Exists(root))

                {
                    Directory.CreateDirectory(root);
                }



                return root;
            }
        }



        /// <summary>
        /// With virtualTokens false, the path is built on the resolved folder; with true, it is
        /// built on Path.Token. For example, "mcClass0" with false gives the folder followed by
        /// "/mcClass0.asset". Every call in this document passes false.
        /// </summary>
        private static string NameToPath(string name, bool virtualTokens)

        {

            if (virtualTokens == false)

            {
                return OutputCachePath + "/" + name + ".asset";
            }

            else

            {
                return Path.Token("LANNETEC_Output_Cache_Classes") + "/" + name + ".asset";
            }
        }



        /// <summary>
        /// Returns null when no asset exists at the derived path; the class list is not consulted.
        /// </summary>
        public static ClassRecord GetClassByMachineName(string name)

        {

            ClassRecord rec = AssetDatabase.LoadAssetAtPath<ClassRecord>(NameToPath(name, false));



            return rec;
        }



        /// <summary>
        /// Existence depends on the asset file alone, not on the class list.
        /// </summary>
        public static bool ClassExists(string name)

        {

            ClassRecord rec = GetClassByMachineName(name);



            return (rec != null);
        }



        /// <summary>
        /// Loads the asset of every list entry and keeps those whose machineParent equals the
        /// parent's machine name. The result holds direct children only, in list order.
        /// </summary>
        public static List<ClassRecord> FindChildren(ClassRecord parent)

        {

            List<ClassRecord> records = new List<ClassRecord>();



            foreach (ClassDBRecord dbrec in DB.database)

            {

                ClassRecord rec = GetClassByMachineName(dbrec.machineName);



                if (rec.machineParent == parent.machineName)

                {
                    records.Add(rec);
                }
            }



            return records;
        }



        /// <summary>
        /// Returns false if no asset exists or the user cancels either dialog. fixChildren only
        /// controls whether the second dialog appears: in every path that reaches the deletion, the
        /// children are collected and moved to the removed class's parent. When confirmationDialog
        /// is false, no dialog is shown.
        /// </summary>
        public static bool Remove(string machineName, bool confirmationDialog = true, bool fixChildren = true)

        {

            ClassRecord rec = GetClassByMachineName(machineName);



            if (rec == null)
                return false;



            List<ClassRecord> recordsCache = new List<ClassRecord>();

            bool useRecordsCache = false;



            if (confirmationDialog)

            {

                if (EditorUtility.DisplayDialog("Remove class " + rec.className + "?", "Do you wish to remove the class " + rec.className + " (" + rec.machineName + ")?", "Remove", "Cancel"))

                {

                    if (fixChildren)

                    {

                        List<ClassRecord> children = FindChildren(rec);



                        if (children.Count > 0)

                        {

                            // This dialog appears only when there are children; choosing Cancel
                            // returns before anything is changed.
                            if (EditorUtility.DisplayDialog("Are you sure?", "There are still some classes (count: " + children.Count + ") that are children of this class. Their parent will be set to a parent of the removed class. Still proceed?", "Proceed", "Cancel"))

                            {

                                recordsCache = children;

                                useRecordsCache = true;
                            }


                            else

                            {
                                return false;
                            }
                        }
                    }
                }


                else

                {
                    return false;
                }
            }



            // Read before rec is destroyed. For example, removing B, whose parent is A, moves B's
            // children under A; if B's parent is "", they become roots.
            string newParent = rec.machineParent;



            // The children must be collected here, because FindChildren reads rec.machineName, and
            // rec is destroyed further down.
            if (!useRecordsCache)
                recordsCache = FindChildren(rec);



            AssetDatabase.Refresh();



            // The list entry is matched by machine name. If no entry is found, List.Remove gets
            // null and returns false without throwing.
            ClassDBRecord rrec = DB.database.Find(x => x.machineName == rec.machineName);

            DB.database.Remove(rrec);



            AssetDatabase.DeleteAsset(NameToPath(rec.machineName, false));

            UnityEngine.Object.DestroyImmediate(rec);



            EditorUtility.SetDirty(DB);



            foreach (ClassRecord r in recordsCache)

            {

                r.machineParent = newParent;



                EditorUtility.SetDirty(r);
            }



            // A single save writes the list asset and every reparented child.
            AssetDatabase.SaveAssets();



            _lastManipulatedClassName = machineName;



            return true;
        }



        /// <summary>
        /// Marks the named class asset and the list dirty, then saves both.
        /// </summary>
        public static void ForceSave(string classMachineName)

        {
            AssetDatabase.Refresh();



            EditorUtility.SetDirty(GetClassByMachineName(classMachineName));

            EditorUtility.SetDirty(DB);



            AssetDatabase.SaveAssets();
        }



        /// <summary>
        /// Fails with a dialog when machineName is empty or, if checkForExistence is set, when an
        /// asset with that name already exists. Note that isAbstract defaults to true.
        /// </summary>
        public static bool Create(string name, string machineName, string parent = "", string description = "", bool isAbstract = true, bool checkForExistence = true)

        {

            if (machineName == "" || (checkForExistence && ClassExists(machineName)))

            {

                EditorUtility.DisplayDialog("Can't create the class", "Class with the name \"" + machineName + "\" already exists and can't be created again, or the name is invalid.", "OK");



                return false;
            }



            ClassRecord rec = ScriptableObject.CreateInstance<ClassRecord>();



            rec.className = name;

            rec.machineName = machineName;

            rec.machineParent = parent;

            rec.description = description;

            rec.isAbstract = isAbstract;



            string newPath = NameToPath(machineName, false);



            // The asset is created first and the list entry is added afterwards, so ClassExists
            // sees the new class even before the list is saved.
            AssetDatabase.CreateAsset(rec, newPath);



            DB.database.Add(new ClassDBRecord(name, machineName));



            AssetDatabase.Refresh();



            EditorUtility.SetDirty(rec);

            EditorUtility.SetDirty(DB);



            AssetDatabase.SaveAssets();



            _lastManipulatedClassName = machineName;



            return true;
        }



        /// <summary>
        /// The new machine name may be the record's own current name, since tryToFind then equals
        /// rec. It fails only when the name is empty or belongs to a different record. A changed
        /// name replaces the asset, and an unchanged name edits rec in place.
        /// </summary>
        public static bool Edit(ClassRecord rec, string name, string machineName, string parent = "", string description = "", bool isAbstract = true)

        {

            ClassRecord tryToFind = GetClassByMachineName(machineName);



            if (machineName == "" || (tryToFind != null && tryToFind != rec))

            {

                EditorUtility.DisplayDialog("Can't edit the class", "Class with the name \"" + machineName + "\" already exists, or the name is invalid.", "OK");



                return false;
            }



            // Kept because rec is destroyed in the rename branch, after which this is the only
            // copy of the old key.
            string oldName = rec.machineName;



            if (oldName != machineName)

            {

                ClassDBRecord fixDB = DB.database.Find(x => x.machineName == oldName);



                DB.database.Remove(fixDB);



                // The lets create a new asset



                ClassRecord newRec = ScriptableObject.CreateInstance<ClassRecord>();



                // The new record takes every field from the arguments, except the diagram
                // position, which is carried over from the old record.
                newRec.className = name;

                newRec.machineName = machineName;

                newRec.machineParent = parent;

                newRec.description = description;

                newRec.isAbstract = isAbstract;



                newRec.diagramX = rec.diagramX;

                newRec.diagramY = rec.diagramY;



                string newPath = NameToPath(machineName, false);



                // Remove the old one

                AssetDatabase.DeleteAsset(NameToPath(rec.machineName, false));

                // From here on rec is a destroyed object, so later steps use oldName and newRec
                // instead.
                UnityEngine.Object.DestroyImmediate(rec);



                AssetDatabase.Refresh();



                // New one at a new path

                AssetDatabase.CreateAsset(newRec, newPath);



                // The renamed entry is appended to the end of the list, which changes where it
                // falls in FindChildren's order.
                DB.database.Add(new ClassDBRecord(name, machineName));



                //Now need a fix for any children

                foreach (ClassDBRecord i in DB.database)

                {

                    // Walks every entry, the new one included, and points children of the old name
                    // at the new one; for example, renaming "a" to "b" turns a child's
                    // machineParent "a" into "b".
                    ClassRecord yee = GetClassByMachineName(i.machineName);



                    if (yee.machineParent == oldName)

                    {
                        EditorUtility.SetDirty(yee);

                        yee.machineParent = machineName;
                    }
                }



                EditorUtility.SetDirty(newRec);



                // Runs after the asset swap and the child fixes, with the old and the new machine
                // names.
                PropertyManager.RenameClassRutine(oldName, machineName);
            }



            else

            {

                // Same machine name: the list entry gets the new display name, and the existing
                // asset is updated field by field.
                ClassDBRecord fixDBa = DB.database.Find(x => x.machineName == oldName);

                fixDBa.className = name;



                rec.className = name;

                rec.machineName = machineName;

                rec.machineParent = parent;

                rec.description = description;

                rec.isAbstract = isAbstract;



                EditorUtility.SetDirty(rec);
            }



            EditorUtility.SetDirty(DB);



            AssetDatabase.SaveAssets();



            _lastManipulatedClassName = machineName;



            return true;
        }
    }



    /// <summary>
    /// The per-class asset that ClassManager creates, looks up by machine name, and links to its
    /// parent through machineParent.
    /// </summary>
    [Serializable]

    public class ClassRecord : ScriptableObject

    {

        [SerializeField]

        public string className = "";

        [SerializeField]

        public string machineName = "";

        [SerializeField]

        public string machineParent = "";

        [SerializeField]

        public string description = "";



        [SerializeField]

        public bool isAbstract = true;



        /// <summary>
        /// Defaults to -1; Edit copies both coordinates to the replacement asset on a rename.
        /// </summary>
        [SerializeField]

        public int diagramX = -1;

        [SerializeField]

        public int diagramY = -1;
    }


    /// <summary>
    /// Asset holding the list of every registered class, as display-name and machine-name pairs.
    /// </summary>
    [Serializable]

    public class ClassesDB : ScriptableObject
    {

        [SerializeField]

        public List<ClassDBRecord> database;
    }
}
