// Stand-in for Unity's EditorWindow (not Unity): the open windows and the focus are kept by
// UnityStandIn.Host; OnGUI, OnFocus and OnDestroy are Unity messages found through reflection.
using System;
using UnityEngine;
using UnityStandIn;

namespace UnityEditor
{
    public class EditorWindow : ScriptableObject
    {
        internal string title = "";
        internal bool closed;

        public Rect position { get; set; } = new Rect(100, 100, 800, 600);

        public Vector2 minSize { get; set; }

        public static EditorWindow GetWindow(Type t)
        {
            return Open(t, null);
        }

        public static EditorWindow GetWindow(Type t, bool utility, string title)
        {
            return Open(t, title);
        }

        /// <summary>
        /// The open window of that type, or a new one; either way it gets the focus. OnGUI is not
        /// called here, so callers can set fields on the window first.
        /// </summary>
        private static EditorWindow Open(Type t, string title)
        {
            if (t == null)
            {
                throw new ArgumentNullException(nameof(t));
            }
            if (!typeof(EditorWindow).IsAssignableFrom(t))
            {
                throw new ArgumentException("GetWindow: " + t.FullName + " is not an EditorWindow.");
            }

            EditorWindow window = Host.FindOpen(t);
            if (window == null)
            {
                window = (EditorWindow)CreateInstance(t);
                window.title = title ?? t.Name;
                Host.Opened(window);
            }
            else if (title != null)
            {
                window.title = title;
            }

            window.Focus();
            return window;
        }

        /// <summary>
        /// Calls OnDestroy, then the window is destroyed and gone. If it had the focus and nothing
        /// else took it, the most recently focused open window gets it back.
        /// </summary>
        public void Close()
        {
            if (closed)
            {
                return;
            }
            closed = true;

            try
            {
                Messages.Send(this, "OnDestroy");
            }
            finally
            {
                Host.Closed(this);
                DestroyImmediate(this);
            }
        }

        public void Focus()
        {
            if (closed || this == null)
            {
                return;
            }
            Host.Focused = this;
            Messages.Send(this, "OnFocus");
        }

        public void Repaint()
        {
        }

        public void BeginWindows()
        {
        }

        public void EndWindows()
        {
        }
    }
}
