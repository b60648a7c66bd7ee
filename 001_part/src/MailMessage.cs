/*
 * Serializable mail record whose type field takes one of the static codes, alongside sender, text,
 * attachment and read/responded flags.
 */
using System;

[Serializable]
public class MailMessage
{
	public static int NORMAL_MSG = 0;
	public static int FRIEND_REQUEST = 1;
	public static int COIN_GIFT = 2;
	public static int THANKSGIVING_ITEM_GIFT = 3;
	public static int THANKSGIVING_COIN_GIFT = 4;
	public static int CLAN_INVITATION = 5;
	public static int FRIEND_MSG = 6;

	public int id;
	public int type;
	public int senderUserID;
	public string senderName;
	public string message;
	public int attachment;
	public bool isRead;
	public bool isResponded;

	/// <summary>
	/// Starts both strings empty rather than null.
	/// </summary>
	public MailMessage()
	{
		senderName = string.Empty;
		message = string.Empty;
	}
}
