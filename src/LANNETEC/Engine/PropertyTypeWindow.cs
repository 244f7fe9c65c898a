/*
 * A dialog for choosing the type of a new class attribute. It finds every loaded subclass of
 * PropertyBase that carries a PropertyInfo attribute and lists them in a combo box keyed by
 * machine name. data keeps a parallel row per type so that the description label and
 * GetSelectedType can look up the chosen type. Confirm only checks that a type was chosen, and the
 * caller reads the result through GetSelectedType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using LANNETEC.OGUI;

namespace LANNETEC.Engine
{
    public class PropertyTypeWindow : Window
    {
        const int width = 300;
        const int height = 150;

        public string ClassTitle = "Unknown";

        ComboBox cbType;
        Label    lDescription;

        /// <summary>
        /// Each row is keyed by machine name and holds [MachineName, Name, Description, Type].
        /// Other code reads index 2 for the description and index 3 for the Type.
        /// </summary>
        List<KeyValuePair<string, object[]>> data = new List<KeyValuePair<string, object[]>>();

        /// <summary>
        /// Returns null when nothing is selected. Otherwise it returns the Type in the first data
        /// row whose key matches the selected key.
        /// </summary>
        public Type GetSelectedType()
        {
            if (cbType.SelectedIndex == -1)
                return null;
            else
                return (Type)(data.Find(x => x.Key == cbType.SelectedKey).Value[3]);
        }

        private void fillCombo()
        {
            // Get all types available in currently loaded assemblies
            var allTypes = AppDomain.CurrentDomain.GetAssemblies().
                SelectMany(assembly => assembly.GetTypes(), (assembly, type) => new { assembly, type }).
                Where(a => a.type.IsSubclassOf(typeof(PropertyBase))).Select(a => a.type); // Check if type is subclass of PropertyBase


            // Both lists are cleared together so that data and the combo box stay in step.
            data.Clear();
            cbType.Clear();

            foreach (Type t in allTypes)
            {
                PropertyInfo a = (PropertyInfo)Attribute.GetCustomAttribute(t, typeof(PropertyInfo));

                // Subclasses without the PropertyInfo attribute are skipped and cannot be chosen.
                if (a == null)
                    continue;

                object[] rowData = new object[] { a.MachineName, a.Name, a.Description, t };
                data.Add(new KeyValuePair<string, object[]>(a.MachineName, rowData));
                cbType.Add(a.MachineName, a.Name);
            }
        }

        protected override void PrepareGUI()
        {
            position = new Rect(position.x, position.y, width, height);
            minSize = new Vector2(width, height);

            Label lTitle = new Label("New attribute for class " + ClassTitle, true);
            lTitle.Position = new Position(10, 10);

            Label lType = new Label("Choose type:");
            lType.Position = new Position(10, 35);


            DialogConfirmPanel d1 = new DialogConfirmPanel(this, position, "Create", "Cancel");
            d1.OnConfirm += P_OnConfirm;


            cbType = new ComboBox("<Select>");
            cbType.Position = new Position(150, 35);
            cbType.Anchor = new Anchor(true, true, false, true);
            cbType.Size.Width = 145;

            fillCombo();

            // The handler is attached only after filling, so building the list does not fire it.
            cbType.OnChange += CbType_OnChange;

            lDescription = new Label("No description.");
            lDescription.Position = new Position(10, 60);
            lDescription.AutoSize = false;
            lDescription.BackgroundColor = ColorSchemes.BackgroundColorDarker;
            lDescription.Size = new Size(280, 55); // static size
            lDescription.Anchor = new Anchor(true, true, true, true);
        }

        private void P_OnConfirm(DialogConfirmPanel.ConfirmFeedback f)
        {
            // The confirm button cannot close the dialog until a type is selected.
            if (cbType.SelectedIndex == -1)
            {
                EditorUtility.DisplayDialog("Not a valid Type", "Please select a Type first.", "OK");
                f.Close = false;
            }
        }

        /// <summary>
        /// Shows the description of the first row matching the selected key. If no row matches, the
        /// current text is left unchanged.
        /// </summary>
        private void CbType_OnChange(object sender)
        {
            foreach (var k in data)
            {
                if (k.Key == cbType.SelectedKey)
                {
                    lDescription.Text = k.Value[2] as string;
                    return;
                }
            }
        }
    }
}
