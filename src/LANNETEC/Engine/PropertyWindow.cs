/*
 * Windows for editing a property record. ShowSettings opens PropertyWindowInstanceSettings as a
 * utility window, makes it the modal child of the calling window, and gives it the PropertyRecord.
 * That window deserializes the record once, lets the user edit the common fields, the value count,
 * the propagation source and the type-specific settings, and on Save serializes the edited object
 * back into PropertyRecord.PropertySerialized. PropertyWindowInstanceValues works on an already
 * deserialized PropertyBase. It shows the type's value GUI with an optional pager, and SetPage
 * clamps the index and passes it to GUIForValueSetPage.
 */
using System;
using System.Linq;
using UnityEditor;
using UnityEngine;
using LANNETEC.OGUI;

namespace LANNETEC.Engine
{
    public static class PropertyWindow
    {
        public static void ShowSettings(PropertyRecord property, Window modalParent, string title = "Property settings")
        {
            // GetWindow returns the open instance of this window type if there is one, and creates
            // it otherwise.
            EditorWindow w = EditorWindow.GetWindow(typeof(PropertyWindowInstanceSettings), true, title);

            PropertyWindowInstanceSettings pset = w as PropertyWindowInstanceSettings;

            modalParent.ModalChild = pset;

            // The record must be set before the window's PrepareGUI runs, because PrepareGUI
            // closes the window when PropertyRecord is null.
            pset.PropertyRecord = property;
        }
    }

    public class PropertyWindowInstanceSettings : Window
    {
        const int width = 340;
        const int height = 380;

        TextBox    tbName;
        TextBox    tbDesc;
        TextBox    tbMachine;
        TextBox    tbCategory;
        CheckBox   chbTemplate;
        CheckBox   chbInstance;
        NumBox     tbCount;
        CheckBox   chbCountInf;
        ComboBox   cbPropag;

        public PropertyRecord PropertyRecord = null;
        /// <summary>
        /// Holds the one deserialized copy that PrepareGUI fills the form from, fillPropag excludes
        /// by name, and P_OnConfirm writes back. It is set before fillPropag is called.
        /// </summary>
        PropertyBase deserializedProp = null;

        /// <summary>
        /// Lists as propagation sources the other properties of the same class and the same
        /// PropertyType. For example, if a class has integer properties "hp", "mp" and "str",
        /// editing "hp" offers only "mp" and "str". Afterwards it reselects key, which is the
        /// currently stored ValuePropagation.
        /// </summary>
        private void fillPropag(string key)
        {
            cbPropag.Clear();

            foreach (PropertyDBRecord a in PropertyManager.DB.database)
            {
                // select only properties of same class and of same type that hasn't got the same machine name.
                if (a.machineClassName == PropertyRecord.ClassMachineName && a.machinePropertyName != deserializedProp.MachineName)
                {
                    PropertyRecord b = PropertyManager.GetPropertyByMachineName(a.machineClassName, a.machinePropertyName);

                    // The type is compared on the looked-up record, and only matching records are
                    // deserialized to get their display names.
                    if (b.PropertyType == PropertyRecord.PropertyType)
                    {
                        PropertyBase c = PropertyBase.FromSerialized(b.PropertyType, b.PropertySerialized);
                        cbPropag.Add(c.MachineName, c.Name);
                    }
                }
            }
            cbPropag.SelectedKey = key;
        }

        protected override void PrepareGUI()
        {
            // The return stops the rest of the GUI from being built without a record.
            if(PropertyRecord == null)
            {
                Debug.LogError("PropertyRecord not set while opening PropertyWindowInstanceSettings.");
                Close();
                return;
            }

            position = new Rect(position.x, position.y, width, height);
            minSize = new Vector2(width, height);

            PropertyBase deser = PropertyBase.FromSerialized(PropertyRecord.PropertyType, PropertyRecord.PropertySerialized);
            deserializedProp = deser;

            // The readable type name for the top-right label comes from the PropertyInfo attribute
            // on the deserialized object's runtime type.
            PropertyInfo deser_pinfo = (PropertyInfo)Attribute.GetCustomAttribute(deser.GetType(), typeof(PropertyInfo));

            Label lType = new Label("[" + deser_pinfo.Name + "]", true);
            lType.Anchor = new Anchor(true, true, false, false);
            // Right-aligned in the same way as the other labels: x = window width - label width -
            // 10.
            lType.Position = new Position(width - lType.Size.Width - 10, 10);

            Label lLNameIC = new Label("Readable name:");
            lLNameIC.Position = new Position(10, 35);

            tbName = new TextBox(deser.Name, 31);
            tbName.Anchor = new Anchor(true, true, false, true);
            tbName.Position = new Position(160, 35);
            tbName.Size.Width = 176;

            Label lLNameIM = new Label("Machine name:");
            lLNameIM.Position = new Position(10, 60);

            tbMachine = new TextBox(deser.MachineName, 31);
            tbMachine.Anchor = new Anchor(true, true, false, true);
            tbMachine.Position = new Position(160, 60);
            tbMachine.Size.Width = 176;
            tbMachine.Mask = MaskTemplates.MachineName;

            Label lLNameDescr = new Label("Description:");
            lLNameDescr.Position = new Position(10, 85);

            tbDesc = new TextBox(deser.Description, 255);
            tbDesc.Anchor = new Anchor(true, true, false, true);
            tbDesc.Position = new Position(160, 85);
            tbDesc.Size.Width = 176;

            Label lLNameCat = new Label("Category:");
            lLNameCat.Position = new Position(10, 110);

            tbCategory = new TextBox(deser.Category, 31);
            tbCategory.Anchor = new Anchor(true, true, false, true);
            tbCategory.Position = new Position(160, 110);
            tbCategory.Size.Width = 176;

            Label lLExposeT = new Label("Expose to Templates:");
            lLExposeT.Position = new Position(10, 135);

            Label lLExposeI = new Label("Expose to Instances:");
            lLExposeI.Position = new Position(10, 160);

            Label lLValCount = new Label("Value count:");
            lLValCount.Position = new Position(10, 185);

            Label lLValPropag = new Label("Value propagation:");
            lLValPropag.Position = new Position(10, 210);

            chbTemplate = new CheckBox("Yes", deser.ExposeToTemplates);
            chbTemplate.Position = new Position(160, 135);

            chbInstance = new CheckBox("Yes", deser.ExposeToInstances);
            chbInstance.Position = new Position(160, 160);

            // Allows 1 to 10000 values. A stored count of 0 means unlimited, so in that case the
            // box starts disabled and the Unlimited checkbox starts checked.
            tbCount = new NumBox(deser.ValueCount, 1, 10000);
            tbCount.Position = new Position(160, 185);
            tbCount.Size.Width = 100;
            tbCount.Enabled = (deser.ValueCount == 0) ? false : true;
            
            chbCountInf = new CheckBox("Unlimited", (deser.ValueCount == 0)); // unlimited checkbox
            chbCountInf.Position = new Position(255, 185);
            chbCountInf.OnChange += ChbCountInf_OnChange;


            cbPropag = new ComboBox("<Do not inherit>");
            cbPropag.Anchor = new Anchor(true, true, false, true);
            cbPropag.Position = new Position(160, 210);
            cbPropag.Size.Width = 176;

            // Called after deserializedProp is assigned, which fillPropag depends on to exclude
            // this property's own name.
            fillPropag(deser.ValuePropagation);



            Label lLSett = new Label("Settings:");
            lLSett.Position = new Position(10, 235);


            DialogConfirmPanel d1 = new DialogConfirmPanel(this, position, "Save", "Cancel");
            d1.OnConfirm += P_OnConfirm;


            Panel settingsPanel = new Panel();
            settingsPanel.Anchor = new Anchor(true, true, true, true);
            settingsPanel.Size = new Size(width - 20, 85);
            settingsPanel.Position = new Position(10, 260);
            settingsPanel.SizeMode = Panel.SizeModeType.ScrollBars;
            settingsPanel.BackgroundColor = ColorSchemes.BackgroundColorDarker;
            settingsPanel.BorderColor = ColorSchemes.BorderColorDarker;
            // The property type puts its own setting controls into this panel. SaveGUIForSetting
            // reads them back on confirm.
            deser.GUIForSetting(settingsPanel);
        }

        /// <summary>
        /// Keeps the count box disabled whenever Unlimited is checked, matching how P_OnConfirm
        /// chooses between 0 and tbCount.Value.
        /// </summary>
        private void ChbCountInf_OnChange(object sender)
        {
            tbCount.Enabled = !(chbCountInf.Checked);
        }

        private void P_OnConfirm(DialogConfirmPanel.ConfirmFeedback f)
        {
            // Edits are applied to the stored deserialized object. Nothing is validated here and
            // f.Close is never cleared, so Save always accepts.
            PropertyBase deser = deserializedProp;

            deser.Name = tbName.Value;
            deser.MachineName = tbMachine.Value;
            deser.Description = tbDesc.Value;
            // Trim removes only leading and trailing whitespace, so " My Stats " becomes "My
            // Stats".
            deser.Category = tbCategory.Value.Trim(); // remove spaces from category
            deser.ExposeToTemplates = chbTemplate.Checked;
            deser.ExposeToInstances = chbInstance.Checked;

            if (chbCountInf.Checked)
            {
                deser.ValueCount = 0; // unlimited values supported
            }
            else
            {
                deser.ValueCount = tbCount.Value;
            }

            // With no source selected, the propagation is stored as an empty string.
            if (cbPropag.SelectedIndex != -1)
            {
                deser.ValuePropagation = cbPropag.SelectedKey;
            }
            else
            {
                deser.ValuePropagation = "";
            }

            // Type-specific settings are pulled from the panel before serializing, so that they
            // are included in the saved string.
            deser.SaveGUIForSetting();

            PropertyRecord.PropertySerialized = deser.ToSerialized(PropertyRecord.PropertyType);
        }
    }

    /// <summary>
    /// Shows the value GUI of DeserializedProp. When ValueCount is not 1, a pager made of
    /// "&lt;&lt;", a page number box and "&gt;&gt;" sits above it. Page indexes start at 0.
    /// </summary>
    public class PropertyWindowInstanceValues : Window
    {
        /// <summary>
        /// These are not constants because height is reduced for single-value properties.
        /// </summary>
        int width = 340;
        int height = 150;

        NumBox  PageBox;
        int     Page = 0;

        public PropertyBase DeserializedProp = null;

        protected override void PrepareGUI()
        {
            if(DeserializedProp == null)
            {
                Debug.LogError("PropertyRecord not set while opening PropertyWindowInstanceValues.");
                Close();
                return;
            }

            PropertyBase prop = DeserializedProp;

            if(prop.ValueCount == 1)
            {
                // 150 - 35 = 115. The value panel then gets 115 - 45 = 70 pixels of height at y
                // 10, which is the same height it gets below the pager (150 - 45 - 35 = 70 at y
                // 45).
                height -= 35; // remove 35 = panel height + top 10 offset
            }

            position = new Rect(position.x, position.y, width, height);
            minSize = new Vector2(width, height);

            int offset = 0;

            NumBox nBox = null;

            if (prop.ValueCount != 1)
            {
                offset = 35;

                Panel p = new Panel();
                p.Position = new Position(10, 10);
                p.Size = new Size(width - 20, 25);
                p.Anchor = new Anchor(true, true, false, true);

                // A ValueCount of 0 means unlimited, so the page box upper limit becomes
                // int.MaxValue.
                int maxCount = prop.ValueCount;

                if (prop.ValueCount == 0) // unlimited values
                {
                    maxCount = int.MaxValue;
                }

                nBox = new NumBox(0, 0, maxCount);
                nBox.Size.Width = 60;
                nBox.Anchor = new Anchor(true, false, false, false);
                nBox.Parent = p;
                
                float fullWidth = nBox.Size.Width;

                if (prop.ValueCount != 0)
                {
                    // Shows the last valid index. For example, ValueCount 5 gives "/ 4", meaning
                    // pages 0 to 4.
                    Label divider = new Label("/ " + (prop.ValueCount - 1).ToString());
                    fullWidth += divider.Size.Width;

                    // Centers the page box together with the divider in the 320-wide panel. With a
                    // 30-wide divider, fullWidth is 90 and x = 160 - 45 = 115.
                    nBox.Position = new Position(p.Size.Width / 2 - fullWidth / 2, 4);
                    divider.Position = new Position(nBox.Position.X + nBox.Size.Width, 4);
                    divider.Parent = p;
                    divider.Anchor = new Anchor(true, false, false, false);
                } else
                {
                    nBox.Position = new Position(p.Size.Width / 2 - fullWidth / 2, 4);
                }

                #region Left button
                Button bLeft = new Button("<<");

                // The combined left margin and padding of the box and the button move "<<" right
                // from a flush 50-pixel gap, so that it sits against the box's visible edge.
                int leftMargin = nBox.GetCurrentStyle().margin.left + nBox.GetCurrentStyle().padding.left + bLeft.GetCurrentStyle().margin.left + bLeft.GetCurrentStyle().padding.left;

                bLeft.Parent = p;
                bLeft.Anchor = new Anchor(true, false, false, false);
                bLeft.AutoSize = false;
                bLeft.Size.Width = 50;
                bLeft.Position = new Position(nBox.Position.X - bLeft.Size.Width + leftMargin, 4);
                bLeft.OnClick += BLeft_OnClick;
                #endregion

                #region Right button
                Button bRight = new Button(">>");

                int rightMargin = 0;

                // With no divider, ">>" would start right after the box. Subtracting the box's
                // right margin and padding pulls it in against the box.
                if (prop.ValueCount == 0) // unlimited values
                {
                    rightMargin = nBox.GetCurrentStyle().margin.right + nBox.GetCurrentStyle().padding.right;
                }

                bRight.Parent = p;
                bRight.Anchor = new Anchor(true, false, false, false);
                bRight.AutoSize = false;
                bRight.Size.Width = 50;
                bRight.Position = new Position(nBox.Position.X + fullWidth - rightMargin, 4);
                bRight.OnClick += BRight_OnClick;
                #endregion

                // The buttons can overlap the box after the margin shifts, so the draw order is
                // set to box over buttons, with ">>" above "<<".
                nBox.BringToFront(); // fix order to be nBox in front of buttons (for unlimited amount of props)
                bRight.BringToFront(); // fix order to be bRight in front of bLeft (for unlimited amount of props)
            }

            // PageBox stays null for single-value properties, and SetPage checks for this before
            // updating it.
            PageBox = nBox;

            DialogConfirmPanel d1 = new DialogConfirmPanel(this, position, "Done");


            Panel settingsPanel = new Panel();
            settingsPanel.Anchor = new Anchor(true, true, true, true);
            settingsPanel.Size = new Size(width - 20, height - 45 - offset);
            settingsPanel.Position = new Position(10, 10 + offset);
            settingsPanel.SizeMode = Panel.SizeModeType.ScrollBars;
            settingsPanel.BackgroundColor = ColorSchemes.BackgroundColorDarker;
            settingsPanel.BorderColor = ColorSchemes.BorderColorDarker;
            prop.GUIForValue(settingsPanel);

            // The change handler is attached last, after the value GUI has been built.
            if (nBox != null)
                nBox.OnChange += Nbox_OnChange;
        }

        private void BRight_OnClick(object sender)
        {
            GUIUtility.keyboardControl = 0; // remove focus from all fields
            SetPage(Page + 1);
        }

        private void BLeft_OnClick(object sender)
        {
            GUIUtility.keyboardControl = 0; // remove focus from all fields
            SetPage(Page - 1);
        }

        private void Nbox_OnChange(object sender)
        {
            SetPage((sender as NumBox).Value);
        }

        /// <summary>
        /// Clamps the index to be at least 0 and, for limited counts, at most ValueCount - 1. For
        /// example, with ValueCount 5, index 7 becomes 4 and -1 becomes 0. Unlimited properties are
        /// clamped only at 0. It then syncs the box, assigning it only when the value differs, and
        /// switches the value GUI to that page.
        /// </summary>
        private void SetPage(int index)
        {
            if (index < 0)
            {
                index = 0;
            }

            if (index >= DeserializedProp.ValueCount && DeserializedProp.ValueCount != 0)
            {
                index = DeserializedProp.ValueCount - 1;
            }

            Page = index;

            if (PageBox != null)
                if (PageBox.Value != Page)
                    PageBox.Value = Page;

            DeserializedProp.GUIForValueSetPage(Page);
        }
    }
}
