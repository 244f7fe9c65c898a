/*
 * Holds one table row's cell strings, height, style and title flag; setting either the height or
 * the style copies the height into the style's fixedHeight.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace LANNETEC.OGUI {
	public class TableRow {
		public List<String> Cells;
		private float _height = 20.0f;
		private GUIStyle _style = new GUIStyle();
		private int _expectedColCount = 0;
		private bool _isTitle = false;
		public int rowId = -1;

		public TableRow() {
			this.Init ();
		}

		public TableRow( GUIStyle style ) {
			this.Init ();
			this.SetStyle (style);
		}

		public float Height {
			get {
				return this._height;
			}
			set {
				this.SetHeight (value);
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
		public int ExpectedColCount {
			get {
				return this._expectedColCount;
			}
			set {
				this.SetColCount (value);
			}
		}
		public bool IsTitle {
			get {
				return this._isTitle;
			}
			set {
				this._isTitle = value;
			}
		}
		public String Tag { get; set; }

		/// <summary>
		/// Trims cells beyond the new count but never pads; the table shows missing cells as empty.
		/// </summary>
		private void SetColCount( int colCnt ) {
			this._expectedColCount = colCnt;
			if (this.Cells.Count > colCnt) {
				for (int i=this.Cells.Count-1; i>=colCnt && i>=0; i--)
					this.Cells.RemoveAt(i);
			}
		}

		private void SetHeight( float newHeight ) {
			this._height = newHeight;
			this._style.fixedHeight = this._height;
		}

		/// <summary>
		/// The style object is kept, not copied, so fixedHeight is overwritten on the same object
		/// the caller passed in.
		/// </summary>
		private void SetStyle( GUIStyle newStyle ) {
			this._style = newStyle;
			this._style.fixedHeight = this._height;
		}

		private void Init() {
			this.Cells = new List<String>();
		}

		public void AddValue( String value ) {
			this.Cells.Add (value);
		}
		
		/// <summary>
		/// Pads with empty strings up to the column; e.g. with 1 cell, col 3 adds two empties and
		/// then puts the value at index 3.
		/// </summary>
		public void SetValue( int col, String value ) {
			if (this.Cells.Count <= col) {
				int newL= col - this.Cells.Count;
				for (int i=0; i<newL; i++) {
					this.AddValue("");
				}
				this.AddValue( value );
				
			} else {
				this.Cells[col] = value;
			}
		}
	}
}
