/// <summary>
/// A member's comment on a clan board post.
/// </summary>
[System.Serializable]
public class Comment : System.Object
{
	public System.Int32 userID;
	
	public System.String text;
}
