/// <summary>
/// Who destroyed an object on the server and how, handed to OperableController.OnDeath_Server.
/// </summary>
[System.Serializable]
public class AttackerInfo
{
	public int attackerID;
	public int method;
	public int sessionID;

	public AttackerInfo(int attackerID, int method, int sessionID)
	{
		this.attackerID = attackerID;
		this.method = method;
		this.sessionID = sessionID;
	}
}
