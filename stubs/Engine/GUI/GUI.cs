// Stand-in for UnityEngine's GUI (headless player): immediate-mode calls record what they draw and answer the scripted input.
using System;
using Headless;

namespace UnityEngine
{
    public class GUI
    {
        public delegate void WindowFunction(int id);

        static GUISkin s_Skin;
        static GUISkin s_DefaultSkin;

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        /// <summary>
        /// Depth is only stored here, while in Unity it orders the OnGUI calls of different
        /// scripts, with lower depth drawn on top.
        /// </summary>
        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        // Never null: without a skin set, the default skin.
        public static GUISkin skin
        {
            get
            {
                if (s_Skin != null)
                    return s_Skin;
                if (s_DefaultSkin == null)
                {
                    s_DefaultSkin = new GUISkin();
                    s_DefaultSkin.name = "default";
                }
                return s_DefaultSkin;
            }
            set { s_Skin = value; }
        }

        // The tooltip of the control under the mouse in this pass.
        public static string tooltip
        {
            get { return GUIDriver.Tooltip; }
        }

        // Each OnGUI pass starts from the default GUI state, as each OnGUI call does in the engine.
        internal static void BeginPass()
        {
            s_Skin = null;
            color = Color.white;
            backgroundColor = Color.white;
            contentColor = Color.white;
            enabled = true;
            matrix = Matrix4x4.identity;
        }

        // ---------------- focus ----------------

        public static void SetNextControlName(string name)
        {
            GUIDriver.SetNextName(name);
        }

        public static string GetNameOfFocusedControl()
        {
            return GUIDriver.FocusedName;
        }

        public static void FocusControl(string name)
        {
            GUIDriver.FocusedName = name ?? string.Empty;
            if (GUIDriver.FocusedName.Length == 0)
                GUIDriver.KeyboardControl = 0;
        }

        /// <summary>
        /// These three calls do nothing here because no window focus or window order is tracked,
        /// while in Unity they change which window has keyboard focus or is drawn behind the
        /// others.
        /// </summary>
        public static void FocusWindow(int windowID) { }
        public static void UnfocusWindow() { }
        public static void BringWindowToBack(int windowID) { }

        // ---------------- Label / Box ----------------

        public static void Label(Rect position, string text) { Label(position, new GUIContent(text), skin.label); }
        public static void Label(Rect position, Texture image) { Label(position, new GUIContent(image), skin.label); }
        public static void Label(Rect position, GUIContent content) { Label(position, content, skin.label); }
        public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }
        public static void Label(Rect position, Texture image, GUIStyle style) { Label(position, new GUIContent(image), style); }

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
            // The style is ignored, and only the kind, rect, text and tooltip are recorded, so a
            // style's font, padding or colours have no effect here as they would in Unity.
            GUIDriver.Record("label", position, GUIContent.Describe(content), false, content == null ? null : content.tooltip);
        }

        public static void Box(Rect position, string text) { Box(position, new GUIContent(text), skin.box); }
        public static void Box(Rect position, Texture image) { Box(position, new GUIContent(image), skin.box); }
        public static void Box(Rect position, GUIContent content) { Box(position, content, skin.box); }
        public static void Box(Rect position, string text, GUIStyle style) { Box(position, new GUIContent(text), style); }
        public static void Box(Rect position, Texture image, GUIStyle style) { Box(position, new GUIContent(image), style); }

        public static void Box(Rect position, GUIContent content, GUIStyle style)
        {
            GUIDriver.Record("box", position, GUIContent.Describe(content), false, content == null ? null : content.tooltip);
        }

        // ---------------- Button / Toggle ----------------

        public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), skin.button); }
        public static bool Button(Rect position, Texture image) { return Button(position, new GUIContent(image), skin.button); }
        public static bool Button(Rect position, GUIContent content) { return Button(position, content, skin.button); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
        public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, new GUIContent(image), style); }

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            string text = GUIContent.Describe(content);
            GUIDriver.Record("button", position, text, false, content == null ? null : content.tooltip, GUIDriver.TakeName());
            return GUIDriver.Clicked(text) || GUIDriver.ClickedAt(position);
        }

        public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
        {
            GUIDriver.Record("toggle", position, text, value, null, GUIDriver.TakeName());
            return GUIDriver.Clicked(text) || GUIDriver.ClickedAt(position) ? !value : value;
        }

        // ---------------- TextField ----------------

        public static string TextField(Rect position, string text, GUIStyle style)
        {
            return DoTextField("textfield", position, text, -1);
        }

        internal static string DoTextField(string kind, Rect position, string text, int maxLength)
        {
            int id = GUIDriver.NextControlId();
            string name = GUIDriver.TakeName();
            string result = GUIDriver.TypeInto(position, name, id, text ?? string.Empty, maxLength);
            GUIDriver.Record(kind, position, result, false, null, name);
            return result;
        }

        // ---------------- Toolbar / SelectionGrid ----------------

        public static int Toolbar(Rect position, int selected, string[] texts) { return Toolbar(position, selected, Contents(texts), skin.button); }
        public static int Toolbar(Rect position, int selected, Texture[] images) { return Toolbar(position, selected, Contents(images), skin.button); }
        public static int Toolbar(Rect position, int selected, GUIContent[] contents) { return Toolbar(position, selected, contents, skin.button); }
        public static int Toolbar(Rect position, int selected, string[] texts, GUIStyle style) { return Toolbar(position, selected, Contents(texts), style); }
        public static int Toolbar(Rect position, int selected, Texture[] images, GUIStyle style) { return Toolbar(position, selected, Contents(images), style); }

        public static int Toolbar(Rect position, int selected, GUIContent[] contents, GUIStyle style)
        {
            int n = contents == null ? 0 : contents.Length;
            return DoGrid("toolbar", position, selected, contents, Math.Max(1, n));
        }

        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) { return SelectionGrid(position, selected, Contents(texts), xCount, skin.button); }
        public static int SelectionGrid(Rect position, int selected, Texture[] images, int xCount) { return SelectionGrid(position, selected, Contents(images), xCount, skin.button); }
        public static int SelectionGrid(Rect position, int selected, GUIContent[] content, int xCount) { return SelectionGrid(position, selected, content, xCount, skin.button); }
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style) { return SelectionGrid(position, selected, Contents(texts), xCount, style); }
        public static int SelectionGrid(Rect position, int selected, Texture[] images, int xCount, GUIStyle style) { return SelectionGrid(position, selected, Contents(images), xCount, style); }

        public static int SelectionGrid(Rect position, int selected, GUIContent[] contents, int xCount, GUIStyle style)
        {
            return DoGrid("selectiongrid", position, selected, contents, Math.Max(1, xCount));
        }

        // Items fill the rect in rows of xCount; a clicked item's index is returned, else selected.
        internal static int DoGrid(string kind, Rect position, int selected, GUIContent[] contents, int xCount)
        {
            string name = GUIDriver.TakeName();
            if (contents == null || contents.Length == 0)
                return selected;
            int n = contents.Length;
            int rows = (n + xCount - 1) / xCount;
            float w = position.width / xCount;
            float h = position.height / rows;
            int result = selected;
            for (int i = 0; i < n; i++)
            {
                Rect r = new Rect(position.x + (i % xCount) * w, position.y + (i / xCount) * h, w, h);
                string text = GUIContent.Describe(contents[i]);
                GUIDriver.Record(kind, r, text, i == selected, contents[i] == null ? null : contents[i].tooltip, name);
                if (GUIDriver.Clicked(text))
                    result = i;
            }
            return result;
        }

        internal static GUIContent[] Contents(string[] texts)
        {
            if (texts == null)
                return null;
            GUIContent[] c = new GUIContent[texts.Length];
            for (int i = 0; i < texts.Length; i++)
                c[i] = new GUIContent(texts[i]);
            return c;
        }

        internal static GUIContent[] Contents(Texture[] images)
        {
            if (images == null)
                return null;
            GUIContent[] c = new GUIContent[images.Length];
            for (int i = 0; i < images.Length; i++)
                c[i] = new GUIContent(images[i]);
            return c;
        }

        // ---------------- textures ----------------

        public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill, true); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image, scaleMode, true); }

        /// <summary>
        /// Nothing is drawn here, and scaleMode and alphaBlend are ignored, so only the rect and
        /// the texture's name are recorded, while Unity uses scaleMode to fit the image into the
        /// rect.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
        {
            GUIDriver.Record("texture", position, GUIContent.TextureName(image));
        }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { DrawTextureWithTexCoords(position, image, texCoords, true); }

        /// <summary>
        /// texCoords and alphaBlend are ignored, while Unity draws only the part of the texture
        /// that texCoords selects.
        /// </summary>
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend)
        {
            GUIDriver.Record("texture", position, GUIContent.TextureName(image));
        }

        // ---------------- groups, scroll views, windows ----------------

        public static void BeginGroup(Rect position)
        {
            GUIDriver.PushOffset(position.x, position.y);
        }

        public static void EndGroup()
        {
            GUIDriver.PopOffset();
        }

        // Contents are drawn in viewRect's coordinates, shifted by the scroll position, which is returned
        // unchanged.
        // As the engine does, the scroll position stays within the content: 0 up to the part of the
        // view rect that does not fit in position.
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
        {
            scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0f, Mathf.Max(0f, viewRect.width - position.width));
            scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0f, Mathf.Max(0f, viewRect.height - position.height));
            GUIDriver.PushOffset(position.x - viewRect.x - scrollPosition.x, position.y - viewRect.y - scrollPosition.y);
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            GUIDriver.PopOffset();
        }

        /// <summary>
        /// handleScrollWheel is ignored, while in Unity it decides whether the scroll wheel moves
        /// the view.
        /// </summary>
        public static void EndScrollView(bool handleScrollWheel)
        {
            GUIDriver.PopOffset();
        }

        // Records the window and runs its function at once, inside the window's rect.
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            // The window cannot be dragged here, so clientRect always comes back unchanged, while
            // Unity returns the rect moved by any drag that the window function allowed.
            GUIDriver.Record("window", clientRect, text, false, null, GUIDriver.TakeName());
            GUIDriver.PushOffset(clientRect.x, clientRect.y);
            LayoutEngine.BeginRoot(clientRect.width, clientRect.height, style);
            try
            {
                if (func != null)
                    func(id);
            }
            finally
            {
                LayoutEngine.EndRoot();
                GUIDriver.PopOffset();
            }
            return clientRect;
        }
    }
}
