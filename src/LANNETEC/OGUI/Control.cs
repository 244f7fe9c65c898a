/*
 * Base class for controls placed in a Container tree, each with a position, size, anchor and dock
 * style. Anchor, Size and Position are mutable objects with their own change events. Each setter
 * swaps in a new instance only when its values differ, moves the event subscription to it and
 * raises the control's own event; forwarding handlers pass on in-place edits to the current
 * instance. A size change lays out every non-docked child from its anchors, and this recurses as
 * each child's Size is set. The parent chain also feeds AbsolutePosition, WindowParent and
 * PreparingSize.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LANNETEC.OGUI
{
    public abstract class Control : Container
    {

        public delegate void AnchorChangedHandler(bool topOld, bool topNew, bool rightOld, bool rightNew, bool bottomOld, bool bottomNew, bool leftOld, bool leftNew);

        public delegate void PositionChangedHandler(object sender, float oldX, float oldY, float newX, float newY);

        public delegate void SizeChangedHandler(object sender, float oldWidth, float oldHeight, float newWidth, float newHeight);

        /// <summary>
        /// Despite the old prefix, these fields hold the current anchor, size, dock and position.
        /// </summary>
        private Anchor oldAnchor;

        private Size oldSize;

        private DockStyle oldDock;

        public Position oldPosition;

        public abstract string ControlName();

        public abstract void Draw(ref Region drawableArea);

        /// <summary>
        /// While this is true here or on the parent, a resize leaves the children in place.
        /// </summary>
        private bool preparingSize = false;

        private Container oldParent = null;

        private UnityEngine.Object _windowParent = null;

        public Control()
            : base()
        {
            Intialize();
        }

        public Control(Control parent)
            : base()
        {
            Intialize();

            // Stores the parent and registers with it directly, without going through SetParent.
            oldParent = parent;
            parent.AddControl(this);
        }

        public bool PreparingSize
        {
            get
            {
                bool retVal = false;

                if (Parent != null)
                {
                    try 
                    {
                        // Reads the parent's own field, not its PreparingSize property, so only
                        // one level up counts. A parent that is not a Control makes the cast
                        // throw, which counts as false.
                        retVal = ((Control)Parent).preparingSize;
                    }
                    catch
                    {
                        retVal = false;
                    }
                }

                return preparingSize || retVal;
            }

            set
            {
                preparingSize = value;
            }
        }

        public Container Parent
        {
            get
            {
                return oldParent;
            }
            set
            {
                SetParent(value);
            }
        }

        private void SetParent(Container newParent)
        {
            // With no parent yet, the new one is stored and the control registers with it;
            // assigning null here does nothing.
            if (oldParent == null)
            {
                oldParent = newParent;
                if (newParent != null)
                {
                    newParent.AddControl(this);
                }
            }
            else if (!oldParent.Equals(newParent))
            {
                // Assigning a different container, or null, first unregisters from the old one.
                // Assigning the same container does nothing.
                oldParent.RemoveControl(this);
                oldParent = newParent;

                if (newParent != null)
                {
                    newParent.AddControl(this);
                }
            }
        }

        public static UnityEngine.Rect SetRectIntoDrawableArea(UnityEngine.Rect rect, Region drawableArea)
        {
            UnityEngine.Rect newRect = new Rect();

            // Offsets the rect by the area's origin, then trims only the right and bottom edges to
            // the area. Example: a rect at x 10, width 100, in an area at X 50, width 80, gives x
            // 60; since 160 exceeds 130, the width becomes 70.
            newRect.x = rect.x + drawableArea.Position.X;
            newRect.y = rect.y + drawableArea.Position.Y;
            newRect.width = rect.width;
            newRect.height = rect.height;



            if (newRect.x + newRect.width > drawableArea.Position.X + drawableArea.Size.Width)
            {
                newRect.width = (drawableArea.Position.X + drawableArea.Size.Width) - newRect.x;
            }

            if (newRect.y + newRect.height > drawableArea.Position.Y + drawableArea.Size.Height)
            {
                newRect.height = (drawableArea.Position.Y + drawableArea.Size.Height) - newRect.y;
            }


            // A rect that starts past the area's edge would get a negative width or height, so
            // both are floored at 0.
            if (newRect.width < 0)
            {
                newRect.width = 0;
            }

            if (newRect.height < 0)
            {
                newRect.height = 0;
            }

            return newRect;
        }

        public Anchor Anchor
        {
            get
            {
                return oldAnchor;
            }

            set
            {
                SetAnchor(value);
            }
        }


        public event AnchorChangedHandler AnchorChanged;

        void SetAnchor(Anchor newAnchor)
        {
            // Only differing flags cause a swap. A new Anchor object with the same four flags is
            // not adopted, and the current instance stays subscribed.
            if (newAnchor.Top != oldAnchor.Top ||
                newAnchor.Left != oldAnchor.Left ||
                newAnchor.Right != oldAnchor.Right ||
                newAnchor.Bottom != oldAnchor.Bottom)
            {
                // Copied before the swap so the event can report the old flags.
                Anchor oldVal = new Anchor(oldAnchor.Top, oldAnchor.Right, oldAnchor.Bottom, oldAnchor.Left);
                oldAnchor.AnchorChanged -= NewAnchor_AnchorChanged;
                oldAnchor = newAnchor;
                if (AnchorChanged != null)
                {
                    AnchorChanged(oldVal.Top, oldAnchor.Top, oldVal.Right, oldAnchor.Right, oldVal.Bottom, oldAnchor.Bottom, oldVal.Left, oldAnchor.Left);
                }
                // Hooks the new instance, so later in-place flag edits reach AnchorChanged through
                // NewAnchor_AnchorChanged.
                newAnchor.AnchorChanged += new Anchor.AnchorChangedHandler(NewAnchor_AnchorChanged);
            }
        }

        void NewAnchor_AnchorChanged(bool topOld, bool topNew, bool rightOld, bool rightNew, bool bottomOld, bool bottomNew, bool leftOld, bool leftNew)
        {
            if (AnchorChanged != null)
            {
                AnchorChanged(topOld, topNew, rightOld, rightNew, bottomOld, bottomNew, leftOld, leftNew);
            }
        }

        public Size Size
        {
            get
            {
                return oldSize;
            }

            set
            {
                SetSize(value);
            }
        }

        public DockStyle Dock
        {
            get
            {
                return oldDock;
            }

            set
            {
                SetDock(value);
            }
        }

        private void SetDock(DockStyle newDock)
        {
            if (oldDock == newDock)
            {
                return;
            }

            oldDock = newDock;

            // Only a real change reaches the parent's RecomputeRenderQueue; without a parent the
            // value is just stored.
            if (this.Parent != null)
            {
                this.Parent.RecomputeRenderQueue();
            }
        }

        public Position Position
        {
            get
            {
                return oldPosition;
            }

            set
            {
                SetPosition(value);
            }
        }


        public int Order { get; set; }

        public string Name { get; set; }

        public event SizeChangedHandler SizeChanged;

        void SetSize(Size newSize)
        {
            if (newSize.Width != oldSize.Width ||
                newSize.Height != oldSize.Height)
            {
                Size oldVal = new Size(oldSize.Width, oldSize.Height);
                oldSize.SizeChanged -= NewSize_SizeChanged;
                oldSize = newSize;
                if (SizeChanged != null)
                {
                    // SizeChanged fires before the children are laid out.
                    SizeChanged(this, oldVal.Width, oldVal.Height, newSize.Width, newSize.Height);
                }
                newSize.SizeChanged += new Size.SizeChangedHandler(NewSize_SizeChanged);
                ResizeTellChildren(oldVal.Width, oldVal.Height, newSize.Width, newSize.Height);
            }
        }

        private void ResizeTellChildren(float oldWidth, float oldHeight, float newWidth, float newHeight)
        {
            // Skipped while PreparingSize is set on this control or its parent, so children keep
            // their position and size.
            if (PreparingSize)
            {
                return;
            }


            List<Control> children = GetControls();

            foreach (Control child in children)
            {
                // Only children with Dock set to None follow anchors; docked children are not
                // touched here.
                if (child.Dock == DockStyle.None)
                {
                    Position newPos = new Position(child.Position.X, child.Position.Y);
                    Size newSize = new Size(child.Size.Width, child.Size.Height);

                    // Example for a width change from 200 to 260 (delta 60): a right-only anchor
                    // moves X by 60, and left plus right stretches the width by 60. Neither side
                    // moves X by 30 to keep the child centred, and left-only leaves it unchanged.
                    // The vertical rules mirror these.
                    if (child.Anchor.Right && !child.Anchor.Left)
                    {
                        newPos.X += (newWidth - oldWidth);
                    }

                    if (child.Anchor.Bottom && !child.Anchor.Top)
                    {
                        newPos.Y += (newHeight - oldHeight);
                    }

                    if (child.Anchor.Left && child.Anchor.Right)
                    {
                        newSize.Width += (newWidth - oldWidth);
                    }

                    if (child.Anchor.Top && child.Anchor.Bottom)
                    {
                        newSize.Height += (newHeight - oldHeight);
                    }

                    if (!child.Anchor.Left && !child.Anchor.Right)
                    {
                        newPos.X += (newWidth - oldWidth) / 2f;
                    }

                    if (!child.Anchor.Top && !child.Anchor.Bottom)
                    {
                        newPos.Y += ((newHeight - oldHeight) / 2f);
                    }

                    // New Size and Position objects go through the setters, so the child raises
                    // its events and, after a size change, lays out its own children in turn.
                    child.Size = newSize;
                    child.Position = newPos;


                }
            }

        }

        public event PositionChangedHandler PositionChanged;

        /// <summary>
        /// Same swap-and-resubscribe pattern as SetSize, but moving a control does not affect its
        /// children.
        /// </summary>
        void SetPosition(Position newPos)
        {
            if (newPos.X != oldPosition.X ||
                newPos.Y != oldPosition.Y)
            {
                Position oldVal = new Position(oldPosition.X, oldPosition.Y);
                oldPosition.PositionChanged -= NewPos_PositionChanged;
                oldPosition = newPos;
                if (PositionChanged != null)
                {
                    PositionChanged(this, oldVal.X, oldVal.Y, newPos.X, newPos.Y);
                }
                newPos.PositionChanged += new Position.PositionChangedHandler(NewPos_PositionChanged);
            }
        }

        void NewPos_PositionChanged(float oldX, float oldY, float newX, float newY)
        {
            if (PositionChanged != null)
            {
                PositionChanged(this, oldX, oldY, newX, newY);
            }
        }

        /// <summary>
        /// In-place edits to the current Size arrive here. Children are laid out first and
        /// SizeChanged fires after, the reverse of SetSize.
        /// </summary>
        void NewSize_SizeChanged(float oldWidth, float oldHeight, float newWidth, float newHeight)
        {
            ResizeTellChildren(oldWidth, oldHeight, newWidth, newHeight);
            if (SizeChanged != null)
            {
                SizeChanged(this, oldWidth, oldHeight, newWidth, newHeight);
            }
        }

        public void SendToBack()
        {
            // Without a parent, both ordering calls do nothing.
            if (oldParent != null)
            {
                oldParent.SendToBack(this);
            }
        }

        public void BringToFront()
        {
            if (oldParent != null)
            {
                oldParent.BringToFront(this);
            }
        }

        private void Intialize()
        {
            oldSize = new Size(100, 100);
            oldPosition = new Position(0, 0);
            // Goes through SetDock, but Parent is still null here, so no parent is notified.
            Dock = DockStyle.None;
            oldAnchor = new Anchor();
            Order = -1;
            Name = "";

            // Hooks the initial instances, so the setters' later -= calls find matching
            // subscriptions and in-place edits are forwarded from the start.
            this.Anchor.AnchorChanged += new Anchor.AnchorChangedHandler(NewAnchor_AnchorChanged);
            this.Size.SizeChanged += new Size.SizeChangedHandler(NewSize_SizeChanged);
            this.Position.PositionChanged += new Position.PositionChangedHandler(NewPos_PositionChanged);


        }

        public Position AbsolutePosition
        {
            get
            {
                float absX = this.Position.X, absY = this.Position.Y;

                // Adds positions up the chain of Control parents and stops at the first container
                // that is not a Control. A child at (10, 5) in a Control at (20, 30) whose own
                // parent is not a Control gives (30, 35).
                if (this.Parent != null && this.Parent is Control)
                {
                    Position parentPos = (Parent as Control).AbsolutePosition;

                    absX += parentPos.X;
                    absY += parentPos.Y;
                }

                return new Position(absX, absY);
            }
        }

        public UnityEngine.Object WindowParent
        {
            get
            {
                // A value set on this control wins; otherwise the nearest Control ancestor's value
                // is used. The result is null if none is found before a container that is not a
                // Control, or before the root.
                if (_windowParent != null)
                {
                    return _windowParent;
                }

                if (this.Parent != null && this.Parent is Control)
                {
                    return (Parent as Control).WindowParent;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                _windowParent = value;
            }
        }
    }
}
