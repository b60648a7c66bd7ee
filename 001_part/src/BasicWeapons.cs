/*
 * A Unity component holding an array of ItemScript references; Main is empty.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class BasicWeapons : MonoBehaviour
{
	public ItemScript[] items;

	public virtual void Main()
	{
	}
}
