using UnityEngine;

namespace LANNETEC
{
	/// <summary>
	/// Combines a Position and Size and re-raises their changes as one event with both old and new
	/// bounds.
	/// </summary>
	public class Region {
		public Region() {
			oldSize = new Size();
			oldPosition = new Position();
			Initialize();
		}
		
		public Region(Position position, Size size) {
			oldPosition = position;
			oldSize = size;
			Initialize();
		}
		
		public Region(float x, float y, float width, float height) {
			oldSize = new Size(width, height);
			oldPosition = new Position(x, y);
			Initialize();
		}
		
		public Size Size { get { return oldSize; } set { SetSize(value); } }
		public Position Position { get { return oldPosition; } set { SetPosition(value); } }
		
		private Size oldSize;
		private Position oldPosition;
		
		private void SetPosition (Position newPos)
		{
			if (newPos.X != oldPosition.X || newPos.Y != oldPosition.Y) {
				// Copies the old coordinates before the field is replaced, so the event gets the
				// previous values.
				Position p = new Position (oldPosition.X, oldPosition.Y);
				oldPosition.PositionChanged -= Position_PositionChanged;
				oldPosition = newPos;
				
				// parameters: old X, old Y, old width, old height, new X, new Y, new width, new height
				if (RegionChanged != null)
					RegionChanged (p.X, p.Y, oldSize.Width, oldSize.Height, newPos.X, newPos.Y, oldSize.Width, oldSize.Height);
				
				// The replaced Position was unsubscribed above, so only the new one raises this
				// event.
				newPos.PositionChanged += new Position.PositionChangedHandler (Position_PositionChanged);
			}
		}

		private void SetSize (Size newSize)
		{
			if (newSize.Width != oldSize.Width || newSize.Height != oldSize.Height) {
				Size s = new Size (oldSize.Width, oldSize.Height);
				oldSize.SizeChanged -= Size_SizeChanged;
				oldSize = newSize;
				
				if (RegionChanged != null)
					RegionChanged (oldPosition.X, oldPosition.Y, s.Width, s.Height, oldPosition.X, oldPosition.Y, newSize.Width, newSize.Height);
				
				// The replaced Size was unsubscribed above, so only the new one raises this event.
				newSize.SizeChanged += new Size.SizeChangedHandler (Size_SizeChanged);
			}
		}
		
		private void Initialize() {
			this.Size.SizeChanged += Size_SizeChanged;
			this.Position.PositionChanged += Position_PositionChanged;
		}

		void Position_PositionChanged (float oldX, float oldY, float newX, float newY)
		{
			if(RegionChanged != null)
				RegionChanged(oldX, oldY, oldSize.Width, oldSize.Height, newX, newY, oldSize.Width, oldSize.Height);
		}
		
		void Size_SizeChanged (float oldWidth, float oldHeight, float newWidth, float newHeight)
		{
			if(RegionChanged != null)
				RegionChanged(oldPosition.X, oldPosition.Y, oldWidth, oldHeight, oldPosition.X, oldPosition.Y, newWidth, newHeight);
		}
		
		// parameters: old X, old Y, old width, old height, new X, new Y, new width, new height
		public delegate void RegionChangedHandler(float oldX, float oldY, float oldWidth, float oldHeight, float newX, float newY, float newWidth, float newHeight);
		public event RegionChangedHandler RegionChanged;

		public override string ToString()
		{
			return Position.ToString() + " " + Size.ToString();
		}
	}
}
