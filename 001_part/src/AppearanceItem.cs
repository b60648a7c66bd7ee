using System;
using UnityEngine;

/// <summary>
/// A part of a character's look. As a category (skin, headgear, vest, a team character...) it
/// holds the interchangeable items, of which one is worn; as an item it holds the renderer of one
/// piece, its material and the optional extras (options) that can go with it. setActive, setDefault
/// and disableItems record what is worn; updateAppearance of the appearance controller puts it on
/// the renderers.
/// </summary>
[Serializable]
public class AppearanceItem : MonoBehaviour
{
	public AppearanceItem[] items = new AppearanceItem[0];
	public AppearanceItem[] options = new AppearanceItem[0];
	public Material material;

	[NonSerialized]
	public bool isActive;

	private Renderer itemRenderer;
	private Material defaultMaterial;

	public virtual void Awake()
	{
		itemRenderer = GetComponent<Renderer>();
		if (!material && itemRenderer)
		{
			material = itemRenderer.sharedMaterial;
		}
		defaultMaterial = material;
	}

	public virtual void setActive(bool active)
	{
		isActive = active;
		if (!active)
		{
			for (int i = 0; i < items.Length; i++)
			{
				if (items[i])
				{
					items[i].setActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Wears (or takes off) one item of the category; wearing one takes off the others.
	/// </summary>
	public virtual void setActive(int index, bool active)
	{
		if (index < 0 || index >= items.Length || !items[index])
		{
			return;
		}
		if (active)
		{
			for (int i = 0; i < items.Length; i++)
			{
				if (i != index && items[i])
				{
					items[i].setActive(false);
				}
			}
		}
		items[index].setActive(active);
		isActive = active;
	}

	/// <summary>
	/// Back to the look without gear: the first item worn with its own material, no options.
	/// </summary>
	public virtual void setDefault()
	{
		isActive = true;
		if (defaultMaterial && material != defaultMaterial)
		{
			setMaterial(defaultMaterial);
		}
		for (int i = 0; i < options.Length; i++)
		{
			if (options[i])
			{
				options[i].setActive(false);
			}
		}
		if (items.Length > 0)
		{
			setActive(0, true);
			if (items[0])
			{
				items[0].setDefault();
			}
		}
	}

	public virtual void setGameObjectActive(int index, bool active)
	{
		if (index >= 0 && index < items.Length && items[index])
		{
			items[index].gameObject.SetActive(active);
		}
	}

	public virtual void setMaterial(Material newMaterial)
	{
		material = newMaterial;
		if (!itemRenderer)
		{
			itemRenderer = GetComponent<Renderer>();
		}
		if (itemRenderer)
		{
			itemRenderer.sharedMaterial = newMaterial;
		}
	}

	/// <summary>
	/// Takes off and hides every item of the category.
	/// </summary>
	public virtual void disableItems()
	{
		isActive = false;
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i])
			{
				items[i].setActive(false);
				items[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Shows the renderer of what is worn and hides the rest.
	/// </summary>
	public virtual void apply(bool visible)
	{
		bool shown = visible && isActive;
		if (!itemRenderer)
		{
			itemRenderer = GetComponent<Renderer>();
		}
		if (itemRenderer)
		{
			itemRenderer.enabled = shown;
		}
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i])
			{
				items[i].apply(shown);
			}
		}
		for (int i = 0; i < options.Length; i++)
		{
			if (options[i])
			{
				options[i].apply(shown);
			}
		}
	}
}
