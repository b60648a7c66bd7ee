// Stand-in for UnityEngine's GUIStyle (headless player): a property bag with a plain text metric.
using System;
using System.Text;

namespace UnityEngine
{
    public class GUIStyle
    {
        static GUIStyle s_None;

        public string name { get; set; }

        public GUIStyleState normal { get; set; }
        public GUIStyleState hover { get; set; }
        public GUIStyleState active { get; set; }
        public GUIStyleState focused { get; set; }
        public GUIStyleState onNormal { get; set; }
        public GUIStyleState onHover { get; set; }
        public GUIStyleState onActive { get; set; }
        public GUIStyleState onFocused { get; set; }

        public RectOffset border { get; set; }
        public RectOffset margin { get; set; }
        public RectOffset padding { get; set; }
        public RectOffset overflow { get; set; }

        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
        public TextClipping clipping { get; set; }
        public ImagePosition imagePosition { get; set; }
        public Vector2 contentOffset { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public bool stretchWidth { get; set; }
        public bool stretchHeight { get; set; }

        public GUIStyle()
        {
            name = string.Empty;
            normal = new GUIStyleState();
            hover = new GUIStyleState();
            active = new GUIStyleState();
            focused = new GUIStyleState();
            onNormal = new GUIStyleState();
            onHover = new GUIStyleState();
            onActive = new GUIStyleState();
            onFocused = new GUIStyleState();
            border = new RectOffset();
            margin = new RectOffset();
            padding = new RectOffset();
            overflow = new RectOffset();
            stretchWidth = true;
        }

        public GUIStyle(GUIStyle other) : this()
        {
            if (other == null)
                return;
            name = other.name;
            normal = Copy(other.normal);
            hover = Copy(other.hover);
            active = Copy(other.active);
            focused = Copy(other.focused);
            onNormal = Copy(other.onNormal);
            onHover = Copy(other.onHover);
            onActive = Copy(other.onActive);
            onFocused = Copy(other.onFocused);
            border = Copy(other.border);
            margin = Copy(other.margin);
            padding = Copy(other.padding);
            overflow = Copy(other.overflow);
            font = other.font;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            richText = other.richText;
            clipping = other.clipping;
            imagePosition = other.imagePosition;
            contentOffset = other.contentOffset;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
            stretchWidth = other.stretchWidth;
            stretchHeight = other.stretchHeight;
        }

        static GUIStyleState Copy(GUIStyleState s) { return s == null ? new GUIStyleState() : s.Copy(); }
        static RectOffset Copy(RectOffset r) { return r == null ? new RectOffset() : r.Copy(); }

        public static GUIStyle none
        {
            get
            {
                if (s_None == null)
                    s_None = new GUIStyle { name = "none" };
                return s_None;
            }
        }

        // A style named by a string is looked up in the current skin.
        public static implicit operator GUIStyle(string str)
        {
            if (str == null)
                return none;
            return GUI.skin.GetStyle(str);
        }

        // ---- plain metric: a character is 0.6 * fontSize wide, a line is fontSize + 4 high ----

        internal float EffectiveFontSize
        {
            // Unity measures text with the font's glyphs, but this stub only counts characters.
            // With fontSize 0 (taken as 12), a character is 7.2 wide and a line is 16 high. So
            // "Hello" in the skin's button style (padding 6, 6, 3, 3), with no image and not
            // ImageOnly, measures 36 + 12 = 48 by 16 + 6 = 22.
            get { return fontSize > 0 ? fontSize : 12; }
        }

        internal float CharWidth { get { return 0.6f * EffectiveFontSize; } }
        internal float LineHeight { get { return EffectiveFontSize + 4f; } }

        int PadH { get { return padding == null ? 0 : padding.Horizontal; } }
        int PadV { get { return padding == null ? 0 : padding.Vertical; } }

        internal string[] Lines(string text)
        {
            if (string.IsNullOrEmpty(text))
                return new string[0];
            if (richText)
                text = StripTags(text);
            return text.Replace("\r", string.Empty).Split('\n');
        }

        static string StripTags(string text)
        {
            if (text.IndexOf('<') < 0)
                return text;
            StringBuilder sb = new StringBuilder(text.Length);
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == '<')
                {
                    int close = text.IndexOf('>', i + 1);
                    string tag = close > i ? text.Substring(i + 1, close - i - 1).TrimStart('/').ToLowerInvariant() : null;
                    // Unity hides only the rich text tags it knows and shows any others as text.
                    // Here, any tag whose name merely starts with b or i (such as <br> or <img>)
                    // is removed too, while material and quad tags are kept and counted as
                    // characters.
                    if (tag != null && (tag.StartsWith("b") || tag.StartsWith("i") || tag.StartsWith("color") || tag.StartsWith("size")))
                    {
                        i = close + 1;
                        continue;
                    }
                }
                sb.Append(c);
                i++;
            }
            return sb.ToString();
        }

        Vector2 TextSize(string text)
        {
            string[] lines = Lines(text);
            if (lines.Length == 0)
                return new Vector2(0f, 0f);
            int longest = 0;
            foreach (string l in lines)
                longest = Math.Max(longest, l.Length);
            return new Vector2(longest * CharWidth, lines.Length * LineHeight);
        }

        public Vector2 CalcSize(GUIContent content)
        {
            Vector2 text = content == null ? new Vector2(0f, 0f) : TextSize(content.text);
            Vector2 image = new Vector2(0f, 0f);
            if (content != null && !object.ReferenceEquals(content.image, null))
                image = new Vector2(content.image.width, content.image.height);
            float w, h;
            switch (imagePosition)
            {
                case ImagePosition.ImageOnly:
                    w = image.x; h = image.y;
                    break;
                case ImagePosition.TextOnly:
                    w = text.x; h = text.y;
                    break;
                case ImagePosition.ImageAbove:
                    w = Math.Max(text.x, image.x); h = text.y + image.y;
                    break;
                default:
                    w = text.x + image.x; h = Math.Max(text.y, image.y);
                    break;
            }
            if (h <= 0f)
                h = LineHeight;
            w += PadH;
            h += PadV;
            if (fixedWidth > 0f) w = fixedWidth;
            if (fixedHeight > 0f) h = fixedHeight;
            return new Vector2(w, h);
        }

        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0f)
                return fixedHeight;
            string[] lines = Lines(content == null ? null : content.text);
            int count = 0;
            float usable = width - PadH;
            foreach (string l in lines)
            {
                if (wordWrap && usable > 0f)
                    count += Math.Max(1, (int)Math.Ceiling(l.Length * CharWidth / usable));
                else
                    count += 1;
            }
            float h = Math.Max(1, count) * LineHeight;
            if (content != null && !object.ReferenceEquals(content.image, null) && imagePosition != ImagePosition.TextOnly)
                h = imagePosition == ImagePosition.ImageAbove ? h + content.image.height : Math.Max(h, content.image.height);
            return h + PadV;
        }

        // ---- drawing: records a "draw" control (clickable by its text, see Headless.InputDriver) ----

        public void Draw(Rect position, bool isHover, bool isActive, bool on, bool hasKeyboardFocus)
        {
            // Unity paints the style, but here nothing is drawn, and all three overloads ignore
            // the hover, active and focus flags.
            Headless.GUIDriver.Record("draw", position, string.Empty, on);
        }

        public void Draw(Rect position, string text, bool isHover, bool isActive, bool on, bool hasKeyboardFocus)
        {
            Headless.GUIDriver.Record("draw", position, text, on);
        }

        public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus)
        {
            Headless.GUIDriver.Record("draw", position, GUIContent.Describe(content), on, content == null ? null : content.tooltip);
        }
    }
}
