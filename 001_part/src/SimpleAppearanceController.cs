using System;
using UnityEngine;

/// <summary>
/// The parts of a character's look, by gear category index, and the two team characters.
/// </summary>
[Serializable]
public class SimpleAppearanceController : MonoBehaviour
{
	public AppearanceItem[] categories = new AppearanceItem[0];
	public AppearanceItem redCharacter;
	public AppearanceItem blueCharacter;

	public virtual void setDefault()
	{
		for (int i = 0; i < categories.Length; i++)
		{
			if (categories[i])
			{
				categories[i].setDefault();
			}
		}
	}

	/// <summary>
	/// Puts what each part wears on its renderers.
	/// </summary>
	public virtual void updateAppearance()
	{
		for (int i = 0; i < categories.Length; i++)
		{
			if (categories[i])
			{
				categories[i].apply(true);
			}
		}
		if (redCharacter)
		{
			redCharacter.apply(true);
		}
		if (blueCharacter)
		{
			blueCharacter.apply(true);
		}
	}
}
