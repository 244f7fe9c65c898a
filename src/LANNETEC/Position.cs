/*
 * A mutable 2D point that raises PositionChanged with old and new coordinates whenever X or Y
 * actually changes. Each change reports one axis moving while the other stays the same.
 */
using UnityEngine;

namespace LANNETEC
{
	public class Position {
		public Position() {
			oldX = 0;
			oldY = 0;
		}

		public Position(float x, float y) {
			oldX = x;
			oldY = y;
		}
		
		public float X { get { return oldX; } set { SetX(value); } }
		public float Y { get { return oldY; } set { SetY(value); } }
		
		private float oldX;
		private float oldY;
		
		/// <summary>
		/// Assigning the current value raises no event.
		/// </summary>
		private void SetX(float newVal) {
			if(newVal != oldX) {
				float oldVal = oldX;
				oldX = newVal;
				
				if(PositionChanged != null)
					PositionChanged(oldVal, oldY, newVal, oldY);
			}
		}

		private void SetY(float newVal) {
			if(newVal != oldY) {
				float oldVal = oldY;
				oldY = newVal;

				if(PositionChanged != null)
					PositionChanged(oldX, oldVal, oldX, newVal);
			}
		}
		
		// parameters: old X, old Y, new X, new Y
		public delegate void PositionChangedHandler(float oldX, float oldY, float newX, float newY);
		public event PositionChangedHandler PositionChanged;

		/// <summary>
		/// Three decimals per axis, e.g. "X: 1.500 Y: 2.000".
		/// </summary>
		public override string ToString()
		{
			return "X: " + X.ToString("0.000") + " Y: " + Y.ToString("0.000");
		}
	}
}
