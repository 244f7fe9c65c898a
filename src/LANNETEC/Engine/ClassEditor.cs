/*
 * Shows the classes stored by ClassManager in two views: a parent/child tree and a canvas of
 * draggable diagram entities. Tabs switch to a table of the selected class's attributes from
 * PropertyManager, or to a table of its tagged methods found by reflection. PrepareGUI builds the
 * controls and calls ReconstructFromData, which rebuilds the tree and the diagram from the
 * database. Selections from the tree or the diagram all go through SelectClass, which updates the
 * label, the highlight and the open table. Dialogs are opened as ModalChild and their results come
 * back through ClassEditor_OnModalReturn, which uses the lastAtt* fields stored when the dialog
 * was opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEngine;
using LANNETEC.OGUI;

namespace LANNETEC.Engine
{
    /// <summary>
    /// Editor window built on the OGUI Window base. The control tree is built in PrepareGUI, and
    /// results from child dialogs come back through the inherited OnModalReturn event.
    /// </summary>
    public class ClassEditor : LANNETEC.OGUI.Window
    {
        /// <summary>
        /// One entity per class placed in the tree. ReconstructFromData replaces the list, and
        /// SelectClass finds entries by MachineName.
        /// </summary>
        private List<LANNETEC.OGUI.DiagramEntity> entityDiagrams = new List<LANNETEC.OGUI.DiagramEntity>();
        /// <summary>
        /// Entity currently drawn as selected, so the next selection can clear it. It is reset to
        /// null on every rebuild because the old entities are discarded.
        /// </summary>
        private LANNETEC.OGUI.DiagramEntity lastSelectedDiagram = null;
        private LANNETEC.OGUI.TreeView hierarchyTreeView = null;
        private LANNETEC.OGUI.Table attributeTable = null;
        private LANNETEC.OGUI.Table methodTable = null;
        private LANNETEC.OGUI.Label infoLabel = null;
        private LANNETEC.OGUI.TabButtons tabButtons = null;
        private LANNETEC.OGUI.Panel diagramCanvas = null;
        private LANNETEC.OGUI.Panel attributeCanvas = null;
        private LANNETEC.OGUI.Panel methodCanvas = null;
        private LANNETEC.OGUI.Panel toolsClasses = null;
        private LANNETEC.OGUI.Panel toolsAttributes = null;
        /// <summary>
        /// Internal tree id of the item that was selected when "Add class" was pressed, or -1.
        /// After a successful create, that item is expanded so the new child shows.
        /// </summary>
        private int lastSelectedBackupId = -1;
        private ClassEditorEdit classEditorEdit = null;
        private PropertyTypeWindow propTypeWindow = null;

        // Shows the editor
        [MenuItem("Unity++/Class Editor")]
        public static void ShowWindow()
        {
            // The utility flag is stored as text, with a default of true.ToString(), and is parsed
            // back into the second argument of GetWindow.
            EditorWindow.GetWindow(typeof(ClassEditor), bool.Parse(Settings.GetOrSet("LANNETEC_windows_as_utility", true.ToString())), "Class Editor");
        }

        // GUI preparation
        protected override void PrepareGUI()
        {
            // Prepare subpanels
            Panel c3 = new Panel();
            // A 25 px top bar that holds the tab buttons and the two tool panels docked to its
            // right.
            c3.Dock = DockStyle.Top;
            c3.Size.Height = 25;
            c3.BorderColor = ColorSchemes.BorderColorDarker;

            Panel c4 = new Panel();
            // A 25 px bottom bar that holds infoLabel.
            c4.Dock = DockStyle.Bottom;
            c4.Size.Height = 25;
            c4.BorderColor = ColorSchemes.BorderColorDarker;

            // The Label that shows what happened
            infoLabel = new LANNETEC.OGUI.Label();
            infoLabel.Parent = c4;
            // The 8 px X offset plus 16 px less width leaves an equal 8 px margin on each side.
            // The four-way anchor keeps it stretched when the bar resizes.
            infoLabel.Size.Width = c4.Size.Width - 16;
            infoLabel.Anchor = new Anchor(true, true, true, true);
            infoLabel.Position = new Position(8, 5);

            // We separate the hierarchy Tree View from the diagram...
            SplitContainer c2 = new SplitContainer(SplitContainer.ModeType.Horizontal, 25f, SplitContainer.SizeType.Percentage, SplitContainer.PanelWho.First);
            // The first panel is 25 percent of the width and holds the tree. The second panel
            // holds the diagram, attribute and method canvases stacked together.
            c2.Dock = DockStyle.Fill;

            // Diagram stuff
            diagramCanvas = new LANNETEC.OGUI.Panel();
            // All three canvases fill the same panel, and only one is visible at a time.
            // Tab_OnSelectionChange switches them, and only this one starts visible.
            diagramCanvas.Parent = c2.GetPanel(SplitContainer.PanelWho.Second);
            diagramCanvas.Dock = DockStyle.Fill;
            diagramCanvas.BackgroundColor = ColorSchemes.BackgroundColorDarker;
            // Only the diagram scrolls, because entities can be dragged beyond the visible area.
            // The table canvases clip instead.
            diagramCanvas.SizeMode = Panel.SizeModeType.ScrollBars;
            diagramCanvas.IsEntityDiagramCanvas = true;

            // Attribute stuff
            attributeCanvas = new LANNETEC.OGUI.Panel();
            attributeCanvas.Parent = c2.GetPanel(SplitContainer.PanelWho.Second);
            attributeCanvas.Dock = DockStyle.Fill;
            attributeCanvas.Size = c2.GetPanel(SplitContainer.PanelWho.Second).Size;
            attributeCanvas.BackgroundColor = ColorSchemes.BackgroundColorDarker;
            attributeCanvas.SizeMode = Panel.SizeModeType.Clip;
            attributeCanvas.Visible = false;

            // Method stuff
            methodCanvas = new LANNETEC.OGUI.Panel();
            methodCanvas.Parent = c2.GetPanel(SplitContainer.PanelWho.Second);
            methodCanvas.Dock = DockStyle.Fill;
            methodCanvas.Size = c2.GetPanel(SplitContainer.PanelWho.Second).Size;
            methodCanvas.BackgroundColor = ColorSchemes.BackgroundColorDarker;
            methodCanvas.SizeMode = Panel.SizeModeType.Clip;
            methodCanvas.Visible = false;

            // Tree View stuff
            Panel c1 = new Panel();
            c1.Parent = c2.GetPanel(SplitContainer.PanelWho.First);
            c1.Dock = DockStyle.Fill;

            hierarchyTreeView = new LANNETEC.OGUI.TreeView();
            hierarchyTreeView.Parent = c1;
            hierarchyTreeView.Dock = DockStyle.Fill;
            // This must come after both hierarchyTreeView and diagramCanvas exist: it clears the
            // tree and attaches new diagram entities to the canvas.
            ReconstructFromData();
            hierarchyTreeView.Refresh();
            hierarchyTreeView.OnSelectionChange += Tview_OnSelectionChange;
            hierarchyTreeView.OnDoubleClick += HierarchyTreeView_OnDoubleClick;
            hierarchyTreeView.ExpandAll();

            // Button tab
            tabButtons = new TabButtons(new string[] { "Class Creation", "Attributes", "Methods" }, 0);
            tabButtons.Parent = c3;
            tabButtons.OnSelectionChange += Tab_OnSelectionChange;
            tabButtons.Size = new Size(300, c3.Size.Height);
            tabButtons.BorderColor = ColorSchemes.BorderColor;

            // Class manipulation buttons...
            Button bAdd = new Button("Add class");
            bAdd.Anchor = new Anchor(true, true, false, false);
            bAdd.Position = new Position(3, 3);
            bAdd.OnClick += BAdd_OnClick;

            Button bEdit = new Button("Edit class");
            bEdit.Anchor = new Anchor(true, true, false, false);
            // Each button sits 3 px right of the one before. The container below is the sum of the
            // widths plus 12: a 3 px left margin, two 3 px gaps, and a 3 px right margin.
            bEdit.Position = new Position(bAdd.Position.X + bAdd.Size.Width + 3, 3);
            bEdit.OnClick += BEdit_OnClick;

            Button bRemove = new Button("Remove class");
            bRemove.Anchor = new Anchor(true, true, false, false);
            bRemove.Position = new Position(bEdit.Position.X + bEdit.Size.Width + 3, 3);
            bRemove.OnClick += BRemove_OnClick;

            // Both tool panels dock right inside the top bar. Tab_OnSelectionChange shows at most
            // one of them at a time.
            toolsClasses = new Panel(c3);
            toolsClasses.Size = new Size(bAdd.Size.Width + bRemove.Size.Width + bEdit.Size.Width + 12, c3.Size.Height);
            toolsClasses.Dock = DockStyle.Right;
            bAdd.Parent = toolsClasses;
            bEdit.Parent = toolsClasses;
            bRemove.Parent = toolsClasses;

            // Table for the attributes
            attributeTable = new Table(new string[] { "Attribute", "Type", "Configuration", "Description" });
            attributeTable.Parent = attributeCanvas;
            // Only the first three columns get explicit widths.
            attributeTable.Columns[0].Width = 200;
            attributeTable.Columns[1].Width = 100;
            attributeTable.Columns[2].Width = 200;
            attributeTable.Size.Width = attributeCanvas.Size.Width;
            attributeTable.Anchor = new Anchor(true, true, true, true);
            attributeTable.BackgroundColor = ColorSchemes.BackgroundColor;
            // A double-click opens the same edit dialog as the "Edit attribute" button.
            attributeTable.OnDoubleClick += AttributeTable_OnDoubleClick;

            methodTable = new Table(new string[] { "Method Record" });
            methodTable.Parent = methodCanvas;
            methodTable.Size.Width = methodCanvas.Size.Width;
            methodTable.Anchor = new Anchor(true, true, true, true);
            methodTable.BackgroundColor = ColorSchemes.BackgroundColor;

            // Attribute manipulation buttons
            Button aadd = new Button("Add attribute");
            aadd.Anchor = new Anchor(true, true, false, false);
            aadd.Position = new Position(3, 3);
            aadd.OnClick += AAdd_OnClick;

            Button aedit = new Button("Edit attribute");
            aedit.Anchor = new Anchor(true, true, false, false);
            aedit.Position = new Position(aadd.Position.X + aadd.Size.Width + 3, 3);
            aedit.OnClick += AEdit_OnClick;

            Button aremove = new Button("Remove attribute");
            aremove.Anchor = new Anchor(true, true, false, false);
            aremove.Position = new Position(aedit.Position.X + aedit.Size.Width + 3, 3);
            aremove.OnClick += ARemove_OnClick;

            toolsAttributes = new Panel(c3);
            toolsAttributes.Size = new Size(aadd.Size.Width + aremove.Size.Width + aedit.Size.Width + 12, c3.Size.Height);
            toolsAttributes.Dock = DockStyle.Right;
            // Starts hidden to match the initial tab 0, where the class tools are shown instead.
            toolsAttributes.Visible = false;
            aadd.Parent = toolsAttributes;
            aedit.Parent = toolsAttributes;
            aremove.Parent = toolsAttributes;

            // Handle modal events
            OnModalReturn += ClassEditor_OnModalReturn;
        }

        // For removing the selected attribute
        private void ARemove_OnClick(object sender)
        {
            // Returns when no row is selected, or when the selected index is past the row count
            // after a reload. The row's Tag holds the attribute MachineName set in LoadAttributes.
            if (attributeTable.SelectedRow == -1 || attributeTable.SelectedRow >= attributeTable.Rows.Count) return;
            TreeView.TreeViewItem t = hierarchyTreeView.SelectedItem;
            string attribMachineName = attributeTable.Rows[attributeTable.SelectedRow].Tag;
            if (t != null)
            {
                // The table is reloaded only when PropertyManager reports the removal succeeded.
                if (PropertyManager.Remove(t.MachineName, attribMachineName))
                {
                    LoadAttributes(t.MachineName);
                }
            }
        }

        // For editing the selected attribute
        private void AEdit_OnClick(object sender)
        {
            // The button and a table double-click (below) both open the dialog for the selected
            // row.
            EditAttributeDialog();
        }

        // Edit attribute on double click
        private void AttributeTable_OnDoubleClick(object sender, int row)
        {
            EditAttributeDialog();
        }

        // For adding an attribute
        private void AAdd_OnClick(object sender)
        {
            AddAttributeDialog();
        }

        // Selects a tab
        private void SelectTab(int id)
        {
            tabButtons.Select(id);
        }

        // Loads methods from a class
        private void LoadMethods(string machine)
        {
            // The table is cleared first, so an unknown class or an unresolved type leaves it
            // empty instead of showing the previous class's methods.
            methodTable.Clear();
            ClassRecord cl = ClassManager.GetClassByMachineName(machine);
            if (cl == null) return;

            // The runtime type is looked up as the configured output namespace plus the machine
            // name. For example, with the default setting, class "Hero" resolves to
            // "LANNETEC.Game.Hero". Type.GetType returns null when the generated type isn't in a loaded
            // assembly it searches, and then no methods are listed.
            string typ = Settings.GetOrSet("LANNETEC_Output_Namespace", "LANNETEC.Game") + "." + machine;
            Type t = Type.GetType(typ);
            if (t == null) return;
            // GetMethods() without flags returns public methods, inherited ones included. Only
            // those tagged with Engine.MethodInfo are kept. That attribute is distinct from
            // System.Reflection.MethodInfo, so both are written fully qualified.
            System.Reflection.MethodInfo[] possible = (from w in t.GetMethods() where w.GetCustomAttributes(typeof(Engine.MethodInfo), false).Length > 0 select w).ToArray();

            foreach(System.Reflection.MethodInfo mi in possible)
            {
                string parameters = "";
                foreach (ParameterInfo pi in mi.GetParameters())
                {
                    // The comma goes before every parameter except the first, giving for example
                    // "System.Int32, System.String".
                    if (parameters != "") parameters += ", ";
                    // Appending the Type uses its ToString, which yields the full type name such
                    // as System.Single.
                    parameters += pi.ParameterType;
                }
                Engine.MethodInfo description = (Engine.MethodInfo)Attribute.GetCustomAttribute(mi, typeof(Engine.MethodInfo));
                if (description == null) continue;
                // Each row is one string, for example "System.Void Jump (System.Single) - makes
                // the hero jump".
                methodTable.AddRow(new List<string>()
                {
                    mi.ReturnType + " " + mi.Name + " (" + parameters + ") - " + description.Description
                });
            }
        }

        // Handles the selection of a tab
        private void Tab_OnSelectionChange(object sender, int id, string text)
        {
            // Each id sets the three canvas visibilities on its own. An id outside 0 to 2 leaves
            // them unchanged.
            if (id == 0)
            {
                diagramCanvas.Visible = true;
                attributeCanvas.Visible = false;
                methodCanvas.Visible = false;
            }

            if (id == 1)
            {
                diagramCanvas.Visible = false;
                methodCanvas.Visible = false;
                attributeCanvas.Visible = true;
                // The table is reloaded on every switch, so it reflects the current selection and
                // any edits.
                if (hierarchyTreeView.SelectedItem != null)
                {
                    LoadAttributes(hierarchyTreeView.SelectedItem.MachineName);
                }
                attributeTable.Redraw();
            }

            if (id == 2) {
                diagramCanvas.Visible = false;
                attributeCanvas.Visible = false;
                methodCanvas.Visible = true;
                if (hierarchyTreeView.SelectedItem != null)
                {
                    LoadMethods(hierarchyTreeView.SelectedItem.MachineName);
                }
                methodTable.Redraw();
            }

            // The tool panels follow their canvases. On the methods tab, neither toolset is
            // visible.
            toolsClasses.Visible = diagramCanvas.Visible;
            toolsAttributes.Visible = attributeCanvas.Visible;
        }

        // Double click on the Tree View
        private void HierarchyTreeView_OnDoubleClick(object sender, string machineName, string displayName, int internalId)
        {
            // Uses the tree's current SelectedItem; the handler ignores its arguments.
            EditClassDialog();
        }

        // Modal stuff
        private void ClassEditor_OnModalReturn(LANNETEC.OGUI.DialogResult result, System.Type windType, object wind)
        {
            // Class dialogs are handled only on OK. In Edit mode the edited class is reselected by
            // its machine name, as its row may have moved. In Create mode the old selection is
            // expanded and the newly created class is selected by name.
            if (result == DialogResult.OK && windType == typeof(ClassEditorEdit))
            {
                // Update data on screen
                ClassEditorEdit cee = (ClassEditorEdit)wind;
                // The whole tree and diagram are rebuilt, because a create or edit can change
                // names, parents and abstract markers.
                ReconstructFromData();
                hierarchyTreeView.Refresh();
                if (cee.Mode == ClassEditorEdit.EditorEditMode.Edit)
                {
                    hierarchyTreeView.SelectByMychineName(ClassManager.LastManipulatedClassName);
                } else
                {
                    if (lastSelectedBackupId != -1)
                    {
                        hierarchyTreeView.SetExpanded(lastSelectedBackupId, true);
                    }
                    hierarchyTreeView.SelectByMychineName(ClassManager.LastManipulatedClassName);
                }
            }

            // Attribute settings
            if (windType == typeof(PropertyWindowInstanceSettings))
            {
                // Handled for any result, not just OK. The finalize methods destroy the temporary
                // record on cancel. lastAttAddmode, set when the settings window was opened,
                // decides between add and edit.
                if (lastAttAddmode)
                {
                    AddAttributeDialogFinalize(result);
                } else
                {
                    EditAttributeDialogFinalize(result);
                }
            }

            // Attribute creation
            if (result == DialogResult.OK && windType == typeof(PropertyTypeWindow))
            {
                // Only OK continues the add flow to the settings window. Cancelling the type
                // chooser ends it with nothing created.
                Type t = (wind as PropertyTypeWindow).GetSelectedType();
                AddAttributeDialogAfter(t);
            }
        }

        // Remove class button functions
        private void BRemove_OnClick(object sender)
        {
            TreeView.TreeViewItem t = hierarchyTreeView.SelectedItem;
            int backupId = -1;
            // The parent's internal id is saved before removal, since the removed item's data is
            // gone after the rebuild. Removing a root class leaves -1, and then nothing is
            // reselected.
            if (t != null && t.Parent != null) backupId = t.Parent.internalTreeId;
            if (t != null)
            {
                if (Engine.ClassManager.Remove(t.MachineName))
                {
                    ReconstructFromData();
                    hierarchyTreeView.Refresh();
                    if (backupId != -1)
                    {
                        hierarchyTreeView.SelectByInternalId(backupId);
                    }
                }
            }
        }

        // Select the appropiate class
        bool selectingClass = false;
        private void SelectClass(string machineName)
        {
            if (selectingClass) return;
            selectingClass = true;
            // An empty name clears the label only; the diagram highlight and tables stay as they
            // are. The flag is reset before returning so later selections aren't blocked.
            if (machineName == "")
            {
                selectingClass = false;
                infoLabel.Text = "";
                return;
            }

            ClassRecord d = ClassManager.GetClassByMachineName(machineName);
            if (d != null)
            {
                string ab = "";
                if (d.isAbstract) ab = "[abstract] ";
                // Label format example: "[abstract] Entity (entity): base of all actors".
                infoLabel.Text = ab + d.className + " (" + d.machineName + "): " + d.description;
            }

            hierarchyTreeView.SelectByMychineName(machineName);
            if (lastSelectedDiagram != null)
            {
                lastSelectedDiagram.Selected = false;
            }
            // The entity is matched by MachineName. The previously highlighted one was cleared
            // just above, so only one is drawn selected.
            DiagramEntity de = entityDiagrams.Find(x => x.MachineName == machineName);
            de.Selected = true;
            lastSelectedDiagram = de;

            // Only the table of the visible tab is reloaded. The other is refreshed when its tab
            // is chosen.
            if (tabButtons.Selected == 1)
            {
                LoadAttributes(machineName);
            }

            if (tabButtons.Selected == 2)
            {
                LoadMethods(machineName);
            }

            selectingClass = false;
        }

        // Tree View events
        private void Tview_OnSelectionChange(object sender, string machineName, string displayName, int internalId)
        {
            SelectClass(machineName);
        }

        // Bottom add class button
        private void BAdd_OnClick(object sender)
        {
            AddClassDialog();
        }

        // Hierarchy creation
        private void ReconstructFromData()
        {
            // Clear the tree view
            hierarchyTreeView.Clear();

            // Get all classes from the Editor Database...
            List<ClassDBRecord> all = new List<ClassDBRecord>(ClassManager.DB.database);
            // Pairs of machine name and tree item for classes placed in earlier passes. Children
            // look up their parent here.
            List<KeyValuePair<string, TreeView.TreeViewItem>> parentBinds = new List<KeyValuePair<string, TreeView.TreeViewItem>>();

            // ... and sort them by name
            all.Sort((x, y) => x.className == y.className ? x.machineName.CompareTo(y.machineName) : x.className.CompareTo(y.className));

            // Diagram stuff
            int counter = 50;
            foreach (DiagramEntity de in entityDiagrams)
            {
                // Old entities are detached from the canvas and the window before the list is
                // replaced.
                de.Parent = null;
                de.WindowParent = null;
            }
            entityDiagrams = new List<DiagramEntity>();
            lastSelectedDiagram = null;

            // Generate tree from top to bottom
            while (all.Count > 0)
            {
                int before = all.Count;
                // Iterates over a snapshot, because placed records are removed from "all" inside
                // the loop.
                List<ClassDBRecord> copy = new List<ClassDBRecord>(all);
                // Items placed in this pass are collected here and merged only after the pass. A
                // child whose parent is placed in the same pass therefore waits for the next pass.
                List<KeyValuePair<string, TreeView.TreeViewItem>> parentBindsClone = new List<KeyValuePair<string, TreeView.TreeViewItem>>();
                foreach (ClassDBRecord d in copy)
                {
                    ClassRecord cl = ClassManager.GetClassByMachineName(d.machineName);
                    bool found = false;
                    TreeView.TreeViewItem foundParent = null;
                    // An empty machineParent marks a root. foundParent stays null and is passed as
                    // the parent to AddItem.
                    if (cl.machineParent == "")
                    {
                        found = true;
                    }
                    else
                    {
                        // Check if we have created a tree view item with this parent
                        KeyValuePair<string, TreeView.TreeViewItem> tv = parentBinds.Find(x => x.Key == cl.machineParent);
                        // List.Find returns default(KeyValuePair), with a null key and null value,
                        // when nothing matches. Comparing against that default detects a missing
                        // parent.
                        if (!tv.Equals(default(KeyValuePair<string, TreeView.TreeViewItem>)))
                        {
                            foundParent = tv.Value;
                            found = true;
                        }
                    }

                    if (found)
                    {
                        // Add it to the Tree View
                        TreeView.TreeViewItem t = new TreeView.TreeViewItem(d.machineName, d.className);
                        hierarchyTreeView.AddItem(t, foundParent);
                        parentBindsClone.Add(new KeyValuePair<string, TreeView.TreeViewItem>(d.machineName, t));
                        all.Remove(d);

                        // Also create a diagram entity
                        // with both the class title and the attributes.
                        string parentDiagramTitle = d.className;
                        // Abstract classes get a "*" prefix in the diagram title, for example
                        // "*Entity".
                        if (cl.isAbstract) parentDiagramTitle = "*" + parentDiagramTitle;
                        DiagramEntity de = new DiagramEntity(this, parentDiagramTitle);
                        de.MachineName = d.machineName;
                        de.Parent = diagramCanvas;
                        de.OnClick += D_OnClick;
                        de.OnMouseUp += D_OnMouseUp;
                        de.PositionChanged += D_PositionChanged;
                        de.OnButtonClick += D_OnButtonClick;
                        entityDiagrams.Add(de);
                        // A value of -1 in either coordinate means no saved position, so the next
                        // automatic spot is used.
                        if (cl.diagramX == -1 || cl.diagramY == -1)
                        {
                            de.Position = new Position(counter, counter);
                            counter += 25;
                        }
                        else
                        {
                            de.Position = new Position(cl.diagramX, cl.diagramY);
                        }

                        if (foundParent != null)
                        {
                            // The parent was placed in an earlier pass, so its entity is already
                            // in entityDiagrams and can be found by machine name.
                            de.EntityParent = entityDiagrams.Find(x => x.MachineName == foundParent.MachineName);
                        }
                    }

                }
                parentBinds.AddRange(parentBindsClone);

                // This means we have errors... we stop adding stuff.
                if (before == all.Count)
                {
                    UnityEngine.Debug.LogError("Some classes could not be created inside of the hierarchy panel (" + before + ")");
                    break;
                }
            }

            // Set content of diagrams
            foreach (DiagramEntity de in entityDiagrams)
            {
                // Content is set after all entities exist, so the parent title and child count are
                // final. An example line is "Children: 3 total", or "None" when the count is 0.
                int cn = de.EntityChildren.Count;
                de.SetContent(new string[]
                {
                        "Parent: " + (de.EntityParent != null ? de.EntityParent.Title : "None" ),
                        "Children: " + (cn > 0 ? cn.ToString() + " total" : "None"),
                });
                // Button index 0 is "Edit" and index 1 is "Attributes", matching the checks in
                // D_OnButtonClick.
                de.SetButtons(new string[]{
                        "Edit",
                        "Attributes"
                });
                de.WindowParent = null;
            }
        }

        // User decides to edit or see attributes
        private void D_OnButtonClick(object sender, int windowId, int buttonIndex, string buttonText)
        {
            // Both buttons act on the tree's current selection, not on the entity passed as
            // sender.
            if (buttonIndex == 0)
            {
                EditClassDialog();
            }

            if (buttonIndex == 1)
            {
                SelectTab(1);
            }
        }

        // Mouse up on a diagram (save position)
        private void D_OnMouseUp(object sender, int windowId, bool wasRepositioned)
        {
            // Positions are written to the ClassRecord while dragging in D_PositionChanged. They
            // are saved once, on release, and only if the entity actually moved.
            if (wasRepositioned)
            {
                ClassManager.ForceSave((sender as DiagramEntity).MachineName);
            }
        }

        // Diagram entity change position
        private void D_PositionChanged(object sender, float oldX, float oldY, float newX, float newY)
        {
            DiagramEntity de = sender as DiagramEntity;
            ClassRecord cl = ClassManager.GetClassByMachineName(de.MachineName);
            // Casting truncates the float position, so 120.7 is stored as 120.
            cl.diagramX = (int)newX;
            cl.diagramY = (int)newY;
        }

        // Selecting stuff
        private void D_OnClick(object sender, int windowId)
        {
            SelectClass((sender as DiagramEntity).MachineName);
        }

        // Add a new class
        private void AddClassDialog()
        {
            // Records the selected item so ClassEditor_OnModalReturn can expand it after a create.
            // The same item is also preset as the new class's parent.
            if (hierarchyTreeView.SelectedItem != null)
            {
                lastSelectedBackupId = hierarchyTreeView.SelectedItem.internalTreeId;
            } else
            {
                lastSelectedBackupId = -1;
            }
            classEditorEdit = EditorWindow.GetWindow(typeof(ClassEditorEdit), true, "Create Class") as ClassEditorEdit;
            // Registered as the modal child. Its OK result is handled in
            // ClassEditor_OnModalReturn, which reads Mode to decide how to reselect.
            ModalChild = classEditorEdit;
            if (hierarchyTreeView.SelectedItem != null)
            {
                classEditorEdit.PreSetParent = hierarchyTreeView.SelectedItem.MachineName;
            }
            classEditorEdit.Mode = ClassEditorEdit.EditorEditMode.Create;
        }

        // Edit a class
        private void EditClassDialog()
        {
            TreeView.TreeViewItem t = hierarchyTreeView.SelectedItem;
            if (t == null) return;
            // The selected machine name may no longer resolve to a class; then no dialog is
            // opened.
            ClassRecord d = ClassManager.GetClassByMachineName(t.MachineName);
            if (d != null)
            {
                classEditorEdit = EditorWindow.GetWindow(typeof(ClassEditorEdit), true, "Edit Class") as ClassEditorEdit;
                ModalChild = classEditorEdit;
                classEditorEdit.ClassRec = d;
                classEditorEdit.Mode = ClassEditorEdit.EditorEditMode.Edit;
            }
        }

        // Class editing
        private void BEdit_OnClick(object sender)
        {
            EditClassDialog();
        }
        
        // Load attributes into table
        private void LoadAttributes(string machineNameClass)
        {
            // Clear the table
            attributeTable.Clear();

            // Produce list and sort it by type and class
            List<KeyValuePair<PropertyDBRecord, PropertyRecord>> raw = PropertyManager.PropertiesOfClass(machineNameClass);
            // Category name mapped to the properties in it. Properties are rebuilt from their
            // serialized text so each one's Category and Name can be read.
            Dictionary<string, List<PropertyBase>> grouped = new Dictionary<string, List<PropertyBase>>();
            foreach(KeyValuePair<PropertyDBRecord, PropertyRecord> kvp in raw)
            {
                PropertyDBRecord d = kvp.Key;
                PropertyRecord pr = kvp.Value;
                string ser = pr.PropertySerialized;
                string t = pr.PropertyType;
                // The stored type name and serialized text are turned back into a typed
                // PropertyBase.
                PropertyBase f = Engine.PropertyBase.FromSerialized(t, ser);
                if (!grouped.ContainsKey(f.Category))
                {
                    grouped.Add(f.Category, new List<PropertyBase>());
                }
                grouped[f.Category].Add(f);
            }

            // Get a sorted list of categories
            List<string> categories = grouped.Keys.ToList();
            // Categories are listed alphabetically, and properties by Name within each one. Each
            // category gets a title row before its properties.
            categories.Sort();

            // Create a table from the distributed data
            foreach (string c in categories)
            {
                List<PropertyBase> bases = grouped[c];
                bases.Sort((x, y) => x.Name.CompareTo(y.Name));
                attributeTable.AddTitle(c);
                foreach (PropertyBase k in bases)
                {
                    // The PropertyInfo attribute on the property's class (not
                    // System.Reflection.PropertyInfo) supplies the display name for the "Type"
                    // column.
                    PropertyInfo pp = (PropertyInfo) Attribute.GetCustomAttribute(k.GetType(), typeof(PropertyInfo));
                    List<string> firstCells = new List<string>();
                    firstCells.Add(k.Name);
                    firstCells.Add(pp.Name);
                    // A ValueCount of 0 shows as "inf". For example, a count of 3, exposed to
                    // templates only, with propagation set, gives "[Cnt: 3], [Exp: T/-], [Prop]".
                    string Configuration = "[Cnt: " + (k.ValueCount != 0 ? k.ValueCount.ToString() : "inf");
                    Configuration += "], [Exp: ";
                    Configuration += k.ExposeToTemplates ? "T" : "-";
                    Configuration += "/";
                    Configuration += k.ExposeToInstances ? "I" : "-";
                    Configuration += "]";
                    if (k.ValuePropagation != "") Configuration += ", [Prop]";
                    firstCells.Add(Configuration);
                    firstCells.Add(k.Description);
                    attributeTable.AddRow(firstCells);
                    // The machine name is kept on the row so ARemove_OnClick and
                    // SelectedClassAndAttribute can find the stored property from the selected
                    // row.
                    attributeTable.GetLastRow().Tag = k.MachineName;
                }
            }
        }

        // Add attribute
        private void AddAttributeDialog()
        {
            // First step of adding an attribute: the type chooser. Its OK result leads to
            // AddAttributeDialogAfter through ClassEditor_OnModalReturn.
            if (hierarchyTreeView.SelectedItem == null) return;
            ClassRecord d = ClassManager.GetClassByMachineName(hierarchyTreeView.SelectedItem.MachineName);
            if (d == null) return;
            propTypeWindow = EditorWindow.GetWindow(typeof(PropertyTypeWindow), true, "Choose Attribute Type") as PropertyTypeWindow;
            ModalChild = propTypeWindow;
            propTypeWindow.ClassTitle = d.className;
        }

        /// <summary>
        /// State carried from opening the settings window to its result in
        /// ClassEditor_OnModalReturn. lastAttMachName is set only in the edit flow.
        /// </summary>
        private Type lastAttType = null;
        private PropertyRecord lastAttRecord = null;
        private string lastAttMachName = "";
        private bool lastAttAddmode = false;

        // After selecting a type, show instance settings
        private void AddAttributeDialogAfter(Type t)
        {
            if (hierarchyTreeView.SelectedItem == null || t == null) return;
            ClassRecord d = ClassManager.GetClassByMachineName(hierarchyTreeView.SelectedItem.MachineName);
            if (d == null) return;

            // Create a template that we can't save
            PropertyBase b = Activator.CreateInstance(t) as PropertyBase;
            b.MachineName = "";
            b.Name = "";
            b.Description = "";
            // A temporary ScriptableObject, not saved here. AddAttributeDialogFinalize destroys it
            // on both cancel and success.
            PropertyRecord r = (PropertyRecord)ScriptableObject.CreateInstance(typeof(PropertyRecord));
            r.PropertySerialized = b.ToSerialized(t.FullName);
            r.ClassMachineName = d.machineName;
            r.PropertyType = t.FullName;

            // Show instance settings
            lastAttType = t;
            lastAttRecord = r;
            lastAttAddmode = true;
            // Opened with this window as owner. The result arrives in ClassEditor_OnModalReturn as
            // a PropertyWindowInstanceSettings return, with lastAttAddmode set to true.
            PropertyWindow.ShowSettings(
                r,
                this,
                "Create Attribute"
            ); ;
        }

        // After adding an attribute
        private void AddAttributeDialogFinalize(DialogResult result)
        {
            if (hierarchyTreeView.SelectedItem == null || lastAttType == null || lastAttRecord == null) return;
            ClassRecord d = ClassManager.GetClassByMachineName(hierarchyTreeView.SelectedItem.MachineName);
            if (d == null) return;
            
            // On cancel, only the temporary record is destroyed and nothing is created.
            if (result != DialogResult.OK)
            {
                ScriptableObject.DestroyImmediate(lastAttRecord);
                return;
            }

            // The property is created from the text edited in the settings window, not from the
            // blank template, and is attached to the currently selected class.
            PropertyManager.Create(
                PropertyBase.FromSerialized(lastAttType.FullName, lastAttRecord.PropertySerialized),
                d.machineName,
                lastAttType.FullName
            );
            LoadAttributes(d.machineName);
            ScriptableObject.DestroyImmediate(lastAttRecord);
        }

        // Checks if the class and attribute is correctly identified.
        private bool SelectedClassAndAttribute(out ClassRecord classRec, out PropertyRecord propRec)
        {
            // Both out values start as null so every early return leaves them defined.
            classRec = null;
            propRec = null;
            // Needs a selected class and a selected row index within the table's current rows.
            if (hierarchyTreeView.SelectedItem == null || attributeTable.SelectedRow == -1 || attributeTable.SelectedRow >= attributeTable.Rows.Count) return false;
            ClassRecord d = ClassManager.GetClassByMachineName(hierarchyTreeView.SelectedItem.MachineName);
            if (d == null) return false;
            classRec = d;
            string attribMachineName = attributeTable.Rows[attributeTable.SelectedRow].Tag;
            // The stored property is found through the class and the machine name kept in the
            // row's Tag.
            PropertyRecord b = PropertyManager.GetPropertyByMachineName(d.machineName, attribMachineName);
            if (b == null) return false;
            propRec = b;
            return true;
        }

        // Edit attribute
        private void EditAttributeDialog()
        {
            if (!SelectedClassAndAttribute(out ClassRecord d, out PropertyRecord b)) return;
            // The window edits a clone, so cancelling leaves the stored property untouched. The
            // clone is destroyed on cancel and after a save.
            PropertyRecord clone = PropertyManager.ClonedProperty(b);
            PropertyBase prop = PropertyBase.FromSerialized(clone.PropertyType, clone.PropertySerialized);
            lastAttType = Type.GetType(b.PropertyType);
            lastAttRecord = clone;
            // The machine name from before the window opened is saved. PropertyManager.Edit
            // receives it alongside the edited copy.
            lastAttMachName = prop.MachineName;
            lastAttAddmode = false;
            // Show property window
            PropertyWindow.ShowSettings(
                clone,
                this,
                "Edit Attribute"
            ); ;
        }

        // After successful editing of an attribute
        private void EditAttributeDialogFinalize(DialogResult result)
        {
            // On cancel, the clone is destroyed and the stored property is left as it was.
            if (result != DialogResult.OK)
            {
                ScriptableObject.DestroyImmediate(lastAttRecord);
                return;
            }
            if (!SelectedClassAndAttribute(out ClassRecord d, out PropertyRecord b)) return;
            // The class comes from the clone's ClassMachineName rather than the current selection.
            // The type is the one resolved when the dialog opened.
            PropertyManager.Edit(
                PropertyBase.FromSerialized(lastAttType.FullName, lastAttRecord.PropertySerialized),
                lastAttMachName,
                lastAttRecord.ClassMachineName,
                lastAttType.FullName
            );
            // The table is reloaded for that same class so the edit is visible, then the clone is
            // destroyed.
            LoadAttributes(lastAttRecord.ClassMachineName);
            ScriptableObject.DestroyImmediate(lastAttRecord);
        }
    }
}
