// Stand-in for Unity's IMGUI Event (not Unity): Event.current is a Repaint event, except while
// the function of a GUI.Window that the host presses runs (see UnityStandIn.Imgui).
namespace UnityEngine
{
    public enum EventType
    {
        MouseDown,
        MouseUp,
        MouseMove,
        MouseDrag,
        Repaint,
        Ignore
    }

    public class Event
    {
        internal Event(EventType type)
        {
            this.type = type;
        }

        public static Event current { get; internal set; } = new Event(EventType.Repaint);

        public EventType type { get; internal set; }

        public int button { get; internal set; }

        public Vector2 mousePosition { get; internal set; }

        public bool isMouse
        {
            get
            {
                return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag;
            }
        }
    }
}
