using System;
using UnityEngine;

/// <summary>
/// One input action of InputMapper ("Jump", "Primary Fire", "AimH", ...), bound either to keys
/// (a primary and a secondary key, either of which works; mouse and joystick buttons are keys too)
/// or to one of the engine's input axes.
/// </summary>
[Serializable]
public class KeyBinding
{
	public string name;
	// Not listed on the settings screen.
	public bool hidden;
	// Listed, but its keys or axis cannot be changed.
	public bool locked;
	// Changed on the settings screen since it was last loaded or saved.
	public bool changed;
	// -1 for every edition of the game, else the FeatureManager.appID it belongs to.
	public int appID = -1;

	public KeyBindingType primaryBindingType;
	public KeyCode primaryKey;
	public KeyCode secondaryKey;
	// For an axis binding: its index in InputMapper's axis list, the engine axis name ("" for
	// none) and the name shown for it.
	public int primaryAxisID;
	public string priAxisName = string.Empty;
	public string primaryNiceName = string.Empty;

	// Edge detection for axis bindings used as buttons: the pressed state in the latest frame
	// that asked and in the one before it.
	[NonSerialized]
	private int stateFrame = -1;
	[NonSerialized]
	private bool isDown;
	[NonSerialized]
	private bool wasDown;

	// An axis counts as a pressed button beyond this value.
	public const float AxisPressThreshold = 0.5f;

	public KeyBinding()
	{
	}

	public KeyBinding(string name, KeyCode primaryKey, KeyCode secondaryKey)
	{
		this.name = name;
		primaryBindingType = KeyBindingType.Key;
		this.primaryKey = primaryKey;
		this.secondaryKey = secondaryKey;
	}

	public KeyBinding(string name, int axisID, string axisName, string niceName)
	{
		this.name = name;
		primaryBindingType = KeyBindingType.Axis;
		primaryKey = KeyCode.None;
		secondaryKey = KeyCode.None;
		primaryAxisID = axisID;
		priAxisName = axisName ?? string.Empty;
		primaryNiceName = niceName ?? string.Empty;
	}

	public virtual KeyBinding Copy()
	{
		return (KeyBinding)MemberwiseClone();
	}

	/// <summary>
	/// Whether the binding belongs to the running edition of the game.
	/// </summary>
	public virtual bool MatchesAppID()
	{
		return appID < 0 || appID == FeatureManager.appID;
	}

	public virtual bool IsAxis()
	{
		return primaryBindingType == KeyBindingType.Axis;
	}

	/// <summary>
	/// The binding's value: the axis for an axis binding, 1 or 0 for keys.
	/// </summary>
	public virtual float GetAxis(bool raw)
	{
		if (IsAxis())
		{
			if (string.IsNullOrEmpty(priAxisName))
				return 0f;
			return raw ? Input.GetAxisRaw(priAxisName) : Input.GetAxis(priAxisName);
		}
		return GetKey() ? 1f : 0f;
	}

	public virtual bool GetKey()
	{
		if (IsAxis())
		{
			UpdateAxisState();
			return isDown;
		}
		return IsHeld(primaryKey) || IsHeld(secondaryKey);
	}

	public virtual bool GetKeyDown()
	{
		if (IsAxis())
		{
			UpdateAxisState();
			return isDown && !wasDown;
		}
		return (primaryKey != KeyCode.None && Input.GetKeyDown(primaryKey)) || (secondaryKey != KeyCode.None && Input.GetKeyDown(secondaryKey));
	}

	public virtual bool GetKeyUp()
	{
		if (IsAxis())
		{
			UpdateAxisState();
			return !isDown && wasDown;
		}
		return (primaryKey != KeyCode.None && Input.GetKeyUp(primaryKey)) || (secondaryKey != KeyCode.None && Input.GetKeyUp(secondaryKey));
	}

	private static bool IsHeld(KeyCode key)
	{
		return key != KeyCode.None && Input.GetKey(key);
	}

	private void UpdateAxisState()
	{
		int frame = Time.frameCount;
		if (frame == stateFrame)
			return;
		// A frame in which nobody asked keeps the state from before it.
		wasDown = isDown;
		isDown = Mathf.Abs(GetAxis(true)) > AxisPressThreshold;
		stateFrame = frame;
	}
}
