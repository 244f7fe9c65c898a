/*
 * Tests the OGUI controls in two ways. Most tests build a control directly, change its properties
 * and check the values it keeps, such as clamped numbers, anchor flags and child positions after a
 * resize. The others open the Class Editor through the host's menu and drive it with clicks and
 * typing, then read the focused window and the printed lines. These check how dialogs and
 * double-clicks behave for a user.
 */
using System.Collections.Generic;
using System.Linq;
using LANNETEC.Engine;
using LANNETEC.OGUI;
using UnityStandIn;
using Xunit;
using static LANNETEC.Tests.Project;

namespace LANNETEC.Tests
{
    /// <summary>The OGUI rules the windows rely on.</summary>
    public class OguiTests : ProjectTest
    {
        [Fact]
        public void ComboBox_KeysMapPastTheEmptyEntry()
        {
            // With an empty label the empty entry sits at index -1 with key "", and added items
            // count from 0.
            ComboBox box = new ComboBox("<None>");
            box.Add("k_a", "Alpha");
            box.Add("k_b", "Beta");
            int changes = 0;
            box.OnChange += sender => changes++;
            Assert.Equal(new object[] { -1, "", "" }, new object[] { box.SelectedIndex, box.SelectedKey, box.SelectedText });

            box.SelectedKey = "k_b";
            Assert.Equal(new object[] { 1, "k_b", "Beta" }, new object[] { box.SelectedIndex, box.SelectedKey, box.SelectedText });
            // An unknown key is ignored and raises no change event, so changes ends at 2: one for
            // k_b and one for __NONE__.
            box.SelectedKey = "k_missing";
            Assert.Equal("k_b", box.SelectedKey);
            // __NONE__ is the key that selects the empty entry.
            box.SelectedKey = "__NONE__";
            Assert.Equal(new object[] { -1, "" }, new object[] { box.SelectedIndex, box.SelectedKey });
            Assert.Equal(2, changes);

            box.SelectedKey = "k_a";
            box.Clear();
            // The third argument selects the new item, so after Clear it becomes index 0.
            box.Add("k_c", "Gamma", true);
            Assert.Equal(new object[] { 0, "k_c", "Gamma" }, new object[] { box.SelectedIndex, box.SelectedKey, box.SelectedText });
        }

        [Fact]
        public void ComboBox_EmptyLabel_KeepsTheSelectedItem()
        {
            // Items given as an array get the keys KEY_<index>, so KEY_1 is B.
            Assert.Equal("KEY_1", new ComboBox("<None>", new[] { "A", "B", "C" }, "KEY_1").SelectedKey);

            ComboBox box = new ComboBox(new[] { "A", "B" }, "KEY_0");
            int changes = 0;
            box.OnChange += sender => changes++;
            box.EmptyLabel = "<None>";
            Assert.Equal("KEY_0", box.SelectedKey);
            box.EmptyLabel = "";
            // Adding and removing the empty label keeps the selection and raises no change event.
            Assert.Equal(new object[] { "KEY_0", 0 }, new object[] { box.SelectedKey, changes });

            box.EmptyLabel = "<None>";
            box.SelectedKey = "KEY_1";
            // Removing the selected item moves the selection to the first item, A, not to the
            // empty entry.
            box.Remove("KEY_1");
            Assert.Equal("A", box.SelectedText);
        }

        [Fact]
        public void NumBox_ClampsIntoItsRange()
        {
            NumBox box = new NumBox(500, 10, 100);
            // The starting value 500 is clamped to the maximum of 100.
            Assert.Equal(100, box.Value);

            box.Value = -5;
            Assert.Equal(10, box.Value);
            box.MinValue = 20;
            Assert.Equal(20, box.Value);
            // A maximum below the current minimum of 20 pulls the minimum and the value down to 5
            // as well.
            box.MaxValue = 5;
            Assert.Equal(new[] { 5, 5, 5 }, new[] { box.MinValue, box.MaxValue, box.Value });
        }

        [Fact]
        public void TextBox_MaskMismatch_ShowsDialogAndKeepsTheOldValue()
        {
            CloseWindows();
            Host.RunMenu("Unity++/Class Editor");
            Host.Click("Add class");
            Host.Type("text:2", "Tb_ok1");

            // 9tb fails the box's mask, so a dialog is printed and the box keeps Tb_ok1 while the
            // Create Class window keeps focus.
            string printed = Printed(() => Host.Type("text:2", "9tb"));

            Assert.Contains("dialog: Invalid input | That is not a valid input.", printed);
            Assert.Equal("Create Class", Focused());
            Assert.Equal("text \"Tb_ok1\"", Lines().Where(l => l.StartsWith("text")).ElementAt(1));
            Host.Click("Cancel");
        }

        [Fact]
        public void TextBox_MaxLength_CutsTheValue()
        {
            TextBox box = new TextBox("", 4);

            box.Value = "abcdefgh";
            Assert.Equal("abcd", box.Value);
            // Lowering MaxLength also cuts the value already held.
            box.MaxLength = 2;
            Assert.Equal("ab", box.Value);
        }

        [Fact]
        public void Anchor_ClearingBothSidesOfAnAxis_FallsBackToLeftOrTop()
        {
            Anchor anchor = new Anchor();

            anchor.Left = false;
            anchor.Top = false;
            // Clearing the only set side of an axis turns it back on, so the default Left and Top
            // stay true.
            Assert.Equal(new[] { true, true }, new[] { anchor.Left, anchor.Top });
            anchor.Right = true;
            anchor.Left = false;
            anchor.Bottom = true;
            anchor.Top = false;
            Assert.Equal(new[] { false, true, false, true }, new[] { anchor.Left, anchor.Right, anchor.Top, anchor.Bottom });
            // With Left already cleared, clearing Right sets Left again.
            anchor.Right = false;
            Assert.True(anchor.Left);
        }

        [Fact]
        public void Control_Resize_MovesOrStretchesChildrenByTheirAnchors()
        {
            Panel parent = new Panel();
            parent.Size = new Size(200, 100);
            Panel right = Child(parent, new Anchor(true, true, false, false));
            Panel stretched = Child(parent, new Anchor(true, true, true, true));
            Panel free = Child(parent, new Anchor(false, false, false, false));
            Panel docked = Child(parent, new Anchor(true, true, false, false));
            docked.Dock = DockStyle.Fill;

            // The parent grows by 60 by 40 from 200 by 100. The child anchored right moves 10 to
            // 70 and the fully anchored one stretches 20 to 80 and 20 to 60. The unanchored one
            // moves half the growth, to 40 and 30, and keeps its size. The docked one keeps
            // position 10 and width 20.
            parent.Size = new Size(260, 140);

            Assert.Equal(new[] { 70f, 10f }, new[] { right.Position.X, right.Position.Y });
            Assert.Equal(new[] { 80f, 60f, 10f, 10f }, new[] { stretched.Size.Width, stretched.Size.Height, stretched.Position.X, stretched.Position.Y });
            Assert.Equal(new[] { 40f, 30f, 20f }, new[] { free.Position.X, free.Position.Y, free.Size.Width });
            Assert.Equal(new[] { 10f, 20f }, new[] { docked.Position.X, docked.Size.Width });
            // Changing Width on the parent's own Size object also triggers the resize: 260 to 300
            // moves right from 70 to 110.
            parent.Size.Width = 300;
            Assert.Equal(110f, right.Position.X);

            Size replaced = parent.Size;
            parent.Size = new Size(320, 140);
            replaced.Width = 400;
            // After a new Size is assigned, the old object no longer drives the parent, so only
            // the change to 320 counts: 130.
            Assert.Equal(130f, right.Position.X);

            Panel grandchild = Child(right, new Anchor(true, true, false, false));
            parent.PreparingSize = true;
            right.Size = new Size(60, 20);
            // With the parent preparing its size, resizing right from 20 to 60 leaves the
            // grandchild at 10 instead of moving it 40 to the right.
            Assert.Equal(10f, grandchild.Position.X);
        }

        /// <summary>
        /// Builds a 20 by 20 child at (10, 10), matching the offsets the resize test computes from.
        /// </summary>
        private static Panel Child(Panel parent, Anchor anchor)
        {
            Panel child = new Panel();
            child.Parent = parent;
            child.Position = new Position(10, 10);
            child.Size = new Size(20, 20);
            child.Anchor = anchor;
            return child;
        }

        [Fact]
        public void Panel_Disabled_RestoresTheGuiStateItFound()
        {
            EnabledProbe probe = new EnabledProbe();
            probe.Enabled = false;
            new Panel(probe);
            Panel empty = new Panel();
            empty.Enabled = false;
            empty.Size = new Size(0, 0);
            Region area = new Region(0, 0, 200, 200);

            probe.Draw(ref area);
            empty.Draw(ref area);

            // The probe's content is drawn after its disabled child, yet still sees GUI disabled.
            // GUI.enabled is back to true afterwards, even after a disabled panel of size zero.
            Assert.False(probe.SeenEnabled);
            Assert.True(UnityEngine.GUI.enabled);
        }

        /// <summary>Notes GUI.enabled when its own content is drawn, which comes after its children.</summary>
        private class EnabledProbe : Panel
        {
            /// <summary>
            /// Set each time the panel's own content is drawn.
            /// </summary>
            public bool SeenEnabled;

            public EnabledProbe()
            {
                InheritedContent = () => SeenEnabled = UnityEngine.GUI.enabled;
            }
        }

        [Fact]
        public void TreeView_AddItemUnderAParent_TakesARootItemOutOfTheRoots()
        {
            TreeView tree = new TreeView();
            TreeView.TreeViewItem a = new TreeView.TreeViewItem("tv_a", "A");
            TreeView.TreeViewItem b = new TreeView.TreeViewItem("tv_b", "B");
            tree.AddItem(a);
            tree.AddItem(b);

            // Adding b under a takes it out of the root list.
            tree.AddItem(b, a);
            tree.Refresh();
            // After Refresh, internal id 1 refers to b.
            tree.SelectByInternalId(1);

            Assert.Same(b, tree.SelectedItem);
        }

        [Fact]
        public void SplitContainer_SizesFollowPercentageAbsoluteAndLock()
        {
            SplitContainer split = new SplitContainer(SplitContainer.ModeType.Horizontal, 25f, SplitContainer.SizeType.Percentage, SplitContainer.PanelWho.First);
            Panel first = split.GetPanel(SplitContainer.PanelWho.First);
            Panel second = split.GetPanel(SplitContainer.PanelWho.Second);

            split.Size = new Size(405, 50);
            // Width 405 less a 5-wide splitter leaves 400, and 25 percent gives 100 to the first
            // panel. The second starts at 105 with width 300 and takes the full height of 50.
            Assert.Equal(new[] { 100f, 105f, 300f, 50f }, new[] { first.Size.Width, second.Position.X, second.Size.Width, second.Size.Height });

            split.SetSize(150, SplitContainer.SizeType.Absolute, SplitContainer.PanelWho.Second);
            // An absolute 150 for the second panel leaves 405 - 5 - 150 = 250 for the first.
            Assert.Equal(new[] { 250f, 255f, 150f }, new[] { first.Size.Width, second.Position.X, second.Size.Width });

            split.ResizeReaction = SplitContainer.ResizeReactionType.LockFirst;
            split.Size = new Size(505, 50);
            // With LockFirst, growing to 505 keeps the first at 250 and gives the second 505 - 5 -
            // 250 = 250.
            Assert.Equal(new[] { 250f, 250f }, new[] { first.Size.Width, second.Size.Width });
        }

        [Fact]
        public void Table_Rows_PadTitleSelectAndClear()
        {
            Table table = new Table(new[] { "A", "B", "C" });
            List<int> selected = new List<int>();
            table.OnRowSelected += (sender, row) => selected.Add(row);

            table.AddRow(new[] { "1" });
            table.GetLastRow().SetValue(2, "3");
            table.AddTitle("Group");
            // A row given fewer cells is padded with empty strings up to the three columns, and
            // SetValue fills the third.
            Assert.Equal(new[] { "1", "", "3" }, table.Rows[0].Cells);
            Assert.Equal(new object[] { true, 28f, false }, new object[] { table.Rows[1].IsTitle, table.Rows[1].Height, table.Rows[0].IsTitle });

            // Row 5 does not exist, so it is ignored without an event, and only row 1 reaches the
            // handler.
            table.SelectRow(5);
            table.SelectRow(1);
            Assert.Equal(new[] { 1 }, selected);
            table.Clear();
            Assert.Equal(new object[] { -1, 0 }, new object[] { table.SelectedRow, table.Rows.Count });
        }

        [Fact]
        public void Table_DoubleClick_OnlyForTwoClicksOnTheSameRow()
        {
            CloseWindows();
            ClassManager.Create("TB Dbl", "TbDbl", "", "", false);
            PropertyManager.Create(Bool("TB First", "tb_first"), "TbDbl", BoolType);
            PropertyManager.Create(Bool("TB Second", "tb_second"), "TbDbl", BoolType);
            Host.RunMenu("Unity++/Class Editor");
            Host.Click(Find("tree", "TB Dbl"));
            Host.Select("toolbar:1", "Attributes");

            Host.Click(Find("button", "TB First"));
            // Single clicks on two different rows open nothing, so the Class Editor keeps focus.
            Host.Click(Find("button", "TB Second"));
            Assert.Equal("Class Editor", Focused());

            // A double-click on one row opens the attribute's editor, filled with its machine
            // name.
            Host.DoubleClick(Find("button", "TB First"));
            Assert.Equal("Edit Attribute", Focused());
            Assert.Contains("text \"tb_first\"", Lines());
        }
    }
}
