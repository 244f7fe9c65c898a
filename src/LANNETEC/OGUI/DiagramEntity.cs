/*
 * Shows a diagram node as an IMGUI window with a bold title, label rows and a row of buttons, and
 * links nodes into a parent/child tree drawn as Bezier curves. Each node registers with its owning
 * Window and takes a fresh id from IDGenerator, which GUI.Window uses to track it between frames.
 * A left press inside the node sets wasClicked, and while that flag is set PositionChanged marks
 * the node as moved. The release then reports that moved flag through OnMouseUp. Dragging is read
 * back from the rectangle GUI.Window returns and applied to Position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEditor;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Xml.Serialization;

namespace LANNETEC.OGUI {
    public class DiagramEntity : Panel
    {
        public delegate void OnClickHandler(object sender, int windowId);
        public delegate void OnMouseUpHandler(object sender, int windowId, bool wasRepositioned);
        public delegate void OnButtonClickHandler(object sender, int windowId, int buttonIndex, string buttonText);
       

        public event OnClickHandler OnClick;

        public event OnMouseUpHandler OnMouseUp;

        public event OnButtonClickHandler OnButtonClick;

        private string _title = "";

        public string Title { get { return _title;  } set { _title = value; }  }

        private int windowId = -1;

        private bool _selected = false;
        public bool Selected { get { return _selected;  } set { SetSelected(value); }  }


        /// <summary>
        /// Goes through Panel's BackgroundColor, which rebuilds the background texture only when
        /// the colour really changes.
        /// </summary>
        private void SetSelected(bool val)
        {
            this._selected = val;
            if (val)
            {
                this.BackgroundColor = ColorSchemes.SelectionColor;
            }
            else
            {
                this.BackgroundColor = ColorSchemes.Transparent;
            }
        }


        public string MachineName { get { return this.machineName;  } set { this.machineName = value; }  } 




        private IList _content;

        private IList _buttons;

        private GUIStyle titleStyle = null;


        private DiagramEntity _entityParent = null;  
        public DiagramEntity EntityParent { get { return _entityParent;  } set { SetEntityParent(value); }  }


        private List<DiagramEntity> _entityChildren = new List<DiagramEntity>();
        public List<DiagramEntity> EntityChildren { get { return _entityChildren;  }  }


        /// <summary>
        /// Keeps both sides of the link in step: the node leaves its old parent's EntityChildren
        /// before joining the new one. Null detaches it, and the current parent does nothing.
        /// </summary>
        private void SetEntityParent(DiagramEntity newParent)
        {
            if (this._entityParent == newParent) return;

            if (this._entityParent != null)
            {
                this._entityParent.RemoveEntityChild(this);
            }

            this._entityParent = newParent;

            if (this._entityParent != null)
            {
                this._entityParent.AddEntityChild(this);
            }
        }

        /// <summary>
        /// Clears the child's field directly rather than through EntityParent, so removal does not
        /// call back into SetEntityParent; nodes that are not children are ignored.
        /// </summary>
        public void RemoveEntityChild(DiagramEntity child)
        {
            if (_entityChildren.Contains(child))
            {
                child._entityParent = null;
                _entityChildren.Remove(child);
            }
        }

        public void AddEntityChild(DiagramEntity child)
        {
            if (!_entityChildren.Contains(child))
            {
                // Leaves any previous parent through the setter. When reached from SetEntityParent
                // the field already points here, so the nested call removes nothing and only
                // clears the field, which the line after Add sets back.
                child.EntityParent = null;
                _entityChildren.Add(child);
                child._entityParent = this;
            }
        }


        public DiagramEntity(Window winParent, string title, IList<string> content, IList<string> buttons) {
            Init(winParent, title, content, buttons);
        }

        public DiagramEntity(Window winParent, string title) {
            Init(winParent, title, new List<string>(), new List<string>());
        }

        /// <summary>
        /// Stores the given list itself, unlike the constructors, which copy. Entries must be
        /// strings, since DrawNodeWindow iterates them as string.
        /// </summary>
        public void SetContent(IList content) {
            this._content = content;
        }

        public void SetButtons(IList buttons)
        {
            this._buttons = buttons;
        }


        private Window wParent;

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        string machineName;

        private void Init(Window winParent, string title, IList<string> content, IList<string> buttons) {
            wParent = winParent;
            wParent.RegisterDiagramEntity(this);

            this._title = title;
            this._content = content != null ? new List<string>(content) : new List<string>();
            this._buttons = buttons != null ? new List<string>(buttons) : new List<string>();


            this.InheritedContent = DrawInherited;
            // The counter is static and shared, so ids are distinct across all nodes; the first
            // one handed out is 101.
            this.windowId = IDGenerator.Get();

            this.Size = new Size(175, 85);
            this.PositionChanged += DiagramEntity_PositionChanged;

            // A copy of the skin's window style, so only the nodes draw a bold title.
            this.titleStyle = new GUIStyle(GUI.skin.window);
            this.titleStyle.fontStyle = FontStyle.Bold;
        }

        private bool _wasRepositioned = false;
        private bool wasClicked = false;
        private void DiagramEntity_PositionChanged(object sender, float oldX, float oldY, float newX, float newY)
        {
            if (this.wasClicked)
            {
                this._wasRepositioned = true;
            }
        }

        /// <summary>
        /// Insets the panel bounds by 3 on the left and top and ends 4 short on the right and 3 on
        /// the bottom. A node at (10, 20) sized 175 by 85 gives Rect(13, 23, 168, 79).
        /// </summary>
        public Rect EntityRect() {
            return new Rect(this.Position.X + 3, this.Position.Y + 3, this.Size.Width - 7, this.Size.Height - 6);
        }

        private void DrawInherited() {
            if (!wParent)
            {
                return;
            }

                 int myId = this.windowId;

            Rect rNow = this.EntityRect();

            // GUI.Window returns the rectangle after any drag, and only the offset is applied to
            // Position, so the inset is kept. A drag from x 13 to 33 moves Position.X from 10 to
            // 30.
            Rect rAfter = GUI.Window(myId, rNow, DrawNodeWindow, this._title, this.titleStyle);
            if (rNow.x != rAfter.x || rNow.y != rAfter.y)
            {
             

                this.Position = new Position(this.Position.X + (rAfter.x - rNow.x), this.Position.Y + (rAfter.y - rNow.y));
            }


        }

        private void DrawNodeWindow(int id) {


            Event current = Event.current;
            Rect rr = new Rect(0, 0, this.Size.Width, this.Size.Height);

            if (current.type == EventType.MouseDown)
            {
                    if (current.button == 0)
                    {
                        if (rr.Contains(current.mousePosition))
                        {
                            this._wasRepositioned = false;
                            this.wasClicked = true;

                            if (OnClick != null)
                            {
                                OnClick(this, id);
                            }
                        }


                    }
            }

            if (current.type == EventType.MouseUp)
            {
                if (current.button == 0)
                {
                    if (this.wasClicked)
                    {

                        this.wasClicked = false;

                        if (OnMouseUp != null)
                        {
                            OnMouseUp(this, id, this._wasRepositioned);
                        }

                        this._wasRepositioned = false;
                    }
                }
            }


            // Rows start below the title at y 20 and step 16 apart. A row with exactly one colon,
            // such as "Size:12", becomes a 60-wide caption "Size:" and a value from x 61. Rows
            // like "a:b:c" or rows without a colon are drawn whole.
            int yC = 20;
            foreach (string row in this._content)
            {
                string[] data = row.Split(':');
                 if (data.Length != 2)
                {
                    GUI.Label(new Rect(3, yC, this.Size.Width - 6, 16), row);
                }
                else
                {
                    GUI.Label(new Rect(3, yC, 60, 16), data[0] + ":");
                    GUI.Label(new Rect(61, yC, this.Size.Width - 66, 16), data[1]);
                }
                

                yC += 16;
            }


            float xB = 2;
            // Buttons share the width less 10 equally, 24 above the bottom edge. Two buttons in a
            // 175 by 85 node are 82.5 wide at x 2 and 84.5, at y 61. With no buttons the loop body
            // never runs.
            float bWidth = (this.Size.Width - 10) / this._buttons.Count;

           

            int bIndex  = 0;

            foreach (string b in this._buttons)
            {
                bool res = GUI.Button(new Rect(xB, this.Size.Height - 24, bWidth, 16), b);

                if (res)
                {
                    if (OnButtonClick != null)
                    {
                        this.OnButtonClick(this, this.windowId, bIndex, b);
                    }

                }
                xB += bWidth;

                bIndex++;
            }


            // Called after the buttons, so a press on a button goes to the button and a press
            // anywhere else in the window starts a drag.
            GUI.DragWindow();

           
        }



        /// <summary>
        /// Depth-first: each child's curve is drawn before that child's own subtree. Panel starts
        /// this only from nodes without a parent, so each link is drawn once.
        /// </summary>
        public void DrawCurvesToChildrenRecursive()
        {
            foreach (DiagramEntity child in this._entityChildren)
            {
                this.DrawCurveToChild(child);
                child.DrawCurvesToChildrenRecursive();
            }
        }


        /// <summary>
        /// Runs from the bottom centre of this node to the top centre of the child. GUI y grows
        /// downward, so Vector3.up (y = +1) puts the start tangent 30 below the parent and
        /// Vector3.down puts the end tangent 30 above the child.
        /// </summary>
        private void DrawCurveToChild(DiagramEntity child)
        {

            Rect iFrom = this.EntityRect();


            Rect iTo = child.EntityRect();

            Vector3 startPos = new Vector3(iFrom.x + iFrom.width / 2, iFrom.y + iFrom.height, 0);
            Vector3 endPos = new Vector3(iTo.x + iTo.width / 2, iTo.y, 0);
            Vector3 startTan = startPos + Vector3.up * 30;
            Vector3 endTan = endPos + Vector3.down * 30;


            // Three faint passes 5, 10 and 15 wide stack into a soft shadow before the 1-wide
            // black line goes on top.
            Color shadowCol = new Color(0, 0, 0, 0.06f);
            for (int i = 0; i < 3; i++)
                Handles.DrawBezier(startPos, endPos, startTan, endTan, shadowCol, null, (i + 1) * 5);
            Handles.DrawBezier(startPos, endPos, startTan, endTan, Color.black, null, 1);
        }


    }

}
