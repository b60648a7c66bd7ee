// Stand-in for UnityEngine's GUILayout, GUILayoutOption and GUILayoutUtility (headless player): plain stacked layout.
using System;
using System.Collections.Generic;
using Headless;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal enum Kind { Width, Height, MinWidth, MaxWidth, MinHeight, MaxHeight, ExpandWidth, ExpandHeight }

        internal readonly Kind kind;
        internal readonly float value;

        internal GUILayoutOption(Kind kind, float value)
        {
            this.kind = kind;
            this.value = value;
        }
    }

    public class GUILayoutUtility
    {
        // The rect of the last control or group placed by GUILayout, in the current group's coordinates.
        public static Rect GetLastRect()
        {
            // In Unity this rect is real only outside the Layout event, which gives a dummy
            // (0,0,1,1). This one-pass layout places each control at its call, so the rect is real
            // at once, and (0,0,1,1) appears only before the pass places any control.
            return LayoutEngine.LastRect;
        }
    }

    // The layout state of one pass: a stack of vertical/horizontal groups. Each element is placed at
    // the group's cursor; its width comes from the options, the style's fixed width, the group's width
    // (stretching elements in vertical groups) or its content; its height likewise.
    internal static class LayoutEngine
    {
        internal sealed class Group
        {
            public bool Vertical;
            public int Kind;            // 0 group, 1 area/window root, 2 scroll view
            public float OuterX, OuterY;
            public float? OuterW, OuterH; // known at Begin, else taken from the content at End
            public float X, Y;          // content origin
            public float Width;         // width available to the content
            public float AvailHeight;   // height available to the content (may be infinite)
            public float CursorX, CursorY;
            public float MaxRight, MaxBottom;
            public RectOffset Pad;
            public Opts Options;
        }

        internal struct Opts
        {
            public float? Width, Height, MinWidth, MaxWidth, MinHeight, MaxHeight;
            public bool? ExpandWidth, ExpandHeight;
        }

        static readonly List<Group> s_Stack = new List<Group>();
        internal static Rect LastRect = new Rect(0f, 0f, 1f, 1f);

        internal static void BeginPass()
        {
            s_Stack.Clear();
            LastRect = new Rect(0f, 0f, 1f, 1f);
            s_Stack.Add(NewRoot(Screen.width, Screen.height, null, 1));
        }

        static Group NewRoot(float w, float h, GUIStyle style, int kind)
        {
            RectOffset pad = Pad(style);
            Group g = new Group();
            g.Vertical = true;
            g.Kind = kind;
            g.OuterW = w;
            g.OuterH = h;
            g.Pad = pad;
            g.X = pad.left;
            g.Y = pad.top;
            g.Width = Math.Max(0f, w - pad.Horizontal);
            g.AvailHeight = Math.Max(0f, h - pad.Vertical);
            g.CursorX = g.X;
            g.CursorY = g.Y;
            g.MaxRight = g.X;
            g.MaxBottom = g.Y;
            return g;
        }

        static RectOffset Pad(GUIStyle style)
        {
            if (style == null || style.padding == null)
                return new RectOffset();
            return style.padding;
        }

        internal static Group Top
        {
            get
            {
                if (s_Stack.Count == 0)
                    s_Stack.Add(NewRoot(Screen.width, Screen.height, null, 1));
                return s_Stack[s_Stack.Count - 1];
            }
        }

        internal static Opts Parse(GUILayoutOption[] options)
        {
            Opts o = new Opts();
            if (options == null)
                return o;
            foreach (GUILayoutOption op in options)
            {
                if (op == null)
                    continue;
                switch (op.kind)
                {
                    case GUILayoutOption.Kind.Width: o.Width = op.value; break;
                    case GUILayoutOption.Kind.Height: o.Height = op.value; break;
                    case GUILayoutOption.Kind.MinWidth: o.MinWidth = op.value; break;
                    case GUILayoutOption.Kind.MaxWidth: o.MaxWidth = op.value; break;
                    case GUILayoutOption.Kind.MinHeight: o.MinHeight = op.value; break;
                    case GUILayoutOption.Kind.MaxHeight: o.MaxHeight = op.value; break;
                    case GUILayoutOption.Kind.ExpandWidth: o.ExpandWidth = op.value != 0f; break;
                    case GUILayoutOption.Kind.ExpandHeight: o.ExpandHeight = op.value != 0f; break;
                }
            }
            return o;
        }

        static float Clamp(float v, float? min, float? max)
        {
            if (max.HasValue && v > max.Value) v = max.Value;
            if (min.HasValue && v < min.Value) v = min.Value;
            return v;
        }

        static float RemainingWidth(Group g)
        {
            return g.Vertical ? g.Width : Math.Max(0f, g.X + g.Width - g.CursorX);
        }

        static float RemainingHeight(Group g)
        {
            return g.Vertical ? Math.Max(0f, g.Y + g.AvailHeight - g.CursorY) : g.AvailHeight;
        }

        static void Advance(Group g, Rect r)
        {
            if (g.Vertical)
                g.CursorY = r.y + r.height;
            else
                g.CursorX = r.x + r.width;
            g.MaxRight = Math.Max(g.MaxRight, r.x + r.width);
            g.MaxBottom = Math.Max(g.MaxBottom, r.y + r.height);
            LastRect = r;
        }

        // Places one control whose content measures natural; heightForWidth gives a wrapped height.
        internal static Rect Place(Vector2 natural, GUIStyle style, GUILayoutOption[] options, Func<float, float> heightForWidth)
        {
            Group g = Top;
            Opts o = Parse(options);
            float availW = RemainingWidth(g);
            // Unity measures every control first and shares a horizontal group's spare width among
            // its stretching controls. This single pass cannot look ahead, so a style's
            // stretchWidth widens controls only in vertical groups. An explicit ExpandWidth(true)
            // takes all width left in the row and leaves none for later controls.
            bool stretch = o.ExpandWidth ?? (style == null || style.stretchWidth);
            float w;
            if (o.Width.HasValue)
                w = o.Width.Value;
            else if (style != null && style.fixedWidth > 0f)
                w = style.fixedWidth;
            else if (o.ExpandWidth == true || (stretch && g.Vertical))
                w = Math.Max(availW, natural.x);
            else
                w = natural.x;
            w = Clamp(w, o.MinWidth, o.MaxWidth);

            float h;
            // As with width, a control with ExpandHeight(true) takes all height left in the group,
            // where Unity shares the spare height among the expanding controls.
            float availH = RemainingHeight(g);
            if (o.Height.HasValue)
                h = o.Height.Value;
            else if (style != null && style.fixedHeight > 0f)
                h = style.fixedHeight;
            else if (o.ExpandHeight == true && !float.IsInfinity(availH))
                h = availH;
            else if (heightForWidth != null)
                h = heightForWidth(w);
            else
                h = natural.y;
            h = Clamp(h, o.MinHeight, o.MaxHeight);

            Rect r = new Rect(g.CursorX, g.CursorY, w, h);
            Advance(g, r);
            return r;
        }

        internal static Rect PlaceContent(GUIContent content, GUIStyle style, GUILayoutOption[] options)
        {
            GUIStyle s = style ?? GUIStyle.none;
            Func<float, float> hfw = null;
            if (s.wordWrap)
                hfw = w => s.CalcHeight(content, w);
            return Place(s.CalcSize(content), s, options, hfw);
        }

        internal static void Space(float pixels)
        {
            Group g = Top;
            if (g.Vertical)
                g.CursorY += pixels;
            else
                g.CursorX += pixels;
            g.MaxRight = Math.Max(g.MaxRight, g.CursorX);
            g.MaxBottom = Math.Max(g.MaxBottom, g.CursorY);
        }

        internal static void BeginGroup(bool vertical, GUIStyle style, GUILayoutOption[] options)
        {
            Group parent = Top;
            Opts o = Parse(options);
            RectOffset pad = Pad(style);
            Group g = new Group();
            g.Vertical = vertical;
            g.Kind = 0;
            g.Options = o;
            g.Pad = pad;
            g.OuterX = parent.CursorX;
            g.OuterY = parent.CursorY;
            float remainingW = RemainingWidth(parent);
            if (o.Width.HasValue)
                g.OuterW = Clamp(o.Width.Value, o.MinWidth, o.MaxWidth);
            else if (parent.Vertical || o.ExpandWidth == true)
                g.OuterW = Clamp(remainingW, o.MinWidth, o.MaxWidth);
            float remainingH = RemainingHeight(parent);
            if (o.Height.HasValue)
                g.OuterH = Clamp(o.Height.Value, o.MinHeight, o.MaxHeight);
            else if (o.ExpandHeight == true && !float.IsInfinity(remainingH))
                g.OuterH = Clamp(remainingH, o.MinHeight, o.MaxHeight);
            g.X = g.OuterX + pad.left;
            g.Y = g.OuterY + pad.top;
            g.Width = Math.Max(0f, (g.OuterW ?? remainingW) - pad.Horizontal);
            float h = g.OuterH ?? (o.MaxHeight.HasValue ? Math.Min(o.MaxHeight.Value, remainingH) : remainingH);
            g.AvailHeight = Math.Max(0f, h - pad.Vertical);
            g.CursorX = g.X;
            g.CursorY = g.Y;
            g.MaxRight = g.X;
            g.MaxBottom = g.Y;
            s_Stack.Add(g);
        }

        internal static void EndGroup()
        {
            // An End call is ignored here when no group is open, or when it meets a scroll view or
            // an area or window root before its group, while Unity logs a layout error for
            // unbalanced Begin and End calls.
            if (s_Stack.Count <= 1)
                return;
            Group g = s_Stack[s_Stack.Count - 1];
            if (g.Kind != 0)
                return;
            s_Stack.RemoveAt(s_Stack.Count - 1);
            Opts o = g.Options;
            float w = g.OuterW ?? Clamp(g.MaxRight - g.OuterX + g.Pad.right, o.MinWidth, o.MaxWidth);
            float h = g.OuterH ?? Clamp(g.MaxBottom - g.OuterY + g.Pad.bottom, o.MinHeight, o.MaxHeight);
            Advance(Top, new Rect(g.OuterX, g.OuterY, w, h));
        }

        // A root group for an area or a window: its own coordinates, nothing outside moves.
        internal static void BeginRoot(float width, float height, GUIStyle style)
        {
            s_Stack.Add(NewRoot(width, height, style, 1));
        }

        internal static void EndRoot()
        {
            // Groups left open inside the root are closed with it.
            while (s_Stack.Count > 1)
            {
                Group g = s_Stack[s_Stack.Count - 1];
                s_Stack.RemoveAt(s_Stack.Count - 1);
                if (g.Kind == 1)
                    break;
            }
        }

        internal static Vector2 BeginScroll(Vector2 scroll, GUILayoutOption[] options)
        {
            Group parent = Top;
            Opts o = Parse(options);
            Group g = new Group();
            g.Vertical = true;
            g.Kind = 2;
            g.Options = o;
            g.Pad = new RectOffset();
            g.OuterX = parent.CursorX;
            g.OuterY = parent.CursorY;
            float remainingW = RemainingWidth(parent);
            g.OuterW = Clamp(o.Width ?? remainingW, o.MinWidth, o.MaxWidth);
            float remainingH = RemainingHeight(parent);
            if (o.Height.HasValue)
                g.OuterH = Clamp(o.Height.Value, o.MinHeight, o.MaxHeight);
            else if (!float.IsInfinity(remainingH))
                g.OuterH = Clamp(remainingH, o.MinHeight, o.MaxHeight);
            // No room is kept for scrollbars, unlike Unity, where a visible scrollbar narrows or
            // shortens the view.
            GUIDriver.PushOffset(g.OuterX - scroll.x, g.OuterY - scroll.y);
            g.X = 0f;
            g.Y = 0f;
            g.Width = g.OuterW.Value;
            g.AvailHeight = float.PositiveInfinity;
            g.CursorX = 0f;
            g.CursorY = 0f;
            g.MaxRight = 0f;
            g.MaxBottom = 0f;
            s_Stack.Add(g);
            return scroll;
        }

        internal static void EndScroll()
        {
            // Close groups left open inside the scroll view, then the scroll view itself.
            int i = s_Stack.Count - 1;
            while (i > 0 && s_Stack[i].Kind == 0)
                i--;
            if (i <= 0 || s_Stack[i].Kind != 2)
                return;
            Group g = s_Stack[i];
            s_Stack.RemoveRange(i, s_Stack.Count - i);
            GUIDriver.PopOffset();
            Opts o = g.Options;
            float w = g.OuterW ?? g.MaxRight;
            float h = g.OuterH ?? Clamp(g.MaxBottom, o.MinHeight, o.MaxHeight);
            Advance(Top, new Rect(g.OuterX, g.OuterY, w, h));
        }
    }

    public class GUILayout
    {
        // ---------------- options ----------------

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Kind.Width, width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Kind.Height, height); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(GUILayoutOption.Kind.MinWidth, minWidth); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(GUILayoutOption.Kind.MaxWidth, maxWidth); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(GUILayoutOption.Kind.MinHeight, minHeight); }
        public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(GUILayoutOption.Kind.MaxHeight, maxHeight); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandWidth, expand ? 1f : 0f); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandHeight, expand ? 1f : 0f); }

        // ---------------- spacing and groups ----------------

        public static void Space(float pixels) { LayoutEngine.Space(pixels); }

        // Takes no room in this plain layout.
        public static void FlexibleSpace() { }

        public static void BeginHorizontal(params GUILayoutOption[] options) { LayoutEngine.BeginGroup(false, null, options); }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { LayoutEngine.BeginGroup(false, style, options); }
        public static void EndHorizontal() { LayoutEngine.EndGroup(); }

        public static void BeginVertical(params GUILayoutOption[] options) { LayoutEngine.BeginGroup(true, null, options); }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { LayoutEngine.BeginGroup(true, style, options); }
        public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            LayoutEngine.BeginGroup(true, style, options);
            // The box is recorded at the group's start with height 0, because this single pass
            // does not yet know the group's height, while Unity draws the text in the style over
            // the group's whole rect.
            GUIDriver.Record("box", new Rect(LayoutEngine.Top.X, LayoutEngine.Top.Y, LayoutEngine.Top.Width, 0f), text);
        }
        public static void EndVertical() { LayoutEngine.EndGroup(); }

        public static void BeginArea(Rect screenRect) { BeginArea(screenRect, null); }

        public static void BeginArea(Rect screenRect, GUIStyle style)
        {
            GUIDriver.PushOffset(screenRect.x, screenRect.y);
            LayoutEngine.BeginRoot(screenRect.width, screenRect.height, style);
        }

        public static void EndArea()
        {
            LayoutEngine.EndRoot();
            GUIDriver.PopOffset();
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            // The scroll position comes back exactly as passed, not clamped to the content as this
            // stub's GUI.BeginScrollView does, while Unity returns it clamped and moved by any
            // user scrolling.
            return LayoutEngine.BeginScroll(scrollPosition, options);
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
        {
            // alwaysShowHorizontal and alwaysShowVertical are ignored, while in Unity they force
            // the scrollbars to show even when the content fits.
            return LayoutEngine.BeginScroll(scrollPosition, options);
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
        {
            // The two flags and both scrollbar styles are ignored because no scrollbars exist
            // here.
            return LayoutEngine.BeginScroll(scrollPosition, options);
        }

        public static void EndScrollView() { LayoutEngine.EndScroll(); }

        // ---------------- Label / Box ----------------

        public static void Label(string text, params GUILayoutOption[] options) { Label(new GUIContent(text), GUI.skin.label, options); }
        public static void Label(Texture image, params GUILayoutOption[] options) { Label(new GUIContent(image), GUI.skin.label, options); }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { Label(content, GUI.skin.label, options); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Label(new GUIContent(text), style, options); }
        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { Label(new GUIContent(image), style, options); }

        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Label(LayoutEngine.PlaceContent(content, style, options), content, style);
        }

        public static void Box(string text, params GUILayoutOption[] options) { Box(new GUIContent(text), GUI.skin.box, options); }
        public static void Box(Texture image, params GUILayoutOption[] options) { Box(new GUIContent(image), GUI.skin.box, options); }
        public static void Box(GUIContent content, params GUILayoutOption[] options) { Box(content, GUI.skin.box, options); }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { Box(new GUIContent(text), style, options); }
        public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options) { Box(new GUIContent(image), style, options); }

        public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Box(LayoutEngine.PlaceContent(content, style, options), content, style);
        }

        // ---------------- Button / Toggle ----------------

        public static bool Button(string text, params GUILayoutOption[] options) { return Button(new GUIContent(text), GUI.skin.button, options); }
        public static bool Button(Texture image, params GUILayoutOption[] options) { return Button(new GUIContent(image), GUI.skin.button, options); }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return Button(content, GUI.skin.button, options); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return Button(new GUIContent(text), style, options); }
        public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return Button(new GUIContent(image), style, options); }

        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.Button(LayoutEngine.PlaceContent(content, style, options), content, style);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return Toggle(value, new GUIContent(text), GUI.skin.toggle, options); }
        public static bool Toggle(bool value, Texture image, params GUILayoutOption[] options) { return Toggle(value, new GUIContent(image), GUI.skin.toggle, options); }
        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return Toggle(value, content, GUI.skin.toggle, options); }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return Toggle(value, new GUIContent(text), style, options); }
        public static bool Toggle(bool value, Texture image, GUIStyle style, params GUILayoutOption[] options) { return Toggle(value, new GUIContent(image), style, options); }

        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.Toggle(LayoutEngine.PlaceContent(content, style, options), value, GUIContent.Describe(content), style);
        }

        // ---------------- TextField / TextArea ----------------

        public static string TextField(string text, params GUILayoutOption[] options) { return DoText("textfield", text, -1, GUI.skin.textField, options); }
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return DoText("textfield", text, maxLength, GUI.skin.textField, options); }
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return DoText("textfield", text, -1, style, options); }
        public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) { return DoText("textfield", text, maxLength, style, options); }

        public static string TextArea(string text, params GUILayoutOption[] options) { return DoText("textarea", text, -1, GUI.skin.textArea, options); }
        public static string TextArea(string text, int maxLength, params GUILayoutOption[] options) { return DoText("textarea", text, maxLength, GUI.skin.textArea, options); }
        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) { return DoText("textarea", text, -1, style, options); }
        public static string TextArea(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) { return DoText("textarea", text, maxLength, style, options); }

        static string DoText(string kind, string text, int maxLength, GUIStyle style, GUILayoutOption[] options)
        {
            Rect r = LayoutEngine.PlaceContent(new GUIContent(text), style, options);
            return GUI.DoTextField(kind, r, text, maxLength);
        }

        // ---------------- Toolbar / SelectionGrid ----------------

        public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return Toolbar(selected, GUI.Contents(texts), GUI.skin.button, options); }
        public static int Toolbar(int selected, Texture[] images, params GUILayoutOption[] options) { return Toolbar(selected, GUI.Contents(images), GUI.skin.button, options); }
        public static int Toolbar(int selected, GUIContent[] contents, params GUILayoutOption[] options) { return Toolbar(selected, contents, GUI.skin.button, options); }
        public static int Toolbar(int selected, string[] texts, GUIStyle style, params GUILayoutOption[] options) { return Toolbar(selected, GUI.Contents(texts), style, options); }
        public static int Toolbar(int selected, Texture[] images, GUIStyle style, params GUILayoutOption[] options) { return Toolbar(selected, GUI.Contents(images), style, options); }

        public static int Toolbar(int selected, GUIContent[] contents, GUIStyle style, params GUILayoutOption[] options)
        {
            int n = contents == null ? 0 : contents.Length;
            Rect r = LayoutEngine.Place(GridSize(contents, style, Math.Max(1, n)), style, options, null);
            return GUI.DoGrid("toolbar", r, selected, contents, Math.Max(1, n));
        }

        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return SelectionGrid(selected, GUI.Contents(texts), xCount, GUI.skin.button, options); }
        public static int SelectionGrid(int selected, Texture[] images, int xCount, params GUILayoutOption[] options) { return SelectionGrid(selected, GUI.Contents(images), xCount, GUI.skin.button, options); }
        public static int SelectionGrid(int selected, GUIContent[] content, int xCount, params GUILayoutOption[] options) { return SelectionGrid(selected, content, xCount, GUI.skin.button, options); }
        public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options) { return SelectionGrid(selected, GUI.Contents(texts), xCount, style, options); }
        public static int SelectionGrid(int selected, Texture[] images, int xCount, GUIStyle style, params GUILayoutOption[] options) { return SelectionGrid(selected, GUI.Contents(images), xCount, style, options); }

        public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, GUIStyle style, params GUILayoutOption[] options)
        {
            xCount = Math.Max(1, xCount);
            Rect r = LayoutEngine.Place(GridSize(contents, style, xCount), style, options, null);
            return GUI.DoGrid("selectiongrid", r, selected, contents, xCount);
        }

        static Vector2 GridSize(GUIContent[] contents, GUIStyle style, int xCount)
        {
            GUIStyle s = style ?? GUIStyle.none;
            float w = 0f, h = 0f;
            int n = contents == null ? 0 : contents.Length;
            for (int i = 0; i < n; i++)
            {
                Vector2 size = s.CalcSize(contents[i]);
                w = Math.Max(w, size.x);
                h = Math.Max(h, size.y);
            }
            int rows = Math.Max(1, (n + xCount - 1) / xCount);
            return new Vector2(w * Math.Min(n, xCount), h * rows);
        }
    }
}
