using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Identifies this device in every log-in: the engine's unique device id, and a signature over it
/// that lets the master server tell a sent id from an edited one. The signature is the
/// HMAC-SHA256 of the id's UTF-8 bytes, keyed with the UTF-8 bytes of the setting "deviceKey"
/// (GAME_DEVICE_KEY; see FeatureManager for how a setting is read), as lower-case hex.
/// </summary>
[Serializable]
public class DeviceIdentifier
{
	public static string GetIdentifier()
	{
		return SystemInfo.deviceUniqueIdentifier ?? string.Empty;
	}

	public static string GetSig()
	{
		return Sign(GetIdentifier(), FeatureManager.GetSetting("deviceKey", string.Empty));
	}

	public static string Sign(string identifier, string key)
	{
		using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key ?? string.Empty)))
		{
			byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(identifier ?? string.Empty));
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
				sb.Append(b.ToString("x2"));
			return sb.ToString();
		}
	}
}
