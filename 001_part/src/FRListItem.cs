/*
 * Fades a list entry's text from white to black while the pointer hovers and back when it leaves.
 * It forwards clicks to FiringRangeVC, which swaps the button colours on selection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class FRListItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {
	public UnityEngine.UI.Button button;
	public Image bg;
	public Text text;

	[System.NonSerialized]
	public static float delta = 0;
	private float transition = 0;
	private bool transitionUp;

    public virtual void Start() { }

	/// <summary>
	/// transition is clamped to 0..1, and the colour is only rewritten while it is still moving.
	/// </summary>
	public virtual void OnUpdate() {
		if (transitionUp) {
			if (transition < 1) {
				transition += delta;
				if (transition > 1) transition = 1;
				text.color = Color.Lerp(Color.white, Color.black, transition);
			}
		} else {
			if (transition > 0) {
				transition -= delta;
				if (transition < 0) transition = 0;
				text.color = Color.Lerp(Color.white, Color.black, transition);
			}
		}
	}

	public virtual void OnPointerClick(PointerEventData eventData) {
 		FiringRangeVC.OnItemClicked(this);
	}

	public virtual void OnPointerEnter(PointerEventData eventData) {
		transitionUp = true;
	}
	public virtual void OnPointerExit(PointerEventData eventData) {
		transitionUp = false;
	}

	public virtual void OnBecameSelected() {
		button.colors = FiringRangeVC.selectedColors;
	}
	public virtual void OnBecameUnselected() {
		button.colors = FiringRangeVC.unselectedColors;
	}
}
