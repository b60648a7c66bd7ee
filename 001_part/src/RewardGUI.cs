using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reward notices (new rewards, level ups), shown one after another at the top of the screen while
/// showRewards is set; notices wait in the queue while it is not.
/// </summary>
[Serializable]
public class RewardGUI : MonoBehaviour
{
	[NonSerialized]
	public static bool showRewards = true;
	/// <summary>
	/// Screen height over the menus' reference height; scales the text.
	/// </summary>
	[NonSerialized]
	public static float screenRatioY = 1;

	/// <summary>
	/// Seconds each notice stays on screen.
	/// </summary>
	public float showTime = 4;
	public int baseFontSize = 16;

	private static Queue<HUDReward> rewards = new Queue<HUDReward>();
	private HUDReward current;
	private float shownAt;
	private GUIStyle style;

	public static void AddReward(HUDReward reward)
	{
		if (reward != null)
		{
			rewards.Enqueue(reward);
		}
	}

	public virtual void OnGUI()
	{
		if (!showRewards)
		{
			return;
		}
		if (current != null && Time.time - shownAt > showTime)
		{
			current = null;
		}
		if (current == null)
		{
			if (rewards.Count == 0)
			{
				return;
			}
			current = rewards.Dequeue();
			shownAt = Time.time;
		}
		if (style == null)
		{
			style = new GUIStyle(GUI.skin.label);
			style.alignment = TextAnchor.MiddleCenter;
		}
		style.fontSize = Mathf.RoundToInt(baseFontSize * screenRatioY);
		float lineHeight = style.fontSize * 1.5f;
		Rect line = new Rect(0, lineHeight, Screen.width, lineHeight);
		for (int i = 0; i < current.text.Length; i++)
		{
			if (string.IsNullOrEmpty(current.text[i]))
			{
				continue;
			}
			style.normal.textColor = current.textColors[i];
			GUI.Label(line, current.text[i], style);
			line.y += lineHeight;
		}
	}
}
