/*
 * Provides a text input control whose value is held in _value. Every change, whether set from code
 * or typed by the user, goes through ChangeValue, which truncates the text to the length limit,
 * checks it against the regex mask, stores it and raises OnChange. Init registers DrawInherited as
 * the control's content. DrawInherited draws a single-line field when AutoSize is on and otherwise
 * a scrolling multi-line area. ReadOnly only blocks edits that come back from the drawn control,
 * so setting Value in code still works.
 */
using System.Text.RegularExpressions;
using UnityEditor;
using UnityEngine;

namespace LANNETEC.OGUI
{
    public class TextBox : Inline
    {
        public delegate void OnChangeHandler(object sender);

        public event OnChangeHandler OnChange;

        private string _value = "";
        /// <summary>
        /// -1 means no length limit, and SetMaxLength turns any lower value into -1.
        /// </summary>
        private int _maxLength = -1;
        /// <summary>
        /// An empty string means no mask; otherwise this is a regex pattern that any non-empty new
        /// value must match.
        /// </summary>
        private string _mask = "";
        private bool _readOnly = false;

        public TextBox()
        {
            Init("", -1);
        }

        public TextBox(string value)
        {
            Init(value, -1);
        }

        public TextBox(int maxLength)
        {
            Init("", maxLength);
        }

        public TextBox(string value, int maxLength)
        {
            Init(value, maxLength);
        }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                ChangeValue(value);
            }
        }

        public int MaxLength
        {
            get
            {
                return _maxLength;
            }
            set
            {
                SetMaxLength(value);
            }
        }

        public string Mask
        {
            get
            {
                return _mask;
            }
            set
            {
                _mask = value;
                // ChangeValue returns at once when given the unchanged value, so a new mask is not
                // checked against the text already held.
                ChangeValue(_value);
            }
        }

        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
            set
            {
                _readOnly = value;
            }
        }

        /// <summary>
        /// Starting y at infinity places the text area's scroll view at its bottom, and ScrollToEnd
        /// puts it back there.
        /// </summary>
        private Vector2 scroll = new Vector2(0, Mathf.Infinity);

        public void ScrollToEnd()
        {
            scroll = new Vector2(0, Mathf.Infinity);
        }

        /// <summary>
        /// The text is cut directly instead of through ChangeValue, so lowering the limit neither
        /// checks the mask nor raises OnChange. For example, "abcdef" with max 3 becomes "abc".
        /// </summary>
        private void SetMaxLength(int max)
        {
            if (max < -1)
                max = -1;

            _maxLength = max;

            if (_maxLength > -1 && _value.Length > _maxLength)
                _value = _value.Substring(0, _maxLength);
        }

        /// <summary>
        /// The initial value is stored as given, without truncation or a mask check. The default
        /// size is 150 wide, and its height is the style's height for empty content plus top and
        /// bottom padding. Because AutoSize ends up false, DrawInherited uses the multi-line
        /// branch.
        /// </summary>
        private void Init(string value, int maxLength)
        {
            _maxLength = maxLength;
            _value = value;

            InheritedContent = new InheritedContentT(DrawInherited);
            
            SetSizeFromContent();
            AutoSize = false;
            Size = new Size(150, GetCurrentStyle().CalcHeight(new GUIContent(), 150) + GetCurrentStyle().padding.top + GetCurrentStyle().padding.bottom);
        }

        private void DrawInherited()
        {
            // An edit is written back through Value only when it differs and ReadOnly is off, so a
            // read-only box shows the old text again on the next frame.
            if (AutoSize)
            {
                string ret = "";
                ret = GUILayout.TextField(_value, GetCurrentStyle());
                if (ret != _value && !ReadOnly)
                    Value = ret;
                return;
            }
            
            string r = "";
            scroll = GUILayout.BeginScrollView(scroll);
            // The area height is the larger of the wrapped content height and the inner height.
            // With Size.Height 40 and padding 1+1, the inner height is 38: content of 20 gives 38,
            // and content of 120 gives 120, which makes the view scroll.
            float contentHeight = GetCurrentStyle().CalcHeight(GetContent(), Size.Width);
            float height = Size.Height - GetCurrentStyle().padding.top - GetCurrentStyle().padding.bottom;
            float sizeHeight = contentHeight < height ? height : contentHeight;
            r = GUILayout.TextArea(_value, GetCurrentStyle(), GUILayout.Width(Size.Width - GetCurrentStyle().padding.left - GetCurrentStyle().padding.right), GUILayout.Height(sizeHeight));
            GUILayout.EndScrollView();
            if (r != _value && !ReadOnly)
                Value = r;
        }

        /// <summary>
        /// Equal values return early with no event. Truncation runs before the mask test, so the
        /// mask sees the cut text, and an empty value skips the mask. On a mismatch a dialog is
        /// shown, focus returns to the owning window, and _value keeps its old text.
        /// </summary>
        private void ChangeValue(string newVal)
        {
            if (newVal != _value)
            {
                if (_maxLength > -1 && newVal.Length > _maxLength)
                    newVal = newVal.Substring(0, _maxLength);

                if (_mask != "" && newVal != "")
                {
                    Regex r = new Regex(_mask);
                    if (!r.IsMatch(newVal))
                    {
                        EditorUtility.DisplayDialog("Invalid input", "That is not a valid input.\n\nExpected format (RegEx match):\n" + _mask + "\n\nYour change was reverted.", "OK");
                        (WindowParent as Window).Focus();
                        return;
                    }
                }

                _value = newVal;
                // Only auto-sized boxes resize to fit the new text.
                if (AutoSize)
                    SetSizeFromContent();

                if (OnChange != null)
                    OnChange(this);
            }
        }

        public override GUIContent GetContent()
        {
            return new GUIContent(_value);
        }

        /// <summary>
        /// Copies the skin's text field style and sets a margin of 4 left and 1 top, with padding
        /// of 5 on each side and 1 above and below.
        /// </summary>
        public override GUIStyle DefaultStyle()
        {
            return new GUIStyle(new GUIStyle(GUI.skin.textField)
            {
                margin = new RectOffset(4, 0, 1, 0),
                padding = new RectOffset(5, 5, 1, 1)
            });
        }
    }
}
