// Part of the stand-in for Unity (not Unity): the record of what IMGUI calls draw, one numbered
// line a control, and the delivery of the host's input to the control it targets.
using System.Collections.Generic;
using System.Text;
using UnityEditor;
using UnityEngine;

namespace UnityStandIn
{
    /// <summary>
    /// One recorded control: `#N kind "text" state`.
    /// </summary>
    internal sealed class ScreenLine
    {
        public int Number;
        public string Kind;
        // Null for popups and toolbars, which show their options instead.
        public string Text;
        // Also matched by a text target: a tree row's name without its indentation.
        public string Name;
        public string State = "";
        public bool Disabled;
        public string[] Options;
        public int Selected = -1;
        // The GUI.Window the control lies in: its id and line number (-1 and 0 when none).
        public int WindowId = -1;
        public int WindowLine;
        // A window line's own GUI.Window id.
        public int OwnWindowId = -1;
        // Rank among the lines of the same kind and text drawn before it in the same window.
        public int Occurrence;

        internal string Key
        {
            get
            {
                return Kind + "\n" + (Text ?? string.Join("|", Options ?? new string[0]));
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('#').Append(Number).Append(' ').Append(Kind).Append(' ');
            if (Options != null)
            {
                sb.Append('[');
                for (int i = 0; i < Options.Length; i++)
                {
                    if (i > 0)
                    {
                        sb.Append('|');
                    }
                    sb.Append(Escape(Options[i]));
                    if (i == Selected)
                    {
                        sb.Append('*');
                    }
                }
                sb.Append(']');
            }
            else
            {
                sb.Append('"').Append(Escape(Text)).Append('"');
            }

            string state = State;
            if (Disabled)
            {
                state = state == "" ? "disabled" : state + " disabled";
            }
            if (state != "")
            {
                sb.Append(' ').Append(state);
            }
            return sb.ToString();
        }

        internal static string Escape(string text)
        {
            return (text ?? "").Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");
        }
    }

    internal enum InputAction
    {
        Click,
        Type,
        Select,
        TreeClick,
        TreeDoubleClick
    }

    /// <summary>
    /// Input for one control in one frame, found by its number (first frame after the screen was
    /// recorded) or by kind, text and rank (later frames, when lines may have shifted).
    /// </summary>
    internal sealed class ControlInput
    {
        public EditorWindow Window;
        public int Number;
        public string Key;
        public int Occurrence;
        public string Kind;
        public InputAction Action;
        // The recorded line, for messages.
        public string Target;
        public string Value;
        public int Index;
        public bool Done;
    }

    /// <summary>
    /// A mouse event that the function of one GUI.Window sees in one frame.
    /// </summary>
    internal sealed class WindowPress
    {
        public EditorWindow Window;
        public int Id;
        public EventType Type;
        public float Dx;
        public float Dy;
        public bool Done;
    }

    internal sealed class FramePlan
    {
        public ControlInput Control;
        public WindowPress Press;
    }

    internal static class Imgui
    {
        internal static int FrameNumber;
        internal static FramePlan Plan;

        private static EditorWindow drawing;
        private static bool recording;
        private static int counter;
        private static ScreenLine lastLine;
        private static List<ScreenLine> lines = new List<ScreenLine>();
        private static Dictionary<string, int> occurrences = new Dictionary<string, int>();
        private static readonly Stack<ScreenLine> windowStack = new Stack<ScreenLine>();

        internal static List<ScreenLine> Recorded
        {
            get
            {
                return lines;
            }
        }

        internal static void StartFrame()
        {
            FrameNumber++;
            lines = new List<ScreenLine>();
        }

        internal static void BeginWindow(EditorWindow window, bool record)
        {
            drawing = window;
            recording = record;
            counter = 0;
            occurrences = new Dictionary<string, int>();
            windowStack.Clear();
        }

        internal static void EndWindow()
        {
            drawing = null;
            recording = false;
            windowStack.Clear();
        }

        /// <summary>
        /// Numbers and records one control of the window being drawn; returns the input meant for
        /// it in this frame, or null. A disabled control takes no input.
        /// </summary>
        internal static ControlInput Control(string kind, string text, string name = null, string state = "", string[] options = null, int selected = -1)
        {
            if (drawing == null)
            {
                return null;
            }

            ScreenLine line = new ScreenLine();
            line.Number = ++counter;
            line.Kind = kind;
            line.Text = text;
            line.Name = name;
            line.State = state ?? "";
            line.Disabled = !GUI.enabled;
            line.Options = options;
            line.Selected = selected;
            if (windowStack.Count > 0)
            {
                line.WindowId = windowStack.Peek().WindowId;
                line.WindowLine = windowStack.Peek().Number;
            }

            lastLine = line;
            int seen;
            occurrences.TryGetValue(line.Key, out seen);
            line.Occurrence = seen + 1;
            occurrences[line.Key] = seen + 1;

            if (recording)
            {
                lines.Add(line);
            }

            ControlInput input = Plan == null ? null : Plan.Control;
            if (input == null || input.Done || line.Disabled || !ReferenceEquals(input.Window, drawing) || input.Kind != kind)
            {
                return null;
            }

            bool hit = input.Number > 0
                ? input.Number == line.Number
                : input.Key == line.Key && input.Occurrence == line.Occurrence;
            if (!hit)
            {
                return null;
            }

            input.Done = true;
            return input;
        }

        /// <summary>
        /// Records a GUI.Window line and runs its function; the function sees the planned mouse
        /// event when the host presses this window, and a drag moves the returned rect.
        /// </summary>
        internal static Rect Window(int id, Rect rect, GUI.WindowFunction func, string title)
        {
            Rect result = rect;
            lastLine = null;
            Control("window", title ?? "");
            if (lastLine != null)
            {
                lastLine.OwnWindowId = id;
            }
            ScreenLine line = new ScreenLine { Number = counter, WindowId = id };

            Event saved = Event.current;
            WindowPress press = Plan == null ? null : Plan.Press;
            if (drawing != null && press != null && !press.Done && ReferenceEquals(press.Window, drawing) && press.Id == id)
            {
                press.Done = true;
                if (press.Type == EventType.MouseDrag)
                {
                    result = new Rect(rect.x + press.Dx, rect.y + press.Dy, rect.width, rect.height);
                }

                Event e = new Event(press.Type);
                e.button = 0;
                e.mousePosition = new Vector2(rect.width / 2, 10);
                Event.current = e;
            }

            windowStack.Push(line);
            try
            {
                if (func != null)
                {
                    func(id);
                }
            }
            finally
            {
                if (windowStack.Count > 0)
                {
                    windowStack.Pop();
                }
                Event.current = saved;
            }
            return result;
        }
    }
}
