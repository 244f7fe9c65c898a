/*
 * A labelled toggle that holds one boolean and raises OnChange when that value actually changes,
 * whether the user clicks it or code sets Checked. Init stores the text and state, registers
 * DrawInherited for drawing, then turns AutoSize off and gives the control a fixed width of 150.
 * DrawInherited reads the toggle on each GUI pass and routes any new value through Checked, so the
 * event fires there too.
 */
using System;

using UnityEngine;
using UnityEditor;

namespace LANNETEC.OGUI
{
    public class CheckBox : Inline
    {

        public delegate void OnChangeHandler(object sender);

        private string _text = "";
        private bool _value = false;

        public event OnChangeHandler OnChange;

        /// <summary>
        /// A call with no arguments binds here rather than to either all-optional overload, because
        /// C# prefers the candidate that needs no default arguments.
        /// </summary>
        public CheckBox() {
            Init(false, "CheckBox");
        }

        public CheckBox(bool check = false, string text = "CheckBox") 
        {
            Init(check, text);
        }

        public CheckBox(string text = "CheckBox", bool check = false)
        {
            Init(check, text);
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                this.ChangeText(value);
            }
        }

        public bool Checked 
        {
            get {
                return _value;
            }
            set 
            {
                this.SetValue(value);
            }
        }

        private void SetValue(bool newValue) 
        {
            // Setting the current value again is ignored, so OnChange reports real changes only.
            if (newValue == _value)
            {
                return;
            }

            _value = newValue;
            if (OnChange != null)
            {
                OnChange(this);
            }
        }

        private void ChangeText(string newVal)
        {
            if (newVal != _text)
            {
                _text = newVal;
                if (AutoSize)
                {
                    SetSizeFromContent();
                }
            }
        }

        public override GUIContent GetContent()
        {
            return new GUIContent(_text);
        }

        public override GUIStyle DefaultStyle()
        {
            return new GUIStyle(new GUIStyle(GUI.skin.toggle) { margin = new RectOffset(3, 0, 1, 0), padding = new RectOffset(18, 18, 1, 1)});
        }




        private void DrawInherited() 
        {
            if (AutoSize)
            {
                bool newValue = GUILayout.Toggle(_value, _text, this.GetCurrentStyle());
                // The toggle hands back the current value when it is not clicked; only a flip is
                // passed on to Checked.
                if (!newValue.Equals(_value))
                {
                    Checked = newValue;
                }
            }
            else
            {
                bool newValue = GUILayout.Toggle(_value, _text, this.GetCurrentStyle(),
                    GUILayout.Width(this.Size.Width - this.GetCurrentStyle().padding.left - this.GetCurrentStyle().padding.right),
                    GUILayout.Height(this.Size.Height - this.GetCurrentStyle().padding.top - this.GetCurrentStyle().padding.bottom));
                if (!newValue.Equals(_value))
                {
                    Checked = newValue;
                }
            }
        }

        private void Init(bool check, string text) 
        {
            _text = text;
            // Assigned directly rather than through Checked, so the initial state raises no
            // OnChange.
            _value = check;

            this.InheritedContent = this.DrawInherited;
            SetSizeFromContent();
            // Turning AutoSize off measures again through SetSizeFromContent and enables word
            // wrap. The next line then replaces that measured size.
            this.AutoSize = false;
            // The height is the style's height for empty content at width 150, plus top and bottom
            // padding. With the default 1 and 1 padding and a CalcHeight of 16, Size becomes
            // 150x18.
            this.Size = new Size(150, GetCurrentStyle().CalcHeight(new GUIContent(), 150) + GetCurrentStyle().padding.top + GetCurrentStyle().padding.bottom);
        }
    }
}
