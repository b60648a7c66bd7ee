using UnityEngine;

/// <summary>
/// A row of quick-use slots, one texture each. Clicking a slot selects it (clicking it again
/// clears the selection, -1) and calls the action with this control.
/// </summary>
[System.Serializable]
public class Quickbar : GUIControl {
	
	public Texture2D[] textures;
	
	public int spacing;
	
	[System.NonSerialized]
	public int selected = -1;
	
	/// <summary>
	/// Ids are reserved for this many slots, one each.
	/// </summary>
	public int maxSlots = 10;
	
	private GUIStyle style;
	
	public override void Init(){
		base.Init();
		
		globalControlList.Add(this);
		
		NextID += maxSlots - 1;
		
		style = new GUIStyle(defEmptyStyle);
		selected = -1;
	}
	
	public override void Draw(){
		if(TheSkin == null) return;
		if(!activeSelf) return;
		
		UpdateAlignedPos();
		
		if(alignedPos.width == 0 || alignedPos.height == 0) return;
		
		drawnLastFrame = true;
		
		containsMouse = ContainsMouse();
		
		int count = textures == null ? 0 : Mathf.Min(textures.Length, maxSlots);
		if(count > 0) {
			// Square slots, as large as the height allows and the width leaves room for.
			float size = Mathf.Min(alignedPos.height, (alignedPos.width - spacing * (count - 1)) / count);
			Rect slot = new Rect(alignedPos.x, alignedPos.y, size, size);
			
			myID = id;
			for(int i = 0; i < count; i++) {
				id = myID + i;
				
				if(Event.current.type == EventType.Repaint) {
					if(selected == i) {
						GUI.color = new Color(globalHighlightColor.r, globalHighlightColor.g, globalHighlightColor.b, alpha);
						GUI.DrawTexture(slot, TheSkin.box.normal.background);
					}
					GUI.color = new Color(1, 1, 1, alpha);
					if(textures[i] != null) GUI.DrawTexture(slot, textures[i], ScaleMode.ScaleToFit, true);
				}
				
				if(GoodButton(slot, " ", style)) {
					selected = (selected == i) ? -1 : i;
					if(action != null) action.Call(new object[] { this });
				}
				
				slot.x += size + spacing;
			}
			id = myID;
			GUI.color = Color.white;
		}
		
		DrawChildren();
	}
}
