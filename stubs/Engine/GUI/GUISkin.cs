// Stand-in for UnityEngine's GUISkin (headless player): built-in styles plus customStyles, looked up by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUISkin : Object
    {
        // Styles asked for by GetStyle that the skin does not have; kept so that changes stick.
        readonly Dictionary<string, GUIStyle> m_Missing = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

        public Font font { get; set; }
        public GUIStyle box { get; set; }
        public GUIStyle button { get; set; }
        public GUIStyle toggle { get; set; }
        public GUIStyle label { get; set; }
        public GUIStyle textField { get; set; }
        public GUIStyle textArea { get; set; }
        public GUIStyle window { get; set; }
        public GUIStyle horizontalScrollbar { get; set; }
        public GUIStyle horizontalScrollbarThumb { get; set; }
        public GUIStyle verticalScrollbar { get; set; }
        /// <summary>
        /// Only these ten built-in styles exist in this stub, while Unity's GUISkin also has
        /// slider, scroll view, and scrollbar button and thumb styles, so FindStyle finds no other
        /// built-in name.
        /// </summary>
        public GUIStyle[] customStyles { get; set; }

        public GUISkin()
        {
            box = Builtin("box", 4, 4, 4, 4, TextAnchor.UpperCenter, false);
            button = Builtin("button", 6, 6, 3, 3, TextAnchor.MiddleCenter, false);
            toggle = Builtin("toggle", 15, 0, 3, 0, TextAnchor.UpperLeft, false);
            label = Builtin("label", 2, 2, 1, 1, TextAnchor.UpperLeft, true);
            textField = Builtin("textfield", 3, 3, 3, 3, TextAnchor.UpperLeft, false);
            textArea = Builtin("textarea", 3, 3, 3, 3, TextAnchor.UpperLeft, true);
            window = Builtin("window", 8, 8, 18, 8, TextAnchor.UpperCenter, false);
            horizontalScrollbar = Builtin("horizontalscrollbar", 0, 0, 0, 0, TextAnchor.UpperLeft, false);
            horizontalScrollbarThumb = Builtin("horizontalscrollbarthumb", 0, 0, 0, 0, TextAnchor.UpperLeft, false);
            verticalScrollbar = Builtin("verticalscrollbar", 0, 0, 0, 0, TextAnchor.UpperLeft, false);
            customStyles = new GUIStyle[0];
        }

        static GUIStyle Builtin(string name, int l, int r, int t, int b, TextAnchor anchor, bool wrap)
        {
            GUIStyle s = new GUIStyle();
            s.name = name;
            s.padding = new RectOffset(l, r, t, b);
            s.alignment = anchor;
            s.wordWrap = wrap;
            s.richText = true;
            s.normal.textColor = Color.white;
            return s;
        }

        IEnumerable<GUIStyle> Builtins()
        {
            yield return box;
            yield return button;
            yield return toggle;
            yield return label;
            yield return textField;
            yield return textArea;
            yield return window;
            yield return horizontalScrollbar;
            yield return horizontalScrollbarThumb;
            yield return verticalScrollbar;
        }

        // customStyles by name first, then the built-in styles; names compare without case. Null if none.
        public GUIStyle FindStyle(string styleName)
        {
            if (styleName == null)
                return null;
            if (customStyles != null)
            {
                foreach (GUIStyle s in customStyles)
                {
                    if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase))
                        return s;
                }
            }
            foreach (GUIStyle s in Builtins())
            {
                if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase))
                    return s;
            }
            return null;
        }

        // As FindStyle; a missing name is reported once and answered with a blank style of that name.
        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle s = FindStyle(styleName);
            if (s != null)
                return s;
            if (styleName == null)
                return GUIStyle.none;
            // Unity logs a warning on every miss and returns GUIStyle.error. This stub writes to
            // standard error once per name and then keeps returning the same blank style, so
            // changes made to it persist.
            if (!m_Missing.TryGetValue(styleName, out s))
            {
                Console.Error.WriteLine("GUISkin: unable to find style '" + styleName + "' in skin '" + name + "'");
                s = new GUIStyle { name = styleName };
                m_Missing[styleName] = s;
            }
            return s;
        }
    }
}
