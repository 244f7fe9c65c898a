/*
 * A push button that draws its caption with GUILayout.Button and raises OnClick, with itself as
 * sender, on the frame a click is reported. Construction stores the text, registers DrawInherited
 * as InheritedContent, and sizes the control from its caption. While AutoSize is on, layout sizes
 * the button; otherwise the stored Size, less the style padding, fixes it.
 */
using UnityEngine;
using UnityEditor;

namespace LANNETEC.OGUI
{
	public class Button : Inline
    {

        public delegate void OnClickHandler(object sender);


        private string _text = "";

        public event OnClickHandler OnClick;

        public Button() 
        {
            // Name is assigned during base construction, so the caption starts as whatever Name
            // holds then.
            Init(this.Name);
        }

        public Button(string text) 
        {
            Init(text);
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

        private void Init(string text) 
        {
            _text = text;
            this.InheritedContent = this.DrawInherited;
            SetSizeFromContent();
        }

        private void DrawInherited() 
        {
            if (AutoSize)
            {
                if (GUILayout.Button(_text, this.GetCurrentStyle()))
                {
                    if (OnClick != null)
                    {
                        OnClick(this);
                    }
                }
            }
            else
            {
                // Example: Size 120x30 with padding 6 left and right and 3 top and bottom gives a
                // 108x24 layout box.
                if (GUILayout.Button(_text, this.GetCurrentStyle(),
                    GUILayout.Width(this.Size.Width - this.GetCurrentStyle().padding.left - this.GetCurrentStyle().padding.right),
                    GUILayout.Height(this.Size.Height - this.GetCurrentStyle().padding.top - this.GetCurrentStyle().padding.bottom)))
                {
                    if (OnClick != null)
                    {
                        OnClick(this);
                    }
                }
            }
        }

        private void ChangeText(string newVal) 
        {
            if (newVal != _text)
            {
                _text = newVal;
                // With a fixed size the caption changes but Size stays as it was.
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
            return new GUIStyle(new GUIStyle(GUI.skin.button) { margin = new RectOffset(0, 0, 0, 0) });
        }

	}
}
