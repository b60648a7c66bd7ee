// Stand-in for UnityEngine's Input, Cursor and CursorLockMode (headless player): answers from the scripted input.
using System;
using Headless;

namespace UnityEngine
{
    public class Input
    {
        public static bool GetKey(KeyCode key) { return InputDriver.KeyHeld(key); }
        public static bool GetKeyDown(KeyCode key) { return InputDriver.KeyDown(key); }
        public static bool GetKeyUp(KeyCode key) { return InputDriver.KeyUp(key); }

        // Key names as the engine spells them ("a", "1", "left shift", "return", "up", "[1]", "mouse 0").
        public static bool GetKey(string name) { KeyCode k; return InputDriver.TryParseKeyName(name, out k) && GetKey(k); }
        public static bool GetKeyDown(string name) { KeyCode k; return InputDriver.TryParseKeyName(name, out k) && GetKeyDown(k); }
        public static bool GetKeyUp(string name) { KeyCode k; return InputDriver.TryParseKeyName(name, out k) && GetKeyUp(k); }

        public static bool GetMouseButton(int button) { return GetKey(MouseKey(button)); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(MouseKey(button)); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(MouseKey(button)); }

        static KeyCode MouseKey(int button)
        {
            if (button < 0 || button > 6)
                return KeyCode.None;
            return KeyCode.Mouse0 + button;
        }

        public static bool GetButton(string buttonName) { return InputDriver.ButtonHeld(buttonName); }
        public static bool GetButtonDown(string buttonName) { return InputDriver.ButtonDown(buttonName); }
        public static bool GetButtonUp(string buttonName) { return InputDriver.ButtonUp(buttonName); }

        public static float GetAxis(string axisName) { return InputDriver.Axis(axisName); }
        public static float GetAxisRaw(string axisName) { return InputDriver.Axis(axisName); }

        // Pixel coordinates with the origin at the bottom left of the screen.
        public static Vector3 mousePosition
        {
            get
            {
                Vector2 m = GUIDriver.MouseScreen;
                return new Vector3(m.x, Screen.height - m.y, 0f);
            }
        }

        public static bool anyKey { get { return InputDriver.AnyHeld(); } }
        public static bool anyKeyDown { get { return InputDriver.AnyDown(); } }

        // Every key, button and axis reads as released/zero for the rest of this frame.
        public static void ResetInputAxes()
        {
            InputDriver.ResetThisFrame();
        }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1
    }

    public class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }
}
