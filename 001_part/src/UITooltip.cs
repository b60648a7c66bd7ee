/*
 * Holds one tooltip string as a field on its GameObject.
 */
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class UITooltip : MonoBehaviour
{
    public string tooltip;
}
