/*
 * Draws a row of editor toolbar tabs with a thin colored strip under the selected tab, and raises
 * OnSelectionChange when the selection changes. Init stores the labels, applies the starting
 * index, hooks DrawInherited as the panel's drawn content, sizes the control and builds the strip
 * texture. On each draw pass GUILayout.Toolbar picks an index, and any change goes through Select.
 */
using UnityEngine;
using UnityEditor;
using LANNETEC;
using System;
using System.Collections.Generic;

namespace LANNETEC.OGUI {
	public class TabButtons : Inline {
		private const int lineHeight = 18;

		public delegate void OnSelectionChangekHandler( object sender, int id, string text );
		
		//PROPERTIES
		private List<String> _buttons = new List<String>();
		public int Selected {
			get {
				return _selected;
			}
		}
		private int _selected = 0;
		private GUIStyle backdropSkin;
		
		//EVENTS
		public event OnSelectionChangekHandler OnSelectionChange;
		
		//INITIALIZATION
		public TabButtons( IList<String> buttons = null, int selected = 0 ) {
			this.Init (buttons, selected);
		}

		//INTERFACE
		public void Select( int s ) {
			// Handlers get the new index and its label. With the default start of 0, the Select(0)
			// call in Init returns here and raises nothing.
			if (this._selected == s)
				return;
			if (s < 0 || s >= this._buttons.Count)
				return;

			this._selected = s;

			if (this.OnSelectionChange != null)
				this.OnSelectionChange (this, this._selected, this._buttons [this._selected]);
		}

		/// <summary>
		/// The labels are copied, so later edits to the caller's list have no effect. A selection
		/// past the end moves to the last tab. For an empty list Select(-1) is refused and the old
		/// index stays.
		/// </summary>
		public void SetButtons( IList<String> buttons ) {
			this._buttons = new List<String>(buttons);
			if (this._selected >= this._buttons.Count)
				this.Select (this._buttons.Count - 1);
			this.RecomputeBackdrop ();
		}

		/// <summary>
		/// Each tab gets Size.Width divided by the button count; e.g. 300 wide with 3 tabs gives a
		/// 100x3 texture. The previous texture is destroyed first so that repeated calls don't keep
		/// it alive. Below 1 pixel wide, no background is set.
		/// </summary>
		public void RecomputeBackdrop() {
			float width = this.Size.Width / this._buttons.Count;
			if (backdropSkin != null && backdropSkin.normal.background != null)
				UnityEngine.Object.DestroyImmediate (backdropSkin.normal.background);
			backdropSkin = new GUIStyle( GUIStyle.none );
			int width_INT = (int)width;
			int height_INT = 3;
			if (width_INT > 0 && height_INT > 0) {
				Texture2D backImage = new Texture2D (width_INT, height_INT);
				ColorSchemes.FillTexture (backImage, ColorSchemes.SelectionColor);
				backdropSkin.normal.background = backImage;
			}
		}
		
		//METHODS
		private void Init( IList<String> buttons, int selected ) {
			if (buttons != null)
				this.SetButtons (buttons);
			this.Select (selected);

			this.InheritedContent = new Panel.InheritedContentT(this.DrawInherited);

			this.SetSizeFromContent ();
			this.RecomputeBackdrop ();

			this.BackgroundColor = ColorSchemes.BackgroundColorDarker;
		}

		public override GUIStyle DefaultStyle ()
		{
			GUIStyle style = new GUIStyle (EditorStyles.toolbarButton);
			style.margin = new RectOffset (0, 0, 0, 0);
			return style;
		}

		public override GUIContent GetContent ()
		{
			GUIContent content = new GUIContent(String.Join(", ", _buttons.ToArray()));
			return content;
		}
		
		private void DrawInherited() {
			int newSelected = this._selected;
			if (this.AutoSize)
				newSelected = GUILayout.Toolbar (this._selected, this._buttons.ToArray(), this.GetCurrentStyle());
			else
				newSelected = GUILayout.Toolbar (this._selected, this._buttons.ToArray(), this.GetCurrentStyle(),
			                             GUILayout.Width (this.Size.Width - this.GetCurrentStyle().padding.left - this.GetCurrentStyle().padding.right),
			                             GUILayout.Height (this.Size.Height - this.GetCurrentStyle().padding.top - this.GetCurrentStyle().padding.bottom),
				                         GUILayout.MinHeight (this.Size.Height - this.GetCurrentStyle().padding.top - this.GetCurrentStyle().padding.bottom) );
			// The strip starts lineHeight below the top, one tab wide, under the chosen tab; e.g.
			// tab 2 of three in 300 px starts at x 200 and is 101 wide.
			float width = this.Size.Width / this._buttons.Count;

			GUI.Label (new Rect (newSelected * width, TabButtons.lineHeight, width + 1, this.Size.Height-TabButtons.lineHeight), "", this.backdropSkin);

			if (newSelected != this._selected)
				this.Select (newSelected);
		}
	}
}
