/*
 * Links an entry's label text to the button a dropdown wires.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[Serializable]
public class UIDropdownItem : MonoBehaviour
{
    public Text text;
    public UIButtonEvent buttonHandler;
}
