// Part of the stand-in for Unity (not Unity): the hooks through which the editor host and the
// tests play the editor's part: menu items, frames, the screen record, input, dialog answers,
// play mode. Input targets a control of the last recorded screen: by number (`12` or `#12`), by
// kind and rank (`text:2`, the second text line) or by text (`"Add class"` or `Add class`, the
// first line with that text; a tree row also matches its name without indentation).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using UnityEditor;
using UnityEngine;

namespace UnityStandIn
{
    public static class Host
    {
        private static readonly List<EditorWindow> windows = new List<EditorWindow>();
        // Oldest first; the last open one gets the focus back when the focused window closes.
        private static readonly List<EditorWindow> focusHistory = new List<EditorWindow>();
        private static readonly Queue<bool> answers = new Queue<bool>();
        private static EditorWindow focused;
        private static List<ScreenLine> screen = new List<ScreenLine>();
        private static EditorWindow screenWindow;
        private static string screenTitle;

        /// <summary>
        /// Called at the end of a frame in which a script under Assets/ changed; set by the host.
        /// </summary>
        public static Action ScriptReload { get; set; }

        public static EditorWindow Focused
        {
            get
            {
                return IsOpen(focused) ? focused : null;
            }
            internal set
            {
                focused = value;
                focusHistory.Remove(value);
                focusHistory.Add(value);
            }
        }

        public static IReadOnlyList<EditorWindow> Windows
        {
            get
            {
                return windows.Where(IsOpen).ToList();
            }
        }

        /// <summary>
        /// The lines recorded for the focused window in the last frame, `#N kind "text" state`.
        /// </summary>
        public static IReadOnlyList<string> Screen
        {
            get
            {
                return screen.Select(l => l.ToString()).ToList();
            }
        }

        /// <summary>
        /// The open windows' titles in opening order; the focused one starts with "* ", the others
        /// with two spaces.
        /// </summary>
        public static List<string> WindowTitles()
        {
            EditorWindow f = Focused;
            return Windows.Select(w => (ReferenceEquals(w, f) ? "* " : "  ") + w.title).ToList();
        }

        public static void Focus(string title)
        {
            EditorWindow window = Windows.FirstOrDefault(w => w.title == title);
            if (window == null)
            {
                throw new InvalidOperationException("No open window titled \"" + title + "\".");
            }
            window.Focus();
        }

        public static void Answer(bool yes)
        {
            answers.Enqueue(yes);
        }

        public static void RunMenu(string path)
        {
            MethodInfo method = FindMenuItem(path);
            if (method == null)
            {
                throw new InvalidOperationException("No [MenuItem(\"" + path + "\")] method in the loaded assemblies.");
            }

            Invoke(method, null);
            Frame();
        }

        /// <summary>
        /// One frame: OnGUI of every open window, the focused window's controls recorded; then
        /// the script reload when a script changed.
        /// </summary>
        public static void Frame()
        {
            windows.RemoveAll(w => !IsOpen(w));
            EditorWindow f = Focused;
            Imgui.StartFrame();

            foreach (EditorWindow window in windows.ToArray())
            {
                if (!IsOpen(window))
                {
                    continue;
                }

                GUI.enabled = true;
                Event.current = new Event(EventType.Repaint);
                Imgui.BeginWindow(window, ReferenceEquals(window, f));
                try
                {
                    Messages.Send(window, "OnGUI");
                }
                catch (Exception e)
                {
                    Output.Line("error: " + Describe(e));
                }
                finally
                {
                    Imgui.EndWindow();
                }
            }

            GUI.enabled = true;
            Event.current = new Event(EventType.Repaint);
            screen = f == null ? new List<ScreenLine>() : Imgui.Recorded;
            screenWindow = f;
            screenTitle = f == null ? null : f.title;

            if (Scripts.Changed)
            {
                Scripts.Changed = false;
                if (ScriptReload != null)
                {
                    ScriptReload();
                }
            }
        }

        /// <summary>
        /// One frame, then the title of the window that had the focus and its numbered lines.
        /// </summary>
        public static List<string> Show()
        {
            Frame();
            List<string> result = new List<string>();
            result.Add("== " + (screenTitle ?? "(no window)") + " ==");
            result.AddRange(Screen);
            return result;
        }

        /// <summary>
        /// A button or toggle is clicked, a tree row selected; a GUI.Window, or a label in one, is
        /// pressed (MouseDown, then MouseUp the next frame). A control in a GUI.Window presses
        /// that window too.
        /// </summary>
        public static void Click(string target)
        {
            ScreenLine line = Resolve(target);
            List<FramePlan> plans = new List<FramePlan>();
            AddClick(plans, line, true, InputAction.TreeClick);
            Run(plans);
        }

        /// <summary>
        /// A tree row is selected, and the next frame double-clicked; anything else is clicked
        /// twice in a row.
        /// </summary>
        public static void DoubleClick(string target)
        {
            ScreenLine line = Resolve(target);
            List<FramePlan> plans = new List<FramePlan>();
            if (line.Kind == "tree")
            {
                AddClick(plans, line, true, InputAction.TreeDoubleClick);
                plans.Add(new FramePlan());
            }
            else
            {
                AddClick(plans, line, true, InputAction.TreeClick);
                AddClick(plans, line, false, InputAction.TreeClick);
            }
            Run(plans);
        }

        /// <summary>
        /// A text or int field gets the text in place of its value.
        /// </summary>
        public static void Type(string target, string text)
        {
            ScreenLine line = Resolve(target);
            text = text ?? "";
            if (line.Kind != "text" && line.Kind != "int")
            {
                throw new InvalidOperationException("#" + line.Number + " is a " + line.Kind + ", not a text or int field.");
            }
            if (line.Kind == "int" && !int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
            {
                throw new InvalidOperationException("\"" + text + "\" is not a whole number.");
            }

            ControlInput input = InputFor(line, true, InputAction.Type);
            input.Value = line.Kind == "int" ? text.Trim() : text;
            Run(WithPress(input, line));
        }

        /// <summary>
        /// A popup or toolbar selects the option with that text.
        /// </summary>
        public static void Select(string target, string option)
        {
            ScreenLine line = Resolve(target);
            if (line.Kind != "popup" && line.Kind != "toolbar")
            {
                throw new InvalidOperationException("#" + line.Number + " is a " + line.Kind + ", not a popup or toolbar.");
            }
            option = option ?? "";
            int index = Array.IndexOf(line.Options, option);
            if (index < 0 && option.Length >= 2 && option.StartsWith("\"") && option.EndsWith("\""))
            {
                index = Array.IndexOf(line.Options, option.Substring(1, option.Length - 2));
            }
            if (index < 0)
            {
                throw new InvalidOperationException("#" + line.Number + " has no option \"" + option + "\" (" + string.Join(" | ", line.Options) + ").");
            }

            ControlInput input = InputFor(line, true, InputAction.Select);
            input.Index = index;
            Run(WithPress(input, line));
        }

        /// <summary>
        /// Drags the GUI.Window of the target (the window line or a control in it): MouseDown;
        /// then GUI.Window returns the rect moved by dx, dy and the function sees MouseDrag; then
        /// MouseUp.
        /// </summary>
        public static void Drag(string target, float dx, float dy)
        {
            ScreenLine line = Resolve(target);
            if (line.WindowId < 0 && line.Kind != "window")
            {
                throw new InvalidOperationException("#" + line.Number + " is not a GUI.Window and does not lie in one.");
            }

            int id = WindowIdOf(line);
            List<FramePlan> plans = new List<FramePlan>();
            plans.Add(new FramePlan { Press = Press(id, EventType.MouseDown) });
            WindowPress drag = Press(id, EventType.MouseDrag);
            drag.Dx = dx;
            drag.Dy = dy;
            plans.Add(new FramePlan { Press = drag });
            plans.Add(new FramePlan { Press = Press(id, EventType.MouseUp) });
            Run(plans);
        }

        /// <summary>
        /// Adds the MonoBehaviour type of that name (Name or FullName) to a new scene object, calls
        /// its Start and Update, opens and focuses the "Game" window, then runs one frame.
        /// </summary>
        public static void Play(string typeName)
        {
            System.Type type = FindBehaviour(typeName);
            if (type == null)
            {
                throw new InvalidOperationException("No MonoBehaviour type named \"" + typeName + "\" in the loaded assemblies.");
            }

            GameObject go = new GameObject();
            go.name = type.Name;
            Component component = go.AddComponent(type);
            Messages.Send(component, "Start");
            Messages.Send(component, "Update");
            EditorWindow.GetWindow(typeof(GameWindow), false, "Game");
            Frame();
        }

        internal static EditorWindow FindOpen(System.Type type)
        {
            return windows.FirstOrDefault(w => IsOpen(w) && type.IsInstanceOfType(w));
        }

        internal static void Opened(EditorWindow window)
        {
            windows.Add(window);
        }

        internal static void Closed(EditorWindow window)
        {
            windows.Remove(window);
            focusHistory.Remove(window);
            if (ReferenceEquals(focused, window))
            {
                focused = null;
                EditorWindow previous = focusHistory.LastOrDefault(IsOpen);
                if (previous != null)
                {
                    previous.Focus();
                }
            }
        }

        /// <summary>
        /// The queued answer of the next dialog: true for OK, false for cancel; true when none is
        /// queued.
        /// </summary>
        internal static bool NextAnswer()
        {
            return answers.Count == 0 || answers.Dequeue();
        }

        private static bool IsOpen(EditorWindow window)
        {
            return (object)window != null && !window.closed && window != null;
        }

        private static ScreenLine Resolve(string target)
        {
            if (screenWindow == null || !IsOpen(screenWindow))
            {
                throw new InvalidOperationException("No window on the screen; run a frame (show) first.");
            }

            string t = (target ?? "").Trim();
            ScreenLine found = null;
            Match kindRank = Regex.Match(t, "^(label|button|toggle|text|int|popup|toolbar|tree|window):([0-9]+)$");
            if (Regex.IsMatch(t, "^#?[0-9]+$"))
            {
                int number = int.Parse(t.TrimStart('#'), CultureInfo.InvariantCulture);
                found = screen.FirstOrDefault(l => l.Number == number);
            }
            else if (kindRank.Success)
            {
                int rank = int.Parse(kindRank.Groups[2].Value, CultureInfo.InvariantCulture);
                found = screen.Where(l => l.Kind == kindRank.Groups[1].Value).Skip(rank - 1).FirstOrDefault();
            }
            else
            {
                if (t.Length >= 2 && t.StartsWith("\"") && t.EndsWith("\""))
                {
                    t = t.Substring(1, t.Length - 2);
                }
                found = screen.FirstOrDefault(l => l.Text == t || l.Name == t);
            }

            if (found == null)
            {
                throw new InvalidOperationException("No control " + target + " on the screen of \"" + screenTitle + "\".");
            }
            if (found.Disabled)
            {
                throw new InvalidOperationException("#" + found.Number + " " + found.Kind + " is disabled.");
            }
            return found;
        }

        private static void AddClick(List<FramePlan> plans, ScreenLine line, bool first, InputAction treeAction)
        {
            switch (line.Kind)
            {
                case "button":
                case "toggle":
                    plans.AddRange(WithPress(InputFor(line, first, InputAction.Click), line));
                    break;
                case "tree":
                    plans.AddRange(WithPress(InputFor(line, first, treeAction), line));
                    break;
                case "window":
                case "label":
                    if (line.Kind == "label" && line.WindowId < 0)
                    {
                        throw new InvalidOperationException("#" + line.Number + " is a label outside a GUI.Window; it cannot be clicked.");
                    }
                    plans.Add(new FramePlan { Press = Press(WindowIdOf(line), EventType.MouseDown) });
                    plans.Add(new FramePlan { Press = Press(WindowIdOf(line), EventType.MouseUp) });
                    break;
                default:
                    throw new InvalidOperationException("#" + line.Number + " is a " + line.Kind + "; use type or select.");
            }
        }

        // The first frame finds the control by its number; later frames by kind, text and rank.
        private static ControlInput InputFor(ScreenLine line, bool first, InputAction action)
        {
            return new ControlInput
            {
                Window = screenWindow,
                Number = first ? line.Number : 0,
                Key = line.Key,
                Occurrence = line.Occurrence,
                Kind = line.Kind,
                Action = action,
                Target = line.ToString()
            };
        }

        // A control in a GUI.Window also presses the window: MouseDown now, MouseUp next frame.
        private static List<FramePlan> WithPress(ControlInput input, ScreenLine line)
        {
            List<FramePlan> plans = new List<FramePlan>();
            if (line.WindowId < 0)
            {
                plans.Add(new FramePlan { Control = input });
                return plans;
            }
            plans.Add(new FramePlan { Control = input, Press = Press(line.WindowId, EventType.MouseDown) });
            plans.Add(new FramePlan { Press = Press(line.WindowId, EventType.MouseUp) });
            return plans;
        }

        private static int WindowIdOf(ScreenLine line)
        {
            return line.Kind == "window" ? line.OwnWindowId : line.WindowId;
        }

        private static WindowPress Press(int id, EventType type)
        {
            return new WindowPress { Window = screenWindow, Id = id, Type = type };
        }

        /// <summary>
        /// Runs the input's frames, then one more frame; a planned input that found no control
        /// is reported afterwards.
        /// </summary>
        private static void Run(List<FramePlan> plans)
        {
            string lost = null;
            try
            {
                foreach (FramePlan plan in plans)
                {
                    Imgui.Plan = plan;
                    Frame();
                    if (lost == null && plan.Control != null && !plan.Control.Done)
                    {
                        lost = "The input for " + plan.Control.Target + " was lost: that control was not drawn (or was disabled) in frame " + Imgui.FrameNumber + ".";
                    }
                    // A window gone before its MouseUp (e.g. hidden by the click) is no error.
                    if (lost == null && plan.Press != null && !plan.Press.Done && plan.Press.Type != EventType.MouseUp)
                    {
                        lost = "The " + plan.Press.Type + " for GUI.Window " + plan.Press.Id + " was lost: that window was not drawn in frame " + Imgui.FrameNumber + ".";
                    }
                }
            }
            finally
            {
                Imgui.Plan = null;
            }

            Frame();
            if (lost != null)
            {
                throw new InvalidOperationException(lost);
            }
        }

        private static MethodInfo FindMenuItem(string path)
        {
            foreach (Assembly assembly in LoadedNewestFirst())
            {
                if (!UsesStandIn(assembly))
                {
                    continue;
                }
                foreach (System.Type type in TypesOf(assembly))
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        foreach (MenuItem item in method.GetCustomAttributes<MenuItem>(false))
                        {
                            if (item.menuItem == path)
                            {
                                return method;
                            }
                        }
                    }
                }
            }
            return null;
        }

        private static System.Type FindBehaviour(string name)
        {
            foreach (Assembly assembly in LoadedNewestFirst())
            {
                if (!UsesStandIn(assembly))
                {
                    continue;
                }
                foreach (System.Type type in TypesOf(assembly))
                {
                    if ((type.Name == name || type.FullName == name) && typeof(MonoBehaviour).IsAssignableFrom(type) && !type.IsAbstract)
                    {
                        return type;
                    }
                }
            }
            return null;
        }

        // Newest first, so that the scripts of the last reload win over older copies.
        private static IEnumerable<Assembly> LoadedNewestFirst()
        {
            return AppDomain.CurrentDomain.GetAssemblies().Reverse();
        }

        private static bool UsesStandIn(Assembly assembly)
        {
            Assembly standIn = typeof(Host).Assembly;
            if (assembly == standIn)
            {
                return true;
            }
            try
            {
                return assembly.GetReferencedAssemblies().Any(a => a.Name == standIn.GetName().Name);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static IEnumerable<System.Type> TypesOf(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static void Invoke(MethodInfo method, object target)
        {
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        // `NullReferenceException: <message> (at Type.Method)`, as a console line.
        private static string Describe(Exception e)
        {
            string text = e.GetType().Name + ": " + e.Message;
            System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(e, false);
            if (trace.FrameCount > 0)
            {
                MethodBase method = trace.GetFrame(0).GetMethod();
                if (method != null && method.DeclaringType != null)
                {
                    text += " (at " + method.DeclaringType.FullName + "." + method.Name + ")";
                }
            }
            return text;
        }
    }
}
