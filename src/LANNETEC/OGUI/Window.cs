/*
 * Serves as the base for OGUI editor windows and builds their control tree on the first OnGUI. It
 * creates a canvas panel that fills the window and a half-transparent overlay panel, then runs the
 * subclass's PrepareGUI while the canvas is in size-preparing mode; if FillEmptyParents is on, it
 * puts any containers added to the register during that call onto the canvas. Each repaint runs
 * BeforeDraw, draws the canvas, draws the overlay on top while a modal child is set, and then runs
 * AfterDraw. ModalChild and ModalParent link windows in pairs: focus is passed to the child, and
 * when the child is destroyed the parent is unlinked, refocused and sent OnModalReturn with the
 * child's Result.
 */
using System.Collections.Generic;
using UnityEditor;

namespace LANNETEC.OGUI
{
    public abstract class Window : EditorWindow
    {
        public delegate void OnModalReturnHandler(DialogResult result, System.Type childType, object child);

        public event OnModalReturnHandler OnModalReturn;

        protected Window()
        {
        }

        /// <summary>
        /// Because this defaults to Cancel, a modal child that closes without setting it reports
        /// Cancel.
        /// </summary>
        public DialogResult Result = DialogResult.Cancel;

        private Window _modalChild = null;
        public Window ModalChild
        {
            get
            {
                return _modalChild;
            }
            set
            {
                SetModalChild(value);
            }
        }

        private Window _modalParent = null;
        public Window ModalParent
        {
            get
            {
                return _modalParent;
            }
            set
            {
                SetModalParent(value);
            }
        }

        /// <summary>
        /// Each setter updates its own field and sets the other side only when it does not already
        /// point back, so one assignment links both windows. Assigning null clears only this side.
        /// </summary>
        private void SetModalChild(Window w)
        {
            _modalChild = w;
            if (w != null && w.ModalParent != this)
                w.ModalParent = this;
        }

        private void SetModalParent(Window w)
        {
            _modalParent = w;
            if (w != null && w.ModalChild != this)
                w.ModalChild = this;
        }

        private List<DiagramEntity> subwindowsDiagramEntity = new List<DiagramEntity>();

        public void OnDestroy()
        {
            if(ModalParent != null)
            {
                // The child link is cleared before Focus, so the parent's OnFocus does not hand
                // focus back to the closing window.
                ModalParent.ModalChild = null;
                ModalParent.Focus();

                if (ModalParent.OnModalReturn != null)
                    ModalParent.OnModalReturn(Result, this.GetType(), this);
            }
        }
        
        private Panel canvas = null;
        public Panel Canvas
        {
            get
            {
                return canvas;
            }
        }

        private Panel modalPanel = null;

        private bool autoParent = true;
        public bool FillEmptyParents
        {
            get
            {
                return autoParent;
            }
            set
            {
                autoParent = value;
            }
        }

        private void OnGUI()
        {
            // This runs once per window instance, since canvas stays set afterwards.
            if(canvas == null)
            {
                canvas = new Panel();
                canvas.WindowParent = this;
                canvas.Size = new Size(position.width, position.height);
                canvas.Dock = DockStyle.Fill;

                modalPanel = new Panel();
                modalPanel.WindowParent = this;
                modalPanel.BackgroundColor = new UnityEngine.Color(0, 0, 0, 0.5f);

                // Clearing first means GetLastBatch later holds only what was added during
                // PrepareGUI.
                WindowObjectRegister.ClearHistory(); //prepare register for new prepare sequence

                canvas.PreparingSize = true;
                PrepareGUI();
                canvas.Size = new Size(position.width, position.height);
                canvas.PreparingSize = false;

                if (FillEmptyParents)
                    FillParents();

                WindowObjectRegister.ClearHistory(); //destroy register stack, further prepares may modify canvas size
            }

            BeforeDraw();

            // Both panels are drawn from the same full-window region, with the overlay after the
            // canvas so it covers it while a modal child is open.
            modalPanel.Visible = _modalChild != null;
            if (modalPanel.Visible)
            {
                Region r = new Region(0, 0, position.width, position.height);
                modalPanel.Size = new Size(position.width, position.height);
                canvas.Draw(ref r);
                modalPanel.Draw(ref r);
            }
            else
            {
                Region r = new Region(0, 0, position.width, position.height);
                canvas.Draw(ref r);
            }

            AfterDraw();
        }

        private void OnFocus()
        {
            // Keeps an open modal child in front whenever the parent is focused.
            if (ModalChild != null)
                ModalChild.Focus();
        }

        private void FillParents()
        {
            // Any registered container that has no parent is attached to the canvas.
            List<Container> lastStack = WindowObjectRegister.GetLastBatch();
            foreach (Container c in lastStack)
            {
                Control cc = c as Control;
                if (cc.Parent == null)
                    cc.Parent = Canvas;
            }
        }
        
        public void RegisterDiagramEntity(DiagramEntity e)
        {
            if(!subwindowsDiagramEntity.Contains(e))
                subwindowsDiagramEntity.Add(e);
        }

        protected abstract void PrepareGUI();
        protected virtual void BeforeDraw()
        {
        }
        
        protected virtual void AfterDraw()
        {
        }
    }

    /// <summary>
    /// This register is static and shared by every window. GetLastBatch returns the live list
    /// rather than a copy, so ClearHistory empties what it returned.
    /// </summary>
    public static class WindowObjectRegister
    {
        private static List<Container> objects = new List<Container>();

        public static void ClearHistory()
        {
            objects.Clear();
        }

        public static List<Container> GetLastBatch()
        {
            return objects;
        }

        public static void AddObject(Container obj)
        {
            objects.Add(obj);
        }
    }
}
