/// <summary>
/// How GUIControl.UpdateAlignedPos turns screenAnchor and position into a rectangle. Anchors (the
/// default) treats the anchor as edges; Size as origin and size; ShapeByWidth and ShapeByHeight
/// keep the anchor's aspect ratio from one measured side.
/// </summary>
public enum ControlSizing
{
	Anchors,
	Size,
	ShapeByWidth,
	ShapeByHeight
}
