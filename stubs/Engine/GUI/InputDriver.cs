// Stand-in for the player's input devices (headless player): a script of commands, one a line, drives keys, axes, clicks and typing.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Headless
{
    // Commands, taken in order:
    //   click TEXT          click the first clickable control whose text contains TEXT, or the text field
    //                       named TEXT (waits for one, up to 10 s)
    //   click @X,Y          click at screen point X,Y (GUI coordinates, origin top left)
    //   move @X,Y           the mouse goes to X,Y and stands there this frame (no button)
    //   type TEXT           set the text of the focused text field, else of the next one drawn (waits likewise)
    //   key KEYCODE         press and release a key this frame (a name that is no KeyCode is a virtual button)
    //   hold KEYCODE SECS   keep a key (or virtual button) down for SECS of game time
    //   axis NAME VALUE     Input.GetAxis/GetAxisRaw(NAME) answer VALUE until changed
    //   wait SECS           run SECS of game time before the next command
    //   screen              print GUIDriver.DumpScreen() to standard output
    //   sendmessage OBJECT METHOD ARG
    //                       what a hosting web page does: SendMessage(METHOD, ARG) on the GameObject named
    //                       OBJECT (ARG: the rest of the line, one string)
    //   quit                Application.Quit()
    // Empty lines and lines starting with '#' are skipped.
    public static class InputDriver
    {
        const float PendingTimeout = 10f;

        sealed class Source
        {
            public TextReader Reader;
            public ConcurrentQueue<string> Queue;
            public volatile bool QueueEof;
            public bool Eof;
        }

        sealed class Pending
        {
            public string Text;
            public float Deadline;
        }

        static Source s_Source;

        static readonly HashSet<KeyCode> s_KeyDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_KeyUp = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_KeyTapped = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, float> s_KeyHeld = new Dictionary<KeyCode, float>();
        static readonly HashSet<string> s_ButtonDown = new HashSet<string>();
        static readonly HashSet<string> s_ButtonUp = new HashSet<string>();
        static readonly HashSet<string> s_ButtonTapped = new HashSet<string>();
        static readonly Dictionary<string, float> s_ButtonHeld = new Dictionary<string, float>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static bool s_Reset;

        static List<UnityEngine.Event> s_Events = new List<UnityEngine.Event>();

        static Pending s_Click;
        static Pending s_Type;
        static bool s_ClickArmed;
        static bool s_TypeArmed;
        static float s_WaitUntil = float.NegativeInfinity;

        // ---------------- public contract ----------------

        // Starts a new script (and forgets all input state). Lines are read as they are needed; the
        // console is read on a background thread so that a frame never waits for a line.
        public static void Load(TextReader script)
        {
            ClearState();
            Source src = new Source();
            src.Reader = script;
            if (script != null && object.ReferenceEquals(script, Console.In))
            {
                src.Queue = new ConcurrentQueue<string>();
                Thread t = new Thread(() =>
                {
                    try
                    {
                        string l;
                        while ((l = script.ReadLine()) != null)
                            src.Queue.Enqueue(l);
                    }
                    catch (Exception)
                    {
                    }
                    src.QueueEof = true;
                });
                t.IsBackground = true;
                t.Name = "scripted input";
                t.Start();
            }
            s_Source = src;
        }

        // True when the whole script has been read and nothing is pending or being waited for.
        public static bool Finished
        {
            get
            {
                bool eof = s_Source == null || s_Source.Reader == null || s_Source.Eof;
                return eof && s_Click == null && s_Type == null && Time.time >= s_WaitUntil;
            }
        }

        // Start of a frame: releases held keys that ran out, runs the commands that are due, arms the
        // pending click or typing for this frame's OnGUI passes.
        public static void BeginFrame()
        {
            s_KeyDown.Clear();
            s_KeyUp.Clear();
            s_KeyTapped.Clear();
            s_ButtonDown.Clear();
            s_ButtonUp.Clear();
            s_ButtonTapped.Clear();
            s_Reset = false;
            s_Events = new List<UnityEngine.Event>();
            s_ClickArmed = false;
            s_TypeArmed = false;
            GUIDriver.ClickText = null;
            GUIDriver.ClickDirect = false;
            GUIDriver.ClickDone = false;
            GUIDriver.ClickPoint = false;
            GUIDriver.TypeText = null;
            GUIDriver.TypeTarget = null;
            GUIDriver.TypeDone = false;

            float now = Time.time;
            foreach (KeyCode k in new List<KeyCode>(s_KeyHeld.Keys))
            {
                if (now >= s_KeyHeld[k])
                {
                    s_KeyHeld.Remove(k);
                    s_KeyUp.Add(k);
                    AddKeyEvent(false, k);
                }
            }
            foreach (string b in new List<string>(s_ButtonHeld.Keys))
            {
                if (now >= s_ButtonHeld[b])
                {
                    s_ButtonHeld.Remove(b);
                    s_ButtonUp.Add(b);
                }
            }

            bool keyPressed = false;
            while (true)
            {
                if (s_Click != null)
                {
                    if (ArmClick(now))
                        continue;
                    break;
                }
                if (s_Type != null)
                {
                    if (ArmType(now))
                        continue;
                    break;
                }
                if (now < s_WaitUntil || keyPressed)
                    break;
                string line = NextLine();
                if (line == null)
                    break;
                if (!Execute(line, now, ref keyPressed))
                    break;
            }
        }

        // End of a frame: a click or typing that was answered this frame is done.
        public static void EndFrame()
        {
            if (s_ClickArmed && (!GUIDriver.ClickDirect || GUIDriver.ClickDone))
                s_Click = null;
            if (s_TypeArmed && GUIDriver.TypeDone)
                s_Type = null;
            s_ClickArmed = false;
            s_TypeArmed = false;
            GUIDriver.ClickText = null;
            GUIDriver.TypeText = null;
        }

        // Forgets the script and all input state (for EngineLoop.Reset).
        internal static void Reset()
        {
            ClearState();
        }

        // ---------------- commands ----------------

        static void ClearState()
        {
            s_KeyDown.Clear();
            s_KeyUp.Clear();
            s_KeyTapped.Clear();
            s_KeyHeld.Clear();
            s_ButtonDown.Clear();
            s_ButtonUp.Clear();
            s_ButtonTapped.Clear();
            s_ButtonHeld.Clear();
            s_Axes.Clear();
            s_Reset = false;
            s_Events = new List<UnityEngine.Event>();
            s_Click = null;
            s_Type = null;
            s_ClickArmed = false;
            s_TypeArmed = false;
            s_WaitUntil = float.NegativeInfinity;
            s_Source = null;
        }

        static string NextLine()
        {
            Source src = s_Source;
            if (src == null || src.Reader == null || src.Eof)
                return null;
            if (src.Queue != null)
            {
                string q;
                if (src.Queue.TryDequeue(out q))
                    return q;
                if (src.QueueEof && src.Queue.IsEmpty)
                    src.Eof = true;
                return null;
            }
            string l = src.Reader.ReadLine();
            if (l == null)
                src.Eof = true;
            return l;
        }

        // Runs one command line; false stops the commands for this frame.
        static bool Execute(string line, float now, ref bool keyPressed)
        {
            string text = line.TrimEnd('\r', '\n').TrimStart();
            if (text.Length == 0 || text[0] == '#')
                return true;
            int sp = text.IndexOf(' ');
            string cmd = (sp < 0 ? text : text.Substring(0, sp)).ToLowerInvariant();
            string raw = sp < 0 ? string.Empty : text.Substring(sp + 1);
            string rest = raw.Trim();
            string name;
            float value;
            switch (cmd)
            {
                case "click":
                    s_Click = new Pending { Text = rest, Deadline = now + PendingTimeout };
                    return true;
                case "type":
                    s_Type = new Pending { Text = raw, Deadline = now + PendingTimeout };
                    return true;
                case "key":
                    Press(rest);
                    keyPressed = true;
                    return true;
                case "hold":
                    if (!SplitLast(rest, out name, out value))
                        break;
                    Hold(name, now + value);
                    return true;
                case "axis":
                    if (!SplitLast(rest, out name, out value))
                        break;
                    s_Axes[name] = value;
                    return true;
                case "wait":
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                        break;
                    s_WaitUntil = now + value;
                    return true;
                case "screen":
                    Console.Out.WriteLine(GUIDriver.DumpScreen());
                    Console.Out.Flush();
                    return true;
                case "quit":
                    Application.Quit();
                    return false;
                case "move":
                    Vector2 to;
                    if (!TryParsePoint(rest, out to))
                        break;
                    GUIDriver.MouseScreen = to;
                    return false;
                case "sendmessage":
                    string[] part = rest.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                    GameObject target = part.Length == 3 ? GameObject.Find(part[0]) : null;
                    if (target == null)
                        break;
                    target.SendMessage(part[1], part[2]);
                    return true;
            }
            Console.Error.WriteLine("input: cannot run \"" + text + "\"");
            return true;
        }

        // "NAME WITH SPACES 1.5" -> ("NAME WITH SPACES", 1.5)
        static bool SplitLast(string s, out string name, out float value)
        {
            int sp = s.LastIndexOf(' ');
            name = sp < 0 ? string.Empty : s.Substring(0, sp).Trim();
            value = 0f;
            return sp > 0 && name.Length > 0 &&
                float.TryParse(s.Substring(sp + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        static void Press(string name)
        {
            KeyCode k;
            if (TryParseKeyName(name, out k))
            {
                s_KeyDown.Add(k);
                s_KeyTapped.Add(k);
                s_KeyUp.Add(k);
                AddKeyEvent(true, k);
                AddKeyEvent(false, k);
            }
            else if (name.Length > 0)
            {
                s_ButtonDown.Add(name);
                s_ButtonTapped.Add(name);
                s_ButtonUp.Add(name);
            }
        }

        static void Hold(string name, float until)
        {
            KeyCode k;
            if (TryParseKeyName(name, out k))
            {
                if (!s_KeyHeld.ContainsKey(k))
                {
                    s_KeyDown.Add(k);
                    AddKeyEvent(true, k);
                }
                s_KeyHeld[k] = until;
            }
            else if (name.Length > 0)
            {
                if (!s_ButtonHeld.ContainsKey(name))
                    s_ButtonDown.Add(name);
                s_ButtonHeld[name] = until;
            }
        }

        // Mouse keys become mouse events at the current mouse position, other keys key events.
        static void AddKeyEvent(bool down, KeyCode k)
        {
            if (k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6)
                s_Events.Add(new UnityEngine.Event(down ? EventType.MouseDown : EventType.MouseUp, KeyCode.None, k - KeyCode.Mouse0));
            else
                s_Events.Add(new UnityEngine.Event(down ? EventType.KeyDown : EventType.KeyUp, k, 0));
        }

        // A left click at the mouse's place: the button goes down and up within the frame.
        private static void TapMouse()
        {
            s_KeyDown.Add(KeyCode.Mouse0);
            s_KeyTapped.Add(KeyCode.Mouse0);
            s_KeyUp.Add(KeyCode.Mouse0);
            AddKeyEvent(true, KeyCode.Mouse0);
            AddKeyEvent(false, KeyCode.Mouse0);
            s_ClickArmed = true;
        }

        // Clicks an IMGUI control drawn last frame (the mouse goes to its centre, button 0 goes down and
        // up, and the IMGUI button answers in the MouseUp pass), else an engine UI object that takes
        // pointer clicks (a UnityEngine.UI.Button or any IPointerClickHandler) at once.
        // True when the click is over (done or dropped), false while it waits for this or a later frame.
        static bool ArmClick(float now)
        {
            if (s_ClickArmed)
                return false;
            string text = s_Click.Text;
            if (now > s_Click.Deadline)
            {
                Console.Error.WriteLine("click: no control with text \"" + text + "\"");
                s_Click = null;
                return true;
            }
            Rect r;
            bool direct;
            Vector2 point;
            if (TryParsePoint(text, out point))
            {
                GUIDriver.MouseScreen = point;
                GUIDriver.ClickPoint = true;
                GUIDriver.ClickDone = false;
                TapMouse();
                return false;
            }
            if (GUIDriver.FindClickTarget(text, out r, out direct))
            {
                GUIDriver.MouseScreen = new Vector2(r.x + r.width / 2f, r.y + r.height / 2f);
                GUIDriver.ClickText = text;
                GUIDriver.ClickDirect = direct;
                GUIDriver.ClickDone = false;
                TapMouse();
                return false;
            }
            if (ClickUIButton(text))
            {
                s_Click = null;
                return true;
            }
            return false;
        }

        // "@X,Y" -> the point (X, Y)
        static bool TryParsePoint(string text, out Vector2 point)
        {
            point = new Vector2(0f, 0f);
            string[] xy = text.StartsWith("@") ? text.Substring(1).Split(',') : new string[0];
            float x, y;
            if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                return false;
            point = new Vector2(x, y);
            return true;
        }

        static bool ClickUIButton(string text)
        {
            foreach (GameObject go in new List<GameObject>(EngineLoop.AllGameObjects))
            {
                if (go == null || !go.activeInHierarchy)
                    continue;
                UnityEngine.UI.Button b = go.GetComponent<UnityEngine.UI.Button>();
                if (b != null ? !b.enabled || !b.interactable : go.GetComponent<UnityEngine.EventSystems.IPointerClickHandler>() == null)
                    continue;
                foreach (UnityEngine.UI.Text t in go.GetComponentsInChildren<UnityEngine.UI.Text>())
                {
                    if (t.text != null && t.text.IndexOf(text, StringComparison.Ordinal) >= 0)
                    {
                        UnityEngine.EventSystems.PointerEventData data =
                            new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
                        foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>())
                        {
                            UnityEngine.EventSystems.IPointerClickHandler h = mb as UnityEngine.EventSystems.IPointerClickHandler;
                            if (h != null && mb.gameObject == go && mb.enabled)
                                h.OnPointerClick(data);
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        // Types into a focused UnityEngine.UI.InputField at once, else arms the IMGUI text field that has
        // the focus (if it was drawn last frame) or the next one drawn.
        static bool ArmType(float now)
        {
            if (s_TypeArmed)
                return false;
            foreach (GameObject go in new List<GameObject>(EngineLoop.AllGameObjects))
            {
                if (go == null || !go.activeInHierarchy)
                    continue;
                UnityEngine.UI.InputField f = go.GetComponent<UnityEngine.UI.InputField>();
                if (f != null && f.enabled && f.isFocused)
                {
                    f.text = s_Type.Text;
                    s_Type = null;
                    return true;
                }
            }
            if (now > s_Type.Deadline)
            {
                Console.Error.WriteLine("type: no text field for \"" + s_Type.Text + "\"");
                s_Type = null;
                return true;
            }
            string focused = GUIDriver.FocusedName;
            GUIDriver.TypeText = s_Type.Text;
            GUIDriver.TypeTarget = focused.Length > 0 && GUIDriver.LastFrameHasTextField(focused) ? focused : null;
            GUIDriver.TypeDone = false;
            s_TypeArmed = true;
            return false;
        }

        // ---------------- state read by Input and GUIDriver ----------------

        internal static List<UnityEngine.Event> TakeFrameEvents()
        {
            List<UnityEngine.Event> e = s_Events;
            s_Events = new List<UnityEngine.Event>();
            return e;
        }

        internal static bool KeyHeld(KeyCode k) { return !s_Reset && (s_KeyHeld.ContainsKey(k) || s_KeyTapped.Contains(k)); }
        internal static bool KeyDown(KeyCode k) { return !s_Reset && s_KeyDown.Contains(k); }
        internal static bool KeyUp(KeyCode k) { return !s_Reset && s_KeyUp.Contains(k); }

        internal static bool ButtonHeld(string b) { return !s_Reset && b != null && (s_ButtonHeld.ContainsKey(b) || s_ButtonTapped.Contains(b) || BoundKey(b, KeyHeld)); }
        internal static bool ButtonDown(string b) { return !s_Reset && b != null && (s_ButtonDown.Contains(b) || BoundKey(b, KeyDown)); }
        internal static bool ButtonUp(string b) { return !s_Reset && b != null && (s_ButtonUp.Contains(b) || BoundKey(b, KeyUp)); }

        // The project's input settings (the engine's input manager): the keys a virtual button answers for.
        static readonly Dictionary<string, KeyCode[]> s_ButtonKeys = new Dictionary<string, KeyCode[]>();

        public static void BindButton(string name, params KeyCode[] keys)
        {
            s_ButtonKeys[name] = keys;
        }

        static bool BoundKey(string b, Func<KeyCode, bool> state)
        {
            KeyCode[] keys;
            return s_ButtonKeys.TryGetValue(b, out keys) && Array.Exists(keys, k => state(k));
        }

        internal static float Axis(string name)
        {
            float v;
            if (s_Reset || name == null || !s_Axes.TryGetValue(name, out v))
                return 0f;
            return v;
        }

        internal static bool AnyHeld()
        {
            return !s_Reset && (s_KeyHeld.Count > 0 || s_KeyTapped.Count > 0 || s_ButtonHeld.Count > 0 || s_ButtonTapped.Count > 0);
        }

        internal static bool AnyDown()
        {
            return !s_Reset && (s_KeyDown.Count > 0 || s_ButtonDown.Count > 0);
        }

        internal static void ResetThisFrame()
        {
            s_Reset = true;
        }

        static readonly Dictionary<string, KeyCode> s_KeyNames = new Dictionary<string, KeyCode>
        {
            { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
            { "enter", KeyCode.KeypadEnter }, { "left ctrl", KeyCode.LeftControl }, { "right ctrl", KeyCode.RightControl },
            { "left cmd", KeyCode.LeftApple }, { "right cmd", KeyCode.RightApple },
            { "[.]", KeyCode.KeypadPeriod }, { "[/]", KeyCode.KeypadDivide }, { "[*]", KeyCode.KeypadMultiply },
            { "[-]", KeyCode.KeypadMinus }, { "[+]", KeyCode.KeypadPlus }, { "equals", KeyCode.KeypadEquals },
            { "-", KeyCode.Minus }, { "=", KeyCode.Equals }, { "[", KeyCode.LeftBracket }, { "]", KeyCode.RightBracket },
            { "\\", KeyCode.Backslash }, { ";", KeyCode.Semicolon }, { "'", KeyCode.Quote }, { ",", KeyCode.Comma },
            { ".", KeyCode.Period }, { "/", KeyCode.Slash }, { "`", KeyCode.BackQuote }
        };

        // A KeyCode name ("LeftShift", case ignored) or the engine's key name ("left shift", "a", "1", "[1]").
        internal static bool TryParseKeyName(string name, out KeyCode key)
        {
            key = KeyCode.None;
            if (string.IsNullOrEmpty(name))
                return false;
            string n = name.Trim().ToLowerInvariant();
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9')
            {
                key = KeyCode.Alpha0 + (n[0] - '0');
                return true;
            }
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && n[1] >= '0' && n[1] <= '9')
            {
                key = KeyCode.Keypad0 + (n[1] - '0');
                return true;
            }
            if (s_KeyNames.TryGetValue(n, out key))
                return true;
            string compact = n.Replace(" ", string.Empty);
            if (compact.Length == 0 || char.IsDigit(compact[0]) || compact[0] == '-' || compact.IndexOf(',') >= 0)
                return false;
            KeyCode k;
            if (Enum.TryParse(compact, true, out k) && Enum.IsDefined(typeof(KeyCode), k))
            {
                key = k;
                return true;
            }
            return false;
        }
    }
}
