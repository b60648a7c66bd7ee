using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The game's input by action name. Each action is a KeyBinding of the loaded config (Keyboard or
/// Controller); "Move" and "Strafe" are also made of the Run Forward/Run Backward and Strafe
/// Right/Strafe Left keys. Bindings are read through the engine's Input.
///
/// Binding 0 is an unused placeholder: the settings screen lists bindings 1 to KeyCount-1.
/// SaveBindings stores the bindings of the current config as JSON (SaveBindingsToJSON) in the
/// preference named after the config (currentConfigName). Loading a config gives its defaults,
/// and LoadBindingsFromJSON then lays the stored bindings over them.
/// </summary>
[Serializable]
public class InputMapper
{
	// The config names are also the preference keys their bindings are stored under.
	[NonSerialized]
	private static readonly string[] configNames = new string[] { "KeyboardBindings", "ControllerBindings" };

	// The axes an axis binding can use, as listed on the settings screen. 0 is none.
	[NonSerialized]
	private static readonly string[] axisNames = new string[] { string.Empty, "Mouse X", "Mouse Y", "Mouse ScrollWheel" };
	[NonSerialized]
	private static readonly string[] axisNiceNames = new string[] { "None", "Mouse Horizontal", "Mouse Vertical", "Mouse Wheel" };

	// Axes made of two key actions: name, positive action, negative action.
	[NonSerialized]
	private static readonly string[][] compositeAxes = new string[][]
	{
		new string[] { "Move", "Run Forward", "Run Backward" },
		new string[] { "Strafe", "Strafe Right", "Strafe Left" }
	};

	[NonSerialized]
	public static int currentConfig;
	[NonSerialized]
	public static string currentConfigName;

	[NonSerialized]
	private static KeyBinding[] bindings = new KeyBinding[0];
	[NonSerialized]
	private static Dictionary<string, KeyBinding> bindingsByName = new Dictionary<string, KeyBinding>();
	[NonSerialized]
	private static HashSet<string> unknownNames = new HashSet<string>();

	static InputMapper()
	{
		LoadConfig(0);
	}

	/// <summary>
	/// The number of bindings, counting the placeholder at 0.
	/// </summary>
	public static int KeyCount
	{
		get { return bindings.Length; }
	}

	/// <summary>
	/// The number of bindings the settings screen lists.
	/// </summary>
	public static int VisibleKeyCount
	{
		get
		{
			int count = 0;
			for (int i = 1; i < bindings.Length; i++)
			{
				if (!bindings[i].hidden && bindings[i].MatchesAppID())
					count++;
			}
			return count;
		}
	}

	public static int AxisCount
	{
		get { return axisNames.Length; }
	}

	public static string[] GetConfigNames()
	{
		return (string[])configNames.Clone();
	}

	/// <summary>
	/// Makes config <paramref name="index"/> (0 Keyboard, 1 Controller) current with its default
	/// bindings. Bindings already handed out keep their identity and take the new values.
	/// </summary>
	public static void LoadConfig(int index)
	{
		if (index < 0 || index >= configNames.Length)
		{
			LogMgr.LogWarning(LogCategory.InputMapping, "No key config " + index + ", loading " + configNames[0]);
			index = 0;
		}
		currentConfig = index;
		currentConfigName = configNames[index];

		KeyBinding[] defaults = GetDefaultBindings(index);
		Dictionary<string, KeyBinding> byName = new Dictionary<string, KeyBinding>();
		for (int i = 0; i < defaults.Length; i++)
		{
			KeyBinding existing;
			if (defaults[i].name != null && bindingsByName.TryGetValue(defaults[i].name, out existing) && existing != defaults[i])
			{
				CopyBinding(defaults[i], existing);
				defaults[i] = existing;
			}
			defaults[i].changed = false;
			if (defaults[i].name != null)
				byName[defaults[i].name] = defaults[i];
		}
		bindings = defaults;
		bindingsByName = byName;
	}

	public static KeyBinding GetKeyBinding(int index)
	{
		if (index < 0 || index >= bindings.Length)
			return null;
		return bindings[index];
	}

	public static KeyBinding GetKeyBinding(string name)
	{
		KeyBinding binding;
		if (name != null && bindingsByName.TryGetValue(name, out binding))
			return binding;
		return null;
	}

	public static string GetAxisName(int index)
	{
		if (index < 0 || index >= axisNames.Length)
			return string.Empty;
		return axisNames[index];
	}

	public static string GetAxisNiceName(int index)
	{
		if (index < 0 || index >= axisNiceNames.Length)
			return string.Empty;
		return axisNiceNames[index];
	}

	public static float GetAxis(string name)
	{
		return ReadAxis(name, false);
	}

	public static float GetAxisRaw(string name)
	{
		return ReadAxis(name, true);
	}

	/// <summary>
	/// Whether the action is held: its keys, or its axis away from rest.
	/// </summary>
	public static bool GetButton(string name)
	{
		KeyBinding binding = GetKeyBinding(name);
		if (binding != null && !binding.IsAxis())
			return binding.GetKey();
		return ReadAxis(name, true) != 0f;
	}

	public static bool GetKey(string name)
	{
		KeyBinding binding = GetKeyBinding(name);
		string[] composite = FindComposite(name);
		if (binding == null && composite == null)
		{
			WarnUnknown(name);
			return false;
		}
		if (binding != null && binding.GetKey())
			return true;
		return composite != null && (GetKey(GetKeyBinding(composite[1])) || GetKey(GetKeyBinding(composite[2])));
	}

	public static bool GetKeyDown(string name)
	{
		KeyBinding binding = GetKeyBinding(name);
		string[] composite = FindComposite(name);
		if (binding == null && composite == null)
		{
			WarnUnknown(name);
			return false;
		}
		if (binding != null && binding.GetKeyDown())
			return true;
		return composite != null && (GetKeyDown(GetKeyBinding(composite[1])) || GetKeyDown(GetKeyBinding(composite[2])));
	}

	public static bool GetKeyUp(string name)
	{
		KeyBinding binding = GetKeyBinding(name);
		string[] composite = FindComposite(name);
		if (binding == null && composite == null)
		{
			WarnUnknown(name);
			return false;
		}
		if (binding != null && binding.GetKeyUp())
			return true;
		return composite != null && (GetKeyUp(GetKeyBinding(composite[1])) || GetKeyUp(GetKeyBinding(composite[2])));
	}

	public static bool GetKey(KeyBinding binding)
	{
		return binding != null && binding.GetKey();
	}

	public static bool GetKeyDown(KeyBinding binding)
	{
		return binding != null && binding.GetKeyDown();
	}

	public static bool GetKeyUp(KeyBinding binding)
	{
		return binding != null && binding.GetKeyUp();
	}

	/// <summary>
	/// Whether a binding was changed on the settings screen since it was loaded or saved.
	/// </summary>
	public static bool HasChanges()
	{
		foreach (KeyBinding binding in bindings)
		{
			if (binding.changed)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Stores the bindings of the current config under its name and writes the preferences.
	/// </summary>
	public static void SaveBindings()
	{
		PlayerPrefs2.SetString(currentConfigName, SaveBindingsToJSON());
		PlayerPrefs2.Save();
		foreach (KeyBinding binding in bindings)
			binding.changed = false;
		LogMgr.Log(LogCategory.InputMapping, "Saved key bindings of " + currentConfigName);
	}

	/// <summary>
	/// The bindings of the current config as JSON:
	/// {"config":name,"bindings":[{"name","type","primaryKey","secondaryKey","axisID","axisName","niceName"}]}
	/// with the type and keys by name.
	/// </summary>
	public static string SaveBindingsToJSON()
	{
		using (MemoryStream stream = new MemoryStream())
		{
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
			{
				writer.WriteStartObject();
				writer.WriteString("config", currentConfigName);
				writer.WriteStartArray("bindings");
				for (int i = 1; i < bindings.Length; i++)
				{
					KeyBinding binding = bindings[i];
					writer.WriteStartObject();
					writer.WriteString("name", binding.name);
					writer.WriteString("type", binding.primaryBindingType.ToString());
					writer.WriteString("primaryKey", binding.primaryKey.ToString());
					writer.WriteString("secondaryKey", binding.secondaryKey.ToString());
					writer.WriteNumber("axisID", binding.primaryAxisID);
					writer.WriteString("axisName", binding.priAxisName ?? string.Empty);
					writer.WriteString("niceName", binding.primaryNiceName ?? string.Empty);
					writer.WriteEndObject();
				}
				writer.WriteEndArray();
				writer.WriteEndObject();
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	/// <summary>
	/// Lays stored bindings over the current ones, by name. Empty text leaves the bindings as
	/// they are; locked bindings and unknown names are skipped, and so is a value that cannot be
	/// read. Afterwards no binding counts as changed.
	/// </summary>
	public static void LoadBindingsFromJSON(string json)
	{
		if (string.IsNullOrEmpty(json))
			return;
		try
		{
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				JsonElement list;
				if (document.RootElement.ValueKind == JsonValueKind.Object && document.RootElement.TryGetProperty("bindings", out list))
				{
				}
				else if (document.RootElement.ValueKind == JsonValueKind.Array)
				{
					list = document.RootElement;
				}
				else
				{
					LogMgr.LogWarning(LogCategory.InputMapping, "Stored key bindings hold no list");
					return;
				}
				if (list.ValueKind != JsonValueKind.Array)
				{
					LogMgr.LogWarning(LogCategory.InputMapping, "Stored key bindings hold no list");
					return;
				}
				foreach (JsonElement entry in list.EnumerateArray())
					ApplyStoredBinding(entry);
			}
		}
		catch (JsonException e)
		{
			LogMgr.LogWarning(LogCategory.InputMapping, "Stored key bindings could not be read: " + e.Message);
			return;
		}
		foreach (KeyBinding binding in bindings)
			binding.changed = false;
	}

	private static void ApplyStoredBinding(JsonElement entry)
	{
		if (entry.ValueKind != JsonValueKind.Object)
			return;
		string name = ReadString(entry, "name");
		KeyBinding binding = GetKeyBinding(name);
		if (binding == null || binding.locked)
			return;

		KeyBindingType type;
		string typeText = ReadString(entry, "type");
		if (typeText != null && Enum.TryParse(typeText, true, out type) && Enum.IsDefined(typeof(KeyBindingType), type))
			binding.primaryBindingType = type;

		KeyCode key;
		if (TryReadKey(entry, "primaryKey", out key))
			binding.primaryKey = key;
		if (TryReadKey(entry, "secondaryKey", out key))
			binding.secondaryKey = key;

		JsonElement value;
		int axisID;
		if (entry.TryGetProperty("axisID", out value) && value.ValueKind == JsonValueKind.Number && value.TryGetInt32(out axisID))
			binding.primaryAxisID = axisID;
		string axisName = ReadString(entry, "axisName");
		if (axisName != null)
			binding.priAxisName = axisName;
		string niceName = ReadString(entry, "niceName");
		if (niceName != null)
			binding.primaryNiceName = niceName;
	}

	private static string ReadString(JsonElement entry, string property)
	{
		JsonElement value;
		if (entry.TryGetProperty(property, out value) && value.ValueKind == JsonValueKind.String)
			return value.GetString();
		return null;
	}

	private static bool TryReadKey(JsonElement entry, string property, out KeyCode key)
	{
		key = KeyCode.None;
		JsonElement value;
		if (!entry.TryGetProperty(property, out value))
			return false;
		if (value.ValueKind == JsonValueKind.String)
			return Enum.TryParse(value.GetString(), true, out key) && Enum.IsDefined(typeof(KeyCode), key);
		int number;
		if (value.ValueKind == JsonValueKind.Number && value.TryGetInt32(out number) && Enum.IsDefined(typeof(KeyCode), number))
		{
			key = (KeyCode)number;
			return true;
		}
		return false;
	}

	private static float ReadAxis(string name, bool raw)
	{
		KeyBinding binding = GetKeyBinding(name);
		string[] composite = FindComposite(name);
		if (binding == null && composite == null)
		{
			WarnUnknown(name);
			return 0f;
		}
		float value = binding != null ? binding.GetAxis(raw) : 0f;
		if (composite != null)
		{
			KeyBinding positive = GetKeyBinding(composite[1]);
			KeyBinding negative = GetKeyBinding(composite[2]);
			if (positive != null)
				value += positive.GetAxis(raw);
			if (negative != null)
				value -= negative.GetAxis(raw);
			value = Mathf.Clamp(value, -1f, 1f);
		}
		return value;
	}

	private static string[] FindComposite(string name)
	{
		foreach (string[] composite in compositeAxes)
		{
			if (composite[0] == name)
				return composite;
		}
		return null;
	}

	private static void WarnUnknown(string name)
	{
		if (unknownNames.Add(name ?? string.Empty))
			LogMgr.LogWarning(LogCategory.InputMapping, "No input action named " + name);
	}

	private static void CopyBinding(KeyBinding from, KeyBinding to)
	{
		to.name = from.name;
		to.hidden = from.hidden;
		to.locked = from.locked;
		to.appID = from.appID;
		to.primaryBindingType = from.primaryBindingType;
		to.primaryKey = from.primaryKey;
		to.secondaryKey = from.secondaryKey;
		to.primaryAxisID = from.primaryAxisID;
		to.priAxisName = from.priAxisName;
		to.primaryNiceName = from.primaryNiceName;
	}

	private static KeyBinding Axis(string name, int axisID, bool locked)
	{
		KeyBinding binding = new KeyBinding(name, axisID, GetAxisName(axisID), GetAxisNiceName(axisID));
		binding.locked = locked;
		return binding;
	}

	private static KeyBinding Keys(string name, KeyCode primaryKey, KeyCode secondaryKey)
	{
		return new KeyBinding(name, primaryKey, secondaryKey);
	}

	/// <summary>
	/// The default bindings of a config. The Controller config adds the pad's buttons as the
	/// second keys and moves with the engine's Horizontal and Vertical axes (the left stick).
	/// </summary>
	public static KeyBinding[] GetDefaultBindings(int config)
	{
		bool pad = config == 1;
		List<KeyBinding> list = new List<KeyBinding>();

		KeyBinding placeholder = Keys(string.Empty, KeyCode.None, KeyCode.None);
		placeholder.hidden = true;
		placeholder.locked = true;
		list.Add(placeholder);

		list.Add(Keys("Run Forward", KeyCode.W, KeyCode.UpArrow));
		list.Add(Keys("Run Backward", KeyCode.S, KeyCode.DownArrow));
		list.Add(Keys("Strafe Left", KeyCode.A, KeyCode.LeftArrow));
		list.Add(Keys("Strafe Right", KeyCode.D, KeyCode.RightArrow));
		list.Add(Keys("Jump", KeyCode.Space, pad ? KeyCode.JoystickButton0 : KeyCode.None));
		list.Add(Keys("Crouch", KeyCode.C, pad ? KeyCode.JoystickButton1 : KeyCode.LeftControl));
		list.Add(Keys("Sprint", KeyCode.LeftShift, pad ? KeyCode.JoystickButton8 : KeyCode.None));
		list.Add(Keys("Primary Fire", KeyCode.Mouse0, pad ? KeyCode.JoystickButton5 : KeyCode.None));
		list.Add(Keys("Reload", KeyCode.R, pad ? KeyCode.JoystickButton2 : KeyCode.None));
		list.Add(Keys("Perform Action", KeyCode.E, pad ? KeyCode.JoystickButton3 : KeyCode.None));
		list.Add(Keys("Aim", KeyCode.Mouse1, pad ? KeyCode.JoystickButton9 : KeyCode.None));
		list.Add(Keys("Secondary Fire", KeyCode.Mouse2, KeyCode.None));
		list.Add(Keys("Weapon 1", KeyCode.Alpha1, KeyCode.None));
		list.Add(Keys("Weapon 2", KeyCode.Alpha2, KeyCode.None));
		list.Add(Keys("Weapon 3", KeyCode.Alpha3, KeyCode.None));
		list.Add(Keys("Item 1", KeyCode.G, KeyCode.None));
		list.Add(Keys("Item 2", KeyCode.Alpha4, KeyCode.None));
		list.Add(Keys("Item 3", KeyCode.Alpha5, KeyCode.None));
		list.Add(Keys("Item 4", KeyCode.Alpha6, KeyCode.None));
		list.Add(Axis("AimH", 1, true));
		list.Add(Axis("AimV", 2, true));
		list.Add(Axis("Change Camera", 3, false));
		list.Add(Keys("Chat", KeyCode.Return, KeyCode.T));
		list.Add(Keys("Match Info", KeyCode.Tab, pad ? KeyCode.JoystickButton6 : KeyCode.None));
		list.Add(Keys("Spectate Next Player", KeyCode.Space, pad ? KeyCode.JoystickButton4 : KeyCode.None));
		list.Add(Keys("Votekick Kick", KeyCode.F1, KeyCode.None));
		list.Add(Keys("Votekick No-Kick", KeyCode.F2, KeyCode.None));
		list.Add(Keys("Toggle Fullscreen", KeyCode.F11, KeyCode.None));
		KeyBinding menu = Keys("Menu", KeyCode.Escape, pad ? KeyCode.JoystickButton7 : KeyCode.None);
		menu.locked = true;
		list.Add(menu);

		if (pad)
		{
			KeyBinding move = new KeyBinding("Move", 0, "Vertical", "Left Stick Vertical");
			move.hidden = true;
			move.locked = true;
			list.Add(move);
			KeyBinding strafe = new KeyBinding("Strafe", 0, "Horizontal", "Left Stick Horizontal");
			strafe.hidden = true;
			strafe.locked = true;
			list.Add(strafe);
		}
		return list.ToArray();
	}
}
