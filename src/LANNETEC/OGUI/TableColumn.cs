/*
 * Holds a table column's caption, style and width. While AutoSize is on, setting the caption or
 * style recomputes the width from the caption, and assigning Width turns auto-sizing off.
 */
using UnityEngine;
using System;

namespace LANNETEC.OGUI {
	public class TableColumn {
		//PROPERTIES
		private GUIStyle _style = new GUIStyle();
		public String Caption {
			get {
				return this._caption;
			}
			set {
				this.SetCaption (value);
			}
		}
		public float Width {
			get {
				return this._width;
			}
			set {
				this.SetWidth (value);
			}
		}
		public GUIStyle Style {
			get {
				return this._style;
			}
			set {
				this.SetStyle (value);
			}
		}
		public bool AutoSize {
			get {
				return this._autoSize;
			}
			// Turning this back on does not recompute the width until the caption or style is set
			// again.
			set {
				this._autoSize = value;
			}
		}
		private bool _autoSize = true;
		private String _caption = "";
		private float _width = 100;

		//INITILIZATION
		public TableColumn() {
		}

		public TableColumn( GUIStyle style ) {
			this.SetStyle (style);
		}

		//INTERFACE
		private void SetWidth( float newWidth ) {
			this._autoSize = false;
			this._width = newWidth;
		}

		private void SetStyle( GUIStyle newStyle ) {
			this._style = newStyle;
			if (this._autoSize)
				this.SetWidthFromCaption ();
		}

		private void SetWidthFromCaption() {
			Vector2 size = this._style.CalcSize(new GUIContent(this._caption));
			// The width is the caption's measured size plus the style's left and right padding and
			// margins.
			this._width = (size.x + this._style.padding.left + this._style.padding.right + this._style.margin.left + this._style.margin.right);
		}

		private void SetCaption (String newCaption ) {
			this._caption = newCaption;
			if (this._autoSize)
				this.SetWidthFromCaption();
		}
	}
}
