/// <summary>
/// A post on the clan board, with its comments (of <code>Comment</code>) in board order.
/// </summary>
[System.Serializable]
public class Posting : System.Object
{
	public System.Int32 creator;
	
	public System.String subject;
	
	public System.String body;
	
	public System.DateTime time;
	
	public System.Int32 likes;
	
	public UnityScript.Lang.Array comments;
	
	public Posting()
	{
		this.comments = new UnityScript.Lang.Array();
	}
}
