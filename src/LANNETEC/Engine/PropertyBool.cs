using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using LANNETEC.OGUI;
using System.Xml.Serialization;
using Debug = UnityEngine.Debug;

namespace LANNETEC.Engine
{
    /// <summary>
    /// LANNETEC.Engine.PropertyBool
    /// </summary>
    [Serializable]
    [PropertyInfo(Name = "Boolean", MachineName = "LANNETEC_bool", Description = "A logical value that can be either True or False.")]
    public class PropertyBool : Property<bool>
    {
        /// <summary>
        /// XmlIgnore keeps XML serialization from writing this field; the default travels in the
        /// Serialize string instead.
        /// </summary>
        [XmlIgnore]
        public bool DefaultValue = false;

        private Dictionary<int, bool> data = new Dictionary<int, bool>();

        private CheckBox defBox;
        private CheckBox valBox;
        private int ValuePage = 0;

        /// <summary>
        /// LANNETEC.Engine.PropertyBool.PropertyBool()
        /// </summary>
        public PropertyBool()
        {
        }

        /// <summary>
        /// LANNETEC.Engine.PropertyBool.Validated(value)
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool Validated(bool value)
        {
            return value;
        }

        /// <summary>
        /// LANNETEC.Engine.PropertyBool.ValidateAll()
        /// </summary>
        private void ValidateAll()
        {
            foreach (int key in data.Keys)
            {
                data[key] = Validated(data[key]);
            }
        }


        /// <summary>
        /// LANNETEC.Engine.PropertyBool.Unpack(data)
        /// </summary>
        /// <param name="data"></param>
        public override void Unpack(string[] data)
        {
            // Data are PAIRS (int, bool) READ IN PROPERTIES.SERIALIZE()
            // Rebuild the dictionary
            this.data = DictionaryToArray<bool>.Unpack(data, Convert.ToBoolean);
        }

        /// <summary>
        /// LANNETEC.Engine.PropertyBool.Pack()
        /// </summary>
        /// <returns></returns>
        public override string[] Pack()
        {
            // Data are PAIRS (int, bool)
            // Instead of serializing a dictionary, break it into parts and serialize parts instead (pack)
            return DictionaryToArray<bool>.Pack(data);
        }

        /// <summary>
        /// LANNETEC.Engine.PropertyBool.GetDefault()
        /// </summary>
        /// <returns></returns>
        public override bool GetDefault()
        {
            return DefaultValue;
        }

        /// <summary>
        /// LANNETEC.Engine.PropertyBool.Set(data)
        /// </summary>
        /// <param name="data"></param>
        /// <param name="index"></param>
        public override void Set(bool data, int index = 0)
        {
            if (index < 0 || index >= ValueCount)
            {
                // With no declared values an out-of-range index is accepted and written as a new
                // key.
                if (this.ValueCount == 0)
                {
                    // Must be data from a template
                }
                else
                {
                    throw new Exception("Property " + MachineName + " has only " + ValueCount + " values, but index [" + index + "] was used in Set.");
                }
            }
            // Data is a dictionary, so writing any index adds or replaces that key without bounds
            // of its own.
            this.data[index] = Validated(data);
        }

        /// <summary>
        /// LANNETEC.Engine.PropertyBool.Get(index)
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public override bool Get(int index = 0)
        {
            if (index < 0 || index >= ValueCount)
            {
                if (this.ValueCount == 0)
                {
                    // Must be data from a template
                }
                else
                {
                    throw new Exception("Property " + MachineName + " has only " + ValueCount + " values, but index [" + index + "] was used in Get.");
                }
            }
            // Indexes never set fall back to the default instead of throwing.
            if (data.ContainsKey(index))
            {
                return data[index];
            }
            else
            {
                return GetDefault(); // return default value if value is not set
            }
        }

        /// <summary>
        /// LANNETEC.Engine.PropertyBool.Serialize()
        /// </summary>
        /// <returns></returns>
        protected override string Serialize()
        {
            string dictionarySerialized = DictionaryToArray<bool>.BasicSerializer.Serialize(this.data);
            // The result has two parts, the dictionary string and the default, the order
            // Deserialize expects.
            string entireString = Serializer.EncapsulateStrings(new string[2] { dictionarySerialized, DefaultValue.ToString() });
            return entireString;
        }

        /// <summary>
        /// LANNETEC.Engine.PropertyBool.Deserialize(str)
        /// </summary>
        /// <param name="str"></param>
        protected override void Deserialize(string str)
        {
            string dictionarySerialized;
            string[] entireString = Serializer.DecapsulateString(str);
            // Part 0 must be the dictionary and part 1 the default, as written by Serialize.
            dictionarySerialized = entireString[0];
            this.DefaultValue = Convert.ToBoolean(entireString[1]);
            this.data = DictionaryToArray<bool>.BasicSerializer.Deserialize(dictionarySerialized, Convert.ToBoolean);
        }

        /// <summary>
        /// LANNETEC.Engine.PropertyBool.GetDisplayValue(shorten) - Returns the display value of the dictionary, shortens 10 elements at most and appends "..." if shorten is enabled. If shorten is disabled it will return all elements in a string regardless of the former case.
        /// </summary>
        /// <returns></returns>
        public override string GetDisplayValue(bool shorten)
        {
            int maxElements = 0;
            string returnValue = "";
            string postFix = "";
            // When shortening, ten or fewer values are listed in full; more than ten, or zero (no
            // limit), go to the branch below, which lists the first ten and "...".
            if (shorten == false || (ValueCount <= 10 && ValueCount != 0))
            {
                maxElements = ValueCount;
            }
            else
            {
                postFix = "...";
                maxElements = 10;
            }

            for (int i = 0; i < maxElements; i++)
            {
                if (returnValue != "")
                {
                    returnValue += ", ";
                }
                // bool.ToString gives "True" or "False", for example "True, False".
                returnValue += this.Get(i);
            }
            return returnValue + postFix;
        }

        /// <summary>
        /// LANNETEC.Engine.PropertyBool.GUIForSetting(parent) - Draws the GUI for the Property Definition modal window.
        /// </summary>
        /// <param name="parent"></param>
        public override void GUIForSetting(Panel parent)
        {
            // ------------ Default Value --------------
            Label defaultLabel = new Label("Dafault Value:");
            defaultLabel.Parent = parent;
            defaultLabel.Position = new Position(10, 10);

            defBox = new CheckBox(DefaultValue, "True");
            defBox.Parent = parent;
            defBox.Position = new Position(100, 10);
            defBox.Size.Width = 100;
        }

        /// <summary>
        /// LANNETEC.Engine.PropertyBool.SaveGUIForSetting()
        /// </summary>
        public override void SaveGUIForSetting()
        {
            DefaultValue = defBox.Checked;
        }

        /// <summary>
        /// LANNETEC.Engine.PropertyBool.GUIForValue(parent) - Draws the GUI for the Property Value inside of the Template GUI.
        /// </summary>
        /// <param name="parent"></param>
        public override void GUIForValue(Panel parent)
        {
            // -------------- Value ------------
            Label valueLabel = new Label("Value:");
            valueLabel.Parent = parent;
            valueLabel.Position = new Position(10, 10);

            valBox = new CheckBox(Get(), "CheckBox");
            valBox.Parent = parent;
            valBox.Position = new Position(100, 10);
            valBox.Size.Width = parent.Size.Width - 110;
            valBox.Anchor = new Anchor(true, true, false, true);
            valBox.OnChange += ValBox_OnChange;

        }
        /// <summary>
        /// LANNETEC.Engine.PropertyBool.ValBox_OnChange(sender) - Internal use.
        /// </summary>
        /// <param name="sender"></param>
        private void ValBox_OnChange(object sender)
        {
            // The checkbox writes to the index of the page being shown.
            Set(valBox.Checked, ValuePage);
        }

        /// <summary>
        /// LANNETEC.Engine.PropertyBool.GUIForValueSetPage(index) - Sets the index of the value array used for setting values.
        /// </summary>
        /// <param name="index"></param>
        public override void GUIForValueSetPage(int index)
        {
            // The current page is saved before switching, otherwise an edit not yet sent through
            // OnChange would be lost when the box is reloaded.
            Set(valBox.Checked, ValuePage);
            this.ValuePage = index;
            valBox.Checked = Get(index);
        }

        /// <summary>
        /// LANNETEC.Engine.PropertyBool.GenerateSourceAttributes()
        /// </summary>
        /// <returns></returns>
        public override string GenerateSourceAttributes()
        {
            string output = "";
            return output;
        }

        /// <summary>
        /// LANNETEC.Engine.PropertyBool.GenerateSourceDeclaration(defaultValue)
        /// </summary>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public override string GenerateSourceDeclaration(bool defaultValue)
        {
            // Template declarations get "new" so they hide the field of the same name inherited
            // from the class file.
            string b = (defaultValue) ? "" : "new ";
            string m = (ExposeToInstances) ? "public" : "public const";
            // C# writes booleans as lowercase, so "True" becomes "true"; class files take the
            // default and template files take value 0.
            string output = b + m + " bool " + MachineName + " = " + ((defaultValue) ? GetDefault().ToString().ToLower() : Get().ToString().ToLower()) + ";";
            return output;
        }
    }
}
