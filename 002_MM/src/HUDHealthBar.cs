using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A health bar over an object on the screen. The fill follows the health; the colour shows
/// whether the object is manned.
/// </summary>
public class HUDHealthBar : MonoBehaviour
{
	public RectTransform rectTransform;

	public Image fill;

	public Image background;

	public CanvasGroup group;

	public Color occupiedColor = new Color(0.9f, 0.3f, 0.2f, 1f);

	public Color emptyColor = new Color(0.8f, 0.8f, 0.8f, 1f);

	[System.NonSerialized]
	public int spawnableID = -1;

	public void SetAlpha(float alpha)
	{
		if (group != null)
		{
			group.alpha = alpha;
		}
	}

	public void SetColor(bool occupied, float healthPercent)
	{
		fill.fillAmount = Mathf.Clamp01(healthPercent);
		fill.color = occupied ? occupiedColor : emptyColor;
	}
}
