/*
 * Draws a horizontal or vertical slider: a bar thickness pixels thick with a fill proportional to
 * percent, and percent follows the mouse while the control is hot. Every Draw clamps percent to
 * 0..1, snaps it to multiples of snapBy, and calls action whenever the result differs from the
 * previous frame. SetPercent sets the value from code and records it as the last value, so that
 * change does not call action.
 */
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class Slider : GUIControl {
	
	public bool vertical;
	
	/// <summary>
	/// A value of 0 turns snapping off; Draw clamps it to 0..1.
	/// </summary>
	public float snapBy = 0.1f;
	
	/// <summary>
	/// The number of pixels the hover area extends past each end along the sliding axis.
	/// </summary>
	public int buffer = 5;
	
	public Color baseColor = Color.gray;
	public Color fillColor = Color.white;
	
	public int thickness = 10;
	
	public float percent;
	
	private float lastPercent;
	
	protected Rect fillRect;
	
	
	protected bool mouseDown;
	
	protected GUIStyle empty;
	
	public override void Init() {
		base.Init();
		globalControlList.Add(this);
		
		empty = new GUIStyle(defEmptyStyle);
		
		
	}
	
	public override void Draw () {
		if(TheSkin == null) return;
		if(!activeSelf) return;
		
		UpdateAlignedPos();
		
		if(alignedPos.width == 0 || alignedPos.height == 0) return;
		
		drawnLastFrame = true;
				
		
		
		if(useBGTex && bgTex != null) {
			GUI.color = new Color(bgColor.r, bgColor.g, bgColor.b, bgColor.a * alpha);
			GUI.DrawTexture(alignedPos, bgTex, bgScaleMode, false);
			GUI.color = Color.white;
		}
		var mousePos = Event.current.mousePosition;
		var expanded = alignedPos;
		containsMouse = false;
		// The result of this full-area invisible button is unused; percent follows the mouse only
		// while IsHot reports true.
		GoodButton(alignedPos, emptyString, empty);
		if(vertical) {
			expanded.yMin -= buffer;
			expanded.yMax += buffer;
			if(ContainsMouse(expanded)) containsMouse = true;
			// Vertical percent grows upward from the bottom edge, matching the fill below, which
			// grows from the bottom.
			if(IsHot()) percent = Mathf.InverseLerp(alignedPos.yMax, alignedPos.yMin, mousePos.y);
		}
		else{
			expanded.xMin -= buffer;
			expanded.xMax += buffer;
			if(ContainsMouse(expanded)) containsMouse = true;
			// InverseLerp clamps: with xMin 100, xMax 300 and the mouse at 150, percent is 0.25.
			if(IsHot()) percent = Mathf.InverseLerp(alignedPos.xMin, alignedPos.xMax, mousePos.x);
		}
		
		snapBy = Mathf.Clamp01(snapBy);
		percent = Mathf.Clamp01(percent);
		if(snapBy > 0) {
			// Rounds to the nearest step: 0.37 with a step of 0.1 gives RoundToInt(3.7) = 4, so
			// 0.4.
			var i = Mathf.RoundToInt(percent / snapBy);
			percent = snapBy * i;
		}
		var tmp = alignedPos;
		var fillRectStored = alignedPos;
		if(vertical) {
			// The bar is centered across the control; thickness / 2 is integer division, so 11
			// gives 5.
			tmp.xMin = tmp.center.x - thickness / 2;
			tmp.xMax = tmp.xMin + thickness;
			
			fillRectStored.x =  tmp.x;
			fillRectStored.width =  tmp.width;
			// The fill grows up from the bottom: a percent of 0.25 on a 200 px slider moves yMin
			// down 150, leaving 50 px filled.
			fillRectStored.yMin += fillRectStored.height * (1- percent);
			
		}
		else{
			tmp.yMin = tmp.center.y - thickness / 2;
			tmp.yMax = tmp.yMin + thickness;
			
			fillRectStored.y =  tmp.y;
			fillRectStored.height =  tmp.height;
			fillRectStored.width *= percent;
		}
		
		
		GUI.color = new Color(baseColor.r, baseColor.g, baseColor.b, baseColor.a * alpha);
		
		GUI.Box(tmp, emptyString, TheSkin.box);
		
		GUI.color = new Color(fillColor.r, fillColor.g, fillColor.b, fillColor.a * alpha);
		// Nothing is drawn for an empty fill, as when percent is 0.
		if(fillRectStored.width > 0 && fillRectStored.height > 0) GUI.Box(fillRectStored, emptyString, TheSkin.box);

		GUI.color = Color.white;
		
		// The comparison happens after snapping, so mouse moves within one step do not call
		// action.
		if(percent != lastPercent && action != null) {
			action.Call(new object[] { this });
		}
		lastPercent = percent;
		
		DrawChildren();
	}
	
	public virtual void SetPercent(float p) {
		percent = p;
		// No clamping is done here, so SetPercent(1.5) is clamped to 1 on the next Draw, which
		// then differs from lastPercent and calls action.
		if(snapBy > 0) {
			var i = Mathf.RoundToInt(percent / snapBy);
			percent = snapBy * i;
		}
		lastPercent = percent;
	}
}
