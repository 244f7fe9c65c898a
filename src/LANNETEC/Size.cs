/*
 * A mutable width and height pair, defaulting to 100 by 100, that raises SizeChanged with old and
 * new dimensions whenever either value actually changes. Each change reports one dimension while
 * the other stays the same.
 */
using UnityEngine;

namespace LANNETEC
{
	public class Size {
		public Size() {
			oldWidth = 100;
			oldHeight = 100;
		}
		
		public Size(float width, float height) {
			oldWidth = width;
			oldHeight = height;
		}
		
		public float Width { get { return oldWidth; } set { SetWidth(value); } }
		public float Height { get { return oldHeight; } set { SetHeight(value); } }
		
		private float oldWidth;
		private float oldHeight;
		
		/// <summary>
		/// Assigning the current width raises no event.
		/// </summary>
		private void SetWidth(float newVal) {
			if(newVal != oldWidth) {
				float oldVal = oldWidth;
				oldWidth = newVal;
				
				if(SizeChanged != null)
					SizeChanged(oldVal, oldHeight, newVal, oldHeight);
			}
		}

		private void SetHeight(float newVal) {
			if(newVal != oldHeight) {
				float oldVal = oldHeight;
				oldHeight = newVal;

				if(SizeChanged != null)
					SizeChanged(oldWidth, oldVal, oldWidth, newVal);
			}
		}
		
		// parameters: old width, old height, new width, new height
		public delegate void SizeChangedHandler(float oldWidth, float oldHeight, float newWidth, float newHeight);
		public event SizeChangedHandler SizeChanged;

		/// <summary>
		/// Example output: "W: 100.000 H: 100.000".
		/// </summary>
		public override string ToString()
		{
			return "W: " + Width.ToString("0.000") + " H: " + Height.ToString("0.000");
		}
	}
}
