/*
 * Base container that paints its background and border into a texture and places itself by docking
 * inside the area its parent passes in. It then draws its children and any subclass content. The
 * area is passed by reference, so each edge-docked panel takes its strip and shrinks it, leaving
 * the rest to later siblings. Subclasses hook in through InheritedContent, which runs after the
 * children inside the same GUILayout area. A panel marked as an entity diagram canvas also wraps
 * its contents in BeginWindows/EndWindows and draws curves from root DiagramEntity nodes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Xml.Serialization;
using UnityEngine;
using UnityEditor;

namespace LANNETEC.OGUI { 
public class Panel : Control
    {
        public enum SizeModeType { Clip, ScrollBars }

        protected delegate void InheritedContentT();

        private GUIStyle style;

        private Color oldBackgroundColor;
        private Color oldBorderColor;

        private bool _visible = true;
        private bool _enabled = true;

        private bool _isEntityDiagramCanvas = false;

        private MouseCursor _cursor = MouseCursor.Arrow;

        private SizeModeType _sizeMode = SizeModeType.Clip;

        /// <summary>
        /// Kept between frames so BeginScrollView can hand back the user's scroll offset.
        /// </summary>
        protected Vector2 ScrollPos = new Vector2();

        protected InheritedContentT InheritedContent = null;

        public Panel() {
            Initialize();
        }

        public Panel(Control parent) : base(parent) {
            Initialize();
        }

        public override string ControlName() {
            return "Panel";
        }

        public bool Visible { get { return this._visible;  } set { this._visible = value; }  }

        public bool Enabled { get { return this._enabled;  } set { this._enabled = value; }  }


        public bool IsEntityDiagramCanvas { get { return this._isEntityDiagramCanvas; } set { this._isEntityDiagramCanvas = value; } }


    /// <summary>
    /// Clip mode uses the panel's own size. With scroll bars the area is the children's extent from
    /// GetInnerSize, which can be larger than the panel.
    /// </summary>
    public override Region GetDrawableArea()
    {
        if (this.SizeMode == SizeModeType.Clip)
        {
            Region r = new Region(0, 0, this.Size.Width, this.Size.Height);
            return r;
        }
        else
        {
            Vector2 vInner = this.GetInnerSize();

            Region r = new Region(0, 0, vInner.x, vInner.y);
            return r;
        }
    }


    public MouseCursor Cursor { get { return _cursor; } set { _cursor = value; } }

    public Color BackgroundColor { get { return this.oldBackgroundColor;  } set { SetBackgroundColor(value); }  }



        private void SetBackgroundColor(Color newColor) {
            if (!newColor.Equals(this.oldBackgroundColor)) {
                this.oldBackgroundColor = newColor;
                SetStyle();
            }
        }

        public Color BorderColor { get { return this.oldBorderColor; }  set { SetBorderColor(value); } }

        private void SetBorderColor(Color newColor) {
            if (!newColor.Equals(this.oldBorderColor)) {
                this.oldBorderColor = newColor;
                SetStyle();
            }
        }

        /// <summary>
        /// Repaints an EditorWindow owner at once so the switch between clipping and scrolling
        /// shows without waiting for another event.
        /// </summary>
        public SizeModeType SizeMode { get { return this._sizeMode; } 
        set { this._sizeMode = value;  if (this.WindowParent!=null && this.WindowParent is EditorWindow)
                    {
                        (this.WindowParent as EditorWindow).Repaint();
                    }
        }
        }

        /// <summary>
        /// Both colours start fully transparent, and the style has no margin or padding so the
        /// GUILayout area matches dArea exactly. Each size change rebuilds the texture.
        /// </summary>
        private void Initialize() {
            this.oldBackgroundColor = new Color(0, 0, 0, 0);
            this.oldBorderColor = new Color(0, 0, 0, 0);

            this.style = new GUIStyle(GUIStyle.none);
            this.style.margin = new RectOffset(0, 0, 0, 0);
            this.style.padding = new RectOffset(0, 0, 0, 0);

            SizeChanged += SizeChangedRoutine;

            SetStyle();
        }

        /// <summary>
        /// Bakes the colours into a texture the panel's size, truncated to whole pixels (100.7
        /// gives 100). A zero or negative size returns before a Texture2D is created.
        /// </summary>
        private void SetStyle() {
            if (this.Size.Width <= 0 || this.Size.Height <= 0) {
                return;
            }

            Texture2D tex = new Texture2D((int)this.Size.Width, (int)this.Size.Height);


            ColorSchemes.FillTexture(tex, this.BackgroundColor);

            // Borders are drawn only for a non-transparent colour. An undocked panel gets all four
            // lines. Each edge dock draws one: Top along texture row 0, Bottom along the last row,
            // Right along column 0, Left along the last column.
            if (oldBorderColor.a > 0) {

                if (Dock == DockStyle.None || Dock == DockStyle.Top) {
                    DrawLineClass.DrawLineHorizontal(tex, 0, (int)this.Size.Width, 0, oldBorderColor);
                }

                if (Dock == DockStyle.None || Dock == DockStyle.Bottom) {
                    DrawLineClass.DrawLineHorizontal(tex, 0, (int)this.Size.Width, (int)this.Size.Height - 1, oldBorderColor);
                }

                if (Dock == DockStyle.None || Dock == DockStyle.Right) {
                    DrawLineClass.DrawLineVertical(tex,0,0,(int)this.Size.Height, oldBorderColor);
                }
                if (Dock == DockStyle.None || Dock == DockStyle.Left) {
                    DrawLineClass.DrawLineVertical(tex,(int)this.Size.Width-1,0, (int)this.Size.Height,  oldBorderColor);
                }
                tex.Apply();
            }
            // The previous texture is destroyed before being replaced, so rebuilding on every
            // resize or colour change does not pile up textures.
            if (this.style.normal.background != null) {
                UnityEngine.Object.DestroyImmediate(this.style.normal.background);
            }
            this.style.normal.background = tex;
        }

        private void SizeChangedRoutine(object sender, float ow, float oh, float nw, float nh) {
            SetStyle();
        }

       /// <summary>
       /// Furthest right and bottom edges of the direct children: children at (10, 5) sized 50 by
       /// 20 and at (0, 40) sized 30 by 30 give (60, 70). No children gives (0, 0).
       /// </summary>
       public Vector2 GetInnerSize()
        {
            float iw = 0;
            float ih = 0;
            foreach (Control c in this.GetControls())
            {
                float cw = c.Position.X + c.Size.Width;
                float ch = c.Position.Y + c.Size.Height;
                if (cw > iw)
                {
                    iw = cw;
                }
                if (ch > ih)
                {
                    ih = ch;
                }


            }

            return new Vector2(iw, ih);


        }


        

        public override void Draw(ref Region drawableArea) {
            if (!this.Visible) {
                return; 
            }

            // Disables the GUI when this panel or its direct parent is disabled; the state it had
            // before is restored at the end of Draw.
            bool wasEnabled = GUI.enabled;
            if (!this.Enabled || (!(this.Parent == null) && !(this.Parent as Panel).Enabled)) {
                GUI.enabled = false;
            }

            Rect dArea;


            dArea = new Rect();
            // An undocked panel keeps its own rect, fitted by SetRectIntoDrawableArea, and leaves
            // the shared area unchanged.
            if (Dock == DockStyle.None) {
                dArea = new Rect(this.Position.X, this.Position.Y, this.Size.Width, this.Size.Height);
                dArea = SetRectIntoDrawableArea(dArea, drawableArea);
            }


            // Fill takes all of the remaining area and writes it back into Size and Position.
            if (Dock == DockStyle.Fill) {
                dArea = new Rect(drawableArea.Position.X, drawableArea.Position.Y, drawableArea.Size.Width, drawableArea.Size.Height);
                this.Size.Width = dArea.width;
                this.Size.Height = dArea.height;
                this.Position.X = drawableArea.Position.X;
                this.Position.Y = drawableArea.Position.Y;
            }


            // Top takes a strip of its own height across the full width and moves the area's top
            // edge down: area (0, 0, 400, 300) with a 28-high panel leaves (0, 28, 400, 272).
            if (Dock == DockStyle.Top) {
                dArea = new Rect(drawableArea.Position.X, drawableArea.Position.Y, drawableArea.Size.Width, this.Size.Height);
                this.Size.Width = dArea.width;
                this.Size.Height = dArea.height;
                this.Position.X = drawableArea.Position.X;
                this.Position.Y = drawableArea.Position.Y;
                drawableArea.Position.Y += this.Size.Height;
                drawableArea.Size.Height -= this.Size.Height;
            }

            // Bottom only reduces the area's height, since its top edge stays; Right likewise only
            // reduces the width.
            if (Dock == DockStyle.Bottom) {
                dArea = new Rect(drawableArea.Position.X, drawableArea.Position.Y + drawableArea.Size.Height - this.Size.Height, drawableArea.Size.Width, this.Size.Height);
                this.Size.Width = dArea.width;
                this.Size.Height = dArea.height;
                this.Position.X = drawableArea.Position.X;
                this.Position.Y = drawableArea.Position.Y + drawableArea.Size.Height - this.Size.Height;
                drawableArea.Size.Height -= this.Size.Height;
            }

            if (Dock == DockStyle.Left) {
                dArea = new Rect(drawableArea.Position.X, drawableArea.Position.Y, this.Size.Width, drawableArea.Size.Height);
                this.Size.Width = dArea.width;
                this.Size.Height = dArea.height;
                this.Position.X = drawableArea.Position.X;
                this.Position.Y = drawableArea.Position.Y;
                drawableArea.Position.X += this.Size.Width;
                drawableArea.Size.Width -= this.Size.Width;
            }

            if (Dock == DockStyle.Right) {
                dArea = new Rect(drawableArea.Position.X + drawableArea.Size.Width - this.Size.Width, drawableArea.Position.Y, this.Size.Width, drawableArea.Size.Height);
                this.Size.Width = dArea.width;
                this.Size.Height = dArea.height;
                this.Position.X = drawableArea.Position.X + drawableArea.Size.Width - this.Size.Width;
                this.Position.Y = drawableArea.Position.Y;
                drawableArea.Size.Width -= this.Size.Width;
            }

            // A panel squeezed to no size draws nothing, but the enabled state is still restored.
            if (this.Size.Width <= 0 || this.Size.Height <= 0) {
                GUI.enabled = wasEnabled;
                return;
            }

            GUILayout.BeginArea(dArea, this.style);

            
            if (SizeMode == SizeModeType.ScrollBars)
            {
                ScrollPos = GUILayout.BeginScrollView(ScrollPos);


               Vector2 vs = GetInnerSize();

             
                // An empty label the size of the children gives the scroll view its content size,
                // so it knows how far to scroll.
                GUILayout.Label("", GUILayout.Width(vs.x), GUILayout.Height(vs.y));
                
            }

        
            if (_cursor != MouseCursor.Arrow)
            {
                
                // The rect is local to the area, so the cursor covers the whole panel.
                Rect cRect = new Rect(0, 0, dArea.width, dArea.height);

                EditorGUIUtility.AddCursorRect(cRect, _cursor);
               
            }



            // BeginWindows must come before any DiagramEntity child calls GUI.Window, and
            // EndWindows after all of them. Curves start only from nodes without a parent; the
            // exact type check skips subclasses.
            if (IsEntityDiagramCanvas)
            {
                (WindowParent as Window).BeginWindows();

                List<Control> controls = this.GetControls();
                foreach (Control c in controls)
                {
                    if (c.GetType() == typeof(DiagramEntity))
                    {
                        DiagramEntity dc = c as DiagramEntity;
                        if (dc.EntityParent == null)
                            dc.DrawCurvesToChildrenRecursive();
                    }
                }

            }


            // Children first, then subclass content, so InheritedContent draws over them.
            DrawChildren();
            DrawInherited();


            if (IsEntityDiagramCanvas)
            {
                (WindowParent as Window).EndWindows();
            }


            // The scroll view and area close in reverse order of opening.
            if (SizeMode == SizeModeType.ScrollBars)
            {
                GUILayout.EndScrollView();
            }
            GUILayout.EndArea();

            // Restores the state from before this panel, so a disabled parent stays disabled.
            GUI.enabled = wasEnabled;
            

        }

        private void DrawInherited() {
            if (InheritedContent != null) {
                InheritedContent.Invoke();
            }
        }

        /// <summary>
        /// Edge docks get 100, Fill 200 and undocked panels 300. Fill can only use what the edge
        /// docks leave in the shared area.
        /// </summary>
        public override int GetRenderPriority() {
            int prior;
            if (Dock == DockStyle.None) {
                prior = 300;
            } else if (Dock == DockStyle.Fill) {
                prior = 200;
            } else {
                prior = 100;
            }
            return prior;
        }
    }



}
