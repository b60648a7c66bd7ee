using System;
using UnityEngine;

/// <summary>
/// One coin pack of a price list: its label, its price in money and the coins it gives.
/// </summary>
[Serializable]
public class PriceItem
{
	public string name;
	public float value;
	public int coins;
	public Texture2D itemTexture;
}
