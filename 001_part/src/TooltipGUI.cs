using UnityEngine;

/// <summary>
/// Inspector slot of NavMenuViewController.tooltipGUI. Nothing reads it: the menu's tooltips are
/// drawn by NewNavMenu.DrawCurrentTooltip from GUIControl.activeTooltip.
/// </summary>
public class TooltipGUI : MonoBehaviour
{
}
