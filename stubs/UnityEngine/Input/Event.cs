// Stand-in for the Unity engine: the immediate-mode GUI Event (Event.current is null outside OnGUI; FrameEvents lists this frame's mouse presses).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

    public partial class Event
    {
        public static Event current { get; internal set; }
        public EventType type { get; set; }
        public Vector2 mousePosition { get; set; }
        public int button { get; set; }

        /// <summary>
        /// This has no Unity counterpart: it makes only MouseDown and MouseUp events, for buttons 0
        /// to 2, all at one position.
        /// </summary>
        internal static List<Event> FrameEvents()
        {
            var list = new List<Event>();
            Vector3 m = Input.mousePosition;
            var gui = new Vector2(m.x, Screen.height - m.y);
            for (int b = 0; b < 3; b++)
            {
                if (Input.GetMouseButtonDown(b)) list.Add(new Event { type = EventType.MouseDown, mousePosition = gui, button = b });
                if (Input.GetMouseButtonUp(b)) list.Add(new Event { type = EventType.MouseUp, mousePosition = gui, button = b });
            }
            return list;
        }
    }
}
