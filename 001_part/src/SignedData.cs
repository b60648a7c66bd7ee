using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// What the master server signs about a player (master command 65): the client hands it to the game
/// server, which checks it with the secret the master gave it (master command 21). key is the
/// lowercase hex SHA-256 of "secret|userID|role|version|displayName|xp|clan".
/// </summary>
public class SignedData
{
	public int version;
	public string displayName = string.Empty;
	public string clan = string.Empty;
	public int xp;
	public string key = string.Empty;

	/// <summary>
	/// True when key is the master's signature of these values for userID and role.
	/// </summary>
	public virtual bool verify(int userID, int role, string secretKey)
	{
		if (string.IsNullOrEmpty(secretKey) || string.IsNullOrEmpty(key))
			return false;
		string signed = secretKey + "|" + userID + "|" + role + "|" + version + "|" + displayName + "|" + xp + "|" + clan;
		byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(signed));
		return string.Equals(Convert.ToHexString(hash), key, StringComparison.OrdinalIgnoreCase);
	}
}
