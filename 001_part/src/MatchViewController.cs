/*
 * Controls the in-match deploy and stats screens shown through MatchGUI: it decides whether team
 * choice is shown, allowed or required, sends the player into the game on deploy, and builds the
 * end-of-match score table. Team rules read ClientScript state, where a set opponent other than
 * "_P" marks a clan game and a "_P" opponent zeroes rewards. GetFinalMatchStats both reads and
 * writes ClientScript.matchStats, scaling stored honors and xp in place, then resets the stats, so
 * it gives real figures only once per match. Static helpers reach the single instance kept by
 * Awake.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class MatchViewController : MonoBehaviour
{
	[NonSerialized]
	public static MatchViewController instance;

	public MatchGUI view;

	public virtual void Awake()
	{
		if (instance)
		{
			UnityEngine.Object.Destroy(gameObject);
		}
		else
		{
			instance = this;
		}
	}

	public static void forceDeploy()
	{
		// With no teams the player deploys with team -1; otherwise team 0 is forced.
		if (ClientScript.teamCount == 0)
		{
			ClientScript.teamSelection = -1;
			ClientScript.teamID = -1;
			instance.OnDeploy(-1);
		}
		else
		{
			ClientScript.teamSelection = 0;
			ClientScript.teamID = 0;
			instance.OnDeploy(0);
		}
	}

	public static void closeDeploy()
	{
		NavMenuViewController.OnDeploy();
		instance.view.Hide();
	}

	/// <summary>
	/// Unless the team was set automatically, a clan game takes the clan's team, and a team of -1
	/// keeps the current selection. The autoSetTeam flag is cleared before joining.
	/// </summary>
	public virtual void OnDeploy(int team)
	{
		LogMgr.Log(LogCategory.UI, "OnDeploy: " + team);
		if (!ClientScript.autoSetTeam)
		{
			if (instance.isClanGame())
			{
				ClientScript.theInstance.setClanGameTeam();
			}
			else if (team != -1)
			{
				ClientScript.teamSelection = team;
			}
		}
		CameraControllerScript.setEnabled(true);
		ClientScript.autoSetTeam = false;
		ClientScript.theInstance.joinGame();
		GameControllerScript.LockCursor();
	}

	public static void ShowStats()
	{
		// The UnityEngine.Object bool check skips the call when no controller exists or it was
		// destroyed.
		if ((bool)instance)
		{
			instance.view.Show("stats");
		}
	}

	public static void HideStats()
	{
		if ((bool)instance)
		{
			instance.view.Hide();
		}
	}

	public virtual int getTeamCount()
	{
		return ClientScript.teamCount;
	}

	public virtual string getTeamName(int team)
	{
		return HUDController.instance.getTeamName(team);
	}

	public virtual bool isClanGame()
	{
		// A clan game has at least one opponent set and opponent1 not equal to "_P"; for example,
		// opponent1 empty and opponent2 "X" is a clan game.
		bool result = ClientScript.opponent1 != string.Empty;
		if (!result)
		{
			result = (ClientScript.opponent2 != string.Empty);
		}
		if (result)
		{
			result = (ClientScript.opponent1 != "_P");
		}
		return result;
	}

	public virtual bool ShowTeamSelection()
	{
		// Teams are shown only when there are two or more, and never to late joiners.
		return getTeamCount() > 1 && !ClientScript.getLateJoiner();
	}

	public virtual bool CanChangeTeams()
	{
		// Changing teams is allowed only before any team is assigned (teamID -1), in a non-clan
		// game that was not auto-teamed.
		return getTeamCount() > 1 && !isClanGame() && !ClientScript.autoSetTeam && ClientScript.teamID == -1 && !ClientScript.getLateJoiner();
	}

	public virtual bool RequireTeamSelection()
	{
		return !isClanGame() && !ClientScript.autoSetTeam && ClientScript.teamID == -1 && getTeamCount() > 1;
	}

	public virtual bool CanJoinTeam(int team)
	{
		return ClientScript.theInstance.checkAllowJoinTeam(team);
	}

	/// <summary>
	/// Returns rows keyed 0, 1, 2 and so on in display order, each holding label, count, honors and
	/// xp, with "-" or empty strings as placeholders.
	/// </summary>
	public virtual Hashtable GetFinalMatchStats()
	{
		Hashtable rows = new Hashtable();
		// A rewardFactor of 0 in "_P" matches zeroes every reward below.
		int rewardFactor = 1;
		if (ClientScript.opponent1 == "_P" || ClientScript.opponent2 == "_P")
		{
			rewardFactor = 0;
		}
		int totalHonors = 0;
		int totalXp = 0;
		StatItem statItem = null;
		float numerator = ClientScript.matchStats.kills.count;
		float denominator = ClientScript.matchStats.deaths.count;
		// Zero deaths divide by one, so 5 kills and 0 deaths show 5.00.
		if (denominator == 0f)
		{
			denominator = 1f;
		}
		float killDeathRatio = numerator / denominator;
		numerator = ClientScript.matchStats.shotsHit;
		denominator = ClientScript.matchStats.shotsFired;
		if (denominator == 0f)
		{
			denominator = 1f;
		}
		// Accuracy is floored: 7 hits from 9 shots gives 77%.
		int accuracy = Mathf.FloorToInt(numerator / denominator * 100f);
		// Counts kills that are not headshot, melee or explosive kills; for example, 10 kills with
		// 2, 1 and 3 of those gives 4.
		int regularKills = ClientScript.matchStats.kills.count - ClientScript.matchStats.headshots.count - ClientScript.matchStats.meleeKills.count - ClientScript.matchStats.explosiveKills.count;
		int rowIndex = 0;

		string[] row = new string[4];
		row[0] = Language.getText("HUD", "Kills").ToUpper();
		row[1] = ClientScript.matchStats.kills.count.ToString();
		row[2] = row[3] = "-";
		rows.Add(rowIndex, row);
		rowIndex++;

		row = new string[4];
		row[0] = Language.getText("HUD", "Deaths").ToUpper();
		row[1] = ClientScript.matchStats.deaths.count.ToString();
		row[2] = row[3] = "-";
		rows.Add(rowIndex, row);
		rowIndex++;

		row = new string[4];
		row[0] = Language.getText("HUD", "K/D Ratio").ToUpper();
		row[1] = killDeathRatio.ToString("f2");
		row[2] = row[3] = "-";
		rows.Add(rowIndex, row);
		rowIndex++;

		row = new string[4];
		row[0] = Language.getText("HUD", "Accuracy").ToUpper();
		row[1] = accuracy.ToString() + "%";
		row[2] = row[3] = "-";
		rows.Add(rowIndex, row);
		rowIndex++;

		row = new string[4];
		row[0] = Language.getText("HUD", "Regular Kills").ToUpper();
		row[1] = regularKills.ToString();
		statItem = ClientScript.matchStats.kills;
		// Honors and xp for regular kills are computed here and stored on the kills stat item
		// itself.
		statItem.honors = (int)(regularKills * RewardController.honorsPerKill * RewardController.honorsMultiplier * rewardFactor);
		statItem.xp = (int)(regularKills * RewardController.xpPerKill * RewardController.xpMultiplier * rewardFactor);
		row[2] = statItem.honors.ToString();
		row[3] = statItem.xp.ToString();
		rows.Add(rowIndex, row);
		rowIndex++;
		totalHonors += statItem.honors;
		totalXp += statItem.xp;

		row = new string[4];
		row[0] = Language.getText("HUD", "Headshots").ToUpper();
		statItem = ClientScript.matchStats.headshots;
		// Headshot, melee and explosive rewards are already on their items; they are scaled in
		// place, so they become zero in a "_P" match.
		statItem.honors = statItem.honors * rewardFactor;
		statItem.xp = statItem.xp * rewardFactor;
		row[1] = statItem.count.ToString();
		row[2] = statItem.honors.ToString();
		row[3] = statItem.xp.ToString();
		rows.Add(rowIndex, row);
		rowIndex++;
		totalHonors += statItem.honors;
		totalXp += statItem.xp;

		row = new string[4];
		row[0] = Language.getText("HUD", "Melee Kills").ToUpper();
		statItem = ClientScript.matchStats.meleeKills;
		statItem.honors = statItem.honors * rewardFactor;
		statItem.xp = statItem.xp * rewardFactor;
		row[1] = statItem.count.ToString();
		row[2] = statItem.honors.ToString();
		row[3] = statItem.xp.ToString();
		rows.Add(rowIndex, row);
		rowIndex++;
		totalHonors += statItem.honors;
		totalXp += statItem.xp;

		row = new string[4];
		row[0] = Language.getText("HUD", "Explosive Kills").ToUpper();
		statItem = ClientScript.matchStats.explosiveKills;
		statItem.honors = statItem.honors * rewardFactor;
		statItem.xp = statItem.xp * rewardFactor;
		row[1] = statItem.count.ToString();
		row[2] = statItem.honors.ToString();
		row[3] = statItem.xp.ToString();
		rows.Add(rowIndex, row);
		rowIndex++;
		totalHonors += statItem.honors;
		totalXp += statItem.xp;

		if (ClientScript.player != null && ClientScript.player.getOperableDamage() > 0)
		{
			row = new string[4];
			row[0] = Language.getText("HUD", "Vehicle Damage").ToUpper();
			row[1] = ClientScript.player.getOperableDamage().ToString();
			// Vehicle damage rewards round up, so a product of 12.2 yields 13.
			statItem.honors = Mathf.CeilToInt(ClientScript.player.getOperableDamage() * RewardController.operableDamageHonors * RewardController.honorsMultiplier * rewardFactor);
			statItem.xp = Mathf.CeilToInt(ClientScript.player.getOperableDamage() * RewardController.operableDamageHonors * RewardController.xpMultiplier * rewardFactor);
			row[2] = statItem.honors.ToString();
			row[3] = statItem.xp.ToString();
			totalHonors += statItem.honors;
			totalXp += statItem.xp;
			rows.Add(rowIndex, row);
			rowIndex++;
		}

		StatItem resultItem = null;
		if (ClientScript.matchStats.specialStats != null && ClientScript.matchStats.specialStats.Count > 0)
		{
			int honors = 0;
			int xp = 0;
			foreach (DictionaryEntry entry in ClientScript.matchStats.specialStats)
			{
				// The first special stat whose name contains an underscore becomes the match
				// result. It is removed from the table by its name and shown later with the
				// underscores stripped; Hashtable order decides which one is taken if there are
				// several.
				if ((entry.Value as StatItem).name.Contains("_"))
				{
					resultItem = (entry.Value as StatItem);
					break;
				}
			}
			if (resultItem != null)
			{
				ClientScript.matchStats.specialStats.Remove(resultItem.name);
				resultItem.name = resultItem.name.Replace("_", string.Empty);
			}
			foreach (DictionaryEntry entry in ClientScript.matchStats.specialStats)
			{
				statItem = (entry.Value as StatItem);
				row = new string[4];
				row[0] = Language.getText("HUD", entry.Key.ToString()).ToUpper();
				row[1] = statItem.count.ToString();
				// Zero rewards show "-" instead of 0.
				honors = statItem.honors * rewardFactor;
				if (honors == 0)
				{
					row[2] = "-";
				}
				else
				{
					row[2] = honors.ToString();
				}
				xp = statItem.xp * rewardFactor;
				totalHonors += honors;
				totalXp += xp;
				if (xp == 0)
				{
					row[3] = "-";
				}
				else
				{
					row[3] = xp.ToString();
				}
				rows.Add(rowIndex, row);
				rowIndex++;
			}
		}

		row = new string[4];
		row[0] = row[1] = row[2] = row[3] = string.Empty;
		rows.Add(rowIndex, row);
		rowIndex++;

		row = new string[4];
		row[0] = Language.getText("HUD", "Subtotal").ToUpper();
		row[1] = string.Empty;
		row[2] = totalHonors.ToString();
		row[3] = totalXp.ToString();
		rows.Add(rowIndex, row);
		rowIndex++;

		// With no result stat and a lost game, a "Match Lost" row is built from the mode's losing
		// ratio, so a ratio of 0.75 gives -25 percent.
		if (resultItem == null && view.lastGameWin < 0)
		{
			resultItem = new StatItem("Match Lost");
			resultItem.count = 0;
			resultItem.honors = Mathf.RoundToInt(GameControllerScript.gameModeController.gameMode.losingPenaltyRatio * 100f - 100f);
			resultItem.xp = Mathf.RoundToInt(GameControllerScript.gameModeController.gameMode.losingPenaltyRatio * 100f - 100f);
			LogMgr.LogWarning(LogCategory.UI, "creating lost");
		}
		if (resultItem != null)
		{
			row = new string[4];
			// A negative result shows as a red percentage and scales the totals by the losing
			// ratio, so 200 honors at 0.75 become 150. A positive result is added as a flat bonus.
			if (resultItem.honors < 0)
			{
				row[0] = "<color=red>" + Language.getText(resultItem.name).ToUpper() + "</color>";
				row[1] = string.Empty;
				row[2] = "<color=red>" + resultItem.honors.ToString() + "%</color>";
				row[3] = "<color=red>" + resultItem.xp.ToString() + "%</color>";
				totalHonors = Mathf.CeilToInt(GameControllerScript.gameModeController.gameMode.losingPenaltyRatio * totalHonors * rewardFactor);
				totalXp = Mathf.CeilToInt(GameControllerScript.gameModeController.gameMode.losingPenaltyRatio * totalXp * rewardFactor);
			}
			else
			{
				totalHonors += resultItem.honors * rewardFactor;
				totalXp += resultItem.xp * rewardFactor;
				row[0] = Language.getText(resultItem.name).ToUpper();
				row[1] = string.Empty;
				row[2] = (resultItem.honors * rewardFactor).ToString();
				row[3] = (resultItem.xp * rewardFactor).ToString();
			}
			rows.Add(rowIndex, row);
			rowIndex++;
		}

		row = new string[4];
		row[0] = row[1] = row[2] = row[3] = string.Empty;
		rows.Add(rowIndex, row);
		rowIndex++;

		row = new string[4];
		row[0] = Language.getText("HUD", "Total").ToUpper();
		row[1] = string.Empty;
		row[2] = totalHonors.ToString();
		row[3] = totalXp.ToString();
		rows.Add(rowIndex, row);
		rowIndex++;

		LogMgr.LogWarning(LogCategory.UI, "stat count " + rows.Count);
		// Stats are reset after the table is built, so a second call sees the reset state.
		ClientScript.theInstance.resetMatchStats();
		return rows;
	}

	public virtual void OnEquippedItemsLoaded()
	{
		view.OnEquippedItemsLoaded();
	}

	public virtual void SetTeamNames()
	{
		view.SetTeamNames();
	}
}
