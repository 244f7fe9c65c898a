/*
 * An editor dialog for creating a class record or editing an existing one. The caller sets Mode,
 * plus ClassRec for Edit and optionally PreSetParent, before the GUI is prepared. PrepareGUI
 * builds the fixed-size form and fills it from ClassRec in Edit mode. It lists every known class
 * as a possible parent. On confirm, P_OnConfirm checks that both names are non-empty and then
 * passes the form values to ClassManager.Create or ClassManager.Edit. It asks for the window to
 * stay open whenever the check or the manager call fails.
 */
using UnityEditor;
using UnityEngine;
using LANNETEC.OGUI;

namespace LANNETEC.Engine
{
    public class ClassEditorEdit : Window
    {
        /// <summary>
        /// Used both as the window's size and as its minimum size, so the dialog opens at 300x175
        /// and cannot shrink below that.
        /// </summary>
        const int width = 300;
        const int height = 175;

        public enum EditorEditMode { Create, Edit }

        TextBox tbMachineName;
        TextBox tbName;
        ComboBox cbParent;
        TextBox tbDescription;
        CheckBox chbAbstract;

        public ClassRecord ClassRec = null;
        public EditorEditMode Mode = EditorEditMode.Create;

        string preSetParent = "";
        /// <summary>
        /// Read only inside PrepareGUI, so it has to be assigned before the GUI is prepared to have
        /// any effect. An empty string means no parent is preselected.
        /// </summary>
        public string PreSetParent
        {
            get
            {
                return preSetParent;
            }
            set
            {
                preSetParent = value;
            }
        }

        /// <summary>
        /// Rebuilds the parent list from ClassManager.DB.database, keyed by machine name and
        /// showing the readable class name. Clearing first keeps entries from doubling if the GUI
        /// is prepared again.
        /// </summary>
        private void fillParents()
        {
            cbParent.Clear();
            foreach (var x in ClassManager.DB.database)
                cbParent.Add(x.machineName, x.className);
        }

        protected override void PrepareGUI()
        {
            // Edit mode depends on ClassRec. Every later read of ClassRec is also guarded by a
            // null check.
            if (ClassRec == null && Mode == EditorEditMode.Edit)
            {
                Debug.LogError("ClassRec not set while opening ClassEditorEdit in Edit mode.");
                Close();
            }

            position = new Rect(position.x, position.y, width, height);
            minSize = new Vector2(width, height);


            // The same confirm button reads "Create" or "Save" depending on Mode.
            string btnTop = (Mode == EditorEditMode.Create) ? "Create" : "Save";
            DialogConfirmPanel d1 = new DialogConfirmPanel(this, position, btnTop, "Cancel");
            d1.OnConfirm += P_OnConfirm;


            Label lLNameIC        = new Label("Readable name:");
            lLNameIC.Position     = new Position(10, 10);

            Label lLNameIM        = new Label("Machine name:");
            lLNameIM.Position     = new Position(10, 35);

            Label lLNameParent    = new Label("Parent:");
            lLNameParent.Position = new Position(10, 60);

            Label lLNameIAbstract    = new Label("Is abstract:");
            lLNameIAbstract.Position = new Position(10, 85);

            Label lLNameDescription    = new Label("Description:");
            lLNameDescription.Position = new Position(10, 110);


            tbName              = new TextBox(31);
            tbName.Anchor       = new Anchor(true, true, false, true);
            tbName.Position     = new Position(120, 10);
            tbName.Size.Width   = 176;

            if (Mode == EditorEditMode.Edit && ClassRec != null)
            {
                tbName.Value = ClassRec.className;
            }


            tbMachineName             = new TextBox(31);
            tbMachineName.Anchor      = new Anchor(true, true, false, true);
            tbMachineName.Position    = new Position(120, 35);
            tbMachineName.Size.Width  = 176;
            tbMachineName.Mask        = MaskTemplates.MachineName;

            if (Mode == EditorEditMode.Edit && ClassRec != null)
            {
                tbMachineName.Value = ClassRec.machineName;
            }

            cbParent = new ComboBox("<No Parent>");
            cbParent.Anchor = new Anchor(true, true, false, true);
            cbParent.Position = new Position(120, 60);
            cbParent.Size.Width = 176;

            fillParents();

            // Selection order matters. The preset parent is applied first, and in Edit mode a
            // record with a non-empty machineParent then overrides it. For example, PreSetParent
            // "a" with a record whose parent is "b" ends up with "b" selected.
            if (preSetParent != "") // if editor was opened with predefined parent (eg. create new child class)
            {
                cbParent.SelectedKey = preSetParent;
            }

            if (Mode == EditorEditMode.Edit && ClassRec != null && ClassRec.machineParent != "") // if editor was opened in Edit mode (to show values of current class) and this class has a parent
            {
                cbParent.SelectedKey = ClassRec.machineParent; // select its parent
            }

            chbAbstract = new CheckBox("Yes", false);
            chbAbstract.Size.Width = 176;
            chbAbstract.Anchor      = new Anchor(true, true, false, true);
            chbAbstract.Position    = new Position(120, 85);
            if (Mode == EditorEditMode.Edit && ClassRec != null)
                if (ClassRec.isAbstract)
                    chbAbstract.Checked = true;


            tbDescription = new TextBox(255);
            tbDescription.Anchor = new Anchor(true, true, false, true);
            tbDescription.Position = new Position(120, 110);
            tbDescription.Size.Width = 176;

            if (Mode == EditorEditMode.Edit && ClassRec != null)
                tbDescription.Value = ClassRec.description;
        }

        private void P_OnConfirm(DialogConfirmPanel.ConfirmFeedback f)
        {
            // Only emptiness is checked here. Any further validation of the names is left to
            // ClassManager.
            if(tbMachineName.Value == "" || tbName.Value == "")
            {
                EditorUtility.DisplayDialog("Invalid name", "Class name or machine name is invalid.\nPlease choose another name.", "OK");
                // Setting f.Close to false asks that the dialog stay open so the user can correct
                // the names.
                f.Close = false;
            }
            else
            {
                if (Mode == EditorEditMode.Create)
                {
                    string parentKey = "";
                    // SelectedIndex -1 means nothing is selected, that is, the "<No Parent>"
                    // placeholder, and this is sent to the manager as an empty parent key.
                    if (cbParent.SelectedIndex != -1)
                        parentKey = cbParent.SelectedKey;

                    // When Create returns false, the window is kept open with the entered values
                    // intact.
                    if (!ClassManager.Create(tbName.Value, tbMachineName.Value, parentKey, tbDescription.Value, chbAbstract.Checked, true))
                        f.Close = false;
                }

                if (Mode == EditorEditMode.Edit)
                {
                    string parentKey = "";
                    if (cbParent.SelectedIndex != -1)
                        parentKey = cbParent.SelectedKey;

                    // Edit receives the original ClassRec along with the new values. A false
                    // result likewise keeps the dialog open.
                    if (!ClassManager.Edit(ClassRec, tbName.Value, tbMachineName.Value, parentKey, tbDescription.Value, chbAbstract.Checked))
                        f.Close = false;
                }
            }
        }
    }
}
