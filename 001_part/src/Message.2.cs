/*
 * Holds chat lines and mail headers for the social screens. A Message stores sender id, name,
 * text, color and the time it was made, and a MailMessage's type takes one of the numbered kind
 * constants.
 */
using UnityEngine;

public class Message
{
    public string name;
    public string date;
    public int sendID;
    public string text;
	public Color color;
    
	/// <summary>
	/// The sender id defaults to 0 here; the social code treats -1 as a system message.
	/// </summary>
	public Message(string name, string text) : this(0, name, text)
	{
	}
    
	public Message(int sendID, string name, string text)
	{
	    
	        this.sendID = sendID;
	        this.name = name;
	        this.text = text;
			color = Color.white;
	        date = GameControllerScript.getDateTime();
	    
	}
}

public class MailMessage
{
    public static int NORMAL_MSG = 0;
    public static int FRIEND_REQUEST = 1;
    public static int COIN_GIFT = 2;
	public static int THANKSGIVING_ITEM_GIFT = 3;
	public static int THANKSGIVING_COIN_GIFT = 4;
	public static int CLAN_INVITATION = 5;
    public static int FRIEND_MSG = 6;
    
    public string message = string.Empty;
    public int id;
    public int type;
	public int attachment;
    public int senderUserID;
    public string senderName;
    public bool isRead;
	public bool isResponded;
    
}
