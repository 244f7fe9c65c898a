/*
 * Splits its area into two child panels along one axis, with a draggable bar between them. _size1
 * and _size2 hold the panels' lengths along that axis and are set to sum to the container length
 * minus the bar width before RecomputePanels lays the children out. The bar is made of two
 * controls: grabberGr draws it and carries the resize cursor, while grabber is a MousePanel whose
 * down, drag and up events move the split.
 */
using UnityEngine;
using UnityEditor;

using LANNETEC;
using LANNETEC.OGUI;

using System;

public class SplitContainer : Panel {
	public enum ModeType {
		Horizontal,
		Vertical
	}

	public enum SizeType {
		Percentage,
		Absolute
	}

	public enum PanelWho {
		First,
		Second
	}

	/// <summary>
	/// Sets how SizeChanged shares out a new length: keep both percentages, keep the first panel's
	/// length, or keep the second's.
	/// </summary>
	public enum ResizeReactionType {
		Symetrical,
		LockFirst,
		LockSecond
	}
	
	public ModeType Mode {
		get {
			return _mode;
		}
		set {
			SetMode( value );
		}
	}


	public ResizeReactionType ResizeReaction {
		get {
			return _resizeReaction;
		}
		set {
			_resizeReaction = value;
		}
	}

	//PROPERTIES
	private Panel panel1;
	private Panel panel2;
	private Panel grabberGr;
	private MousePanel grabber;
	private ModeType _mode = ModeType.Horizontal;
	private ResizeReactionType _resizeReaction = ResizeReactionType.Symetrical;

	private float _size1 = 100.0f;
	private float _size2 = 100.0f;

	private float _grabberWidth = 5.0f;

	//INITIALIZATION
	public SplitContainer() {
		this._mode = SplitContainer.ModeType.Horizontal;
		this.Init ();
		this.SetSize (50.0f, SizeType.Percentage, PanelWho.First);
	}

	public SplitContainer( SplitContainer.ModeType mode ) {
		this._mode = mode;
		this.Init ();
		this.SetSize (50.0f, SizeType.Percentage, PanelWho.First);
	}


	public SplitContainer( float size, SizeType type, PanelWho panel) {
		this._mode = SplitContainer.ModeType.Horizontal;
		this.Init ();
		this.SetSize (size, type, panel);
	}

	public SplitContainer( float size, SizeType type, PanelWho panel, ModeType mode) {
		this._mode = mode;
		this.Init ();
		this.SetSize (size, type, panel);
	}

	public SplitContainer( ModeType mode, float size, SizeType type, PanelWho panel) {
		this._mode = mode;
		this.Init ();
		this.SetSize (size, type, panel);
	}

	public Panel GetPanel( PanelWho panel ) {
		if (panel == PanelWho.First)
			return this.panel1;
		else
			return this.panel2;
	}


	/// <summary>
	/// Half the change in bar width is taken from each panel; e.g. going from 5 to 9 takes 2 from
	/// each, so the total still matches.
	/// </summary>
	public void SetGrabberWidth( float width ) {
		float halfdif = (width - this._grabberWidth) / (float)2;
		this._grabberWidth = width;
		this._size1 -= halfdif;
		this._size2 -= halfdif;
		this.RecomputePanels (true);
	}

	//INTERFACE
	private void SetMode( SplitContainer.ModeType _newMode ) {
		// Switching axis keeps the first panel's share; e.g. 30% of the width becomes 30% of the
		// height.
		if (_newMode != this._mode) {
			float perc = this.GetCurrentPercentage(PanelWho.First);
			this._mode = _newMode;
			this.SetSize( perc, SizeType.Percentage, PanelWho.First );
			this.ActualizeGrabberCursor();
		}
	}

	private void ActualizeGrabberCursor() {
		if (this._mode == ModeType.Horizontal)
			this.grabberGr.Cursor = MouseCursor.ResizeHorizontal;
		else
			this.grabberGr.Cursor = MouseCursor.ResizeVertical;
	}



	/// <summary>
	/// This is the share of the two panel lengths, with the bar excluded; e.g. lengths of 100 and
	/// 300 give 25 for the first.
	/// </summary>
	public float GetCurrentPercentage(PanelWho panel) {
		if (panel == PanelWho.First)
			return ( this._size1 * 100.0f / ( this._size1 + this._size2 ) );
		else
			return ( this._size2 * 100.0f / ( this._size1 + this._size2 ) );
	}

	public void AddToPanel( Control control, PanelWho panel ) {
		if (panel == PanelWho.First)
			control.Parent = this.panel1;
		else
			control.Parent = this.panel2;
	}

	//METHODS
	private void Init() {
		this.SizeChanged += new SizeChangedHandler(SplitContainer_SizeChanged);
		this.panel1 = new Panel(this);
		this.panel2 = new Panel(this);
		this.grabberGr = new Panel(this);
		this.grabber = new MousePanel(this);

		this.grabberGr.BackgroundColor = ColorSchemes.BorderColor;

		this.grabber.OnMouseDown += new MousePanel.MouseDown(Grabber_OnMouseDown);
		this.grabber.OnMouseUp += new MousePanel.MouseUp(Grabber_OnMouseUp);
		this.grabber.OnMouseDrag += new MousePanel.MouseDrag(Grabber_OnMouseDrag);

		this.ActualizeGrabberCursor ();
	}

	private Vector2 buttonPosClick = new Vector2(0,0);
	private float sizeOnDrag = 0;



	/// <summary>
	/// The first panel's new length is its length at mouse-down plus the pointer's travel along the
	/// axis, and the second panel takes the rest. The drag zone stays in place until mouse-up.
	/// Inside an editor window, the reference point and the stored length are reset each time, so
	/// the next drag event measures only new movement.
	/// </summary>
	void Grabber_OnMouseDrag(Event e) {
		float diff = 0;
		if ( this._mode == ModeType.Horizontal )
			diff = e.mousePosition.x-this.buttonPosClick.x;
		else
			diff = e.mousePosition.y-this.buttonPosClick.y;
		this._size1 = this.sizeOnDrag + diff;
		this._size2 = GetRestFrom(this._size1);
		this.RecomputePanels (false);
		UnityEngine.Object parent = this.WindowParent;
		if (parent != null && parent is EditorWindow) {
			this.buttonPosClick = e.mousePosition;
			this.sizeOnDrag = this._size1;
			(parent as EditorWindow).Repaint();
		}
	}

	void Grabber_OnMouseUp(Event e) {
		float diff = 0;
		if ( this._mode == ModeType.Horizontal )
			diff = e.mousePosition.x-this.buttonPosClick.x;
		else
			diff = e.mousePosition.y-this.buttonPosClick.y;
		this._size1 = this.sizeOnDrag + diff;
		this._size2 = GetRestFrom(this._size1);
		// Passing true here moves the drag zone onto the bar's final position.
		this.RecomputePanels (true);
		UnityEngine.Object parent = this.WindowParent;
		if (parent != null && parent is EditorWindow) {
			this.buttonPosClick = e.mousePosition;
			this.sizeOnDrag = this._size1;
			(parent as EditorWindow).Repaint();
		}
	}

	/// <summary>
	/// Records where the drag starts and the first panel's length at that moment; drag and mouse-up
	/// events measure from these.
	/// </summary>
	void Grabber_OnMouseDown(MousePanel.MouseButton button, Event e) {
		this.buttonPosClick = e.mousePosition;
		this.sizeOnDrag = this._size1;
	}

	//EVENTS
	private void SplitContainer_SizeChanged(object sender, float oldWidth, float oldHeight, float newWidth, float newHeight) {
		// The free length is the container's length along the axis minus the bar.
		float thisSize = this.ThisSize () - this._grabberWidth;
		if (this._resizeReaction == ResizeReactionType.LockFirst) {			// --- calculate first size
			this._size2 = thisSize - this._size1;
		}
		else if (this._resizeReaction == ResizeReactionType.LockSecond) {	// --- calculate second size
			this._size1 = thisSize - this._size2;
		}
		else {																// --- use percentage
			// Both shares are read before either size changes; e.g. 100 and 300 in a new free
			// length of 800 become 200 and 600.
			float perc1 = this.GetCurrentPercentage(PanelWho.First);
			float perc2 = this.GetCurrentPercentage(PanelWho.Second);
			this._size1 = thisSize * perc1 / 100.0f;
			this._size2 = thisSize * perc2 / 100.0f;
		}
		this.RecomputePanels (true);
	}

	//AUXILIARY
	private void RecomputePanels( bool moveGrabber ) {
		// Panel 1 sits at the origin, the bar right after it and panel 2 after the bar. E.g.
		// horizontally, with a first length of 200 and a 5-wide bar, the bar is at x 200 and panel
		// 2 at 205. Each child's cross-axis size is the container's.
		this.panel1.Position = new Position( 0, 0 );

		if (this._mode == ModeType.Horizontal) {
			this.panel1.Size.Height = this.Size.Height;
			this.panel2.Size.Height = this.Size.Height;
			this.grabberGr.Size.Height = this.Size.Height;
			this.panel1.Size.Width = this._size1;
			this.panel2.Size.Width = this._size2;
			this.grabberGr.Size.Width = this._grabberWidth;
			this.grabberGr.Position = new Position( this.panel1.Size.Width, 0 );
			this.panel2.Position = new Position( this.grabberGr.Position.X + this.grabberGr.Size.Width, 0 );
		}
		else {
			this.panel1.Size.Width = this.Size.Width;
			this.panel2.Size.Width = this.Size.Width;
			this.grabberGr.Size.Width = this.Size.Width;
			this.panel1.Size.Height = this._size1;
			this.panel2.Size.Height = this._size2;
			this.grabberGr.Size.Height = this._grabberWidth;
			this.grabberGr.Position = new Position( 0, this.panel1.Size.Height );
			this.panel2.Position = new Position( 0, this.grabberGr.Position.Y + this.grabberGr.Size.Height );
		}

		/* Grabber is "draggable" zone (its graphic is its non-draggable parent - grabberGr).
		 * This form is so that grabber could be smaller than its graphics. */
		if (moveGrabber) {
			this.grabber.Size = new Size (this.grabberGr.Size.Width, this.grabberGr.Size.Height);
			this.grabber.Position = new Position (this.grabberGr.Position.X, this.grabberGr.Position.Y);
		}
	}


	private float ThisSize() {
		if (this._mode == ModeType.Horizontal)
			return this.Size.Width;
		else
			return this.Size.Height;
	}

	private float GetRestFrom( float size ) {
		float rest = this.ThisSize() - this._grabberWidth - size;
		return rest;
	}

	//SETTER
	public void SetSize( float size, SizeType type, PanelWho panel ) {
		float absSize = size;
		if (type == SizeType.Percentage) {
			// Percentages apply to the free length; e.g. 50% of a 405-wide horizontal container
			// with a 5-wide bar gives 200, and the other panel gets the rest.
			absSize = (this.ThisSize() - this._grabberWidth) * size / 100.0f;
		}
		if (panel == PanelWho.First) {
			this._size1 = absSize;
			this._size2 = this.GetRestFrom( absSize );
		}
		else {
			this._size2 = absSize;
			this._size1 = this.GetRestFrom( absSize );
		}
		this.RecomputePanels (true);
	}
}
