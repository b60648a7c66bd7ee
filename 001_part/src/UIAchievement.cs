using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One achievement or mission box of the achievements screen. A click selects it by listIndex:
/// 0 and up for list boxes, negative for the expanded detail (-2) and the active mission slots
/// (-4, -3, -2).
/// </summary>
[System.Serializable]
public class UIAchievement : MonoBehaviour, IPointerClickHandler {
	/// <summary>
	/// One objective line of the expanded detail box.
	/// </summary>
	[System.Serializable]
	public class ObjectiveRow {
		public GameObject parent;
		public Text text;
		public GameObject checkmark;
		public GameObject dash;
	}

	[System.NonSerialized]
	public int listIndex = -1;
	[System.NonSerialized]
	public Achievement achievement;
	/// <summary>
	/// Rank the box shows; points and "Part n/m" follow it.
	/// </summary>
	[System.NonSerialized]
	public int itemRank;
	/// <summary>
	/// An extra box for an earlier, completed rank of a multi-rank achievement.
	/// </summary>
	[System.NonSerialized]
	public bool fake;

	public Text title;
	public Text desc;
	public Text points;
	public Text extraText;
	public Text extraText2;
	public Text reward;
	public Image innerThumb;
	public Image background;
	public Sprite bgSprite;
	public Color textColor = Color.white;
	public GameObject completedBG;
	public GameObject completedTitle;
	public ObjectiveRow[] objectives;

	public virtual void OnPointerClick(PointerEventData eventData) {
		AchievementViewController.OnSelectItem(listIndex);
	}

	/// <summary>
	/// Shows the rank the player works on, or the last one once completed, or the first without a
	/// record.
	/// </summary>
	public virtual void FromAchievement(Achievement a, PlayerAchievement pa) {
		int rank = 0;
		if (pa != null) {
			rank = pa.IsCompleted ? a.ranks.Length - 1 : pa.Rank;
		}
		Fill(a, rank, false);
	}

	/// <summary>
	/// The box of an earlier rank the player has completed.
	/// </summary>
	public virtual void FromAchievement(Achievement a, PlayerAchievement pa, int rank) {
		Fill(a, rank, true);
	}

	public virtual void FromMission(Achievement a) {
		Fill(a, 0, false);
	}

	/// <summary>
	/// A mission box's thumb, background and extra texts mark its state and are set by the view.
	/// </summary>
	private void Fill(Achievement a, int rank, bool isFake) {
		achievement = a;
		itemRank = rank;
		fake = isFake;

		if (title) {
			title.text = a.achievementName;
		}
		if (desc) {
			desc.text = a.GetDescription().Replace("&t", a.ranks[rank].objectiveValues[0].ToString());
		}
		if (points) {
			points.text = a.GetPoints(rank).ToString();
		}
		if (innerThumb && a.type != AchievementType.Mission) {
			innerThumb.sprite = AchievementViewController.GetIcon(a.thumbnailID);
		}
		if (reward) {
			// "^0" stands for the reward item's name until its info has loaded.
			reward.text = a.FormatReward();
			if (a.rewardItemID > -1 && InventoryViewController.instance) {
				InventoryViewController.instance.LoadItemInfo(a.rewardItemID, OnItemInfoLoaded);
			}
		}
	}

	private void OnItemInfoLoaded(ItemReference item) {
		if (achievement != null && achievement.rewardItemID == item.itemID) {
			reward.text = reward.text.Replace("^0", item.itemName);
		}
	}
}
