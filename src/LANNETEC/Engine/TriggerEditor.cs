/*
 * An editor window built on the OGUI toolkit lets the user pick a scene from the build settings
 * and holds buttons for adding, editing and removing triggers. A menu item opens it, and
 * PrepareGUI builds the layout: a 25-pixel strip docked at the top, with a scene combo box on the
 * left and a button panel docked right. PrepareGUI also creates a horizontal split.
 */
using UnityEngine.SceneManagement;
using System.IO;
using UnityEngine;

namespace LANNETEC.Engine
{
    public class TriggerEditor : OGUI.Window
    {
        OGUI.ComboBox sceneCombo;

        public TriggerEditor()
        {

        }
        [UnityEditor.MenuItem("Unity++/Trigger Editor")]
        new public static void ShowWindow()
        {
            // The stored setting is parsed with bool.Parse, so any saved value other than a
            // boolean string throws a FormatException.
            UnityEditor.EditorWindow.GetWindow(typeof(TriggerEditor), utility: bool.Parse(Settings.GetOrSet("LANNETEC_windows_as_utility", true.ToString())), title: "Trigger Editor");
           
        }

        void FillCombo()
        {
            // Clearing first lets refills replace the list instead of appending duplicates.
            sceneCombo.Clear();
            int sceneCount = SceneManager.sceneCountInBuildSettings;
            for (int i = 0; i < sceneCount; i++)
            {
                var path = SceneUtility.GetScenePathByBuildIndex(i);
                // For example, "Assets/Scenes/Level1.unity" becomes "Level1", used as both text
                // and value, so same-named scenes in different folders look identical.
                string name = System.IO.Path.GetFileNameWithoutExtension(path);
                sceneCombo.Add(name, name, false);
            }
        }
        protected override void PrepareGUI()
        {
            var sceneAndAddPanel = new OGUI.Panel();
            sceneAndAddPanel.Dock = DockStyle.Top;
            sceneAndAddPanel.Size.Height = 25;
            sceneAndAddPanel.BorderColor = ColorSchemes.BorderColorDarker;
            sceneCombo = new OGUI.ComboBox("<Select Scene>");
            sceneCombo.Parent = sceneAndAddPanel;
            sceneCombo.Position = new Position(5, 2);
            // Must run after sceneCombo is constructed, since FillCombo dereferences it.
            FillCombo();
            sceneCombo.OnChange += SceneCombo_OnChange;

            // The first panel takes 25 percent.
            var split = new SplitContainer(SplitContainer.ModeType.Horizontal, 25, SplitContainer.SizeType.Percentage, SplitContainer.PanelWho.First);
            split.Dock = DockStyle.Fill;
            
            var addButton = new OGUI.Button("Add trigger");
            addButton.Anchor = new Anchor(true, true, false, false);
            addButton.Position = new Position(3, 3);

            var editButton = new OGUI.Button("Edit trigger");
            editButton.Anchor = new Anchor(true, true, false, false);
            // Each button starts 3 pixels after the previous one ends, so widths must be known
            // before parenting.
            editButton.Position = new Position(addButton.Position.X + addButton.Size.Width + 3, 3);

            var removeButton = new OGUI.Button("Remove trigger");
            removeButton.Anchor = new Anchor(true, true, false, false);
            removeButton.Position = new Position(editButton.Position.X + editButton.Size.Width + 3, 3);

            var buttonsPanel = new OGUI.Panel(sceneAndAddPanel);
            // With widths w1, w2 and w3, the buttons end at 9+w1+w2+w3, and the added 12 allows
            // three leading gaps plus a trailing one.
            buttonsPanel.Size = new Size(addButton.Size.Width + removeButton.Size.Width + editButton.Size.Width + 12, sceneAndAddPanel.Size.Height);
            buttonsPanel.Dock = DockStyle.Right;
            addButton.Parent = buttonsPanel;
            editButton.Parent = buttonsPanel;
            removeButton.Parent = buttonsPanel;
        }

        private void SceneCombo_OnChange(object sender)
        {
            
        }
    }
}
