/*
 * Label control that shows text and/or a texture, with an optional background texture and an
 * outline or shadow drawn as offset copies. Init builds its style from the skin style named by
 * styleName (default "Label") combined with this control's font settings. Each Draw recomputes the
 * layout, fades the colours by alpha, draws the extras and the label, then its children.
 */
using UnityEngine;

using System;

    [System.Serializable]
	public class Label : GUIControl
	{
		public string text = "New Label";
		public Texture tex;
		public int xOffset;

		public bool outline;
		public Color outlineColor;
		public bool shadow;
		public Color shadowColor;
		
		GUIContent content;
        protected GUIStyle st;
		/// <summary>
		/// Must run before Draw or either size method, because it creates content and st.
		/// </summary>
		public override void Init()
		{
			base.Init();

			content = new GUIContent();
			content.image = tex;
			

			if(styleName == null || styleName == emptyString)
				styleName = "Label";
			
            st = new GUIStyle(GUIControl.TheSkin.FindStyle(styleName));
			
			if(font != null)
				st.font = font;
			
			st.fontSize = fontSize;
			st.alignment = alignment;
			st.wordWrap = wordWrap;
			st.richText = richText;
			st.fontStyle = fontStyle;
			st.clipping = clipping;

            if (overridePadding)
                st.padding = padding;
		}

		
		public override void Draw()
		{
            Rect r;
            int xOff;
            Vector2 st_contentColor;
            float tempAlpha;
            Color newContentColor;
            Vector2 offset;
			if(GUIControl.TheSkin == null)
				return;

			if(activeSelf == false)
				return;
			
			// Recomputing the layout on every draw lets the label follow screen and parent
			// changes.
			UpdateAlignedPos();
			
			// A zero-size label returns before drawnLastFrame is set, so it counts as not drawn.
			if(alignedPos.width == 0 || alignedPos.height == 0)
				return;

            drawnLastFrame = true;
            containsMouse = ContainsMouse();

            // Each "##" in the text becomes two hex digits of alpha; for example, alpha 0.5 gives
            // 127, written "7f".
            int ali = (int)(alpha * 255);
			string newText = text.Replace("##",ali.ToString("x2"));
            content.text = newText;
			
			
			content.image = tex;
			
			GUI.backgroundColor = new Color(bgColor.r, bgColor.g, bgColor.b, bgColor.a * alpha);
			GUI.contentColor = new Color(contentColor.r, contentColor.g, contentColor.b, contentColor.a * alpha);
			
			// Copied again because UpdateAlignedPos recomputes fontSize.
			st.fontSize = fontSize;

            // Only the x part of the content offset changes; y keeps the style's value.
            xOff = xOffset;
            st_contentColor = st.contentOffset;
            st_contentColor.x = xOff;
            offset = st_contentColor;
			st.contentOffset = offset;
			
			
			// Using the texture as the background clears it from the content, so it is not drawn a
			// second time as an icon.
			if(useTexAsBG && tex != null)
			{
				GUI.color = GUI.backgroundColor;
				GUI.DrawTexture(alignedPos, tex, bgScaleMode, alphaBlend);
				GUI.color = Color.white;
				content.image = null;
			}
			else if(useBGTex && bgTex != null)
			{
				GUI.color = GUI.backgroundColor;
				GUI.DrawTexture(alignedPos, bgTex, bgScaleMode, alphaBlend);
				GUI.color = Color.white;
			}
			
			if(newText != emptyString || tex != null)
			{
				// Outline takes priority over shadow; it draws only two copies, at (-1,-1) and
				// (+1,+1).
				if(outline)
				{
					GUI.color = outlineColor;
					tempAlpha = GUI.color.a * alpha;
                    newContentColor = GUI.color;
                    newContentColor.a = tempAlpha;
					GUI.color = newContentColor;
					
					
					r = new Rect(alignedPos.x-1, alignedPos.y-1, alignedPos.width, alignedPos.height);
					GUI.Label(r, content, st);
					r.x += 2;
					r.y += 2;
					GUI.Label(r, content, st);
				}
				else if(shadow)
				{
					GUI.color = shadowColor;
					tempAlpha = GUI.color.a*alpha;
                    newContentColor = GUI.color;
                    newContentColor.a = tempAlpha;
					GUI.color = newContentColor;
					
					r = new Rect(alignedPos.x+1, alignedPos.y+1, alignedPos.width, alignedPos.height);
					GUI.Label(r, content, st);
				}
				
				GUI.color = Color.white;
				
				GUI.Label(alignedPos, content, st);
			}
			
			// Restores the global colours so that controls drawn afterwards are not tinted.
			GUI.backgroundColor = Color.white;
			GUI.contentColor = Color.white;
			
			DrawChildren();
		}

        /// <summary>
        /// Measures the content as the last Draw left it and adds the horizontal padding once more
        /// to the measured size.
        /// </summary>
        public override Vector2 GetContentSize()
        {
            return st.CalcSize(content)+new Vector2(st.padding.left + st.padding.right, 0);
        }

        /// <summary>
        /// Measures the raw text, without the "##" alpha substitution that Draw applies.
        /// </summary>
        public virtual Vector2 GetSizeOfContent()
		{
			st.fontSize = fontSize;
			
			int xOff = xOffset;
            Vector2 st_contentColor = st.contentOffset;
            st_contentColor.x = xOff;
            Vector2 offset = st_contentColor;
			st.contentOffset = offset;
			
			content.text = text;
			content.image = tex;
			
			return st.CalcSize(content);
		}
    }
