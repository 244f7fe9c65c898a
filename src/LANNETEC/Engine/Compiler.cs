using System;
using System.Collections.Generic;
using System.Linq;

using UnityEditor;
using UnityEngine;
using LANNETEC.OGUI;
using System.Xml.Serialization;
using System.IO;

namespace LANNETEC.Engine 
{
    /// <summary>
    /// Provides methods and properties for compiling the generator's database and all templates into final scripts.
    /// Also generates prefabs from the compiled templates.
    /// </summary>
    public static class Compiler
    {
        /// <summary>
        /// LANNETEC.Engine.Compiler.LastTimeCompiled - A string holding the date and time in which the most recent compilation was finished. Fetched from the compiler database.
        /// </summary>
        public static string LastTimeCompiled
        {
            // Reading this goes through DB, so the first access loads the database asset or
            // creates it.
            get
            {
                return DB.LastCompilation;
            }
        }

        /// <summary>
        /// LANNETEC.Engine.LogBox
        /// </summary>
        public static TextBox LogBox
        {
            get
            {
                return _logBox;
            }

            // Assigning a box also resets the stored log memory to the box's current text, so
            // whatever the box already shows becomes the first log entry.
            set
            {
                SetLogBox(value);
            }
        }

        /// <summary>
        /// LANNETEC.Engine.Compiler.DB - The database for saving logs and the most recent compilation datetime.
        /// </summary>
        public static CompilerDB DB
        {
            get
            {
                // The database is loaded lazily and cached, so the asset lookup runs only on the
                // first access after a domain reload resets the static field.
                if (_db == null)
                {
                    LoadDatabase();
                }
                return _db;
            }
        }

        // [Fields] -----------------------------------------------------------------------------------------------------------------------------------------
        private static TextBox _logBox = null; // The log box to write to when logging messages.
        private static CompilerDB _db = null; // The compiler's database for holding most recent compile and most recent log.
        // --------------------------------------------------------------------------------------------------------------------------------------------------

        // [Database] ---------------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// LANNETEC.Engine.Compiler.CreateDatabase() - Creates a compiler database.
        /// </summary>
        private static void CreateDatabase()
        {
            // The instance is written to disk as an asset before anything else, so later SetDirty
            // and SaveAssets calls have an asset path to persist to.
            _db = ScriptableObject.CreateInstance<CompilerDB>();

            AssetDatabase.CreateAsset(_db, Path.Get("LANNETEC_Compiler_DB"));
            AssetDatabase.Refresh();

            EditorUtility.SetDirty(_db);
            AssetDatabase.SaveAssets();

            // The log list is replaced after the save, so this empty list is only written to disk
            // on a later SaveAssets.
            _db.LogMemory = new List<string>();
        }

        /// <summary>
        /// LANNETEC.Engine.Compiler.LoadDatabase() - Loads a compiler database or Create them if not are found.
        /// </summary>
        private static void LoadDatabase()
        {
            // This returns null when no asset exists at the configured path, which leads to a new
            // database being created in its place.
            _db = AssetDatabase.LoadAssetAtPath<CompilerDB>(Path.Get("LANNETEC_Compiler_DB"));

            if (_db == null)
            {
                CreateDatabase();
            }
        }
        // ---------------------------------------------------------------------------------------------------------------------------------------------

        // [Methods] ---------------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// LANNETEC.Engine.Compiler.SetLogBox(box) - Sets the log box where compilation logs will be written.
        /// </summary>
        /// <param name="box"></param>
        private static void SetLogBox(TextBox box)
        {
            _logBox = box;

            if (_logBox != null)
            {
                // Save last log iteration into logbox.
                DB.LogMemory = new List<string>();
                // The current box text is kept as one entry even when it spans several lines or is
                // empty.
                DB.LogMemory.Add(box.Value);

                _logBox.ScrollToEnd();
            }
        }

        /// <summary>
        /// LANNETEC.Engine.Compiler.Log(str) - Logs a message in the log box and the database.
        /// </summary>
        /// <param name="msg"></param>
        private static void Log(string msg)
        {
            // Messages go to the database before the box, so the log is kept even while no box is
            // assigned.
            DB.LogMemory.Add(msg);
            if (_logBox != null)
            {
                // A newline goes in only between messages, so the box never starts with a blank
                // line.
                if (_logBox.Value != "")
                {
                    _logBox.Value += n;
                }
                _logBox.Value += msg;
                _logBox.ScrollToEnd();
            }
            // The cast gives null when the parent is not an EditorWindow, and Repaint would then
            // throw.
            if (LogBox != null && LogBox.WindowParent != null)
            {
                (LogBox.WindowParent as EditorWindow).Repaint();
            }
        }

        /// <summary>
        /// LANNETEC.Engine.Compiler.LogClear() - Clears all logs in the log box and the database.
        /// </summary>
        private static void LogClear()
        {
            DB.LogMemory = new List<string>();
            if (_logBox != null)
            {
                _logBox.Value = "";
            }
        }

        /// <summary>
        /// LANNETEC.Engine.Compiler.HeaderFill(headerTemplate, cls) - Returns a string that fills tags in the header using the header template from settings.
        /// </summary>
        /// <param name="headerTemplate"></param>
        /// <param name="cls"></param>
        /// <returns></returns>
        private static string HeaderFill(string headerTemplate, ClassRecord cls)
        {
            string result = headerTemplate;
            // Each tag is replaced literally and in order, so a class field that itself contains a
            // tag such as "[machine]" is replaced again by a later step.
            result = result.Replace("[class]", cls.className);
            result = result.Replace("[machine]", cls.machineName);
            result = result.Replace("[description]", cls.description);
            // Only the class header fills "[abstract]"; in template headers that tag is left in
            // the text as written.
            result = result.Replace("[abstract]", (cls.isAbstract) ? "Yes" : "No");
            result = result.Replace("[machine_parent]", cls.machineParent);
            return result;
        }

        /// <summary>
        /// LANNETEC.Engine.Compiler.HeaderFill(headerTemplate, tmp, cls) - Returns a string that fills tags in the header using the header template from settings.
        /// </summary>
        /// <param name="headerTemplate"></param>
        /// <param name="tmp"></param>
        /// <param name="cls"></param>
        /// <returns></returns>
        private static string HeaderFill(string headerTemplate, TemplateRecord tmp, ClassRecord cls)
        {
            string result = headerTemplate;
            result = result.Replace("[class]", cls.className);
            result = result.Replace("[template]", tmp.TemplateName);
            // In template headers "[machine]" means the template's machine name, not the class's.
            result = result.Replace("[machine]", tmp.TemplateMachineName);
            result = result.Replace("[description]", cls.description);
            result = result.Replace("[machine_parent]", tmp.MachineParent);
            return result;
        }

        /// <summary>
        /// LANNETEC.Engine.Compiler.GetHeader(cls) - Returns the header using the header template from settings and the provided class' information.
        /// </summary>
        /// <param name="cls"></param>
        /// <returns></returns>
        private static string GetHeader(ClassRecord cls)
        {
            // GetOrSet returns the stored header, or stores this default and returns it, so
            // editing the default here does not affect projects that already saved one.
            string headerTemplate = Settings.GetOrSet("LANNETEC_Gen_Header",
                "Class Name: [class] ([machine])" + n +
                "Description: [description]" + n + n +
                "This file was generated automatically using the Unity++ extension." + n +
                "Do not change this file in any form! All changes will be reverted." + n + n +
                "It is possible to extend the class using PARTIAL class logic (use different file)."
                );
            string result = HeaderFill(headerTemplate, cls);
            return result;
        }

        /// <summary>
        /// LANNETEC.Engine.Compiler.GetHeader(tmp, cls) - Returns the header using the header template from settings and the provided template and class information.
        /// </summary>
        /// <param name="tmp"></param>
        /// <param name="cls"></param>
        /// <returns></returns>
        private static string GetHeader(TemplateRecord tmp, ClassRecord cls)
        {
            // Template files use their own settings key, so class and template headers can be
            // customised separately.
            string headerTemplate = Settings.GetOrSet("LANNETEC_Gen_Header_Template",
                "Template Name: [template] ([machine])" + n +
                "Inherits From: [class] ([machine_parent])" + n +
                "Description: [description]" + n + n +
                "This file was generated automatically using the Unity++ extension." + n +
                "Do not change this file in any form! All changes will be reverted." + n + n +
                "It is possible to extend the class using PARTIAL class logic (use different file)."
                );
            string result = HeaderFill(headerTemplate, tmp, cls);
            return result;
        }
        // ---------------------------------------------------------------------------------------------------------------------------------------------

        // [Compiling] ---------------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// LANNETEC.Engine.n - Local shortcut for <b>Environment.NewLine</b>.
        /// </summary>
        private static string n
        {
            get
            {
                return Environment.NewLine;
            }
        }

        /// <summary>
        /// LANNETEC.Engine.t(tabs) - Local shortcut for generating string containing the number of tabspaces.
        /// </summary>
        /// <param name="tabIndent"></param>
        /// <returns></returns>
        private static string t(int tabIndent)
        {
            string output = "";
            for (int i = 0; i < tabIndent; i++)
            {
                // One indent level is four spaces, so t(2) gives eight spaces and t(0) gives an
                // empty string.
                output += "    "; // 4 spaces for one tab.
            }
            return output;
        }

        /// <summary>
        /// LANNETEC.Engine.Compiler.GetLibraries() - Returns the block of code containing using statements. 
        /// This includes default settings and extra libraries of settings.
        /// </summary>
        /// <returns></returns>
        private static string GetLibraries()
        {
            string libBlock =
                Settings.GetOrSet("LANNETEC_Gen_DefLib", "using System.Collections;" + n + "using System.Collections.Generic;" + n + "using System;" + n + "using UnityEngine;");

            // This key's casing differs from the other "LANNETEC_" keys; it is matched exactly as
            // written, so changing it would lose saved extra usings.
            string extraLibBlock =
                Settings.GetOrSet("Lannetec_Gen_ExtraLib", "");

            string result = libBlock;
            // Extra usings are appended on a new line only when set, so an empty setting adds no
            // blank line.
            if (extraLibBlock != "")
            {
                result += n + extraLibBlock;
            }

            return result;
        }

        // Block containing class declaration and spacing format.
        /// <summary>
        /// LANNETEC.Engine.Compiler.GetClassDeclarationLine(cls) - Returns the class declaration using the specified ClassRecord data.
        /// </summary>
        /// <param name="cls"></param>
        /// <returns></returns>
        private static string GetClassDeclarationLine(ClassRecord cls)
        {
            // A class with no parent machine name inherits directly from MonoBehaviour.
            string parentName = "MonoBehaviour";
            if (cls.machineParent != "")
            {
                parentName = cls.machineParent;
            }
            // Every generated class is declared abstract whatever its isAbstract flag, so only
            // template classes can be added as components.
            string abstractContent = "abstract ";
            // Example: machineName "Enemy" with no parent gives "public abstract partial class
            // Enemy : MonoBehaviour".
            string result = "public " + abstractContent + "partial class " + cls.machineName + " : " + parentName;
            return result;
        }

        /// <summary>
        /// LANNETEC.Engine.Compiler.GetClassDeclarationLine(tmp) - Returns the class declaration using the specified TemplateRecord data.
        /// </summary>
        /// <param name="tmp"></param>
        /// <returns></returns>
        private static string GetClassDeclarationLine(TemplateRecord tmp)
        {
            string parentName = "MonoBehaviour";
            if (tmp.MachineParent != "")
            {
                parentName = tmp.MachineParent;
            }
            // Template classes are concrete and partial, so hand-written partial files can extend
            // them, as the header tells users.
            string result = "public partial class " + tmp.TemplateMachineName + " : " + parentName;
            return result;
        }

        /// <summary>
        /// LANNETEC.Engine.StreamWriter.WriteLines(lines) - StreamWriter extension for writing multiple lines at once with break line support.
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="lines"></param>
        private static void WriteLines(this StreamWriter sw, string lines)
        {
            // An empty string writes nothing, not even a blank line.
            if (lines == "")
            {
                return;
            }
            // The separators are tried in order, so "\r\n" is consumed whole before the single
            // "\r" and "\n" can match it and produce an empty extra line.
            string[] lineSplit = lines.Split(new string[3] { n, "\r", "\n" }, System.StringSplitOptions.None);

            foreach (string s in lineSplit)
            {
                sw.WriteLine(s);
            }
        }

        /// <summary>
        /// LANNETEC.Engine.StreamWriter.WriteLines(lines, indentLevel) - StreamWriter extension for writing multiple lines at once with break line support and indent support.
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="lines"></param>
        /// <param name="indentLevel"></param>
        private static void WriteLines(this StreamWriter sw, string lines, int indentLevel)
        {
            if (lines == "")
            {
                return;
            }
            string[] lineSplit = lines.Split(new string[3] { n, "\r", "\n" }, System.StringSplitOptions.None);

            foreach (string s in lineSplit)
            {
                // The indent is added to every split line, including empty ones.
                sw.WriteLine(t(indentLevel) + s);
            }
        }

        /// <summary>
        /// LANNETEC.Engine.Compiler.GenerateAttributes(cls, tmp) - Will write the given StreamWriter with all attributes (unpublished +) from the given ClassRecord and TemplateRecord (optional).
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="cls"></param>
        /// <param name="tmp"></param>
        private static void GenerateAttributes(StreamWriter sw, ClassRecord cls, TemplateRecord tmp = null)
        {
            Log("Compiling attributes.");

            // Class properties are fetched only for the tmp == null case; templates use their own
            // property copies below.
            List<KeyValuePair<PropertyDBRecord, PropertyRecord>> properties = PropertyManager.PropertiesOfClass(cls.machineName);
            List<PropertyBase> sortedProp = new List<PropertyBase>();

            if (tmp == null)
            {
                foreach (var item in properties)
                {
                    PropertyBase prop = PropertyBase.FromSerialized(item.Value.PropertyType, item.Value.PropertySerialized);
                    sortedProp.Add(prop);
                }
            }
            else // Tmp is not null, instead of retrieving class properties, retrieve template properties.
            {
                foreach (var item in tmp.PropertyRecords)
                {
                    PropertyBase prop = PropertyBase.FromSerialized(item.PropertyType, item.PropertySerialized);
                    sortedProp.Add(prop);
                }
            }
            
            string prevCategory = "";
            // Properties are ordered by category, then by name, so each category is written as one
            // contiguous group.
            sortedProp.Sort(delegate (PropertyBase x, PropertyBase y)
            {
                if (x.Category == y.Category)
                {
                    if (x.Name == y.Name) return 0;
                    else return x.Name.CompareTo(y.Name);
                }
                return x.Category.CompareTo(y.Category);
            });
            
            foreach (PropertyBase p in sortedProp)
            {
                // prevCategory starts empty, so a header is written before the first non-empty
                // category; properties with an empty category get no header.
                if (p.Category != prevCategory)
                {
                    sw.WriteLine(t(2) + "[Space(10)]");
                    sw.WriteLine(t(2) + "[Header(\"" + p.Category + "\")]");
                    sw.WriteLine();
                    prevCategory = p.Category;
                }

                sw.WriteLine(t(2) + "/// <summary>");
                sw.WriteLine(t(2) + "/// <strong>" + p.Name + "</strong>");
                sw.WriteLine(t(2) + "/// <para>" + p.Description + "</para>");
                sw.WriteLine(t(2) + "/// </summary>");
                // Class fields carry the class default values and are not serialized, while
                // template fields are serialized so each prefab stores its own value.
                if (tmp == null)
                {
                    // Template instancing required, therefore [NonSerialized] instead of [SerializedField]
                    sw.WriteLine(t(2) + "[NonSerialized]");
                } else
                {
                    sw.WriteLine(t(2) + "[SerializeField]");
                }
                sw.WriteLines(p.GenerateSourceAttributes(), 2); // Writes attribute for [Range()], [portal], [multiLine] and others.
                sw.WriteLine(t(2) + "[Tooltip(\"" + p.Name + ": " + p.Description + "\")]");
                // True for class files, where the declaration uses the property default; false for
                // template files, where it uses the template's stored value.
                sw.WriteLines(p.GenerateSourceDeclaration(tmp == null), 2); // Writes attribute for declaration of variable publicly available, constant or not.


                sw.WriteLine();
            }
        }

        /// <summary>
        /// LANNETEC.Engine.Compiler.GeneratePrefabFile(tmp) - Writes the generated prefab file generated from the given TemplateRecord.
        /// </summary>
        /// <param name="tmp"></param>
        private static void GeneratePrefabFile(TemplateRecord tmp)
        {
            string folder = Path.Get("LANNETEC_Output_Prefabs");
            string extension = Settings.GetOrSet("LANNETEC_Output_Extension_Prefab", ".prefab");
            string fileName = tmp.TemplateMachineName + extension;
            string parentFolderPath = folder + "/" + tmp.MachineParent;
            // The shared prefab folder is created first, since the per-parent folder below sits
            // inside it.
            if (!System.IO.Directory.Exists(folder))
            {
                System.IO.Directory.CreateDirectory(folder);
            }
            if (!System.IO.Directory.Exists(parentFolderPath))
            {
                System.IO.Directory.CreateDirectory(parentFolderPath);
            }

            string savePath = parentFolderPath + "/" + fileName;

            UnityEngine.Object prefab = PrefabUtility.CreateEmptyPrefab(savePath);

            GameObject goInstance = new GameObject();
            goInstance.name = "Unity++/" + tmp.MachineParent + "/" + tmp.TemplateMachineName;
            // The type is found by namespace plus template name, so the namespace setting must
            // match the one used by GetNamespace when the scripts were written.
            string classNamespace = Settings.GetOrSet("LANNETEC_Output_Namespace", "LANNETEC.Game") + "." + tmp.TemplateMachineName;
            // Type.GetType without an assembly name searches only the calling assembly and
            // mscorlib, so the generated type has to compile into the same assembly as this code
            // for it to be found.
            Type classType = Type.GetType(classNamespace);
            goInstance.AddComponent(classType);

            // The temporary object's contents replace the empty prefab and stay linked to it; the
            // scene object is destroyed right after, so only the asset remains.
            PrefabUtility.ReplacePrefab(goInstance, prefab, ReplacePrefabOptions.ConnectToPrefab);

            GameObject.DestroyImmediate(goInstance);
        }

        /// <summary>
        /// LANNETEC.Engine.Compiler.PENDING_PREFABS - String const name used for checking EditorPrefs weither we're creating prefabs right now; or not, on recompilation.
        /// </summary>
        private const string PENDING_PREFABS = "LANNETEC_PENDING_PREFAB_RECREATION";

        /// <summary>
        /// LANNETEC.Engine.Compiler.CreatePrefabs - Called on DidReloadScript flags attribute. Usually happens right when assets are refreshed after a large amount of changed scripts.
        /// </summary>
        [UnityEditor.Callbacks.DidReloadScripts]
        private static void CreatePrefabs()
        {
            // The flag is removed before the prefabs are built, so a failure below does not rerun
            // this on every later script reload.
            if (EditorPrefs.HasKey(PENDING_PREFABS))
            {
                EditorPrefs.DeleteKey(PENDING_PREFABS);
            }
            else
            {
                // Without the flag set by CompileAll this is an ordinary script reload, and
                // nothing is done.
                return;
            }

            Log("Detected [DidReloadScripts], continuing rutine.");
            // Prefabs need the freshly compiled template types, which exist only after the reload,
            // so this work is deferred from CompileAll to here.
            List<TemplateDBRecord> templateDB = TemplateManager.DB.database;
            foreach (TemplateDBRecord templateRecord in templateDB)
            {
                TemplateRecord tmp = TemplateManager.GetTemplateByMachineName(templateRecord.machineName);
                Log("Generating prefab file: " + tmp.TemplateMachineName);
                GeneratePrefabFile(tmp);
                Log("Prefab done.");
            }

            Log("Saving Assets.");
            // The timestamp is written only here, so LastTimeCompiled changes only when the prefab
            // stage has finished too.
            DB.LastCompilation = DateTime.Now.ToLongDateString() + " - " + DateTime.Now.ToLongTimeString();
            // _db is already loaded by the DB access on the line above, so it is not null here.
            EditorUtility.SetDirty(_db);
            AssetDatabase.SaveAssets();

            Log("Refreshing Asset database.");
            AssetDatabase.Refresh(); // Includes all prefabs created.

            Log("Compilation done at " + DB.LastCompilation);
            EditorUtility.DisplayDialog("Compilation completed", "Compilation is complete.", "OK");
        }

        /// <summary>
        /// LANNETEC.Engine.Compiler.GenerateTemplateFile(sw, tmp) - Writes the generated C# code using the given StreamWriter from the given TemplateRecord.
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="tmp"></param>
        private static void GenerateTemplateFile(StreamWriter sw, TemplateRecord tmp)
        {
            // The template's parent class supplies the description and header fields.
            ClassRecord cls = ClassManager.GetClassByMachineName(tmp.MachineParent);

            sw.WriteLines("/*");
            sw.WriteLines(GetHeader(tmp, cls));
            sw.WriteLines("*/");
            sw.WriteLine();
            sw.WriteLines(GetLibraries());
            sw.WriteLine();
            sw.WriteLines(GetNamespace());
            sw.WriteLine();
            sw.WriteLine(t(1) + "/// <summary>");
            sw.WriteLine(t(1) + "/// <strong>" + tmp.TemplateName + "</strong>");
            sw.WriteLine(t(1) + "/// <para>" + cls.description + "</para>");
            sw.WriteLine(t(1) + "/// </summary>");
            // The appended newline makes WriteLines emit an extra blank line after the opening
            // brace.
            sw.WriteLines(GetClassDeclarationLine(tmp) + " {" + n, 1);

            GenerateAttributes(sw, cls, tmp);

            // These close the class and then the namespace opened by GetNamespace.
            sw.WriteLines("}", 1);
            // The namespace brace has no indent, matching the unindented namespace line.
            sw.WriteLines("}");
        }

        /// <summary>
        /// LANNETEC.Engine.Compiler.GenerateClassFile(sw, cls) - Writes the generated C# code using the given StreamWriter from the given ClassRecord.
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="cls"></param>
        private static void GenerateClassFile(StreamWriter sw, ClassRecord cls)
        {
            sw.WriteLines("/*");
            sw.WriteLines(GetHeader(cls));
            sw.WriteLines("*/");
            sw.WriteLine();
            sw.WriteLines(GetLibraries());
            sw.WriteLine();
            sw.WriteLines(GetNamespace());
            sw.WriteLine();
            sw.WriteLine(t(1) + "/// <summary>");
            sw.WriteLine(t(1) + "/// <strong>" + cls.className + "</strong>");
            sw.WriteLine(t(1) + "/// <para>" + cls.description + "</para>");
            sw.WriteLine(t(1) + "/// </summary>");
            sw.WriteLines(GetClassDeclarationLine(cls) + " {" + n, 1);

            GenerateAttributes(sw, cls, null);

            sw.WriteLines("}", 1);
            sw.WriteLines("}");
        }

        /// <summary>
        /// LANNETEC.Engine.Compiler.GetNamespace() - Returns the block of code containing namespace declaration.
        /// </summary>
        /// <returns></returns>
        private static string GetNamespace()
        {
            string valueInSettings = Settings.GetOrSet("LANNETEC_Output_Namespace", "LANNETEC.Game");
            string result = "namespace " + valueInSettings + " {";
            return result;
        }

        /// <summary>
        /// LANNETEC.Engine.Compiler.CompileAll() - Generates all class and template files using the compiler settings and database for them.
        /// </summary>
        public static void CompileAll()
        {
            // The log is cleared first, so after a run it holds only this compilation's messages.
            LogClear();
            Log("Compilation start at " + DateTime.Now.ToLongTimeString());
            //-------- Data -------------
            List<ClassDBRecord> classDB = ClassManager.DB.database;
            List<TemplateDBRecord> templateDB = TemplateManager.DB.database;
            string classOutputFolder = Path.Get("LANNETEC_Output_Classes");
            string classOutputFinalExtension = Settings.GetOrSet("LANNETEC_Output_Extension_Class", ".cs");
            string templateOutputFolder = Path.Get("LANNETEC_Output_Templates");
            string templateOutputFinalExtension = Settings.GetOrSet("LANNETEC_Output_Extension_Template", ".cs");

            if (!System.IO.Directory.Exists(classOutputFolder))
            {
                System.IO.Directory.CreateDirectory(classOutputFolder);
            }
            if (!System.IO.Directory.Exists(templateOutputFolder))
            {
                System.IO.Directory.CreateDirectory(templateOutputFolder);
            }
            //----------------------------
            Log("Refreshing Asset database.");
            // The refresh makes any newly created output folders known to the asset database
            // before files are imported into them.
            AssetDatabase.Refresh();

            //-------- Classes --------
            foreach (ClassDBRecord classRecord in classDB)
            {
                Log("Loading class: " + classRecord.machineName);

                ClassRecord cls = ClassManager.GetClassByMachineName(classRecord.machineName);
                // Generate
                string pathCs = cls.machineName + classOutputFinalExtension;

                string savePath = classOutputFolder + "/" + pathCs;

                // Opening with Create truncates or creates the file and this handle is closed at
                // once, so the writer below starts from an empty file.
                var fs = System.IO.File.Open(savePath, FileMode.Create, FileAccess.ReadWrite);
                fs.Dispose();

                // append is false, so any earlier content is overwritten.
                StreamWriter sw = new StreamWriter(savePath, false);
                // Generated lines use the platform newline, the same one n uses when building
                // headers.
                sw.NewLine = n;
                Log("Generating class file: " + savePath);
                try
                {
                    GenerateClassFile(sw, cls);
                }
                finally
                {
                    Log("Closing stream: " + savePath);
                    sw.Close();
                    sw.Dispose();
                }

                Log("Importing Asset into Asset database.");
                // Each file is imported as soon as it is closed, so Unity sees it before the batch
                // refresh.
                AssetDatabase.ImportAsset(savePath);
                Log("Class done.");
            }

            Log("Saving Assets.");
            AssetDatabase.SaveAssets();
            Log("Refreshing Asset database.");
            AssetDatabase.Refresh();
            //------------------------

            //-------- Templates --------
            List<TemplateRecord> loadedTemplates = new List<TemplateRecord>();
            foreach (TemplateDBRecord templateRecord in templateDB)
            {
                Log("Loading template: " + templateRecord.machineName);

                TemplateRecord tmp = TemplateManager.GetTemplateByMachineName(templateRecord.machineName);
                loadedTemplates.Add(tmp);
                // Generate
                string pathCs = tmp.TemplateMachineName + templateOutputFinalExtension;
                // Template scripts are grouped in a subfolder named after their parent class, the
                // same layout GeneratePrefabFile uses for prefabs.
                string parentFolderPath = templateOutputFolder + "/" + tmp.MachineParent;
                if (!System.IO.Directory.Exists(parentFolderPath))
                {
                    System.IO.Directory.CreateDirectory(parentFolderPath);
                }

                string savePath = parentFolderPath + "/" + pathCs;

                var fs = System.IO.File.Open(savePath, FileMode.Create, FileAccess.ReadWrite);
                fs.Dispose();

                StreamWriter sw = new StreamWriter(savePath, false);
                sw.NewLine = n;
                Log("Generating template file: " + savePath);
                try
                {
                    GenerateTemplateFile(sw, tmp);
                }
                finally
                {
                    Log("Closing stream: " + savePath);
                    sw.Close();
                    sw.Dispose();
                }

                Log("Importing Asset into Asset database.");
                AssetDatabase.ImportAsset(savePath);
                Log("Template done.");
            }
            Log("Saving Assets.");
            AssetDatabase.SaveAssets();
            Log("Refreshing Asset database.");
            // This refresh starts script compilation; the DidReloadScripts callback then builds
            // the prefabs once the new types are loaded.
            AssetDatabase.Refresh();
            //------------------------

            // Then call OnDidReloadScripts to arrange prefabs
            EditorPrefs.SetString(PENDING_PREFABS, "TRUE");
            // The flag is set after all writes, so a reload that a throw cuts short partway
            // through does not start prefab creation.
            Log("Leaving main rutine, waiting for [DidReloadScripts]...");
        }
        // ---------------------------------------------------------------------------------------------------------------------------------------------
    }

    /// <summary>
    /// LANNETEC.Engine.CompilerDB - Compiler database for holding most recent compile and most recent log.
    /// </summary>
    [Serializable]
    public class CompilerDB : ScriptableObject
    {
        /// <summary>
        /// LANNETEC.Engine.LogMemory
        /// </summary>
        [SerializeField] public List<string> LogMemory = new List<string>();
        /// <summary>
        /// LANNETEC.Engine.LastCompilation
        /// </summary>
        [SerializeField] public string LastCompilation = "";
    }
}
