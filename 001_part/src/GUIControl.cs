/*
 * Base class for a tree of immediate-mode GUI controls built on Unity's IMGUI. Static fields hold
 * state shared across all controls: the screen size, which control is under the mouse, which one
 * holds a pending click, and which one has focus. Each instance computes its screen rect from its
 * container, its anchors and pixel offsets, and its alignment settings. UpdateFrame resets the
 * per-frame hover record. GoodButton then runs on every OnGUI event: the Layout pass picks the
 * topmost control under the mouse, and the Repaint, MouseDown and MouseUp passes use that choice
 * to draw the control and report clicks. GlobalInit must run after TheSkin is assigned, and
 * UpdateScreen must run before layout so that screen and screenRatio hold values.
 */
using UnityEngine;

using System;
using System.Collections.Generic;


    [System.Serializable]
	public class GUIControl 
	{
		public static int NormalDepth = 100;
		public static int DropdownDepth = 10;
		public static int WindowDepth = 1;
		
        [NonSerialized]
		static public GUISkin TheSkin;
        [NonSerialized]
        static public Texture2D CoinTex;
        [NonSerialized]
        static public Texture2D HonorTex;
        [NonSerialized]
        static public Texture2D XPTex;
        [NonSerialized]
        static public Texture2D DropdownBG;
        [NonSerialized]
        static public Color MenuTint;

        /// <summary>
        /// Largest Depth()*controlID score found under the mouse during Layout; UpdateFrame resets
        /// it to 1, so a candidate must score above 1 to win.
        /// </summary>
        [NonSerialized]
		protected static int highestDepth;
        [NonSerialized]
        static public GUIControl activeControl;
        [NonSerialized]
		public static int highestID = -1;
		/// <summary>
		/// Id of the control picked as hovered during Layout; Repaint compares against it to apply
		/// hoverScale, and IsTopmost reads it.
		/// </summary>
		protected static int topControl;
		protected static int downControl;
		/// <summary>
		/// The same control as topControl, held by reference; GoodButton accepts a mouse press only
		/// on this control.
		/// </summary>
		protected static GUIControl theTopControl = null;
		/// <summary>
		/// Control that took a mouse press and waits for the release; UpdateFrame clears it once
		/// both mouse buttons are up.
		/// </summary>
		protected static GUIControl clickedControl = null;
		/// <summary>
		/// Id stored alongside clickedControl; it is set to -1 whenever clickedControl is null.
		/// </summary>
		protected static int activeID;
        [NonSerialized]
        protected static GUIControl focusedControl;
					
		/// <summary>
		/// Counter that Init draws ids from, so every Init call, including a repeated one on the
		/// same control, gives a new id.
		/// </summary>
		public static int NextID = 1;
    [NonSerialized]
		protected static List<GUIControl> globalControlList;
        [NonSerialized]
		public static int guiClicked = 0; //counter to account for the fact that onguis are called twice per frame
		
		/// <summary>
		/// Passed to GUIUtility.GetControlID as a hint, and used to match the hovered and clicked
		/// control across event passes.
		/// </summary>
		public int id;
        protected int myID;
		public bool activeSelf = true;
		/// <summary>
		/// Relative to the parent; Depth() adds up this field along the parent chain.
		/// </summary>
		public int depth = 1; 
        [NonSerialized]
		public bool active = false; //if an object is active, it is given priority during event processing. if no object is active, the topmost object is selected during processing
        [NonSerialized]
		public List<GUIControl> children = null;
        [NonSerialized]
		public GUIControl parent = null;
		
		/// <summary>
		/// Pixel offsets added to the anchor-derived values in UpdateAlignedPos; in the default
		/// Anchors mode, width and height offset the right and bottom edges.
		/// </summary>
		public Rect position;
		public Rect screenAnchor; //0 - 1
		public ControlSizing maintain = ControlSizing.Anchors;
        /// <summary>
        /// Result of UpdateAlignedPos in screen pixels, and also the container for children whose
        /// relativeTo is Parent.
        /// </summary>
        protected Rect alignedPos;
        /// <summary>
        /// Set by SetClipping together with adjustPos; both are used only while useClip is true.
        /// </summary>
        protected Rect screenClipArea;
		public ControlSpace relativeTo = ControlSpace.Parent;
        protected Vector2 adjustPos;
        protected Vector2 anchor;
		public TextAnchor attachTo = TextAnchor.UpperLeft;
		public VAlign valign;
		public HAlign halign;
		
        [NonSerialized]		
		public string lastAction;
        [NonSerialized]
		public static Vector2 screen;   //the current screen settings. read only!
        [NonSerialized]
		public static Vector2 halfScreen;
        [NonSerialized]
		public static Vector2 screenRatio;
        [NonSerialized]
		public static float screenRatioAverage;
        [NonSerialized]
        public static Color[] itemQualityColors = new Color[5]{Color.white, Color.white, Color.white, Color.white, Color.white};
        [NonSerialized]
        public static Color globalHighlightColor = Color.yellow;
        
        [NonSerialized]
		public static string lastFocusedControl = string.Empty;
        
        [NonSerialized]
		public static string activeTooltip = string.Empty;
        [NonSerialized]
		protected static string emptyString = string.Empty;
        [NonSerialized]
        protected static GUIStyle defEmptyStyle;
        [NonSerialized]
		protected static GUIStyle defButtonStyle;

        /// <summary>
        /// Stored by SetAction; the Delegate overload wraps its argument in WindowManager.Callable
        /// before storing it.
        /// </summary>
        protected Boo.Lang.ICallable action = null;
		
        [NonSerialized]
		public float alpha;
		public Font font;
		public int baseFontSize;
        protected bool useClip = false;
        public float hoverScale = 1.1f;
        public float activeScale = 1.3f;
		public int fontSize;
        public FontStyle fontStyle = FontStyle.Normal;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public bool wordWrap;
        public bool richText = false;
        public TextClipping clipping = TextClipping.Overflow;

        public Color contentColor = Color.white;
        public Color bgColor = Color.white;
        public Texture2D bgTex;
        public bool useBGTex = false;
        public bool useTexAsBG = false;
        public ScaleMode bgScaleMode = ScaleMode.StretchToFill;
        public bool alphaBlend = true;

        public int styleID = -1;
        public string styleName;
        public string tooltip = null;
        public bool overridePadding;
        public RectOffset padding;

        /// <summary>
        /// Set by subclass Draw methods; UpdateFrame reads it to drop a focused or active control
        /// that did not draw since the previous frame.
        /// </summary>
        protected bool drawnLastFrame = false;

        protected int childCount;

        public bool eventOnMouseDown;

        [NonSerialized]
		public bool containsMouse = false;
		
		/// <summary>
		/// Needs TheSkin to be set first, because defButtonStyle copies TheSkin.button.
		/// </summary>
		public static void GlobalInit()
		{
			defEmptyStyle = new GUIStyle(GUIStyle.none);
			defButtonStyle = new GUIStyle(TheSkin.button);
			
			globalControlList = new List<GUIControl>(512); //ensure we're preallocated beforehand
		}
		
		/// <summary>
		/// Example: a 1520x1140 screen gives screenRatio (2, 2) and an average of 2.
		/// UpdateAlignedPos then turns baseFontSize 12 into fontSize 24.
		/// </summary>
		public static void UpdateScreen()
		{
			screen = new Vector2(Screen.width, Screen.height);
			halfScreen = screen*0.5f;
			screenRatio = new Vector2(screen.x/760, screen.y/570);
			screenRatioAverage = (screenRatio.x+screenRatio.y)/2;
		}
		
		/// <summary>
		/// Clears the hover record so the next Layout pass can choose a new top control.
		/// </summary>
		public static void UpdateFrame()
		{
            // PingPong rises from 0 to 1 over one second and falls back over the next, so the
            // highlight alpha pulses on a two-second cycle.
            globalHighlightColor.a = Mathf.PingPong(Time.time, 1f);
			theTopControl = null;
			highestDepth = 1;
			highestID = -1;
			topControl = -1;
			downControl = -1;
			
			activeTooltip = emptyString;
			
			// Runs before the drawnLastFrame reset further down, so it sees whether the focused
			// control drew since the previous call. FocusControl with an empty name clears IMGUI
			// keyboard focus.
			if(focusedControl != null && !focusedControl.drawnLastFrame)
			{
                FocusControl(emptyString);
				focusedControl = null;
			}
			
			//if our mouse click released on something without calling it's action, reset the last click'd object
			if(!Input.GetMouseButton(0) && !Input.GetMouseButton(1))
				clickedControl = null;
			if(clickedControl == null)
				activeID = -1;
			
			//if a control was active and we didn't draw it last frame, it must have been destroyed. set it to null
			if(activeControl != null && !activeControl.drawnLastFrame)
				activeControl = null;

            // Clears the flag on every registered control, walking the list backwards; controls
            // that draw this frame set it again.
            if (globalControlList != null && globalControlList.Count > 0)
            {   for(int i = globalControlList.Count-1;i>=0;i--)
					globalControlList[i].drawnLastFrame = false;
            }
			
			if(guiClicked > 0)
				guiClicked--;
		}
		
		/// <summary>
		/// The value 2, decremented once per UpdateFrame, keeps IsGUIClicked true across one frame
		/// boundary: 2 becomes 1 (still true), then 0 (false).
		/// </summary>
		public static void SetGUIClicked()
		{
			guiClicked = 2;
		}

		public static bool IsGUIClicked()
		{
			return guiClicked > 0;
		}

        public static void DebugOutput()
        {
            LogMgr.LogWarning(LogCategory.Unknown, "ttc " + theTopControl + " tcid " + topControl + " dcid " + downControl + " ac " + activeControl + " cc " + clickedControl + " hd " + highestDepth + " hid " + highestID + " fc " + GUI.GetNameOfFocusedControl());
        }

        public static void UseCurrentEvent()
        {
            Event.current.Use();
        }

        public static GUIControl GetClickedControl()
        {
            return clickedControl;
        }

        public static int GetActiveID()
        {
            return activeID;
        }

        /// <summary>
        /// Does nothing while LobbyController.isCreditCardWindowOpen is true, and that includes the
        /// focus clearing done in UpdateFrame.
        /// </summary>
        public static void FocusControl(string cname)
        {
            if (LobbyController.isCreditCardWindowOpen)
                return;

            GUI.FocusControl(cname);
        }

        /// <summary>
        /// Gives the control a fresh id, then detaches it: it nulls the children list entries
        /// before dropping the list, and clears parent, action and clipping. It does not
        /// reinitialise the children themselves, and subclasses call it first.
        /// </summary>
        public virtual void Init()
        {
            id = NextID++;

            if (children != null)
            {
                for (int i = children.Count - 1; i >= 0; i--)
                    children[i] = null;
                children = null;
            }
            parent = null;
            alpha = 1;
            useClip = false;
            action = null;
        }

        /// <summary>
        /// A null child is ignored. There is no duplicate check, so adding the same child twice
        /// makes DrawChildren draw it twice. The child's parent is overwritten, but the child stays
        /// in any earlier parent's list.
        /// </summary>
        public virtual void AddChild(GUIControl child)
        {
            if (child == null)
                return;
            if (children == null)
                children = new List<GUIControl>();

            children.Add(child);
            child.parent = this;
        }

        public virtual void SetAction(Boo.Lang.ICallable _action)
        {
            action = _action;
        }

        public delegate void GUIAction(GUIControl c);
        public delegate void ButtonAction(Button b);

        /// <summary>
        /// A null delegate clears the action; any other delegate is wrapped so that both overloads
        /// store the same callable type.
        /// </summary>
        public virtual void SetAction(System.Delegate _action)
        {
            SetAction(_action == null ? null : new WindowManager.Callable(_action));
        }

        /// <summary>
        /// Recursive sum along the parent chain; for example, depths 1, 2 and 3 from root to
        /// grandchild give the grandchild 6.
        /// </summary>
        public virtual int Depth()
        {
            return parent == null ? depth : parent.Depth() + depth;
        }

        public virtual Rect GetAlignedPos()
        {
            return alignedPos;
        }

        public virtual Rect GetScreenClip()
        {
            return screenClipArea;
        }

        public virtual void Draw()
        {
        }

        /// <summary>
        /// Children draw in list order, so later ones paint over earlier ones. The count is taken
        /// before the loop, so a child added during drawing waits until the next pass.
        /// </summary>
        public virtual void DrawChildren()
        {
            if (children == null)
                return;

            childCount = children.Count;

            for (int i = 0; i < childCount; i++)
                children[i].Draw();
        }

        /// <summary>
        /// A clip with both width and height zero turns clipping off but leaves the previous
        /// screenClipArea and adjustPos in place. The adjust value is subtracted when mouse and
        /// rect coordinates are translated.
        /// </summary>
        public virtual void SetClipping(Rect clip, Vector2 adjust)
        {
            if (clip.width == 0 && clip.height == 0)
            {
                useClip = false;
                return;
            }
            screenClipArea = clip;
            adjustPos = adjust;
            useClip = true;
        }

        /// <summary>
        /// Works in stages: choose the container, size the rect from the anchors and position
        /// according to maintain, place it in the container according to attachTo, shift it by
        /// halign and valign, then floor it.
        /// </summary>
        public virtual void UpdateAlignedPos()
        {
            Rect mySpace = new Rect();

            // While clipping is on, the clip area takes the place of the parent's rect or the full
            // screen.
            if (useClip)
                mySpace = screenClipArea;
            else
            {
                if (relativeTo == ControlSpace.Parent)
                {
                    if (parent != null)
                        mySpace = parent.alignedPos;
                    else
                        mySpace = new Rect(0, 0, screen.x, screen.y);
                }
                else
                    mySpace = new Rect(0, 0, screen.x, screen.y);
            }


            // Guards the aspect divisions below; when either anchor dimension is zero, the shape
            // modes produce a square.
            bool anchor = screenAnchor.width != 0 && screenAnchor.height != 0;
            switch (maintain)
            {
                // Each value is a container fraction plus a pixel offset: in an 800-wide
                // container, anchor x .25, width .5 and position x 10, width 0 give x 210, width
                // 400.
                case ControlSizing.Size:
                    alignedPos.x = screenAnchor.x * mySpace.width + position.x;
                    alignedPos.y = screenAnchor.y * mySpace.height + position.y;
                    alignedPos.width = screenAnchor.width * mySpace.width + position.width;
                    alignedPos.height = screenAnchor.height * mySpace.height + position.height;
                    fontSize = (int)(baseFontSize * screenRatio.y);
                    break;
                // Height keeps the anchor's aspect: anchor .5 by .25 with a computed width of 400
                // gives a height of 200.
                case ControlSizing.ShapeByWidth:
                    alignedPos.x = screenAnchor.x * mySpace.width + position.x;
                    alignedPos.y = screenAnchor.y * mySpace.height + position.y;
                    alignedPos.width = screenAnchor.width * mySpace.width + position.width;
                    alignedPos.height = anchor ? screenAnchor.height / screenAnchor.width * alignedPos.width : alignedPos.width;
                    fontSize = (int)(baseFontSize * screenRatio.y);
                    break;
                // Mirror of ShapeByWidth, with width derived from the height through the anchor's
                // aspect.
                case ControlSizing.ShapeByHeight:
                    alignedPos.x = screenAnchor.x * mySpace.width + position.x;
                    alignedPos.y = screenAnchor.y * mySpace.height + position.y;
                    alignedPos.height = screenAnchor.height * mySpace.height + position.height;
                    alignedPos.width = anchor ? screenAnchor.width / screenAnchor.height * alignedPos.height : alignedPos.height;
                    fontSize = (int)(baseFontSize * screenRatio.y);
                    break;
                // Here the anchor's width and height are the right and bottom edge fractions, not
                // sizes: in an 800-wide container, anchor x .1 and width .9 give xMin 80, xMax 720
                // and a width of 640.
                default:
                    alignedPos.xMin = screenAnchor.x * mySpace.width + position.x;
                    alignedPos.xMax = screenAnchor.width * mySpace.width + position.width;
                    alignedPos.yMin = screenAnchor.y * mySpace.height + position.y;
                    alignedPos.yMax = screenAnchor.height * mySpace.height + position.height;
                    fontSize = (int)(baseFontSize * screenRatio.y);
                    break;
            }

            // Up to here alignedPos is relative to the container's origin; each case moves it into
            // the container.
            switch (attachTo)
            {
                case TextAnchor.UpperLeft:
                    alignedPos.position += mySpace.position;
                    break;
                case TextAnchor.UpperCenter:
                    alignedPos.x += mySpace.x + (mySpace.width - alignedPos.width) / 2;
                    alignedPos.y += mySpace.y;
                    break;
                case TextAnchor.UpperRight:
                    // Assigns rather than adds, measuring from the right edge: with container xMax
                    // 800 and a rect at x 10, width 100 (xMax 110), x becomes 690.
                    alignedPos.x = mySpace.xMax - alignedPos.xMax;
                    alignedPos.y += mySpace.y;
                    break;
                case TextAnchor.MiddleLeft:
                    alignedPos.x += mySpace.x;
                    alignedPos.y += mySpace.y + (mySpace.height - alignedPos.height) / 2;
                    break;
                case TextAnchor.MiddleCenter:
                    alignedPos.position += mySpace.position + (mySpace.size - alignedPos.size) / 2;
                    break;
                case TextAnchor.MiddleRight:
                    alignedPos.x = mySpace.xMax - alignedPos.xMax;
                    alignedPos.y += mySpace.y + (mySpace.height - alignedPos.height) / 2;
                    break;
                case TextAnchor.LowerLeft:
                    alignedPos.x += mySpace.x;
                    alignedPos.y = mySpace.yMax - alignedPos.yMax;
                    break;
                case TextAnchor.LowerCenter:
                    alignedPos.x += mySpace.x + (mySpace.width - alignedPos.width) / 2;
                    alignedPos.y = mySpace.yMax - alignedPos.yMax;
                    break;
                case TextAnchor.LowerRight:
                    // Applies the right-edge and bottom-edge rule of the cases above to both axes
                    // at once.
                    alignedPos.position = mySpace.max - alignedPos.max;
                    break;
            }
			
			// Left keeps x as the left edge, Right makes x the right edge, and any other value
			// centres the rect on x; for example, width 100 at x 690 with Right gives x 590.
			if(halign == HAlign.Left)
			{
			}
			else if(halign == HAlign.Right)
			{
				alignedPos.x -= alignedPos.width;	
			}
			else
			{
				alignedPos.x -= alignedPos.width/2f;	
			}
			
			// Same rule vertically: Top keeps y, Bottom makes y the bottom edge, and any other
			// value centres the rect on y.
			if(valign == VAlign.Top)
			{
			}
			else if(valign == VAlign.Bottom)
			{
				alignedPos.y -= alignedPos.height;
			}
			else
			{
				alignedPos.y -= alignedPos.height/2f;
			}

            //because draws are NEVER pixel correct. why do os makers do this
            alignedPos.x = Mathf.Floor(alignedPos.x);
            alignedPos.y = Mathf.Floor(alignedPos.y);
            // Width and height are floored on their own, not from the floored edges, so x 10.6
            // with width 100.7 becomes x 10 with width 100.
            alignedPos.width = Mathf.Floor(alignedPos.width);
            alignedPos.height = Mathf.Floor(alignedPos.height);
        }

        /// <summary>
        /// Each shorter overload builds a GUIContent and falls back to defButtonStyle, which
        /// GlobalInit creates.
        /// </summary>
        public virtual bool GoodButton(Rect _pos, string caption)
        {
            return GoodButton(_pos, new GUIContent(caption, ""), defButtonStyle);
        }

        /// <summary>
        /// A copy of the skin's named style with this control's font, text and padding settings.
        /// </summary>
        protected GUIStyle StyleFromSkin(string name)
        {
            // Copies the skin style so that the changes below do not touch the skin's shared
            // instance.
            GUIStyle s = new GUIStyle(TheSkin.FindStyle(name));
            if (font != null)
                s.font = font;
            s.fontSize = fontSize;
            s.alignment = alignment;
            s.wordWrap = wordWrap;
            s.richText = richText;
            s.fontStyle = fontStyle;
            s.clipping = clipping;
            // RectOffset is a class, so the style shares this control's padding object instead of
            // holding a copy.
            if (overridePadding)
                s.padding = padding;
            return s;
        }

        public virtual bool GoodButton(Rect _pos, string caption, GUIStyle style)
        {
            return GoodButton(_pos, new GUIContent(caption, ""), style);
        }

		public virtual bool GoodButton(Rect _pos, Texture2D tex)
		{
			return GoodButton(_pos, new GUIContent(tex), defButtonStyle);
		}

		public virtual bool GoodButton(Rect _pos, Texture2D tex, GUIStyle style)
		{
			return GoodButton(_pos, new GUIContent(tex), style);
		}

        public virtual bool GoodButton(Rect _pos, GUIContent content)
        {
            return GoodButton(_pos, content, defButtonStyle);
        }

        /// <summary>
        /// Must be called with the same rect on every OnGUI event. Layout picks the top control,
        /// Repaint draws, MouseDown claims the click, and MouseUp returns true if the button is
        /// released inside while the control is still on top. A press returns true only when
        /// eventOnMouseDown is set.
        /// </summary>
        public virtual bool GoodButton(Rect _pos, GUIContent content, GUIStyle style)
        {
            // The IMGUI id depends on the hint and on call order; here it serves only as a
            // multiplier in the depth score.
            int controlID = GUIUtility.GetControlID(id, FocusType.Passive);

            UnityEngine.Event evt = UnityEngine.Event.current;

            Vector2 mousePos = evt.mousePosition;

            bool lastActiveInGroup = activeControl == null || activeControl == this;

            if (parent != null && parent == activeControl)
                lastActiveInGroup = true;

            bool mouseInside = ContainsMouse(_pos);

            if (evt.type == EventType.Layout)
            {
                //derive depth from our parent
                int d = Depth();
                // Example: Depth 2 with controlID 5 scores 10. It beats the starting value of 1,
                // and a later control scoring exactly 10 also takes topControl through the
                // equality check below, while a lower score is ignored.
                d *= controlID;
                if (mouseInside && d > highestDepth)
                {
                    highestDepth = d;
                    highestID = id;
                }
                if (highestDepth == d && mouseInside)
                {
                    topControl = id;
                    theTopControl = this;
                    activeTooltip = tooltip;
                }
            }
            else if (evt.type == EventType.Repaint)
            {
                // The passed style, which may be the shared defButtonStyle, is reset from fontSize
                // on each repaint so the scaling never compounds; for example, 20 becomes 22 with
                // hoverScale 1.1 and 26 with activeScale 1.3.
                style.fontSize = fontSize;
                style.alignment = alignment;
                style.fontStyle = fontStyle;

                if (active)
                    style.fontSize = (int)(style.fontSize * activeScale);
                else if (topControl == id)
                    style.fontSize = (int)(style.fontSize * hoverScale);

                // Hover follows the mouse test, the pressed look follows the pending click, and
                // the on state follows the active field.
                style.Draw(_pos, content, mouseInside, clickedControl == this, active, false);
            }
            else if (evt.type == EventType.MouseDown)
            {
                // Only the Layout winner under the mouse can claim a press, and only while no
                // other control holds one.
                if (mouseInside && theTopControl == this)
                {
                    if (clickedControl == null)
                    {
                        clickedControl = this;
                        activeID = id;
                        // Reports the click on the press and releases the claim at once, so the
                        // later MouseUp returns nothing.
                        if (eventOnMouseDown)
                        {
                            clickedControl = null;
                            GUIControl.SetGUIClicked();
                            return true;
                        }
                    }
                }
            }
            else if (evt.type == EventType.MouseUp)
            {
                // If the button is released outside the rect, the claim stays until UpdateFrame
                // sees both buttons up. If it is released inside while another control is on top,
                // the claim is dropped and the method returns false.
                if (clickedControl == this && activeID == id)
                {
                    if (mouseInside)
                    {
                        clickedControl = null;
                        if (theTopControl == this)
                        {
                            GUIControl.SetGUIClicked();
                            return true;
                        }
                    }
                }
            }
            return false;
        }
		
		/// <summary>
		/// Uses the stored alignedPos, so it is only current after UpdateAlignedPos has run.
		/// </summary>
		public virtual bool ContainsMouse()
		{
			return ContainsMouse(alignedPos);
		}
		
		/// <summary>
		/// With clipping on, the mouse and the rect are moved by the clip origin minus adjustPos.
		/// For example, clip (100,100,200,200), adjust (0,0) and mouse (50,20) give (150,120), and
		/// rect (40,10,30,30) becomes (140,110,30,30), which contains that point.
		/// </summary>
		public virtual bool ContainsMouse(Rect _pos)
		{
            bool contains;
			if(useClip)
			{
                Vector2 theMousePos = new Vector2(Event.current.mousePosition.x + screenClipArea.x - adjustPos.x, Event.current.mousePosition.y + screenClipArea.y - adjustPos.y);

                if (screenClipArea.Contains(theMousePos) == false)
                    contains = false;
                else
                {
                    Rect translatedRect = new Rect(_pos.x + screenClipArea.x - adjustPos.x, _pos.y + screenClipArea.y - adjustPos.y, _pos.width, _pos.height);

                    Rect intersection = RectIntersect(translatedRect, screenClipArea);

                    // A rect lying wholly outside the clip area leaves a zero-size intersection
                    // and never reports the mouse.
                    if (intersection.width == 0 || intersection.height == 0)
                        contains = false;
                    else
                        contains = intersection.Contains(theMousePos);
                }
			}
			else
				contains = _pos.Contains(Event.current.mousePosition);
			return contains;
		}
		
		/// <summary>
		/// Applies the same translation as ContainsMouse, but only when the caller asks for it and
		/// clipping is on.
		/// </summary>
		public virtual Vector2 GetMousePos(bool clip)
		{
			return (clip && useClip) ? new Vector2(Event.current.mousePosition.x+screenClipArea.x-adjustPos.x, Event.current.mousePosition.y+screenClipArea.y-adjustPos.y) : Event.current.mousePosition;
		}

		/// <summary>
		/// Pushes the same alpha down the whole subtree; Label multiplies its colours by it.
		/// </summary>
		public virtual void Alpha(float a)
		{
            GUIControl c;
			alpha = a;
			if(children != null && children.Count > 0)
			{
                childCount = children.Count;

				for(int i = 0; i < childCount; i++)
				{
					c = children[i];
					c.Alpha(a);
				}
			}
		}
		
		public virtual bool IsTopmost()
		{
			return IsTopmost(id);
		}
		
		/// <summary>
		/// Meaningful only after this frame's Layout pass; from UpdateFrame until then topControl
		/// is -1 and this returns false.
		/// </summary>
		public static bool IsTopmost(int _id)
		{
			return _id == topControl;
		}
		
		public static bool IsTopmost(GUIControl c)
		{
			return c.id == topControl;
		}
		
		public virtual bool IsHot()
		{
			return IsHot(id);
		}
		
		/// <summary>
		/// True only while the given control holds an unreleased click.
		/// </summary>
		public static bool IsHot(int _id)
		{
			return clickedControl != null && clickedControl.id == _id;
		}
		
		public static bool IsHot(GUIControl c)
		{
			return clickedControl == c;
		}
		
		//returns the intersection of 2 Rects
		public static Rect RectIntersect(Rect r1, Rect r2)
		{
			Rect os = Rect.MinMaxRect(Mathf.Max(r1.xMin, r2.xMin), Mathf.Max(r1.yMin, r2.yMin), Mathf.Min(r1.xMax, r2.xMax), Mathf.Min(r1.yMax, r2.yMax));
			os.width = Mathf.Max(os.width, 0);
			os.height = Mathf.Max(os.height, 0);
			return os;
		}

        /// <summary>
        /// Orders by each control's own depth field, not by Depth(); a null on either side compares
        /// as equal.
        /// </summary>
        public static int Compare(GUIControl c1, GUIControl c2)
        {
            return (c1 == null || c2 == null ? 0 : (c1.depth == c2.depth ? 0 : (c1.depth < c2.depth ? -1 : 1)));
        }
		
		public static void HighlightText(Rect position, string text, GUIStyle style, Color inColor, Color outColor)
		{
			HighlightText(position, new GUIContent(text), style, inColor, outColor);
		}
		
		/// <summary>
		/// Draws an outline from four copies of the text offset 1 pixel left, right, up and down in
		/// outColor at alpha .3, then the centred text in inColor. The offsets cancel, so the final
		/// label sits at the original position. Only backgroundColor is restored; GUI.color and
		/// contentColor are left white.
		/// </summary>
		public static void HighlightText(Rect position, GUIContent content, GUIStyle style, Color inColor, Color outColor)
		{
			GUIStyle shadowStyle = new GUIStyle(style);
			
			shadowStyle.normal.background = null;
			shadowStyle.hover.background = null;
			shadowStyle.active.background = null;
			shadowStyle.onNormal.background = null;
			shadowStyle.onHover.background = null;
			shadowStyle.onActive.background = null;
			
			outColor.a = .3f;
			shadowStyle.normal.textColor = outColor;
			
			GUI.contentColor = Color.white;
			GUI.color = Color.white;
			Color backgroundColor = GUI.backgroundColor;
			GUI.backgroundColor = Color.clear;
			
			position.x -= 1;
			GUI.Label(position, content, shadowStyle);
			position.x += 2;
			GUI.Label(position, content, shadowStyle);
			position.x -= 1;
			position.y -= 1;
			GUI.Label(position, content, shadowStyle);
			position.y += 2;
			GUI.Label(position, content, shadowStyle);
			position.y -= 1;
			
			shadowStyle.normal.textColor = inColor;
			GUI.Label(position, content, shadowStyle);
			
			GUI.backgroundColor = backgroundColor;
		}

        /// <summary>
        /// Base controls report no content size; Label overrides this.
        /// </summary>
        public virtual Vector2 GetContentSize()
        {
            return Vector2.zero;
        }
    }
