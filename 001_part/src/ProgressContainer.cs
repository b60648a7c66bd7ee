using UnityEngine.UI;

/// <summary>
/// A progress bar as laid out in the inspector: the tinted fill, the bar whose fillAmount shows the
/// ratio, and its caption.
/// </summary>
[System.Serializable]
public class ProgressContainer
{
	public Image fillImage;
	public Image bar;
	public Text text;
}
