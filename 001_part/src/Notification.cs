/// <summary>
/// A clan event from the clan server. For a "Donation" the message holds the coin amount as text.
/// </summary>
[System.Serializable]
public class Notification : System.Object
{
	public System.DateTime time;
	
	public System.String fromClan;
	
	public System.Int32 fromMember;
	
	public System.String subject;
	
	public System.String message;
}
