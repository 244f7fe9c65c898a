// Stand-in for Unity's IMGUI styles (not Unity): GUIStyle, GUIStyleState, GUIContent, GUISkin,
// RectOffset, Font, FontStyle and the editor's EditorStyles. Nothing is rendered; sizes come from
// fixed metrics (7 px a character, 16 px a line) plus the style's padding.
using System;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public class Font : Object
    {
    }

    public class RectOffset
    {
        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        /// <summary>
        /// The offsets are read-only here, while Unity's can be set, so to change a style's padding
        /// or margin you must assign a new RectOffset.
        /// </summary>
        public int left { get; }

        public int right { get; }

        public int top { get; }

        public int bottom { get; }

        internal RectOffset Copy()
        {
            return new RectOffset(left, right, top, bottom);
        }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }

        public Color textColor { get; set; }

        internal GUIStyleState Copy()
        {
            return new GUIStyleState { background = background, textColor = textColor };
        }
    }

    public class GUIContent
    {
        public GUIContent()
        {
            text = "";
        }

        public GUIContent(string text)
        {
            this.text = text ?? "";
        }

        public GUIContent(GUIContent src)
        {
            text = src == null ? "" : src.text;
        }

        internal string text { get; set; }
    }

    public class GUIStyle
    {
        internal const float CharWidth = 7f;
        internal const float LineHeight = 16f;

        private static readonly GUIStyle noneStyle = new GUIStyle();

        public GUIStyle()
        {
            padding = new RectOffset(0, 0, 0, 0);
            margin = new RectOffset(0, 0, 0, 0);
            normal = new GUIStyleState();
            hover = new GUIStyleState();
            focused = new GUIStyleState();
            active = new GUIStyleState();
            fontStyle = FontStyle.Normal;
        }

        // A copy owns its own offsets and states, so changing it leaves the original as it is.
        public GUIStyle(GUIStyle other)
            : this()
        {
            if (other == null)
            {
                return;
            }

            padding = other.padding.Copy();
            margin = other.margin.Copy();
            normal = other.normal.Copy();
            hover = other.hover.Copy();
            focused = other.focused.Copy();
            active = other.active.Copy();
            font = other.font;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            wordWrap = other.wordWrap;
            fixedHeight = other.fixedHeight;
        }

        public static GUIStyle none
        {
            get
            {
                return noneStyle;
            }
        }

        public RectOffset padding { get; set; }

        public RectOffset margin { get; set; }

        /// <summary>
        /// The states cannot be replaced here, unlike Unity, where normal, hover, focused and
        /// active have setters, so you must change their fields instead.
        /// </summary>
        public GUIStyleState normal { get; private set; }

        public GUIStyleState hover { get; private set; }

        public GUIStyleState focused { get; private set; }

        public GUIStyleState active { get; private set; }

        public Font font { get; set; }

        public int fontSize { get; set; }

        public FontStyle fontStyle { get; set; }

        public bool wordWrap { get; set; }

        public float fixedHeight { get; set; }

        /// <summary>
        /// Widest line times 7 plus horizontal padding; lines times 16 plus vertical padding (or
        /// fixedHeight when set).
        /// </summary>
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = Lines(content);
            int widest = 0;
            foreach (string line in lines)
            {
                widest = Math.Max(widest, line.Length);
            }

            float width = widest * CharWidth + padding.left + padding.right;
            float height = fixedHeight > 0 ? fixedHeight : lines.Length * LineHeight + padding.top + padding.bottom;
            return new Vector2(width, height);
        }

        /// <summary>
        /// Lines times 16 plus vertical padding; with wordWrap a line longer than the width inside
        /// the padding takes several lines.
        /// </summary>
        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0)
            {
                return fixedHeight;
            }

            int count = 0;
            float inner = width - padding.left - padding.right;
            int perLine = Math.Max(1, (int)(inner / CharWidth));
            foreach (string line in Lines(content))
            {
                if (wordWrap && line.Length > perLine)
                {
                    // Wrapping counts characters, not words, unlike Unity, which breaks lines
                    // between words. With a width of 100 and padding of 3 and 3, 94 / 7 gives 13
                    // characters a line, so a 30-character line takes (30 + 12) / 13 = 3 lines.
                    count += (line.Length + perLine - 1) / perLine;
                }
                else
                {
                    count++;
                }
            }

            return count * LineHeight + padding.top + padding.bottom;
        }

        private static string[] Lines(GUIContent content)
        {
            string text = content == null || content.text == null ? "" : content.text;
            return text.Replace("\r\n", "\n").Split('\n');
        }

        internal static GUIStyle Make(int left, int right, int top, int bottom)
        {
            GUIStyle style = new GUIStyle();
            style.padding = new RectOffset(left, right, top, bottom);
            style.margin = new RectOffset(4, 4, 2, 2);
            return style;
        }
    }

    public class GUISkin
    {
        internal GUISkin()
        {
            button = GUIStyle.Make(6, 6, 2, 3);
            label = GUIStyle.Make(2, 2, 1, 2);
            textField = GUIStyle.Make(3, 3, 2, 2);
            toggle = GUIStyle.Make(15, 0, 2, 2);
            window = GUIStyle.Make(6, 6, 20, 6);
        }

        /// <summary>
        /// The skin's styles cannot be replaced here, unlike Unity's GUISkin, whose style
        /// properties have setters.
        /// </summary>
        public GUIStyle button { get; }

        public GUIStyle label { get; }

        public GUIStyle textField { get; }

        public GUIStyle toggle { get; }

        public GUIStyle window { get; }
    }
}

namespace UnityEditor
{
    using UnityEngine;

    public static class EditorStyles
    {
        private static readonly GUIStyle toolbarButtonStyle = GUIStyle.Make(6, 6, 2, 2);
        private static readonly GUIStyle toolbarStyle = GUIStyle.Make(6, 6, 0, 0);
        private static readonly GUIStyle labelStyle = GUIStyle.Make(2, 2, 1, 2);
        private static readonly GUIStyle popupStyle = GUIStyle.Make(6, 14, 2, 2);
        private static readonly GUIStyle numberFieldStyle = GUIStyle.Make(3, 3, 2, 2);

        public static GUIStyle toolbarButton
        {
            get
            {
                return toolbarButtonStyle;
            }
        }

        public static GUIStyle toolbar
        {
            get
            {
                return toolbarStyle;
            }
        }

        public static GUIStyle label
        {
            get
            {
                return labelStyle;
            }
        }

        public static GUIStyle popup
        {
            get
            {
                return popupStyle;
            }
        }

        public static GUIStyle numberField
        {
            get
            {
                return numberFieldStyle;
            }
        }
    }
}
