/*
 * Draws a scrollable editor table: a toolbar-styled header of columns above rows of text cells,
 * with alternating row backgrounds, bold title rows, row selection and double-click detection.
 * Init builds the styles and 2x2 fill textures once and hooks DrawInherited as the panel's
 * content. DrawInherited opens a scroll view and draws the header and then the rows in absolute
 * areas. AddColumn and AddRow keep each row's ExpectedColCount equal to the column count, and
 * clicks change the selection through SelectRow, which raises OnRowSelected.
 */
using UnityEngine;
using UnityEditor;
using LANNETEC;
using System;
using System.Collections.Generic;
using System.Linq;



namespace LANNETEC.OGUI {
	public class Table : Panel {
		public List<TableColumn> Columns;
		public List<TableRow> Rows;

		public delegate void OnRowSelectedHandler( object sender, int row );
		public event OnRowSelectedHandler OnRowSelected;

		public delegate void OnDoubleClickHandler( object sender, int row );
		public event OnDoubleClickHandler OnDoubleClick;

		/// <summary>
		/// Seconds allowed between two clicks on the same row for them to count as a double click.
		/// </summary>
		const float DOUBLE_CLICK_TIME = 0.33f;

		private float _headerHeight = 20.0f;

		private GUIStyle _styleHeaderCols;
		private GUIStyle _styleHeader;
		private GUIStyle _styleRow;
		private GUIStyle _styleRowCells;
		private GUIStyle _styleRowCellsSelected;
		private GUIStyle _styleTitle;
		private Texture2D lightTexture;
		private Texture2D darkTexture;
		private Texture2D selectedTexture;
		private Texture2D titleTexture;

		/// <summary>
		/// Row and editor time of the previous cell click; the starting values of -1 and -99 keep
		/// the first click from matching.
		/// </summary>
		int _lastClickedRow = -1;
		double _lastClickTime = -99;


		protected Vector2 scrollPos = new Vector2(0, 0);

		public int SelectedRow {
			get {
				return this._selectedRow;
			}
		}

		// INITIALIZATION
		public Table() {
			this.Init ();
		}

		public Table( String[] captions ) {
			this.Init ();
			this.AddColumns (captions);
		}

		public Table( List<String> captions ) {
			this.Init ();
			this.AddColumns (captions);
		}

		void Init() {
			this.Columns = new List<TableColumn>();
			this.Rows = new List<TableRow>();
			this._styleHeaderCols = new GUIStyle( EditorStyles.toolbarButton );
			this._styleHeaderCols.fixedHeight = this._headerHeight;
			this._styleHeader = new GUIStyle(EditorStyles.toolbar);
			this._styleHeader.fixedHeight = this._headerHeight;
			this._styleHeader.margin = new RectOffset(0,0,0,0);
			this._styleHeader.padding = new RectOffset(0,0,0,0);
			this._styleRow = new GUIStyle(EditorStyles.label);
			this._styleRowCells = new GUIStyle(EditorStyles.label);
			this._styleRowCells.margin = new RectOffset(0,0,0,0);
			this._styleRowCells.padding = new RectOffset(5,5,3,3);

			// Keeps the text color unchanged while a cell button is pressed.
			this._styleRowCells.active.textColor = this._styleRowCells.normal.textColor;

			// A copy of the cell style with white text in every state, used for the selected row's
			// cells.
			this._styleRowCellsSelected = new GUIStyle(this._styleRowCells);
			this._styleRowCellsSelected.normal.textColor = Color.white;
			this._styleRowCellsSelected.hover.textColor = this._styleRowCellsSelected.normal.textColor;
			this._styleRowCellsSelected.focused.textColor = this._styleRowCellsSelected.normal.textColor;
			this._styleRowCellsSelected.active.textColor = this._styleRowCellsSelected.normal.textColor;

			this._styleRow.margin = new RectOffset(0,0,0,0);
			this._styleRow.padding = new RectOffset(0,0,0,0);

			this._styleTitle = new GUIStyle( this._styleRowCells );
			this._styleTitle.fontStyle = FontStyle.Bold;
			this._styleTitle.fontSize = 14;
			this._styleTitle.padding = new RectOffset(5,5,8,1);

			this.lightTexture = new Texture2D (2, 2);
			ColorSchemes.FillTexture (lightTexture, ColorSchemes.BackgroundColorLighter);
			this.darkTexture = new Texture2D (2, 2);
			ColorSchemes.FillTexture (darkTexture, ColorSchemes.BackgroundColorDarker);

			this.selectedTexture = new Texture2D (2, 2);
			ColorSchemes.FillTexture (selectedTexture, ColorSchemes.SelectionColor);
			this.titleTexture = new Texture2D (2, 2);
			ColorSchemes.FillTexture (titleTexture, ColorSchemes.BackgroundColor);

			this.InheritedContent = new Panel.InheritedContentT( this.DrawInherited );

			// A resize asks the hosting editor window to repaint, so the table is redrawn at the
			// new size.
			this.SizeChanged += new SizeChangedHandler(Table_SizeChanged);
		}
		
		/// <summary>
		/// Repaints only when the table has a window parent.
		/// </summary>
		public void Redraw() {
			if (this.WindowParent != null)
				(this.WindowParent as EditorWindow).Repaint();
		}
		
		void Table_SizeChanged(object sender, float oldWidth, float oldHeight, float newWidth, float newHeight) {
			this.Redraw();
		}

		public void AddColumns( String[] captions ) {
			foreach (String cap in captions)
				this.AddColumn (cap);
		}

		public void AddColumns( List<String> captions ) {
			this.AddColumns (captions.ToArray ());
		}

		/// <summary>
		/// The column gets the shared header style, and setting the caption afterwards fits an
		/// auto-size column to it. Each row is then given the new count, which trims cells only
		/// when the count drops.
		/// </summary>
		public void AddColumn( String caption ) {
			TableColumn newTableColumn = new TableColumn( this._styleHeaderCols );
			newTableColumn.Caption = caption;
			this.Columns.Add (newTableColumn);
			foreach (TableRow r in this.Rows)
				r.ExpectedColCount = this.Columns.Count;
		}

		public void UnselectRows() {
			this.SelectRow (-1);
		}

		/// <summary>
		/// Indexes past the last row are ignored and -1 clears the selection; setting the current
		/// index again raises no event.
		/// </summary>
		public void SelectRow( int rowIndex ) {
			if (rowIndex >= this.Rows.Count)
				return;
			if (rowIndex == this._selectedRow)
				return;
			this._selectedRow = rowIndex;
			if (this.OnRowSelected != null)
				this.OnRowSelected (this, this._selectedRow);
		}

		/// <summary>
		/// Sums the column widths less their horizontal padding, which are the widths DrawHeader
		/// and DrawRows advance by.
		/// </summary>
		public float InsideWidth() {
			float width = 0;
			foreach ( TableColumn col in this.Columns ) {
				width += col.Width - col.Style.padding.left - col.Style.padding.right;
			}
			return width;
		}


		/// <summary>
		/// The header height plus every row's height, which is the full scrollable height.
		/// </summary>
		public float InsideHeight() {
			float height = this._headerHeight;
			foreach (TableRow row in this.Rows) {
				height += row.Height;
			}
			return height;
		}

		private void DrawHeader() {
			float width = this.InsideWidth ();
			if (width < this.Size.Width)
				width = this.Size.Width;
			// This empty layout label reserves the whole content size inside the scroll view, so
			// scrolling covers the full table while everything else is drawn in absolute areas.
			GUILayout.Label("", GUIStyle.none, GUILayout.Width(width), GUILayout.Height(this.InsideHeight()));
			GUILayout.BeginArea(new Rect(0,0,width,this._headerHeight), this._styleHeader);

			float posX = 0;
			int colIndex = 0;
			foreach( TableColumn col in this.Columns ) {
				if (colIndex == this.Columns.Count - 1) {		// extend last column to fit size
					// The last column takes what is left of the visible width, at least 10; e.g. a
					// 400-wide table whose earlier columns used 250 gives 150. Setting Width also
					// turns that column's auto-size off.
					int desiredWidth = (int)(this.Size.Width-posX);
					if (desiredWidth < 10)
						desiredWidth = 10;
					if (col.Width != desiredWidth) {
						col.Width = desiredWidth;
					}
				}
				float colWidth = col.Width - col.Style.padding.left - col.Style.padding.right;
				float cHeight = this._headerHeight - col.Style.padding.top - col.Style.padding.bottom;
				Rect rect = new Rect(posX, 0, colWidth, cHeight);
				GUILayout.BeginArea (rect);
				GUILayout.Label (col.Caption, col.Style, GUILayout.Width (colWidth), GUILayout.Height (cHeight));
				GUILayout.EndArea ();
				posX += colWidth;
				colIndex++;
            } 
			GUILayout.EndArea ();
		}

		private void DrawRows() {
			float width = this.InsideWidth ();
			if (width < this.Size.Width)
				width = this.Size.Width;

			float posY = this._headerHeight;
			bool isDark = true;
			int rowIndex = 0;
			foreach( TableRow row in this.Rows ) {
				// The flag is toggled before use, so the first row gets lightTexture and rows
				// alternate from there. The selected row's texture overrides even a title row's.
				isDark = !isDark;
				// A fresh copy is made for each row, since fixedHeight and background differ per
				// row.
				GUIStyle rowStyle = new GUIStyle(this._styleRow);

				rowStyle.fixedHeight = row.Height;
				if (rowIndex == this._selectedRow) {
					rowStyle.normal.background = selectedTexture;
				} else {
					if (row.IsTitle)
						rowStyle.normal.background = titleTexture;
					else if (isDark)
						rowStyle.normal.background = lightTexture;
					else
						rowStyle.normal.background = darkTexture;
				}
				GUILayout.BeginArea( new Rect( 0, posY, width, row.Height ), rowStyle );
				float posX = 0;

				for (int ci=0; ci<Columns.Count; ci++) {
					TableColumn col = Columns [ci];
					String rVal = "";
					// Rows with fewer cells than columns show empty strings; cells past the last
					// column are never drawn.
					if (row.Cells.Count >= ci + 1)
						rVal = row.Cells [ci];
					float colWidth = col.Width - col.Style.padding.left - col.Style.padding.right;
					float colHeight = row.Height;
					Rect rect = new Rect( posX, 0, colWidth, colHeight );
					GUILayout.BeginArea (rect);

					// Precedence is title style over selected style over the row's own style.
					GUIStyle style = row.Style;
					if (rowIndex == _selectedRow) {
						style = _styleRowCellsSelected;
					}
					if (row.IsTitle)
						style = _styleTitle;
					
					if (!row.IsTitle) {
						if (GUILayout.Button (rVal, style, GUILayout.Width (colWidth), GUILayout.Height (colHeight))) {
							this.SelectRow (rowIndex);
							// A second click on the same row within DOUBLE_CLICK_TIME seconds
							// raises OnDoubleClick, after the selection event from SelectRow.
							if (this._lastClickedRow == rowIndex && this._lastClickTime > EditorApplication.timeSinceStartup - DOUBLE_CLICK_TIME) {
								if (this.OnDoubleClick != null)
									this.OnDoubleClick (this, rowIndex);
							}
							this._lastClickedRow = rowIndex;
							this._lastClickTime = EditorApplication.timeSinceStartup;
						}
					} else {
						// Title cells are labels, not buttons, so clicking a title row does not
						// select it.
						GUILayout.Label(rVal, style, GUILayout.Width (this.Size.Width), GUILayout.Height (colHeight));
                    }
					GUILayout.EndArea();
					posX += colWidth;
				}
				posY += row.Height;
				rowIndex++;
				GUILayout.EndArea();
			} 
		}
		
		private int _selectedRow = -1;

		private void DrawInherited() {
			this.scrollPos = GUILayout.BeginScrollView( this.scrollPos );
			this.DrawHeader ();
			this.DrawRows ();
			GUILayout.EndScrollView ();
		}

		/// <summary>
		/// Removes every row and resets the selection without raising OnRowSelected; columns stay.
		/// </summary>
		public void Clear() {
			this.Rows.Clear();
			this._selectedRow = -1;
		}

		public void AddRow() {
			this.Rows.Add (new TableRow(_styleRowCells));
			this.GetLastRow ().ExpectedColCount = this.Columns.Count;
		}

		public TableRow GetLastRow() {
			if (this.Rows.Count == 0)
				return null;
			return this.Rows [this.Rows.Count - 1];
		}

		/// <summary>
		/// Values are appended in order; values beyond the column count are kept but not drawn.
		/// </summary>
		public void AddRow( String[] values ) {
			this.AddRow ();
			foreach (String val in values)
				this.GetLastRow ().AddValue (val);
		}
		
		public void AddRow( List<String> values ) {
			this.AddRow(values.ToArray());
		}
		
		/// <summary>
		/// A title is a one-cell row 28 high; the height setter also writes that height into the
		/// row's style.
		/// </summary>
		public void AddTitle( String title ) {
			this.AddRow();
			this.GetLastRow().AddValue(title);
			this.GetLastRow().IsTitle = true;
			this.GetLastRow().Height = 28;
		}
	}
}
