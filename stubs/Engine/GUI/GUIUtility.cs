// Stand-in for UnityEngine's GUIUtility and TextEditor (headless player).
using System;
using Headless;

namespace UnityEngine
{
    public class GUIUtility
    {
        // Control ids count up from 1 in each OnGUI pass, so a control gets the same id in every pass.
        public static int GetControlID(int hint, FocusType focus)
        {
            return GUIDriver.NextControlId();
        }

        // The id of the text field with keyboard focus; 0 clears the focus.
        public static int keyboardControl
        {
            get { return GUIDriver.KeyboardControl; }
            set
            {
                GUIDriver.KeyboardControl = value;
                if (value == 0)
                    GUIDriver.FocusedName = string.Empty;
            }
        }

        // No control holds the mouse between frames here.
        public static int hotControl
        {
            get { return 0; }
        }

        // One object of type t per control id, made on first request.
        public static object GetStateObject(Type t, int controlID)
        {
            return GUIDriver.GetStateObject(t, controlID);
        }

        public static Vector2 GUIToScreenPoint(Vector2 guiPoint)
        {
            Vector2 o = GUIDriver.CurrentOffset;
            return new Vector2(guiPoint.x + o.x, guiPoint.y + o.y);
        }

        // Rotation and scaling are not applied: recorded rects stay as given.
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
        }

        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
        }
    }

    public class TextEditor
    {
        // What the last Copy put on the clipboard (there is no system clipboard here).
        internal static string Clipboard = string.Empty;

        public string text { get; set; }
        public int cursorIndex { get; set; }
        public int selectIndex { get; set; }

        public TextEditor()
        {
            text = string.Empty;
        }

        public void SelectAll()
        {
            selectIndex = 0;
            cursorIndex = text == null ? 0 : text.Length;
        }

        public void Copy()
        {
            string t = text ?? string.Empty;
            int from = Math.Min(cursorIndex, selectIndex);
            int to = Math.Max(cursorIndex, selectIndex);
            from = Math.Max(0, Math.Min(from, t.Length));
            to = Math.Max(0, Math.Min(to, t.Length));
            if (to > from)
                Clipboard = t.Substring(from, to - from);
        }
    }
}
