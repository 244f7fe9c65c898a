/*
 * An editor window that exercises the class, property and template managers and the property
 * settings dialog. PrepareGUI restores a PropertyString from a stored settings string, or builds a
 * default one, and wires two buttons. One button opens the settings dialog on a serialized copy of
 * the property, and the other runs a bulk creation test. The dialog's result arrives through
 * OnModalReturn, which on OK stores the edited property under the same settings key that
 * PrepareGUI reads on the next build.
 */
using UnityEditor;

using UnityEngine;


using System;

using LANNETEC;

using LANNETEC.OGUI;

using LANNETEC.Engine;



namespace LANNETEC.OGUI

{
    public class Test2 : LANNETEC.OGUI.Window

    {

        private PropertyString prop = null;



        public static void ShowWindow()

        {

            EditorWindow.GetWindow(typeof(Test2), true, "Test2");

        }



        /// <summary>
        /// Creates 10 non-abstract classes, each with 10 int properties and 3 templates, all named
        /// from the loop counters. For example, i = 2 and k = 1 give the class "mcClass2" and the
        /// template "mcTemp2_1" under it.
        /// </summary>
        private void ManualCreationTest()

        {

            for (int i = 0; i < 10; i++)

            {

                string strI = i.ToString();

                string mcClassName = "mcClass" + strI;



                ClassManager.Create("MC Class " + strI, mcClassName, "", "Manual creation test #" + strI, false, true);



                for (int j = 0; j < 10; j++)

                {

                    string strJ = j.ToString();



                    PropertyInt pi = new PropertyInt();

                    pi.ValueCount = 1;

                    pi.Name = "MC Property " + strJ;

                    pi.MachineName = "mcProp" + strJ;



                    PropertyManager.Create(pi, mcClassName, pi.GetType().FullName, true);

                }



                for (int k = 0; k < 3; k++)

                {

                    string strK = k.ToString();

                    string templateMN = "mcTemp" + strI + "_" + strK;



                    TemplateManager.Create("MC Template " + strI + " / " + strK, templateMN, mcClassName, "", true);

                }
            }
        }



        protected override void PrepareGUI()

        {
            // A null value means nothing has been saved yet, so a default property with a
            // 10-character limit is built instead.
            string str = Settings.Get("test_str_prop");



            if (str == null)

            {
                prop = new PropertyString();

                prop.Name = "Testing property";

                prop.Description = "Just a testing property.";

                prop.MaxLength = 10;
            }

            else

            {
                prop = Serializer.FromString<PropertyString>(str);
            }



            Button btn = new Button("String property.");



            btn.OnClick += new Button.OnClickHandler(Btn_OnClick);



            OnModalReturn += new OnModalReturnHandler(Test2_OnModalReturn);



            Button mcBtn = new Button("MC Test!");



            // Only this button gets an explicit position; the first button keeps whatever default
            // Button provides.
            mcBtn.Position = new Position(50, 50);



            mcBtn.OnClick += new Button.OnClickHandler(Mc_OnClick);
        }



        private void Mc_OnClick(object sender)

        {
            ManualCreationTest();
        }



        private void Test2_OnModalReturn(DialogResult result, Type childType, object sender)

        {
            // The edited property is persisted only when the dialog is confirmed with OK. The
            // dialog edited a serialized copy, so the property is read back from it first.
            if (result == DialogResult.OK)

            {
                prop = Serializer.FromString<PropertyString>(((PropertyWindowInstanceSettings)sender).PropertyRecord.PropertySerialized);

                Settings.Set("test_str_prop", Serializer.ToString<PropertyString>(prop));
            }
        }



        private void Btn_OnClick(object sender)

        {
            // The dialog gets a new record whose serialized string is taken from prop, together
            // with this window and a title.
            PropertyWindow.ShowSettings(new PropertyRecord() { PropertySerialized = prop.ToSerialized(typeof(PropertyString).FullName) }, this, "Property settings");
        }
    }
}
