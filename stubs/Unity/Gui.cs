// Stand-in for Unity's immediate-mode GUI (not Unity): GUI, GUILayout, GUILayoutOption,
// GUIUtility, EditorGUILayout, EditorGUIUtility, Handles, MouseCursor, EditorApplication.
// Nothing is drawn: each control becomes one numbered line of the screen record, and returns
// the host's input when it is the control that the input targets (UnityStandIn.Imgui).
using System;
using System.Diagnostics;
using System.Globalization;
using UnityStandIn;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal GUILayoutOption(string type, float value)
        {
            Type = type;
            Value = value;
        }

        internal string Type { get; }

        internal float Value { get; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        private static readonly GUISkin defaultSkin = new GUISkin();

        public static bool enabled { get; set; } = true;

        public static GUISkin skin
        {
            get
            {
                return defaultSkin;
            }
        }

        public static void Label(Rect position, string text)
        {
            GUILayout.LabelLine(text);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            GUILayout.LabelLine(text);
        }

        public static bool Button(Rect position, string text)
        {
            return Imgui.Control("button", text ?? "") != null;
        }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            return Imgui.Window(id, clientRect, func, text);
        }

        /// <summary>
        /// Empty, so a window cannot be dragged here, while Unity's DragWindow lets the mouse move
        /// the window.
        /// </summary>
        public static void DragWindow()
        {
        }
    }

    public static class GUILayout
    {
        /// <summary>
        /// The controls in this stub ignore their options, so a size set this way changes nothing,
        /// while Unity's layout sizes controls by these options.
        /// </summary>
        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption("Width", width);
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption("Height", height);
        }

        public static GUILayoutOption MinHeight(float minHeight)
        {
            return new GUILayoutOption("MinHeight", minHeight);
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            LabelLine(text);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            LabelLine(text);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return Imgui.Control("button", text ?? "") != null;
        }

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            ControlInput input = Imgui.Control("toggle", text ?? "", null, value ? "on" : "off");
            return input != null ? !value : value;
        }

        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return TextLine(text);
        }

        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return TextLine(text);
        }

        public static int Toolbar(int selected, string[] texts, GUIStyle style, params GUILayoutOption[] options)
        {
            ControlInput input = Imgui.Control("toolbar", null, null, "", Copy(texts), selected);
            return input != null ? input.Index : selected;
        }

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void BeginArea(Rect screenRect, GUIStyle style)
        {
        }

        public static void EndArea()
        {
        }

        /// <summary>
        /// Returns the position unchanged, so nothing ever scrolls, while Unity returns the
        /// position after the user scrolled.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        // Empty labels draw nothing that is listed.
        internal static void LabelLine(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                Imgui.Control("label", text);
            }
        }

        internal static string TextLine(string text)
        {
            ControlInput input = Imgui.Control("text", text ?? "");
            return input != null ? input.Value : text;
        }

        internal static string[] Copy(string[] texts)
        {
            return texts == null ? new string[0] : (string[])texts.Clone();
        }
    }

    public static class GUIUtility
    {
        /// <summary>
        /// A plain stored value: setting it moves no keyboard focus, unlike Unity, where it picks
        /// the control that has the keyboard.
        /// </summary>
        public static int keyboardControl { get; set; }
    }
}

namespace UnityEditor
{
    using UnityEngine;

    public enum MouseCursor
    {
        Arrow,
        ResizeHorizontal,
        ResizeVertical
    }

    public static class EditorGUILayout
    {
        public static int IntField(int value, GUIStyle style, params GUILayoutOption[] options)
        {
            ControlInput input = Imgui.Control("int", value.ToString(CultureInfo.InvariantCulture));
            return input != null ? int.Parse(input.Value, CultureInfo.InvariantCulture) : value;
        }

        public static int Popup(int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options)
        {
            return PopupLine(selectedIndex, displayedOptions);
        }

        public static int Popup(int selectedIndex, string[] displayedOptions, GUIStyle style, params GUILayoutOption[] options)
        {
            return PopupLine(selectedIndex, displayedOptions);
        }

        private static int PopupLine(int selectedIndex, string[] displayedOptions)
        {
            ControlInput input = Imgui.Control("popup", null, null, "", GUILayout.Copy(displayedOptions), selectedIndex);
            return input != null ? input.Index : selectedIndex;
        }
    }

    public static class EditorGUIUtility
    {
        /// <summary>
        /// Always false here, as under Unity's light skin, while Unity gives true under the dark
        /// skin.
        /// </summary>
        public static bool isProSkin
        {
            get
            {
                return false;
            }
        }

        public static void AddCursorRect(Rect position, MouseCursor mouse)
        {
        }
    }

    public static class Handles
    {
        public static void DrawBezier(Vector3 startPosition, Vector3 endPosition, Vector3 startTangent, Vector3 endTangent, Color color, Texture2D texture, float width)
        {
        }
    }

    public static class EditorApplication
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>
        /// Real seconds since the stand-in was loaded.
        /// </summary>
        public static double timeSinceStartup
        {
            get
            {
                return clock.Elapsed.TotalSeconds;
            }
        }
    }
}
