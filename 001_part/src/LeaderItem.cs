/*
 * Stores one name, user ID and score, serializable through Unity's field serialization.
 */
using UnityEngine;
[System.Serializable]
public class LeaderItem
{
	public string name;
	public int userID;
	public int score;
	
	/// <summary>
	/// Copies each argument unchanged; no validation.
	/// </summary>
	public LeaderItem(int theUserID, string theName, int theScore)
	{
		userID = theUserID;
		name = theName;
		score = theScore;
	}
}
