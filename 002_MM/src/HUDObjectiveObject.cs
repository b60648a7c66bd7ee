using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The marker of an objective (a BaseHUDObject) on the screen or the minimap: the icon in two
/// layers (coloredIcon filled to the capture progress over the plain icon), its letter, the
/// distance label, and far and near views.
/// </summary>
public class HUDObjectiveObject : MonoBehaviour
{
	public int id = -1;

	[System.NonSerialized]
	public BaseHUDObject hudObject;

	public Image icon;

	public Image coloredIcon;

	public Image nearIcon;

	public Text letter;

	public Text distanceText;

	public GameObject farGO;

	public GameObject nearGO;

	public CanvasGroup groupAlpha;

	[System.NonSerialized]
	public RectTransform theTransform;

	[System.NonSerialized]
	public float progress = -1f;

	[System.NonSerialized]
	public string distance;

	public void SetAlpha(float alpha)
	{
		if (groupAlpha != null)
		{
			groupAlpha.alpha = alpha;
		}
	}

	/// <summary>
	/// Far away the marker shows the distance view.
	/// </summary>
	public void SetFar()
	{
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		farGO.SetActive(true);
		nearGO.SetActive(false);
	}

	public void SetNear()
	{
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		farGO.SetActive(false);
		nearGO.SetActive(true);
	}
}
