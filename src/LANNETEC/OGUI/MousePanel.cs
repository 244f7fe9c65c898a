/*
 * Turns IMGUI mouse events over a panel into press, drag and release events. A press inside the
 * bounds sets _isMouseDown. From then on events are handled even when the pointer leaves the
 * bounds, so a drag or release outside the panel still arrives.
 */
using UnityEngine;
using System;

namespace LANNETEC.OGUI { 
public class MousePanel : Panel
    {
        public enum MouseButton { Left, Right, Middle, Other }
        public delegate void MouseDown(MouseButton button, Event e);
        public delegate void MouseDrag(Event e);
        public delegate void MouseUp(Event e);

        public event MouseDown OnMouseDown;
        public event MouseUp OnMouseUp;
        public event MouseDrag OnMouseDrag;

        private bool _isMouseDown = false;
        public bool IsMouseDown { get { return _isMouseDown; } }

        public MousePanel() {
            Init();
        }

        public MousePanel(Control parent) : base(parent) {
            Init();
        }

        private void Init() {
            InheritedContent = DrawInherited;
        }

        private void DrawInherited() {
            Event current = Event.current;
            // Mouse positions here are local to the panel's area, hence bounds starting at 0,0.
            if (current.isMouse || _isMouseDown) {
                Rect drawArea = new Rect(0, 0, Size.Width, Size.Height);
                if (drawArea.Contains(current.mousePosition) || _isMouseDown) {
                    

                    if (current.type == EventType.MouseDown) {
                        // Button 0 maps to Left, 1 to Right, 2 to Middle and any other index to
                        // Other. The handler runs before the flag is set, so IsMouseDown is still
                        // false inside it.
                        MouseButton button = MouseButton.Other;
                        if (current.button == 0) button = MouseButton.Left;
                        if (current.button == 1) button = MouseButton.Right;
                        if (current.button == 2) button = MouseButton.Middle;
                        if (OnMouseDown != null) {
                            OnMouseDown(button, current);
                        }
                        this._isMouseDown = true;
                    }
                    // An Ignore event ends a press the same way as MouseUp; either one is reported
                    // once, and only while pressed.
                    if (current.type == EventType.MouseUp || current.type == EventType.Ignore) {
                        if (this._isMouseDown) {
                            if (OnMouseUp != null) {
                                OnMouseUp(current);
                            }
                            this._isMouseDown = false;
                        }
                    }
                    // Plain moves while the button is held are reported as drags too.
                    if (current.type == EventType.MouseDrag || current.type == EventType.MouseMove) {
                        if (this._isMouseDown) {
                            if (OnMouseDrag != null) {
                                OnMouseDrag(current);
                            }
                        }
                    }
                }
            }
        }

    }

}
