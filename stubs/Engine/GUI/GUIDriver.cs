// Stand-in for the engine's IMGUI event passes (headless player): runs OnGUI passes, records what is drawn, dumps the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Headless
{
    public static class GUIDriver
    {
        // One drawn control: kind, rect in screen coordinates, text, control name, state.
        internal sealed class Control
        {
            public string Kind;
            public Rect Rect;
            public string Text;
            public string Name;
            public bool On;
            public bool Disabled;
        }

        static List<Control> s_Frame = new List<Control>();
        static List<Control> s_Last = new List<Control>();

        // State of the pass being run.
        static bool s_InPass;
        static EventType s_PassType = EventType.Layout;
        static bool s_Recording;
        static readonly List<Vector2> s_Offsets = new List<Vector2>();
        static int s_ControlId;
        static string s_NextName;

        // Keyboard focus.
        internal static string FocusedName = string.Empty;
        internal static int KeyboardControl;

        internal static string Tooltip = string.Empty;

        // Mouse position in screen GUI coordinates (origin top left), set by the scripted input.
        internal static Vector2 MouseScreen = new Vector2(0f, 0f);

        // A click being answered this frame (set by InputDriver): text, whether IMGUI controls answer it
        // by text in the MouseUp pass, and whether one did.
        internal static string ClickText;
        internal static bool ClickDirect;
        internal static bool ClickDone;
        // A click at the mouse position (click @X,Y): the IMGUI button or toggle under it answers.
        internal static bool ClickPoint;

        // Text being typed this frame (set by InputDriver): into the field named TypeTarget, else the next one.
        internal static string TypeText;
        internal static string TypeTarget;
        internal static bool TypeDone;

        static readonly Dictionary<KeyValuePair<Type, int>, object> s_StateObjects = new Dictionary<KeyValuePair<Type, int>, object>();

        // ---------------- public contract ----------------

        // Runs the OnGUI passes of one frame: a Layout pass before every input event (mouse, key) and
        // before the final Repaint pass. Controls are recorded in the Repaint pass.
        public static void RunOnGUI(Action callAll)
        {
            if (callAll == null)
                return;
            List<Event> events = InputDriver.TakeFrameEvents();
            s_Frame = new List<Control>();
            foreach (Event e in events)
            {
                Pass(new Event(EventType.Layout, KeyCode.None, 0), callAll, false);
                Pass(e, callAll, false);
            }
            Pass(new Event(EventType.Layout, KeyCode.None, 0), callAll, false);
            Pass(new Event(EventType.Repaint, KeyCode.None, 0), callAll, true);
            Event.current = null;

            s_Last = s_Frame;
        }

        // The last frame's controls in draw order, one a line: kind [x,y,w,h] "text", then the active
        // UnityEngine.UI Text components: uitext "text" (object name).
        public static string DumpScreen()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Control c in s_Last)
            {
                sb.Append(c.Kind).Append(" [")
                  .Append(Num(c.Rect.x)).Append(',').Append(Num(c.Rect.y)).Append(',')
                  .Append(Num(c.Rect.width)).Append(',').Append(Num(c.Rect.height)).Append("] ")
                  .Append(Quote(c.Text));
                if (!string.IsNullOrEmpty(c.Name))
                    sb.Append(" name=").Append(c.Name);
                if (c.On)
                    sb.Append(" on");
                if (c.Disabled)
                    sb.Append(" disabled");
                sb.Append('\n');
            }
            foreach (KeyValuePair<string, string> t in UITexts())
                sb.Append("uitext ").Append(Quote(t.Value)).Append(" (").Append(t.Key).Append(")\n");
            return sb.ToString();
        }

        // The non-empty texts of the last frame's controls (texture names left out), in draw order, then
        // the texts of the active UnityEngine.UI Text components.
        public static IReadOnlyList<string> LastFrameTexts
        {
            get
            {
                List<string> texts = new List<string>();
                foreach (Control c in s_Last)
                {
                    if (c.Kind != "texture" && !string.IsNullOrEmpty(c.Text))
                        texts.Add(c.Text);
                }
                foreach (KeyValuePair<string, string> t in UITexts())
                    texts.Add(t.Value);
                return texts;
            }
        }

        // Forgets the recorded frames, the focus, the mouse and the GUI state (for EngineLoop.Reset).
        internal static void Reset()
        {
            s_Frame = new List<Control>();
            s_Last = new List<Control>();
            s_InPass = false;
            s_Recording = false;
            s_Offsets.Clear();
            s_StateObjects.Clear();
            FocusedName = string.Empty;
            KeyboardControl = 0;
            Tooltip = string.Empty;
            MouseScreen = new Vector2(0f, 0f);
            ClickText = null;
            TypeText = null;
            GUI.BeginPass();
            GUI.depth = 0;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Event.current = null;
        }

        // ---------------- passes ----------------

        static void Pass(Event e, Action callAll, bool record)
        {
            s_InPass = true;
            s_PassType = e.type;
            s_Recording = record;
            s_Offsets.Clear();
            s_ControlId = 0;
            s_NextName = null;
            Tooltip = string.Empty;
            GUI.BeginPass();
            LayoutEngine.BeginPass();
            Event.current = e;
            try
            {
                callAll();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("OnGUI (" + e.type + " pass): " + ex);
            }
            finally
            {
                s_InPass = false;
                s_Recording = false;
            }
        }

        internal static bool InPass { get { return s_InPass; } }

        // ---------------- groups (GUI.BeginGroup, scroll views, areas, windows) ----------------

        internal static Vector2 CurrentOffset
        {
            get { return s_Offsets.Count == 0 ? new Vector2(0f, 0f) : s_Offsets[s_Offsets.Count - 1]; }
        }

        internal static void PushOffset(float x, float y)
        {
            Vector2 o = CurrentOffset;
            s_Offsets.Add(new Vector2(o.x + x, o.y + y));
        }

        internal static void PopOffset()
        {
            if (s_Offsets.Count > 0)
                s_Offsets.RemoveAt(s_Offsets.Count - 1);
        }

        internal static Vector2 LocalMousePosition()
        {
            Vector2 o = CurrentOffset;
            return new Vector2(MouseScreen.x - o.x, MouseScreen.y - o.y);
        }

        // ---------------- controls ----------------

        internal static int NextControlId()
        {
            return ++s_ControlId;
        }

        internal static void SetNextName(string name)
        {
            s_NextName = name;
        }

        internal static string TakeName()
        {
            string n = s_NextName;
            s_NextName = null;
            return n;
        }

        // Records one control for the frame (Repaint pass only) and picks up its tooltip when the
        // mouse is over it.
        internal static void Record(string kind, Rect local, string text, bool on = false, string tooltip = null, string name = null)
        {
            if (!s_InPass)
                return;
            Vector2 o = CurrentOffset;
            Rect screen = new Rect(local.x + o.x, local.y + o.y, local.width, local.height);
            if (!string.IsNullOrEmpty(tooltip) && screen.Contains(MouseScreen))
                Tooltip = tooltip;
            if (!s_Recording)
                return;
            Control c = new Control();
            c.Kind = kind;
            c.Rect = screen;
            c.Text = text ?? string.Empty;
            c.Name = name;
            c.On = on;
            c.Disabled = !GUI.enabled;
            s_Frame.Add(c);
        }

        // True once, in the MouseUp pass, for the first enabled clickable control whose text contains
        // the text of the click being answered.
        internal static bool Clicked(string text)
        {
            if (!s_InPass || s_PassType != EventType.MouseUp || ClickText == null || !ClickDirect || ClickDone)
                return false;
            if (!GUI.enabled || text == null || text.IndexOf(ClickText, StringComparison.Ordinal) < 0)
                return false;
            ClickDone = true;
            return true;
        }

        // True once, in the MouseUp pass of a click at a point, for the first enabled button or toggle
        // whose rect holds the mouse.
        internal static bool ClickedAt(Rect local)
        {
            if (!s_InPass || s_PassType != EventType.MouseUp || !ClickPoint || ClickDone || !GUI.enabled)
                return false;
            Vector2 o = CurrentOffset;
            if (!new Rect(local.x + o.x, local.y + o.y, local.width, local.height).Contains(MouseScreen))
                return false;
            ClickDone = true;
            return true;
        }

        // The text a text field shows after this pass: the typed text if it is the target, else current.
        // A mouse press inside the field gives it the keyboard focus.
        internal static string TypeInto(Rect local, string name, int id, string current, int maxLength)
        {
            if (!string.IsNullOrEmpty(name) && name == FocusedName)
                KeyboardControl = id;
            if (s_InPass && s_PassType == EventType.MouseDown && GUI.enabled)
            {
                Vector2 o = CurrentOffset;
                if (new Rect(local.x + o.x, local.y + o.y, local.width, local.height).Contains(MouseScreen))
                {
                    FocusedName = name ?? string.Empty;
                    KeyboardControl = id;
                }
            }
            if (!s_InPass || TypeText == null || TypeDone || !GUI.enabled)
                return current;
            if (TypeTarget != null && TypeTarget != name)
                return current;
            TypeDone = true;
            FocusedName = name ?? string.Empty;
            KeyboardControl = id;
            string t = TypeText;
            if (maxLength > 0 && t.Length > maxLength)
                t = t.Substring(0, maxLength);
            return t;
        }

        internal static object GetStateObject(Type t, int controlID)
        {
            KeyValuePair<Type, int> key = new KeyValuePair<Type, int>(t, controlID);
            object o;
            if (!s_StateObjects.TryGetValue(key, out o))
            {
                o = Activator.CreateInstance(t);
                s_StateObjects[key] = o;
            }
            return o;
        }

        // ---------------- lookups for the scripted input ----------------

        static bool IsClickable(string kind)
        {
            return kind == "button" || kind == "toggle" || kind == "toolbar" || kind == "selectiongrid" || kind == "draw";
        }

        // The first enabled control of the last frame that a click on text means: a clickable control
        // whose text contains text, or a text field named text (a click there gives it the focus).
        // direct: an IMGUI control that answers the click by its text.
        internal static bool FindClickTarget(string text, out Rect rect, out bool direct)
        {
            foreach (Control c in s_Last)
            {
                if (c.Disabled)
                    continue;
                bool field = (c.Kind == "textfield" || c.Kind == "textarea") && c.Name == text;
                if (field || (IsClickable(c.Kind) && c.Text.IndexOf(text, StringComparison.Ordinal) >= 0))
                {
                    rect = c.Rect;
                    direct = !field && c.Kind != "draw";
                    return true;
                }
            }
            rect = new Rect();
            direct = false;
            return false;
        }

        internal static bool LastFrameHasTextField(string name)
        {
            foreach (Control c in s_Last)
            {
                if ((c.Kind == "textfield" || c.Kind == "textarea") && c.Name == name)
                    return true;
            }
            return false;
        }

        // (object name, text) of every enabled UnityEngine.UI Text on an active object.
        static IEnumerable<KeyValuePair<string, string>> UITexts()
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            foreach (GameObject go in EngineLoop.AllGameObjects)
            {
                if (go == null || !go.activeInHierarchy)
                    continue;
                UnityEngine.UI.Text t = go.GetComponent<UnityEngine.UI.Text>();
                if (t == null || !t.enabled || string.IsNullOrEmpty(t.text))
                    continue;
                list.Add(new KeyValuePair<string, string>(go.name, t.text));
            }
            return list;
        }

        static string Num(float v)
        {
            return ((int)Math.Round(v)).ToString(CultureInfo.InvariantCulture);
        }

        static string Quote(string s)
        {
            s = s ?? string.Empty;
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\"";
        }
    }
}
