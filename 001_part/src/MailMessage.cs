using System;

/// <summary>
/// Plain mail record; text fields start empty, not null.
/// </summary>
[Serializable]
public class MailMessage
{
	public int id;
	public int type;
	public int senderUserID;
	public string senderName;
	public string message;
	public int attachment;
	public bool isRead;

	public MailMessage()
	{
		senderName = string.Empty;
		message = string.Empty;
	}
}
