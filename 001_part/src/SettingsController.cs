using System;
using System.Collections.Generic;

/// <summary>
/// Game settings that the master server sends by name (command 53 to a client, 17 to a game server).
/// </summary>
public class SettingsController
{
	[NonSerialized]
	public static Dictionary<string, string> settings = new Dictionary<string, string>();

	/// <summary>
	/// Int16 count, then that many name and value strings; a later message replaces a name's value.
	/// </summary>
	public static void receivedSettingsData(BinaryStream b)
	{
		int count = b.ReadInt16();
		for (int i = 0; i < count; i++)
		{
			string name = b.ReadString();
			settings[name] = b.ReadString();
		}
		LogMgr.Log("Received " + count + " settings");
	}
}
