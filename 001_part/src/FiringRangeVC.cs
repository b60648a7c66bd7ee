/*
 * Builds a list of twenty placeholder weapon entries and tracks which one is selected. Static
 * members give the list items the single instance and the two colour blocks. Update pushes the
 * frame step into FRListItem and ticks every item, and clicks come back through OnItemClicked to
 * OnClicked.
 */
using UnityEngine.UI;
using UnityEngine;

[System.Serializable]
public class FiringRangeVC : MonoBehaviour {
	public GameObject theCanvas;
	public Transform weaponSpawnPoint;
	public Image thumbnailBG;
	public RawImage thumbnail;
	public UnityEngine.UI.Button inventoryButton;
	public UnityEngine.UI.Button storeButton;
	public UnityEngine.UI.Button resetButton;
	public UnityEngine.UI.Button equipButton;

	public RectTransform contentParent;
	public FRListItem listItemPrefab;
	public FRListItem[] listItems;

	public ColorBlock unselColors;
	public ColorBlock selColors;

	//State
	[System.NonSerialized]
	public static ColorBlock unselectedColors;
	[System.NonSerialized]
	public static ColorBlock selectedColors;
	[System.NonSerialized]
	public FRListItem selectedItem;
	[System.NonSerialized]
	public FRListItem lastItem;
	[System.NonSerialized]
	private static FiringRangeVC instance;
	public bool isOpen = false;

	public virtual void Start () {
		// Only the first instance becomes the static target; the static helpers need some Start to
		// have run.
		if (!instance)
			instance = this;

		unselectedColors = unselColors;
		selectedColors = selColors;

		listItems = new FRListItem[20];
		FRListItem itemBuffer = null;

		// Creates entries labelled Weapon 0 to Weapon 19. SetParent with false keeps the prefab's
		// local layout inside the content rect.
		for (int i = 0; i < listItems.Length; i++) {
			itemBuffer = Instantiate(listItemPrefab);
			itemBuffer.text.text = "Weapon " + i;
			itemBuffer.transform.SetParent(contentParent, false);
			listItems[i] = itemBuffer;
		}

		isOpen = true;
	}

	public virtual void Update () {
		FRListItem.delta = Time.deltaTime * 10;

		for (int i = 0; i < listItems.Length; i++)
			listItems[i].OnUpdate();
	}
	public static bool IsOpen() {
		return instance.isOpen;
	}
	public static void SetOpen(bool b) {
		instance.theCanvas.SetActive(b);
		instance.isOpen = b;
	}

	public static void OnItemClicked(FRListItem item) {
		instance.OnClicked(item);
	}



	public virtual void OnClicked(FRListItem item) {
		// Clicking the selected item again does nothing; otherwise the old one is unselected and
		// kept in lastItem.
		if (selectedItem) {
			if (selectedItem == item) return;
			selectedItem.OnBecameUnselected();
			lastItem = selectedItem;
		}
		selectedItem = item;
		selectedItem.OnBecameSelected();
	}
}
