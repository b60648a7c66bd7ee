using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Checks that the game's code is the code that was released. The check is active on the platform
/// whose builds are signed (the Windows player), or anywhere when the setting "codeSigning"
/// (GAME_CODE_SIGNING; see FeatureManager for how a setting is read) is on. It hashes the file of
/// the game's code with SHA-256 and passes only when that hash is one of the released hashes in the
/// setting "codeHashes" (GAME_CODE_HASHES, comma-separated hex). Code that cannot be read, or no
/// released hash at all, fails.
/// </summary>
[Serializable]
public class CodeSigner
{
	[NonSerialized]
	public static bool active;
	// The hash found by the latest check, as lower-case hex ("" when the code could not be read).
	[NonSerialized]
	public static string lastHash = string.Empty;

	static CodeSigner()
	{
		active = Application.platform == RuntimePlatform.WindowsPlayer || FeatureManager.GetSetting("codeSigning", false);
	}

	public static bool ValidateCodeSigning()
	{
		lastHash = HashCode(typeof(CodeSigner).Assembly);
		if (lastHash == string.Empty)
		{
			LogMgr.LogError(LogCategory.Important, "Code signing: the game's code could not be read");
			return false;
		}

		string released = FeatureManager.GetSetting("codeHashes", string.Empty);
		foreach (string hash in released.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
		{
			if (string.Equals(hash.Trim(), lastHash, StringComparison.OrdinalIgnoreCase))
				return true;
		}
		LogMgr.LogError(LogCategory.Important, "Code signing: " + lastHash + " is not a released build");
		return false;
	}

	/// <summary>
	/// The SHA-256 of the assembly's file as lower-case hex, or "" when it has no readable file.
	/// </summary>
	public static string HashCode(Assembly assembly)
	{
		string path = assembly.Location;
		if (string.IsNullOrEmpty(path) || !File.Exists(path))
			return string.Empty;
		try
		{
			using (FileStream stream = File.OpenRead(path))
				return Convert.ToHexString(SHA256.HashData(stream)).ToLowerInvariant();
		}
		catch (IOException)
		{
			return string.Empty;
		}
		catch (UnauthorizedAccessException)
		{
			return string.Empty;
		}
	}
}
