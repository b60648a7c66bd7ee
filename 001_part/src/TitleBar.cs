using UnityEngine;

/// <summary>
/// Heading of a window or panel: a Label drawn with the skin's "TitleBar" style unless another
/// styleName is set. Children (such as an info icon) are laid out relative to it.
/// </summary>
[System.Serializable]
public class TitleBar : Label
{
	public override void Init()
	{
		if(styleName == null || styleName == emptyString)
			styleName = "TitleBar";

		base.Init();
	}
}
