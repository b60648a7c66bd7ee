/*
 * Holds message text, its color, and a timer starting at -10000.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerMessage
{
	public string message;
	public float timer = -10000;
	public Color color;
}
