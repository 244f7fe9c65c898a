/*
 * An editor window, opened from the Unity++ menu, that shows when the last compilation happened, a
 * read-only compiler log, and a button that runs Compiler.CompileAll. PrepareGUI fills the log
 * from Compiler.DB.LogMemory and then hands its log TextBox to Compiler.LogBox.
 */
using System;
using System.Linq;
using UnityEditor;
using UnityEngine;
using LANNETEC.OGUI;

namespace LANNETEC.Engine
{
    public class CompilerWindow : Window
    {
        int width = 500;
        int height = 500;

        Label compTime = null;
        TextBox log = null;

        [MenuItem("Unity++/Compiler")]
        public static void ShowWindow()
        {
            // The utility-window flag comes from the "LANNETEC_windows_as_utility" setting, which
            // is stored as "True" if it is missing. Boolean.Parse only accepts true/false strings.
            EditorWindow.GetWindow(typeof(CompilerWindow), Boolean.Parse(Settings.GetOrSet("LANNETEC_windows_as_utility", true.ToString())), "Compiler");
        }

        protected override void PrepareGUI()
        {
            position = new Rect(position.x, position.y, width, height);
            minSize = new Vector2(width, height);

            Label lTime = new Label("Last time compiled:");
            lTime.Position = new Position(10, 10);

            string a = Compiler.DB.LastCompilation;
            string x = "Never";
            // An empty LastCompilation string is shown as "Never".
            if(a != "")
            {
                x = a;
            }

            compTime = new Label(x, true);
            compTime.Anchor = new Anchor(true, true, false, false);
            // Right-aligns the timestamp. With a label 120 wide, for example, x = 500 - 120 - 10 =
            // 370.
            compTime.Position = new Position(width - compTime.Size.Width - 10, 10);

            Label lLog = new Label("Compiler log:");
            lLog.Position = new Position(10, 110);

            int boxHeight = 340;

            log = new TextBox(String.Join(Environment.NewLine, Compiler.DB.LogMemory.ToArray()));
            log.Anchor = new Anchor(true, true, true, true);
            // y = 500 - 340 - 35 = 125, which puts the box just below the "Compiler log:" label at
            // y 110.
            log.Position = new Position(10, height - boxHeight - 35);
            log.AutoSize = false;
            log.Size = new Size(width - 20, boxHeight);
            log.ReadOnly = true;

            DialogConfirmPanel d1 = new DialogConfirmPanel(this, position, "Close");

            Button compile = new Button("Compile");
            compile.AutoSize = false;
            compile.Anchor = new Anchor(true, true, false, true);
            compile.Position = new Position(10, 40);
            compile.Size = new Size(width - 20, 60);
            compile.OnClick += B_OnClick;

            Compiler.LogBox = log;
        }

        private void B_OnClick(object sender)
        {
            Compiler.CompileAll();
        }
    }
}
