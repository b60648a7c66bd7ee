using System;
using UnityEngine;

/// <summary>
/// The full character look: one category per kind of gear, with the head model and facial hair.
/// </summary>
[Serializable]
public class AppearanceController : SimpleAppearanceController
{
	public AppearanceItem skin;
	public AppearanceItem headGears;
	public AppearanceItem eyeWear;
	public AppearanceItem masks;
	public AppearanceItem shirts;
	public AppearanceItem vests;
	public AppearanceItem hands;
	public AppearanceItem belts;
	public AppearanceItem legs;
	public AppearanceItem boots;
	public AppearanceItem webGears;
	public AppearanceItem backPacks;
	public HeadType headType;
	public FacialHair facialHair;
}
