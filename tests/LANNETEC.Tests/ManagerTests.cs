/*
 * Exercises the class, attribute and template managers, the code generator and the settings store
 * against the project on disk. Each test builds records through ClassManager, PropertyManager and
 * TemplateManager, then checks both the in-memory index lists (DB.database) and the text of the
 * files written under the cache folder. Dialogs and other output are captured with Printed.
 * Replies queued with Host.Answer are used by the dialogs in the order they appear, so the removal
 * test must queue its answers in that order.
 */
using System.IO;
using System.Linq;
using LANNETEC.Engine;
using UnityStandIn;
using Xunit;
using static LANNETEC.Tests.Project;

namespace LANNETEC.Tests
{
    /// <summary>The rules of the stored records: classes, attributes, templates, generated files, settings.</summary>
    public class ManagerTests : ProjectTest
    {
        /// <summary>
        /// Folder that holds one .asset file per class record, named after the machine name, e.g.
        /// CmCreate.asset.
        /// </summary>
        private const string ClassCache = "Assets/Unity++ Game/CACHE/Classes/";

        [Fact]
        public void ClassManager_Create_StoresTheRecordAndItsIndexEntryOnDisk()
        {
            // The arguments are display name, machine name, parent machine name, description and
            // abstract flag, as the fields checked on the next lines show. An empty parent means
            // the class has none.
            Assert.True(ClassManager.Create("CM Create", "CmCreate", "", "Made here", false));

            ClassRecord rec = ClassManager.GetClassByMachineName("CmCreate");
            Assert.Equal(new object[] { "CM Create", "", "Made here", false }, new object[] { rec.className, rec.machineParent, rec.description, rec.isAbstract });
            // Single also fails on duplicates, so this proves the index gains exactly one entry
            // for the class.
            Assert.Single(ClassManager.DB.database, r => r.machineName == "CmCreate" && r.className == "CM Create");
            // Reading the JSON text proves the record was written to its own file and to the
            // shared ClassesDB index, not only kept in memory.
            Assert.Contains("\"description\": \"Made here\"", File.ReadAllText(ClassCache + "CmCreate.asset"));
            Assert.Contains("\"machineName\": \"CmCreate\"", File.ReadAllText("Assets/Unity++ Game/CACHE/ClassesDB.asset"));
        }

        [Fact]
        public void ClassManager_Create_RefusesATakenOrEmptyNameWithADialog()
        {
            ClassManager.Create("CM Clash", "CmClash", "", "First", false);
            // The count after the first, successful create is the baseline that shows the two
            // refused calls add nothing.
            int count = ClassManager.DB.database.Count;

            string printed = Printed(() =>
            {
                // The machine name CmClash is already taken, so Create returns false even though
                // every other value differs.
                Assert.False(ClassManager.Create("CM Other", "CmClash", "", "Second", true));
                Assert.False(ClassManager.Create("CM Empty", "", "", "", true));
            });

            // Counting matching lines shows each refusal prints its own dialog, two in total.
            Assert.Equal(2, printed.Split('\n').Count(l => l.StartsWith("dialog: Can't create the class |")));
            Assert.Equal(count, ClassManager.DB.database.Count);
            // The description is still First, so the clash did not overwrite the stored record.
            Assert.Equal("First", ClassManager.GetClassByMachineName("CmClash").description);
        }

        [Fact]
        public void ClassManager_EditWithRename_RepointsChildrenAndMovesAttributes()
        {
            ClassManager.Create("CM Ren", "CmRenOld", "", "", true);
            ClassManager.Create("CM Ren Kid", "CmRenKid", "CmRenOld", "", false);
            PropertyManager.Create(Bool("CM Ren Flag", "cm_ren_flag"), "CmRenOld", BoolType);
            ClassRecord rec = ClassManager.GetClassByMachineName("CmRenOld");
            // diagramX is set only on the in-memory record and Edit has no parameter for it, so
            // the 120 read back later shows Edit carries such fields over to the renamed record.
            rec.diagramX = 120;

            // A different machine name turns the edit into a rename. The asserts below check it
            // reaches the child's machineParent, the attribute's owning class and the per-class
            // attribute list.
            Assert.True(ClassManager.Edit(rec, "CM Ren", "CmRenNew", "", "Renamed", true));

            Assert.False(ClassManager.ClassExists("CmRenOld"));
            ClassRecord moved = ClassManager.GetClassByMachineName("CmRenNew");
            Assert.Equal(new object[] { "Renamed", 120 }, new object[] { moved.description, moved.diagramX });
            Assert.DoesNotContain(ClassManager.DB.database, r => r.machineName == "CmRenOld");
            Assert.Equal("CmRenNew", ClassManager.GetClassByMachineName("CmRenKid").machineParent);
            PropertyRecord attribute = PropertyManager.GetPropertyByMachineName("CmRenNew", "cm_ren_flag");
            Assert.Equal("CmRenNew", attribute.ClassMachineName);
            Assert.Equal(new[] { "cm_ren_flag" }, PropertyManager.PropertiesOfClass("CmRenNew").Select(p => p.Key.machinePropertyName));
            Assert.Empty(PropertyManager.PropertiesOfClass("CmRenOld"));
        }

        [Fact]
        public void ClassManager_RemoveWithoutDialog_ReparentsChildrenToItsParent()
        {
            ClassManager.Create("CM Rm Top", "CmRmTop", "", "", true);
            ClassManager.Create("CM Rm Mid", "CmRmMid", "CmRmTop", "", true);
            ClassManager.Create("CM Rm Low", "CmRmLow", "CmRmMid", "", false);

            // The false argument skips the confirmation dialogs. Removing the middle class must
            // reparent CmRmLow from CmRmMid to CmRmTop, both in memory and in CmRmLow's file.
            string printed = Printed(() => Assert.True(ClassManager.Remove("CmRmMid", false)));

            Assert.DoesNotContain("dialog:", printed);
            Assert.False(ClassManager.ClassExists("CmRmMid"));
            Assert.False(File.Exists(ClassCache + "CmRmMid.asset"));
            Assert.DoesNotContain(ClassManager.DB.database, r => r.machineName == "CmRmMid");
            Assert.Equal("CmRmTop", ClassManager.GetClassByMachineName("CmRmLow").machineParent);
            Assert.Contains("\"machineParent\": \"CmRmTop\"", File.ReadAllText(ClassCache + "CmRmLow.asset"));
        }

        [Fact]
        public void ClassManager_RemoveCancelledByEitherDialog_KeepsAll()
        {
            ClassManager.Create("CM Keep", "CmKeep", "", "", true);
            ClassManager.Create("CM Keep Kid", "CmKeepKid", "CmKeep", "", false);

            string printed = Printed(() =>
            {
                // Answer(false) cancels the first question. Then Answer(true) passes it and
                // Answer(false) cancels the second question, which appears because CmKeep still
                // has a child.
                Host.Answer(false);
                Assert.False(ClassManager.Remove("CmKeep"));
                Host.Answer(true);
                Host.Answer(false);
                Assert.False(ClassManager.Remove("CmKeep"));
            });

            Assert.Contains("dialog: Remove class CM Keep? | Do you wish to remove the class CM Keep (CmKeep)? -> Cancel", printed);
            // count: 1 is the single child CmKeepKid that would be left behind.
            Assert.Contains("dialog: Are you sure? | There are still some classes (count: 1)", printed);
            Assert.True(ClassManager.ClassExists("CmKeep"));
            Assert.Contains(ClassManager.DB.database, r => r.machineName == "CmKeep");
            Assert.Equal("CmKeep", ClassManager.GetClassByMachineName("CmKeepKid").machineParent);
        }

        [Fact]
        public void PropertyManager_Create_StoresTheAttributeOnceForAnExistingClass()
        {
            ClassManager.Create("PM Create", "PmCreate", "", "", false);
            // Built with the display name, machine name, default value true and a fourth argument
            // that is read back as ValueCount 3.
            PropertyBool flag = Bool("PM Flag", "pm_flag", true, 3);
            flag.Category = "PM Cat";

            Assert.True(PropertyManager.Create(flag, "PmCreate", BoolType));
            string printed = Printed(() =>
            {
                // Adding the same attribute again and adding it to a class that does not exist
                // both fail and print the messages checked below, and neither adds a record.
                Assert.False(PropertyManager.Create(flag, "PmCreate", BoolType));
                Assert.False(PropertyManager.Create(flag, "PmMissing", BoolType));
            });

            PropertyRecord rec = PropertyManager.GetPropertyByMachineName("PmCreate", "pm_flag");
            // The record keeps the type, owning class and machine name next to the serialized
            // attribute, which Read turns back into a PropertyBool.
            Assert.Equal(new[] { BoolType, "PmCreate", "pm_flag" }, new[] { rec.PropertyType, rec.ClassMachineName, rec.PropertyMachineName });
            PropertyBool stored = Read(rec);
            Assert.Equal(new object[] { "PM Flag", "PM Cat", true, 3 }, new object[] { stored.Name, stored.Category, stored.DefaultValue, stored.ValueCount });
            Assert.Single(PropertyManager.PropertiesOfClass("PmCreate"));
            Assert.Contains("already exists inside this class", printed);
            Assert.Contains("Class with the name \"PmMissing\" does not exists", printed);
            Assert.Empty(PropertyManager.PropertiesOfClass("PmMissing"));
        }

        [Fact]
        public void PropertyManager_EditWithRename_UpdatesDependantsPropagation()
        {
            ClassManager.Create("PM Edit", "PmEdit", "", "", false);
            PropertyManager.Create(Bool("PM Source", "pm_source"), "PmEdit", BoolType);
            PropertyBool dependant = Bool("PM Dependant", "pm_dependant");
            dependant.ValuePropagation = "pm_source";
            PropertyManager.Create(dependant, "PmEdit", BoolType);

            // Edit takes the new definition, the old machine name, the class and the type.
            // Renaming pm_source to pm_source2 must rewrite the ValuePropagation of pm_dependant,
            // which named the old one.
            Assert.True(PropertyManager.Edit(Bool("PM Source", "pm_source2", true), "pm_source", "PmEdit", BoolType));

            Assert.False(PropertyManager.PropertyExists("PmEdit", "pm_source"));
            Assert.True(Read(PropertyManager.GetPropertyByMachineName("PmEdit", "pm_source2")).DefaultValue);
            Assert.Equal("pm_source2", Read(PropertyManager.GetPropertyByMachineName("PmEdit", "pm_dependant")).ValuePropagation);
            Assert.Equal(new[] { "pm_dependant", "pm_source2" },
                PropertyManager.PropertiesOfClass("PmEdit").Select(p => p.Key.machinePropertyName).OrderBy(n => n));
        }

        [Fact]
        public void PropertyManager_Remove_ClearsDependantsPropagation()
        {
            ClassManager.Create("PM Remove", "PmRemove", "", "", false);
            PropertyManager.Create(Bool("PM Gone", "pm_gone"), "PmRemove", BoolType);
            PropertyBool dependant = Bool("PM Left", "pm_left");
            dependant.ValuePropagation = "pm_gone";
            PropertyManager.Create(dependant, "PmRemove", BoolType);

            // Removing pm_gone without a dialog resets pm_left's ValuePropagation to an empty
            // string instead of leaving a name that no longer exists.
            Assert.True(PropertyManager.Remove("PmRemove", "pm_gone", false));

            Assert.False(PropertyManager.PropertyExists("PmRemove", "pm_gone"));
            Assert.DoesNotContain(PropertyManager.DB.database, r => r.machineClassName == "PmRemove" && r.machinePropertyName == "pm_gone");
            Assert.Equal("", Read(PropertyManager.GetPropertyByMachineName("PmRemove", "pm_left")).ValuePropagation);

            // Removing all of a class's attributes asks nothing.
            PropertyManager.Create(Bool("PM Other", "pm_other"), "PmRemove", BoolType);
            Assert.DoesNotContain("dialog:", Printed(() => PropertyManager.RemoveAll("PmRemove")));
            Assert.Empty(PropertyManager.PropertiesOfClass("PmRemove"));
        }

        [Fact]
        public void TemplateManager_NameOfAClass_IsRefusedForCreateAndEdit()
        {
            ClassManager.Create("TM Clash", "TmClash", "", "", false);
            // The third argument is the class the template is based on.
            TemplateManager.Create("TM Taken", "TmTaken", "TmClash");
            TemplateRecord taken = TemplateManager.GetTemplateByMachineName("TmTaken");

            string printed = Printed(() =>
            {
                Assert.False(TemplateManager.Create("TM Clash Too", "TmClash", "TmClash"));
                // A template's machine name may not match a class machine name, and this holds for
                // renames by Edit as well as for Create.
                Assert.False(TemplateManager.Edit(taken, "TM Taken", "TmClash"));
            });

            Assert.Contains("dialog: Can't create the template |", printed);
            Assert.Contains("dialog: Can't edit the template |", printed);
            Assert.False(TemplateManager.TemplateExists("TmClash"));
            Assert.DoesNotContain(TemplateManager.DB.database, r => r.machineName == "TmClash");
            // The refused edit leaves the template under its old name.
            Assert.Equal("TmTaken", TemplateManager.GetTemplateByMachineName("TmTaken").TemplateMachineName);
        }

        [Fact]
        public void TemplateManager_PrepareAttributes_KeepsValuesAndDropsWhatIsNoLongerInherited()
        {
            ClassManager.Create("TM Prep Base", "TmPrepBase", "", "", true);
            ClassManager.Create("TM Prep", "TmPrep", "TmPrepBase", "", false);
            PropertyManager.Create(Bool("TM Kept", "tm_kept"), "TmPrepBase", BoolType);
            PropertyManager.Create(Bool("TM Dropped", "tm_dropped"), "TmPrep", BoolType);
            // A name defined again in the child: the template gets one copy, of the nearest definition.
            PropertyManager.Create(Bool("TM Twice Base", "tm_twice"), "TmPrepBase", BoolType);
            PropertyManager.Create(Bool("TM Twice", "tm_twice"), "TmPrep", BoolType);
            TemplateManager.Create("TM Prep T", "TmPrepT", "TmPrep");
            TemplateRecord template = TemplateManager.GetTemplateByMachineName("TmPrepT");
            // PrepareAttributes fills the template's PropertyRecords from its class and the
            // class's ancestors, so tm_kept comes from the base class.
            TemplateManager.PrepareAttributes(template);
            Assert.Equal(new[] { "tm_dropped", "tm_kept", "tm_twice" }, template.PropertyRecords.Select(r => r.PropertyMachineName).OrderBy(n => n));
            Assert.Equal("TM Twice", Read(template.PropertyRecords.Single(r => r.PropertyMachineName == "tm_twice")).Name);
            PropertyRecord kept = template.PropertyRecords.Single(r => r.PropertyMachineName == "tm_kept");
            PropertyBool value = Read(kept);
            value.Set(true);
            // Writing the serialized value back is what stores the template's own value. Changing
            // the PropertyBool alone would not change the record.
            kept.PropertySerialized = value.ToSerialized(BoolType);

            PropertyManager.Remove("TmPrep", "tm_dropped", false);
            PropertyBool definition = Bool("TM Kept", "tm_kept");
            definition.Description = "Changed";
            PropertyManager.Edit(definition, "tm_kept", "TmPrepBase", BoolType);
            // The second call must drop tm_dropped, which the class no longer has, and give
            // tm_kept the new definition (description Changed) while keeping the template value
            // true.
            TemplateManager.PrepareAttributes(template);

            Assert.Equal(new[] { "tm_kept", "tm_twice" }, template.PropertyRecords.Select(r => r.PropertyMachineName).OrderBy(n => n));
            PropertyBool after = Read(template.PropertyRecords.Single(r => r.PropertyMachineName == "tm_kept"));
            Assert.Equal(new object[] { "tm_kept", "Changed", true }, new object[] { after.MachineName, after.Description, after.Get() });
            // The dropped copy's file under the template's cache folder is deleted too.
            Assert.False(File.Exists("Assets/Unity++ Game/CACHE/Templates/TmPrepT/tm_dropped.asset"));
        }

        [Fact]
        public void Compiler_GeneratedFiles_DeclareClassesAndFieldsWithDefaultsOrTemplateValues()
        {
            ClassManager.Create("Cmp Unit", "CmpUnit", "", "Compiled", false);
            PropertyBool on = Bool("Cmp On", "cmp_on", true);
            on.Category = "Cmp Cat";
            PropertyManager.Create(on, "CmpUnit", BoolType);
            PropertyBool fixedOne = Bool("Cmp Fixed", "cmp_fixed");
            // An attribute that is not exposed to instances is generated as a const in both the
            // class file and the template file.
            fixedOne.ExposeToInstances = false;
            PropertyManager.Create(fixedOne, "CmpUnit", BoolType);
            TemplateManager.Create("Cmp T", "CmpT", "CmpUnit");
            TemplateRecord template = TemplateManager.GetTemplateByMachineName("CmpT");
            TemplateManager.PrepareAttributes(template);
            PropertyRecord onValue = template.PropertyRecords.Single(r => r.PropertyMachineName == "cmp_on");
            PropertyBool value = Read(onValue);
            value.Set(false);
            onValue.PropertySerialized = value.ToSerialized(BoolType);

            // CompileAll writes one file per class under Classes and one per template under
            // Templates/<class name>.
            Compiler.CompileAll();

            string cls = File.ReadAllText("Assets/Unity++ Game/Classes/CmpUnit.cs");
            Assert.Contains("namespace LANNETEC.Game {", cls);
            Assert.Contains("    public abstract partial class CmpUnit : MonoBehaviour {", cls);
            Assert.Contains("        [Header(\"Cmp Cat\")]", cls);
            // Replacing \r\n lets the multi-line expectation hold whatever line endings the file
            // was written with. In the class file the exposed attribute is a [NonSerialized] field
            // holding its default value true.
            Assert.Contains("        [NonSerialized]\n        [Tooltip(\"Cmp On: \")]\n        public bool cmp_on = true;", cls.Replace("\r\n", "\n"));
            Assert.Contains("        public const bool cmp_fixed = false;", cls);
            Assert.DoesNotContain("[SerializeField]", cls);
            string tmp = File.ReadAllText("Assets/Unity++ Game/Templates/CmpUnit/CmpT.cs");
            Assert.Contains("    public partial class CmpT : CmpUnit {", tmp);
            // The template file hides the class field with new and makes it serialized, holding
            // the template value false set above.
            Assert.Contains("        [SerializeField]\n        [Tooltip(\"Cmp On: \")]\n        new public bool cmp_on = false;", tmp.Replace("\r\n", "\n"));
            Assert.Contains("        new public const bool cmp_fixed = false;", tmp);
            Assert.DoesNotContain("[NonSerialized]", tmp);
        }

        [Fact]
        public void Settings_GetOrSet_StoresTheDefaultOnlyWhenMissing()
        {
            Assert.Equal("first", Settings.GetOrSet("ST_default", "first"));
            // The key is already stored, so the second default is ignored and the stored first
            // comes back.
            Assert.Equal("first", Settings.GetOrSet("ST_default", "second"));

            Assert.Equal("first", Settings.Get("ST_default"));
            Assert.Single(Settings.GetAll(), r => r.key == "ST_default");
            Assert.Contains("\"ST_default\"", File.ReadAllText(Settings.SETTINGS_DB_PATH));
        }

        [Fact]
        public void Settings_SetNull_RemovesTheKey()
        {
            Settings.Set("ST_removed", "x");

            // Setting null deletes the key from memory and from the settings file, and Get then
            // returns its fallback argument.
            Settings.Set("ST_removed", null);

            Assert.Equal("gone", Settings.Get("ST_removed", "gone"));
            Assert.DoesNotContain(Settings.GetAll(), r => r.key == "ST_removed");
            Assert.DoesNotContain("ST_removed", File.ReadAllText(Settings.SETTINGS_DB_PATH));
        }
    }
}
