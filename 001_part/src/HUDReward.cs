using System;
using UnityEngine;

/// <summary>
/// One reward notice: its lines of text and their colours (white unless set).
/// </summary>
[Serializable]
public class HUDReward
{
	public string[] text;
	public Color[] textColors;

	public HUDReward(int lines)
	{
		text = new string[lines];
		textColors = new Color[lines];
		for (int i = 0; i < lines; i++)
		{
			text[i] = string.Empty;
			textColors[i] = Color.white;
		}
	}
}
