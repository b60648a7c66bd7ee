using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tracked mission (achievement) on the HUD: its name and the progress of its first objective.
/// </summary>
public class HUDMissionObject : MonoBehaviour
{
	public Text missionName;

	public Text progressText;

	public Image progressFill;

	public void Set(string name, int progress, int target)
	{
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		missionName.text = name;
		progressText.text = progress + "/" + target;
		progressFill.fillAmount = target > 0 ? Mathf.Clamp01((float)progress / target) : 0f;
	}

	public void Clear()
	{
		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
	}
}
