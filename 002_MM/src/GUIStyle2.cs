using UnityEngine;

/// <summary>
/// Serializable mirror of a GUIStyle so its settings can be edited and saved. GetGUIStyle builds a
/// new GUIStyle from it, and Copy fills it from one.
/// </summary>
[System.Serializable]
public class GUIStyle2{
	public string name;
	/// <summary>
	/// RectOffset is a class, so GetGUIStyle and Copy hand over the same instance, not a copy.
	/// Changing an offset on one style changes it on the other too.
	/// </summary>
	public RectOffset border;
	public RectOffset margin;
	public RectOffset padding;
	public RectOffset overflow;
	
	// The font to use for rendering
	public Font font;
	
	// The font size to use
	public int fontSize;
	
	// The font style to use
	public FontStyle fontStyle;
	
	// The different styles of text alignment
	public TextAnchor alignment;
	
	// Should the text wrap when it reaches the edge of the area
	public bool wordWrap;
	
	// Enable HTML-style tags for Text Formatting Markup
	public bool richText;
	
	// How should clipping be done, for overflowing text
	public TextClipping textClipping;
	
	// The placement of the image and text within the GUIStyle
	public ImagePosition imagePosition;
	
	// Per-pixel adjustments to the text position after alignment has been performed
	public Vector2 contentOffset;
	
	// Specify the size of this GUIStyle regardless of its contents.
	public float fixedWidth;
	public float fixedHeight;
	
	// Setting any of these to true will make the GUIStyle ignore it when doing layout size calculation
	public bool stretchWidth;
	public bool stretchHeight;
	
	// Styles for rendering backgrounds and text
	public GUIStyleState2	normal = new GUIStyleState2();
	public GUIStyleState2	hover = new GUIStyleState2();
	public GUIStyleState2	active = new GUIStyleState2();
	public GUIStyleState2	focused = new GUIStyleState2();
	
	public GUIStyleState2	onNormal = new GUIStyleState2();
	public GUIStyleState2	onHover = new GUIStyleState2();
	public GUIStyleState2	onActive = new GUIStyleState2();
	public GUIStyleState2	onFocused = new GUIStyleState2();
	
	/// <summary>
	/// Each call returns a new GUIStyle. Only background and textColor reach each state; the other
	/// fields are assigned directly.
	/// </summary>
	public GUIStyle GetGUIStyle(){
		GUIStyle style = new GUIStyle();
		
		normal.CopyTo(style.normal);
		hover.CopyTo(style.hover);
		active.CopyTo(style.active);
		focused.CopyTo(style.focused);
		
		onNormal.CopyTo(style.onNormal);
		onHover.CopyTo(style.onHover);
		onActive.CopyTo(style.onActive);
		onFocused.CopyTo(style.onFocused);
		
		style.border = border;
		style.margin = margin;
		style.padding = padding;
		style.overflow = overflow;
		style.font = font;
		style.fontSize = fontSize;
		style.fontStyle = fontStyle;
		style.alignment = alignment;
		style.wordWrap = wordWrap;
		style.richText = richText;
		style.clipping = textClipping;
		style.imagePosition = imagePosition;
		style.contentOffset = contentOffset;
		style.fixedWidth = fixedWidth;
		style.fixedHeight = fixedHeight;
		style.stretchWidth = stretchWidth;
		style.stretchHeight = stretchHeight;
		
		return style;
	}
	
	/// <summary>
	/// A null style returns at once and leaves every field as it was.
	/// </summary>
	public void Copy(GUIStyle style){
		if(style == null){
			return;
		}
		
		// New state objects are made before copying, so any GUIStyleState2 references held
		// elsewhere keep their old values.
		normal = new GUIStyleState2();
		hover = new GUIStyleState2();
		active = new GUIStyleState2();
		focused = new GUIStyleState2();
		
		onNormal = new GUIStyleState2();
		onHover = new GUIStyleState2();
		onActive = new GUIStyleState2();
		onFocused = new GUIStyleState2();
		
		normal.Copy(style.normal);
		hover.Copy(style.hover);
		active.Copy(style.active);
		focused.Copy(style.focused);
		
		onNormal.Copy(style.onNormal);
		onHover.Copy(style.onHover);
		onActive.Copy(style.onActive);
		onFocused.Copy(style.onFocused);
		
		border = style.border;
		margin = style.margin;
		padding = style.padding;
		overflow = style.overflow;
		font = style.font;
		fontSize = style.fontSize;
		fontStyle = style.fontStyle;
		alignment = style.alignment;
		wordWrap = style.wordWrap;
		richText = style.richText;
		textClipping = style.clipping;
		imagePosition = style.imagePosition;
		contentOffset = style.contentOffset;
		fixedWidth = style.fixedWidth;
		fixedHeight = style.fixedHeight;
		stretchWidth = style.stretchWidth;
		stretchHeight = style.stretchHeight;
	}
}

[System.Serializable]
//====================================================================================
// The state for a GUIStyle
//====================================================================================
public class GUIStyleState2
{
	public Texture2D background;
	public Texture2D[] scaledBackgrounds;
	/// <summary>
	/// Black is only the starting value; Copy overwrites it.
	/// </summary>
	public Color textColor = Color.black;
	
	/// <summary>
	/// Only background and textColor move in either direction. The state passed in must not be
	/// null.
	/// </summary>
	public void Copy(GUIStyleState state){
		background = state.background;
		textColor = state.textColor;
	}
	public void CopyTo(GUIStyleState state){
		state.background = background;
		state.textColor = textColor;
	}
}
