// Stand-in for UnityEngine's GUIContent, RectOffset, GUIStyleState and Font (headless player).
namespace UnityEngine
{
    public class GUIContent
    {
        public string text { get; set; }
        public Texture image { get; set; }
        public string tooltip { get; set; }

        public GUIContent() : this(string.Empty, null, string.Empty) { }
        public GUIContent(string text) : this(text, null, string.Empty) { }
        public GUIContent(Texture image) : this(string.Empty, image, string.Empty) { }
        public GUIContent(string text, Texture image) : this(text, image, string.Empty) { }
        public GUIContent(string text, string tooltip) : this(text, null, tooltip) { }

        public GUIContent(string text, Texture image, string tooltip)
        {
            this.text = text ?? string.Empty;
            this.image = image;
            this.tooltip = tooltip ?? string.Empty;
        }

        // Text a recorder shows for the content: the text, else the image's name.
        internal static string Describe(GUIContent content)
        {
            if (content == null)
                return string.Empty;
            if (!string.IsNullOrEmpty(content.text))
                return content.text;
            return TextureName(content.image);
        }

        internal static string TextureName(Texture texture)
        {
            if (object.ReferenceEquals(texture, null))
                return string.Empty;
            return texture.name ?? string.Empty;
        }
    }

    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }

        public RectOffset() { }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        /// <summary>
        /// Unity exposes these sums as the public properties horizontal and vertical, while here
        /// they are internal and capitalised.
        /// </summary>
        internal int Horizontal { get { return left + right; } }
        internal int Vertical { get { return top + bottom; } }

        internal RectOffset Copy()
        {
            return new RectOffset(left, right, top, bottom);
        }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; }

        public GUIStyleState()
        {
            textColor = Color.black;
        }

        internal GUIStyleState Copy()
        {
            GUIStyleState s = new GUIStyleState();
            s.background = background;
            s.textColor = textColor;
            return s;
        }
    }

    /// <summary>
    /// Font is empty here, while Unity's Font carries the glyph data and metrics used to measure
    /// and draw text.
    /// </summary>
    public class Font : Object
    {
    }
}
