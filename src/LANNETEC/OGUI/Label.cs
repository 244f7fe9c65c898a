/*
 * Text control drawn with GUILayout.Label, with font, size and bold/italic taken from constructor
 * arguments and applied to the style from GetCurrentStyle. With AutoSize on, layout sizes the
 * label. Otherwise the label is forced to the control's size less the style padding.
 */
using UnityEngine;

namespace LANNETEC.OGUI {
    public class Label : Inline {
        private string _text = "";
        private Font _font = null;
        private GUIStyle _style = null;

        /// <summary>
        /// Uses the control's Name as the text.
        /// </summary>
        public Label() {
            Init(this.Name);
        }

        public Label(string text) {
            Init(text);
        }

        public Label(string text, Font font) {
            Init(text, font);
        }

        public Label(string text, bool bold) {
            Init(text, null, bold);
        }

        public Label(string text, bool bold, bool italic) {
            Init(text, null, bold, italic);
        }

        public Label(string text, int size) {
            Init(text, null, false, false, size);
        }

        public Label(string text, bool bold, bool italic, int size) {
            Init(text, null, bold, italic, size);
        }

        public string Text { get { return _text;  } set { ChangeText(value); }  }

        public Font Font { get { return _font;  } set { SetFont(value); }  }

        /// <summary>
        /// A null font is replaced by the current style's font before being stored.
        /// </summary>
        private void SetFont(Font newFont) {
            if (newFont == null) {
                newFont = GetCurrentStyle().font;
            }
            this._font = newFont;
            this._style.font = newFont;
        }

        private void Init(string text, Font font = null, bool bold = false, bool italic = false, int size = -1) {
          
            _style = GetCurrentStyle();

            this._text = text;
            SetFont(font);

            // Zero or negative sizes, including the default -1, keep the current style's font
            // size.
            if (size > 0) {
                this._style.fontSize = size;
            } else {
                this._style.fontSize = GetCurrentStyle().fontSize;
            }

            if (bold && italic) {
                this._style.fontStyle = FontStyle.BoldAndItalic;
            }
            if (bold && !italic) {
                this._style.fontStyle = FontStyle.Bold;
            }
            if (!bold && italic) {
                this._style.fontStyle = FontStyle.Italic;
            }
            if (!bold && !italic) {
                this._style.fontStyle = FontStyle.Normal;
            }

            this.InheritedContent = DrawInherited;
            this.SetSizeFromContent();
        }

        private void DrawInherited() {
            if (this.AutoSize) {
                GUILayout.Label(this._text, GetCurrentStyle());
            } else {
                // Width and height exclude the padding: a 100-wide control with padding 3 on each
                // side gets a 94-wide label.
                GUILayout.Label(this._text, GetCurrentStyle(), GUILayout.Width(this.Size.Width - GetCurrentStyle().padding.left - GetCurrentStyle().padding.right), GUILayout.Height(this.Size.Height - GetCurrentStyle().padding.top - GetCurrentStyle().padding.bottom));
            }
        }

        /// <summary>
        /// Assigning the same text does nothing; a new text resizes the control only when AutoSize
        /// is on.
        /// </summary>
        private void ChangeText(string newVal) {
            if (newVal != this._text) {
                this._text = newVal;
                if (this.AutoSize) {
                    this.SetSizeFromContent();
                }
            }
        }

        public override GUIContent GetContent() {
            return new GUIContent(this.Text);
        }

        public override GUIStyle DefaultStyle() {
            // The skin's label style with its margin removed, so the label starts exactly at its
            // layout position.
            return new GUIStyle(new GUIStyle(GUI.skin.label) { margin = new RectOffset(0, 0, 0, 0) });
        }
    }

}
