/*
 * A dropdown panel that opens downward by animating the bottom offset of its RectTransform, fills
 * a list of item buttons, and passes each selection to static listeners shared by every dropdown.
 * Awake collapses the panel, wires the child items and insets the content by the padding. Populate
 * reuses, creates or hides items to match a list of names. Open and Close each restart one
 * coroutine that moves openPercent toward 1 or 0. Picking an item snaps the panel shut and calls
 * each registered listener with this dropdown and the chosen item.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class UIDropdown : MonoBehaviour
{
    /// <summary>
    /// Static, so a listener added once hears selections from all dropdown instances.
    /// </summary>
    [System.NonSerialized] static List<System.Action<UIDropdown, UIDropdownItem>> onSelectHandlers = new List<System.Action<UIDropdown, UIDropdownItem>>();
    
    public UIDropdownItem itemPrefab;

    public int dropdownID;
	public float openTime = 0.2f;
    public int horizontalPadding = 1, verticalPadding = 1;

    public Image image;
    public RectTransform content;
	
	UIDropdownItem[] items;
    RectTransform theTransform;
    bool open;
    float openPercent;
    
    public virtual void Awake()
    {
        // Starts collapsed: a bottom offset of 0 gives the panel no downward extent.
        theTransform = transform as RectTransform;
        Vector2 min = theTransform.offsetMin;
        min.y = 0;
        theTransform.offsetMin = min;
        items = GetComponentsInChildren<UIDropdownItem>();
        if (items != null)
        {
            for (int i = 0; i < items.Length; ++i)
            {
                items[i].buttonHandler.paramType = ButtonParamType.GameObject;
                items[i].buttonHandler.gameObjectListener = OnSelectItem;
            }
            
        }
        else LogMgr.LogWarning(LogCategory.UI, "no items?");

        // Insets the content by the padding on its left, top and right edges.
        Vector2 offset = content.anchoredPosition;
        offset.x = horizontalPadding;
        content.anchoredPosition = offset;

        offset = content.anchoredPosition;
        offset.y = -verticalPadding;
        content.anchoredPosition = offset;

        offset = content.offsetMax;
        offset.x = -horizontalPadding;
        content.offsetMax = offset;
    }

    public static void AddOnSelectListener(System.Action<UIDropdown, UIDropdownItem> func)
    {
        onSelectHandlers.Add(func);
    }
    public virtual void OnSelectItem(GameObject item)
    {
        // Stops any running Pop so the animation cannot resize the panel after this snap-close.
        StopAllCoroutines();
        openPercent = 0;
        open = false;
		Vector2 min = theTransform.offsetMin;
		min.y = 0;
		theTransform.offsetMin = min;

        UIDropdownItem theItem = item.GetComponent<UIDropdownItem>();
        if (onSelectHandlers.Count > 0)
            for(int i = 0; i < onSelectHandlers.Count; ++i)
                onSelectHandlers[i](this, theItem);
    }
    
    public virtual bool IsOpen()
    {
        return open;
    }
    
	public virtual void Open()
	{
        StopAllCoroutines();
		StartCoroutine(Pop(true));
	}

	public virtual void Close()
	{
        StopAllCoroutines();
		StartCoroutine(Pop(false));
	}

	IEnumerator Pop(bool popOut)
	{
		float targetPercent;
		// Speed is in fractions of full travel per second, so openTime 0.2 gives 5 per second.
		float speed = 1 / openTime;
		
		if (popOut)
		{
			// open turns true when opening starts but false only after closing ends, so IsOpen
			// stays true during the close animation.
			open = true;
			targetPercent = 1;
		}
		else targetPercent = 0;
		
		// MoveTowards lands exactly on the target, so this exact comparison ends the loop.
		while (openPercent != targetPercent)
		{
			openPercent = Mathf.MoveTowards(openPercent, targetPercent, Time.deltaTime * speed);
			
			// For example, content height 100, padding 1 and half open give (-100 - 2) * 0.5 =
			// -51.
			float percent = (-content.rect.height - (verticalPadding * 2)) * openPercent;
			
			Vector2 min = theTransform.offsetMin;
			min.y = percent;
			theTransform.offsetMin = min;
			
			yield return null;
		}
		
		if (!popOut) open = false;
	}
	
	public virtual void Populate(string[] names, int startingValue)
	{
        // The array only ever grows; the old entries are kept, and the new slots stay null until
        // the loop below fills them.
        if (items != null)
		{
			if (names.Length > items.Length)
			{
				UIDropdownItem[] newitems = new UIDropdownItem[names.Length];
				for(int i = 0; i < items.Length; ++i)
					newitems[i] = items[i];

				items = newitems;
			}
		}
		else
		{
            items = new UIDropdownItem[names.Length];
		}
		
		for(int i = 0; i < names.Length; ++i)
		{
			// An empty slot gets a new item made from the prefab and placed under content.
			if (!items[i]) items[i] = Instantiate(itemPrefab, content, false);
			items[i].text.text = names[i];
			// Item values run on from startingValue, so 10 gives 10, 11, 12.
			items[i].buttonHandler.intValue = startingValue + i;
            items[i].buttonHandler.paramType = ButtonParamType.GameObject;
            items[i].buttonHandler.gameObjectListener = OnSelectItem;
			items[i].gameObject.SetActive(true);
		}
		
		// Items beyond the names are hidden, not destroyed, so a later Populate can reuse them.
		for(int i = names.Length;i < items.Length;++i)
			items[i].gameObject.SetActive(false);
		
    }
}
