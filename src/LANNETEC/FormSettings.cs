/*
 * A settings window, opened from the Unity++ menu, that lists every stored setting as a key/value
 * row in a two-column table filling the window. A docked bottom panel holds a button that closes
 * the window.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using LANNETEC.OGUI;

namespace LANNETEC
{
    public class FormSettings : Window
    {
        [MenuItem("Unity++/Settings")]
        public static void ShowWindow()
        {
            EditorWindow.GetWindow(typeof(FormSettings), true, "Unity++ Settings");
        }

        private void FillTable(Table t)
        {
            // Adds one row per record, with the key and then the value, in the order
            // Settings.GetAll returns them.
            List<SettingsRecord> sett = Settings.GetAll();
            foreach(var k in sett)
            {
                t.AddRow(new string[] { k.key, k.value });
            }
        }

        protected override void PrepareGUI()
        {
            Table t = new Table(new string[] { "Constant", "Value" });
            t.Dock = DockStyle.Fill;
            t.Columns[0].Width = 200;

            Panel p = new Panel();
            p.Dock = DockStyle.Bottom;
            p.Size.Height = 25;

            Button b = new Button("Close window");
            b.Parent = p;
            b.Size = new Size(150, 23);
            // Right-aligned with a 1-pixel margin: x = panel width - 150 - 1. The anchor keeps it
            // in place when the window is resized.
            b.Position = new Position(p.Size.Width - b.Size.Width - 1, 1);
            b.Anchor = new Anchor(true, true, true, false);
            b.OnClick += delegate (object sender) { Close(); };

            FillTable(t);
        }
    }
}
