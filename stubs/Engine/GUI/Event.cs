// Stand-in for UnityEngine's Event and EventType (headless player): the event of the current OnGUI pass.
namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        KeyDown = 4,
        KeyUp = 5,
        Repaint = 7,
        Layout = 8,
        Used = 12,

        // Old lower-case spellings the game still uses (same values).
        mouseDown = 0,
        mouseUp = 1,
        keyUp = 5,
        repaint = 7
    }

    public sealed class Event
    {
        static Event s_Current = new Event(EventType.Layout, KeyCode.None, 0);

        EventType m_Type;

        internal Event(EventType type, KeyCode keyCode, int button)
        {
            m_Type = type;
            this.keyCode = keyCode;
            this.button = button;
        }

        // Never null: between frames it is a Layout event.
        public static Event current
        {
            get { return s_Current; }
            internal set { s_Current = value ?? new Event(EventType.Layout, KeyCode.None, 0); }
        }

        public EventType type
        {
            get { return m_Type; }
        }

        // In the coordinates of the current GUI group, as the controls' rects are.
        public Vector2 mousePosition
        {
            get { return Headless.GUIDriver.LocalMousePosition(); }
        }

        public KeyCode keyCode { get; private set; }

        public int button { get; private set; }

        public bool isKey
        {
            get { return m_Type == EventType.KeyDown || m_Type == EventType.KeyUp; }
        }

        public bool isMouse
        {
            get { return m_Type == EventType.MouseDown || m_Type == EventType.MouseUp; }
        }

        public void Use()
        {
            m_Type = EventType.Used;
        }
    }
}
