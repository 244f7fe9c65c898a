/*
 * Holds four edge-anchor flags and keeps at least one horizontal flag (Left or Right) and one
 * vertical flag (Top or Bottom) set. Each property setter changes one flag, restores that rule
 * through ValidateValues, and then raises AnchorChanged with before and after values for all four
 * edges.
 */
using UnityEngine;

public class Anchor {

	/// <summary>
	/// The default anchor is top-left.
	/// </summary>
	public Anchor() {
		oldTop = true;
		oldRight = false;
		oldBottom = false;
		oldLeft = true;
	}

	/// <summary>
	/// The flags are stored as given. The rule is only enforced when a setter runs.
	/// </summary>
	public Anchor(bool top, bool right, bool bottom, bool left) {
		oldTop = top;
		oldRight = right;
		oldBottom = bottom;
		oldLeft = left;
	}

	public bool Top { get { return oldTop; } set { SetTop(value); } }
	public bool Bottom { get { return oldBottom; } set { SetBottom(value); } }
	public bool Left { get { return oldLeft; } set { SetLeft(value); } }
	public bool Right { get { return oldRight; } set { SetRight(value); } }

	private bool oldTop;
	private bool oldBottom;
	private bool oldLeft;
	private bool oldRight;

	/// <summary>
	/// When both flags on an axis are false, Left or Top is turned back on, never Right or Bottom.
	/// </summary>
	private void ValidateValues() {
		if(!oldLeft && !oldRight)
			oldLeft = true;

		if(!oldTop && !oldBottom)
			oldTop = true;
	}

	private void SetTop(bool newVal) {
		if(newVal != oldTop) {
			bool oldVal = oldTop;

			// These locals shadow the fields. Unqualified names hold the values before the change,
			// this.-qualified names hold the values after ValidateValues, and the event receives
			// both.
			bool oldBottom = this.oldBottom;
			bool oldLeft = this.oldLeft;
			bool oldRight = this.oldRight;

			oldTop = newVal;
			// Example: with Bottom false, setting Top = false is undone here, so the event reports
			// topOld true and topNew true.
			ValidateValues();
			
			if(AnchorChanged != null)
				AnchorChanged(oldVal, oldTop, oldRight, this.oldRight, oldBottom, this.oldBottom, oldLeft, this.oldLeft);
		}
	}

	private void SetBottom(bool newVal) {
		if(newVal != oldBottom) {
			bool oldVal = oldBottom;

			bool oldTop = this.oldTop;
			bool oldLeft = this.oldLeft;
			bool oldRight = this.oldRight;
			
			oldBottom = newVal;
			ValidateValues();
			
			if(AnchorChanged != null)
				AnchorChanged(oldTop, this.oldTop, oldRight, this.oldRight, oldVal, oldBottom, oldLeft, this.oldLeft);
		}
	}

	private void SetLeft(bool newVal) {
		if(newVal != oldLeft) {
			bool oldVal = oldLeft;
			
			bool oldTop = this.oldTop;
			bool oldBottom = this.oldBottom;
			bool oldRight = this.oldRight;
			
			oldLeft = newVal;
			ValidateValues();
			
			if(AnchorChanged != null)
				AnchorChanged(oldTop, this.oldTop, oldRight, this.oldRight, oldBottom, this.oldBottom, oldVal, oldLeft);
		}
	}

	private void SetRight(bool newVal) {
		if(newVal != oldRight) {
			bool oldVal = oldRight;
			
			bool oldTop = this.oldTop;
			bool oldBottom = this.oldBottom;
			bool oldLeft = this.oldLeft;
			
			oldRight = newVal;
			ValidateValues();
			
			if(AnchorChanged != null)
				AnchorChanged(oldTop, this.oldTop, oldVal, oldRight, oldBottom, this.oldBottom, oldLeft, this.oldLeft);
		}
	}
	
	// parameters are: oldValues and newValues for all four anchors
	public delegate void AnchorChangedHandler(bool topOld, bool topNew, bool rightOld, bool rightNew, bool bottomOld, bool bottomNew, bool leftOld, bool leftNew);
	/// <summary>
	/// The event is raised only when the requested value differs from the current one.
	/// </summary>
	public event AnchorChangedHandler AnchorChanged;
}
