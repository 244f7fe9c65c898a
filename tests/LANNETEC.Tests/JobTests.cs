/*
 * Drives the editor host through the project's fifteen user jobs, one xUnit fact each, and checks
 * both what is drawn and what is stored. Tests seed records through ClassManager, PropertyManager,
 * TemplateManager or Settings (or write a file), open a window with Host.RunMenu, Host.Play or
 * ShowWindow, then act with Host.Click, Type, Select, DoubleClick and Drag. Drawn controls are
 * read back as Lines() strings such as tree "  J02 Child" selected or popup [A*|B], where a
 * trailing * marks the chosen entry. Printed output, including confirmation dialogs, is captured
 * by wrapping an action in Printed. Stored results are checked through the managers, their DB
 * lists and the files under Assets/Unity++ Game.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LANNETEC.Engine;
using UnityStandIn;
using Xunit;
using static LANNETEC.Tests.Project;

namespace LANNETEC.Tests
{
    /// <summary>The 15 jobs of JOBS.md, each started the way its user starts it.</summary>
    public class JobTests : ProjectTest
    {
        /// <summary>
        /// xUnit creates a new instance for every fact, so CloseWindows runs ahead of each test;
        /// the exact-list assertions of Job13 and Job14 depend on no other window's controls being
        /// in Lines().
        /// </summary>
        public JobTests()
        {
            CloseWindows();
        }

        [Fact]
        public void Job01_SettingsTable_ListsEachSettingAndCloses()
        {
            Settings.Set("J01_key", "J01 value");

            Host.RunMenu("Unity++/Settings");

            List<string> lines = Lines();
            // The value's button must be on the line right after its key's button. If the key row
            // is missing, IndexOf gives -1 and lines[0] is compared, so the failure shows the
            // first drawn line.
            int row = lines.IndexOf("button \"J01_key\"");
            Assert.Equal("button \"J01 value\"", lines[row + 1]);
            // Click takes a caption here; Job06 passes a control number from Find instead.
            Host.Click("Close window");
            Assert.DoesNotContain(Host.WindowTitles(), t => t.EndsWith("Unity++ Settings"));
        }

        [Fact]
        public void Job02_ClassHierarchy_ShowsTreeAndDiagramBoxes()
        {
            // The last argument of Create is the abstract flag (Job09 offers only the false one as
            // a concrete type) and the fourth is the description. Abstract classes are expected
            // with a leading * in box titles and parent labels; concrete ones have none.
            ClassManager.Create("J02 Base", "J02Base", "", "", true);
            ClassManager.Create("J02 Child", "J02Child", "J02Base", "", false);

            Host.RunMenu("Unity++/Class Editor");

            List<string> lines = Lines();
            Assert.Equal("tree \"  J02 Child\"", lines[lines.IndexOf("tree \"J02 Base\"") + 1]);
            int box = lines.IndexOf("window \"*J02 Base\"");
            Assert.Equal(new[] { "label \"Parent:\"", "label \" None\"", "label \"Children:\"", "label \" 1 total\"", "button \"Edit\"", "button \"Attributes\"" },
                lines.Skip(box + 1).Take(6));
            int child = lines.IndexOf("window \"J02 Child\"");
            // Skip(child + 2) passes the title and the line after it (the Parent: label, by the
            // base box's layout) and lands on the parent's name.
            Assert.Equal(new[] { "label \" *J02 Base\"", "label \"Children:\"", "label \" None\"" }, lines.Skip(child + 2).Take(3));
        }

        [Fact]
        public void Job03_AddClass_StoresItAndSelectsItInTheTree()
        {
            ClassManager.Create("J03 Parent", "J03Parent", "", "", true);
            Host.RunMenu("Unity++/Class Editor");
            // Selecting J03 Parent first makes it the preselected parent of the new class, so the
            // popup must list it with the trailing * of the chosen entry.
            Host.Click(Find("tree", "J03 Parent"));
            Host.Click("Add class");
            Assert.Contains(Lines(), l => l.StartsWith("popup [<No Parent>|") && l.Contains("|J03 Parent*"));

            int count = ClassManager.DB.database.Count;
            // Create with empty fields must print an Invalid name dialog and add nothing, as the
            // unchanged database count confirms.
            string printed = Printed(() => Host.Click("Create"));
            Assert.Contains("dialog: Invalid name |", printed);
            Assert.Equal(count, ClassManager.DB.database.Count);

            // Text fields are addressed by their 1-based order in the dialog: name, machine name,
            // description. The Yes toggle between them sets isAbstract, as the record check shows.
            Host.Type("text:1", "J03 Hero");
            Host.Type("text:2", "J03Hero");
            Host.Click("Yes");
            Host.Type("text:3", "Brave");
            Host.Click("Create");

            ClassRecord rec = ClassManager.GetClassByMachineName("J03Hero");
            Assert.Equal(new object[] { "J03 Hero", "J03Parent", "Brave", true }, new object[] { rec.className, rec.machineParent, rec.description, rec.isAbstract });
            Assert.Equal("Class Editor", Focused());
            // The new row is indented one level under J03 Parent and selected, which requires the
            // editor to have expanded J03 Parent. The label adds [abstract] before the name, the
            // machine name and the description.
            Assert.Contains("tree \"  J03 Hero\" selected", Lines());
            Assert.Contains("label \"[abstract] J03 Hero (J03Hero): Brave\"", Lines());
        }

        [Fact]
        public void Job04_EditClass_FromTreeDoubleClick_SavesTheFilledInDialog()
        {
            ClassManager.Create("J04 Mage", "J04Mage", "", "Old text", false);
            // The new name sorts after this one, so the edited class's row moves.
            ClassManager.Create("J04 Nomad", "J04Nomad", "", "", false);
            Host.RunMenu("Unity++/Class Editor");

            Host.DoubleClick(Find("tree", "J04 Mage"));
            Assert.Equal("Edit Class", Focused());
            // The dialog opens filled from the record. The toggle is not counted among text
            // fields, so text:1 is the name and text:3 the description.
            Assert.Equal(new[] { "text \"J04 Mage\"", "text \"J04Mage\"", "toggle \"Yes\" off", "text \"Old text\"" },
                Lines().Where(l => l.StartsWith("text") || l.StartsWith("toggle")));
            Host.Type("text:1", "J04 Wizard");
            Host.Type("text:3", "New text");
            Host.Click("Yes");
            Host.Click("Save");

            // The machine name field is left alone, so the record is still found under J04Mage,
            // and its DB entry must also carry the new class name.
            ClassRecord rec = ClassManager.GetClassByMachineName("J04Mage");
            Assert.Equal(new object[] { "J04 Wizard", "New text", true }, new object[] { rec.className, rec.description, rec.isAbstract });
            Assert.Equal("J04 Wizard", ClassManager.DB.database.Single(r => r.machineName == "J04Mage").className);
            Assert.Contains("tree \"J04 Wizard\" selected", Lines());
        }

        [Fact]
        public void Job05_RemoveClass_MovesChildrenToItsParent()
        {
            ClassManager.Create("J05 Top", "J05Top", "", "", true);
            ClassManager.Create("J05 Mid", "J05Mid", "J05Top", "", true);
            ClassManager.Create("J05 Low", "J05Low", "J05Mid", "", false);
            Host.RunMenu("Unity++/Class Editor");
            Host.Click(Find("tree", "J05 Mid"));

            // Removal asks twice, and both prompts must appear in the printed text. Afterwards J05
            // Low's parent is J05 Top, the removed class's own parent.
            string printed = Printed(() => Host.Click("Remove class"));

            Assert.Contains("dialog: Remove class J05 Mid? |", printed);
            Assert.Contains("dialog: Are you sure? |", printed);
            Assert.False(ClassManager.ClassExists("J05Mid"));
            Assert.Equal("J05Top", ClassManager.GetClassByMachineName("J05Low").machineParent);
            List<string> lines = Lines();
            // J05 Top ends up selected, with J05 Low right below it at depth 1.
            Assert.Equal("tree \"  J05 Low\"", lines[lines.IndexOf("tree \"J05 Top\" selected") + 1]);
        }

        [Fact]
        public void Job06_ClassDiagram_SelectsDragsAndOpensAttributes()
        {
            ClassManager.Create("J06 Box", "J06Box", "", "Boxed", false);
            ClassRecord rec = ClassManager.GetClassByMachineName("J06Box");
            // The position is set on the record and saved before the editor opens, so the box is
            // first drawn at (300, 200).
            rec.diagramX = 300;
            rec.diagramY = 200;
            ClassManager.ForceSave("J06Box");
            Host.RunMenu("Unity++/Class Editor");

            Host.Click(Find("window", "J06 Box"));
            Assert.Contains("label \"J06 Box (J06Box): Boxed\"", Lines());
            Assert.Contains("tree \"J06 Box\" selected", Lines());

            Host.Drag(Find("window", "J06 Box"), 40, 30);
            // A drag of (40, 30) gives 300 + 40 = 340 and 200 + 30 = 230. The editor is expected
            // to update this same rec object and to write the new numbers into the asset file.
            Assert.Equal(new[] { 340, 230 }, new[] { rec.diagramX, rec.diagramY });
            string stored = File.ReadAllText("Assets/Unity++ Game/CACHE/Classes/J06Box.asset");
            Assert.Contains("\"diagramX\": 340", stored);
            Assert.Contains("\"diagramY\": 230", stored);

            // Find returns the box title's control number. Counting controls in drawing order by
            // the Job02 layout (Parent:, parent, Children:, count, Edit, Attributes), number + 6
            // is the Attributes button, which must switch the toolbar to Attributes.
            Host.Click((int.Parse(Find("window", "J06 Box")) + 6).ToString());
            Assert.Contains("toolbar [Class Creation|Attributes*|Methods]", Lines());
        }

        [Fact]
        public void Job07_ClassAttributes_AddsAndRemovesABooleanAttribute()
        {
            ClassManager.Create("J07 Elf", "J07Elf", "", "", false);
            Host.RunMenu("Unity++/Class Editor");
            Host.Click(Find("tree", "J07 Elf"));
            Host.Select("toolbar:1", "Attributes");

            Host.Click("Add attribute");
            // The Boolean type is picked before Create. Fields text:1 to text:4 are name, machine
            // name, description and category, and True sets the default value, as the record check
            // shows.
            Host.Select("popup:1", "Boolean");
            Host.Click("Create");
            Host.Type("text:1", "J07 Sharp");
            Host.Type("text:2", "j07_sharp");
            Host.Type("text:3", "Sees far");
            Host.Type("text:4", "Senses");
            Host.Click("True");
            Host.Click("Save");

            PropertyRecord rec = PropertyManager.GetPropertyByMachineName("J07Elf", "j07_sharp");
            Assert.Equal(BoolType, rec.PropertyType);
            PropertyBool p = Read(rec);
            Assert.Equal(new object[] { "J07 Sharp", "Sees far", "Senses", true }, new object[] { p.Name, p.Description, p.Category, p.DefaultValue });
            List<string> lines = Lines();
            Assert.Contains("label \"Senses\"", lines);
            // Under its category heading, the attribute's name button is followed by its type, a
            // summary and its description.
            Assert.Equal(new[] { "button \"Boolean\"", "button \"[Cnt: 1], [Exp: T/I]\"", "button \"Sees far\"" },
                lines.Skip(lines.IndexOf("button \"J07 Sharp\"") + 1).Take(3));

            // The row is selected first so that Remove attribute acts on it; the prompt names the
            // display name.
            Host.Click(Find("button", "J07 Sharp"));
            string printed = Printed(() => Host.Click("Remove attribute"));
            Assert.Contains("dialog: Remove property J07 Sharp? |", printed);
            Assert.False(PropertyManager.PropertyExists("J07Elf", "j07_sharp"));
            Assert.DoesNotContain("button \"J07 Sharp\"", Lines());
        }

        [Fact]
        public void Job08_ClassMethods_ListsTheMarkedMethodsOfTheCompiledClass()
        {
            // testovaci_trida names a class already compiled into the project's assembly, so the
            // Methods tab can list its methods. Each method line gives the return type, name and
            // parameter types, then the text after the dash.
            ClassManager.Create("J08 Trida", "testovaci_trida", "", "", true);
            ClassManager.Create("J08 Uncompiled", "J08Uncompiled", "", "", false);
            Host.RunMenu("Unity++/Class Editor");
            Host.Click(Find("tree", "J08 Trida"));

            Host.Select("toolbar:1", "Methods");

            Assert.Contains("button \"System.Int32 injure (System.Int32) - Zrani jednotku, jejiz zivoty klesnou.\"", Lines());
            // A class not compiled yet has no type to list methods of.
            Assert.DoesNotContain("error:", Printed(() => Host.Click(Find("tree", "J08 Uncompiled"))));
            Assert.DoesNotContain(Lines(), l => l.Contains("injure"));
        }

        [Fact]
        public void Job09_Templates_OfferConcreteTypesAddAndRemoveATemplate()
        {
            ClassManager.Create("J09 Orc", "J09Orc", "", "", false);
            ClassManager.Create("J09 Spirit", "J09Spirit", "", "", true);
            Host.RunMenu("Unity++/Template Editor");
            // Only one popup is drawn, and it offers the concrete J09 Orc but not the abstract J09
            // Spirit.
            string types = Lines().Single(l => l.StartsWith("popup"));
            Assert.Contains("|J09 Orc", types);
            Assert.DoesNotContain("J09 Spirit", types);

            Host.Select("popup:1", "J09 Orc");
            // The create button's caption follows the chosen class; the three fields are name,
            // machine name and category.
            Host.Click("New J09 Orc");
            Host.Type("text:1", "J09 Grunt");
            Host.Type("text:2", "J09Grunt");
            Host.Type("text:3", "J09 Camp");
            Host.Click("Create");

            TemplateRecord rec = TemplateManager.GetTemplateByMachineName("J09Grunt");
            Assert.Equal(new[] { "J09 Grunt", "J09 Camp", "J09Orc" }, new[] { rec.TemplateName, rec.Category, rec.MachineParent });
            Assert.Contains(TemplateManager.DB.database, r => r.machineName == "J09Grunt" && r.parentClass == "J09Orc");
            // Templates are grouped under their category, so J09 Camp must appear as a row and
            // disappear once its only template is removed.
            Assert.Contains("tree \"J09 Camp\"", Lines());

            string printed = Printed(() => Host.Click("Remove J09 Orc"));
            Assert.Contains("dialog: Remove template J09 Grunt? |", printed);
            Assert.False(TemplateManager.TemplateExists("J09Grunt"));
            Assert.DoesNotContain("tree \"J09 Camp\"", Lines());
        }

        [Fact]
        public void Job10_TemplateAttributeValues_PagesAndStoresTheValues()
        {
            ClassManager.Create("J10 Orc", "J10Orc", "", "", false);
            // This property gets two values, as the False, False summary expects. A property with
            // ExposeToTemplates false must not be listed for the template.
            PropertyManager.Create(Bool("J10 Flags", "j10_flags", false, 2), "J10Orc", BoolType);
            PropertyBool hidden = Bool("J10 Hidden", "j10_hidden");
            hidden.ExposeToTemplates = false;
            PropertyManager.Create(hidden, "J10Orc", BoolType);
            TemplateManager.Create("J10 Grunt", "J10Grunt", "J10Orc");
            Host.RunMenu("Unity++/Template Editor");
            Host.Select("popup:1", "J10 Orc");

            Host.Click(Find("tree", "J10 Grunt"));
            List<string> lines = Lines();
            Assert.Equal(new[] { "button \"Boolean\"", "button \"False, False\"" }, lines.Skip(lines.IndexOf("button \"J10 Flags\"") + 1).Take(2));
            Assert.DoesNotContain("button \"J10 Hidden\"", lines);

            // The values window is titled template - property. CheckBox flips the value on the
            // current page and >> moves to the next one, where the index reads 1 and the second
            // value is still off.
            Host.DoubleClick(Find("button", "J10 Flags"));
            Assert.Equal("J10 Grunt - J10 Flags", Focused());
            Host.Click("CheckBox");
            Host.Click(">>");
            Assert.Contains("int \"1\"", Lines());
            Assert.Contains("toggle \"CheckBox\" off", Lines());
            // Done stores the values in the template's own property record: value 0 true, value 1
            // false, shown again as True, False.
            Host.Click("Done");

            PropertyRecord stored = TemplateManager.GetTemplateByMachineName("J10Grunt").PropertyRecords.Single(r => r.PropertyMachineName == "j10_flags");
            PropertyBool values = Read(stored);
            Assert.True(values.Get(0));
            Assert.False(values.Get(1));
            Assert.Contains("button \"True, False\"", Lines());

            // Closing the values window without Done keeps what was stored.
            Host.DoubleClick(Find("button", "J10 Flags"));
            Host.Click("CheckBox");
            // The window is closed without Done, and one frame is run before the stored record is
            // read again.
            Host.Focused.Close();
            Host.Frame();
            Assert.True(Read(stored).Get(0));
            Assert.Contains("button \"True, False\"", Lines());
        }

        [Fact]
        public void Job11_Compile_WritesScriptsAndPrefabsAfterTheReload()
        {
            ClassManager.Create("J11 Orc", "J11Orc", "", "", false);
            TemplateManager.Create("J11 Grunt", "J11Grunt", "J11Orc");
            string printed;
            // The reloader is set only for this test and cleared in finally even if a click
            // throws, so other tests run without it.
            Host.ScriptReload = EditorHost.ScriptReloader.Reload;
            try
            {
                Host.RunMenu("Unity++/Compiler");
                printed = Printed(() => Host.Click("Compile"));
            }
            finally
            {
                Host.ScriptReload = null;
            }

            Assert.Contains("dialog: Compilation completed | Compilation is complete. -> OK", printed);
            // Expected on disk: the class script, the template script under its class folder, and
            // a prefab naming the template's type in the LANNETEC.Game namespace.
            Assert.Contains("public abstract partial class J11Orc : MonoBehaviour", File.ReadAllText("Assets/Unity++ Game/Classes/J11Orc.cs"));
            Assert.Contains("public partial class J11Grunt : J11Orc", File.ReadAllText("Assets/Unity++ Game/Templates/J11Orc/J11Grunt.cs"));
            Assert.Contains("\"LANNETEC.Game.J11Grunt\"", File.ReadAllText("Assets/Unity++ Game/Prefabs/J11Orc/J11Grunt.prefab"));
            Assert.NotEqual("", Compiler.DB.LastCompilation);
            // The compiler's log text must end its run with the same time that was stored as
            // LastCompilation.
            Assert.Contains(Lines(), l => l.StartsWith("text \"Compilation start at") && l.Contains("Compilation done at " + Compiler.DB.LastCompilation));
        }

        [Fact]
        public void Job12_SceneTools_AddsASceneObjectWithTheTemplatesComponent()
        {
            // The template is named after a component type the project's assembly already has,
            // as a compiled template's type would be.
            ClassManager.Create("J12 Orc", "J12Orc", "", "", false);
            TemplateManager.Create("J12 Knight", "testxx", "J12Orc");
            Host.RunMenu("Unity++/Scene Tools");
            Host.Select("popup:1", "J12 Orc");
            // The count is taken after the window opens, so only the click's GameObject adds to
            // it. Scene appends objects as they are created, so Last() is the new one, and it must
            // carry a testxx component.
            int before = Scene.Objects.Count;

            Host.Click("J12 Knight");

            Assert.Equal(before + 1, Scene.Objects.Count);
            Assert.Contains(Scene.ComponentsOf(Scene.Objects.Last()), c => c.GetType() == typeof(LANNETEC.Game.testxx));
        }

        [Fact]
        public void Job13_TriggerEditor_ListsTheBuildScenes()
        {
            Directory.CreateDirectory("ProjectSettings");
            // BuildSettings.ScenePaths trims each line, drops a leading "- " and keeps what
            // follows "path:". The enabled lines are therefore skipped, and
            // Assets/Scenes/Main.unity and Assets/Scenes/Cave.unity are read.
            File.WriteAllText("ProjectSettings/EditorBuildSettings.asset",
                "EditorBuildSettings:\n  m_Scenes:\n  - enabled: 1\n    path: Assets/Scenes/Main.unity\n  - enabled: 1\n    path: Assets/Scenes/Cave.unity\n");

            Host.RunMenu("Unity++/Trigger Editor");

            // The whole window must be exactly these four controls. The scenes show as Main and
            // Cave, and <Select Scene> is chosen.
            Assert.Equal(new[] { "button \"Add trigger\"", "button \"Edit trigger\"", "button \"Remove trigger\"", "popup [<Select Scene>*|Main|Cave]" }, Lines());
        }

        [Fact]
        public void Job14_GameGui_ShowsGoldAndUpgrade()
        {
            Host.Play("Quick");

            Assert.Equal("Game", Focused());
            // The focused game window must draw exactly these two controls.
            Assert.Equal(new[] { "label \"Gold: 10\"", "button \"Upgrade (20)\"" }, Lines());
        }

        [Fact]
        public void Job15_OguiDemo_ShowsAndStoresTheTestSetting()
        {
            TestWindow.ShowWindow();
            // One frame is run so the window draws before its lines are read.
            Host.Frame();
            List<string> lines = Lines();
            Assert.Contains("button \"Dej test\"", lines);
            Assert.Contains("label \"Testing, testing\"", lines);
            Assert.Contains("button \"333\"", lines);

            Host.Click("Dej test");
            // Before ++ has stored a value, Dej test is expected to show neexistuje.
            Assert.Contains("label \"neexistuje\"", Lines());
            Host.Click("++");
            string stored = Settings.Get("Test");
            // ++ must store Test as a number from 0 to 99, which Dej test then shows.
            Assert.InRange(int.Parse(stored), 0, 99);
            Host.Click("Dej test");
            Assert.Contains("label \"" + stored + "\"", Lines());
            Host.Type("text:1", "J15 mirror");
            // Text typed into the window's field is expected as a label on the next read.
            Assert.Contains("label \"J15 mirror\"", Lines());
        }
    }
}
