using System.Collections.Generic;

/// <summary>
/// One goal inside an achievement: an event type to observe, conditions that must all pass, and a
/// comparison rule against a per-rank target.
/// </summary>
public class AchievementObjective
{
	protected string objectiveName;
	
	public AchievementObjectiveType objectiveType;

	public ComparisonType activationRule;

	/// <summary>
	/// Subcategorization by stat type
	/// Not to be confused with the <code>StatTypes</code> static class
	/// </summary>
	public int statType;

	/// <summary>
	/// Subcategorization of stat class
	/// Not to be confused with the <code>StatClasses</code> static class
	/// </summary>
	public int statClass;

	public ObjectiveControl owner;

	public ObjectiveSubmissionRule submissionRule;

	public System.Action<AchievementObjective, PlayerEventInfo> updateEvent;
	public System.Action<AchievementObjective> completedEvent;
	
	/// <summary>
	/// Set by the owning Achievement from its current rank's objectiveValues; this class never
	/// derives it.
	/// </summary>
	protected int activationValue; // The target value

	protected List<AchievementCondition> conditions;
	
	// Constructor
	public AchievementObjective()
	{
		conditions = new List<AchievementCondition>();
	}

	private PlayerEventType playerEventType;

	private PlayerEventType regularEventType = PlayerEventType.None;
		
	/// <summary>
	/// Populate class with data from Dictionary. See <code>AchievementController</code> for reference
	/// </summary>
	public void FromDictionary(Dictionary<string, object> d, int achievementID, int objectiveID)
	{
		objectiveName = (string)d["name"];
		int val = (int)((long)d["type"]);
		objectiveType = (AchievementObjectiveType)val;

		val = (int)((long)d["rule"]);
		activationRule = (ComparisonType)val;

		// If SType key value does not exist then default to undefined status
		if (d.ContainsKey("stype")) {
			statType = (int)((long)d["stype"]); 
		} else {
			// 255 marks "no stat type"; RegisterObjective only falls back to StatUpdate
			// observation when statType differs from 255.
			statType = 255;
		}

		if (d.ContainsKey("sclass")) {
			statClass = (int)((long)d["sclass"]); 
		} else {
			// 255 here is only a default; OnPlayerEvent treats 0, not 255, as "any class", so a
			// missing key still requires an exact class match.
			statClass = 255;
		}

		if (d.ContainsKey("ctrl")) {
			owner = (ObjectiveControl)((int)((long)d["ctrl"]));
		} else {
			owner = ObjectiveControl.Client;
		}

		if (d.ContainsKey("subrule")) {
			submissionRule = (ObjectiveSubmissionRule)((int)((long)d["subrule"]));
		} else {
			submissionRule = ObjectiveSubmissionRule.Completion;
		}

		// Rebuilt on every load so calling FromDictionary twice does not duplicate conditions.
		conditions = new List<AchievementCondition>();
		if (d.ContainsKey("cond")) {
			List<object> lo = (List<object>)d["cond"];
			for (int i=0; i < lo.Count; i++) {
				Dictionary<string, object> condDict = (Dictionary<string, object>)lo[i];
				
				AchievementCondition cond;
				// Key and type values arrive as long, so each is unboxed as long before narrowing
				// to int.
				AchievementConditionType condType = (AchievementConditionType)((int)((long)condDict["type"]));
				switch (condType)
				{
				case AchievementConditionType.Timed: 
					cond = new TimedCondition(); 
					break;
				case AchievementConditionType.Infantry: 
					cond = new RequireInfantry(); 
					break;
				case AchievementConditionType.Weapon:       
					cond = new RequireWeaponType(); 
					break;
				case AchievementConditionType.Vehicle:   
					cond = new RequireVehicle(); 
					break;
				case AchievementConditionType.Seat: 
					cond = new RequireSeatType(); 
					break;
				case AchievementConditionType.Arena: 
					cond = new RequireArena(); 
					break;
				case AchievementConditionType.GameMode:         
					cond = new RequireGameMode(); 
					break;
				case AchievementConditionType.Achievement: 
					cond = new RequireAchievement(); 
					break;
				case AchievementConditionType.EnemyVehicle: 
					cond = new RequireEnemyVehicle(); 
					break;
				case AchievementConditionType.Custom: 
					cond = new CustomCondition(); 
					break;
				default:                
					// Unknown condition types become custom conditions; with no matching custom
					// event they stay false and block the objective.
					cond = new CustomCondition(); 
					break;
				}
				
				// Set up linkage information
				cond.achievementID = achievementID;
				cond.objectiveID = objectiveID;
				// Linkage must be set before the condition's own FromDictionary, because
				// RequireAchievement overwrites achievementID there.
				cond.conditionType = condType;
				
				// Load condition-specific parameters
				cond.FromDictionary((Dictionary<string, object>)lo[i]);
				
				conditions.Add(cond);
				
			}
		}
	}
	
	public string GetName()
	{
		// ^c and ^t are placeholders left in the name for later substitution.
		return objectiveName + " (^c/^t)";
	}

	/// <summary>
	/// Get the target value that the player is trying to accomplish for progress
	/// </summary>
	public int ActivationValue {
		get { return activationValue; }
	}
	
	/// <summary>
	/// Registers observers associated with this objective delegate
	/// </summary>
	public void RegisterObjective()
	{
		PlayerEventType type = PlayerEventType.None;
		switch(objectiveType)
		{
		case AchievementObjectiveType.Consumable: 
			type = PlayerEventType.Consumable; 
			break;
		case AchievementObjectiveType.Death: 
			type = PlayerEventType.Death; 
			break;
		case AchievementObjectiveType.Jump: 
			type = PlayerEventType.Jump; 
			break;
		case AchievementObjectiveType.Kill: 
			type = PlayerEventType.Kill; 
			break;
		case AchievementObjectiveType.MatchLoss: 
			type = PlayerEventType.MatchLoss; 
			break;
		case AchievementObjectiveType.MatchWin: 
			type = PlayerEventType.MatchWin; 
			break;
		case AchievementObjectiveType.ReceiveHonors: 
			type = PlayerEventType.ReceiveHonors; 
			break;
		case AchievementObjectiveType.ReceiveXP: 
			type = PlayerEventType.ReceiveXP; 
			break;
		case AchievementObjectiveType.Suicide: 
			type = PlayerEventType.Suicide; 
			break;
		case AchievementObjectiveType.WeaponFire: 
			type = PlayerEventType.WeaponFire; 
			break;
		case AchievementObjectiveType.AchievementCompleted:
			type = PlayerEventType.AchievementCompleted;
			break;
		}

		// Set up specific stat observers if defining an update parameter
		if (type == PlayerEventType.None && statType != 255) {
			type = PlayerEventType.StatUpdate;
		}
		
		if (type != PlayerEventType.None) {
			AchievementController.RegisterEventObserver(type, OnPlayerEvent, owner);
		}
		
		// Remembered so UnregisterObjective removes the same observer it added.
		playerEventType = type;
		regularEventType = type;
		
		// Are there any custom observers this objective relies upon? If so register them here
		for(int i=0; i < conditions.Count; i++)
		{
			if (conditions[i].conditionType == AchievementConditionType.Custom) {
				CustomCondition cond = (CustomCondition)conditions[i];
				AchievementController.RegisterCustomEventObserver(cond.conditionID, cond.OnCustomEvent, owner);
				// Lets the custom condition re-run the full check once its state flips, so
				// progress updates without waiting for the next regular event.
				cond.trigger = OnPlayerEvent;
				// Any custom condition switches the stored type to Custom, so unregistering then
				// removes the custom observers as well as the regular event observer added
				// above.
				playerEventType = PlayerEventType.Custom;
			}
		}
	}
	
	/// <summary>
	/// Unregisters observers associated with this objective delegate
	/// </summary>
	public void UnregisterObjective()
	{
		if (playerEventType == PlayerEventType.Custom) {
			for(int i=0; i < conditions.Count; i++)
			{
				if (conditions[i].conditionType == AchievementConditionType.Custom) {
					CustomCondition cond = (CustomCondition)conditions[i];
					AchievementController.UnregisterCustomEventObserver(cond.conditionID, cond.OnCustomEvent, owner);
				}
			}
			if (regularEventType != PlayerEventType.None) {
				AchievementController.UnregisterEventObserver(regularEventType, OnPlayerEvent, owner);
			}
		} else {
			AchievementController.UnregisterEventObserver(playerEventType, OnPlayerEvent, owner);		
		}
	}
	
	/// <summary>
	/// Resets the conditions.
	/// </summary>
	public void Reset()
	{
		foreach(AchievementCondition cond in conditions)
		{
			cond.Reset();
		}
	}

	/// <summary>
	/// Sets the activation value.
	/// </summary>
	/// <param name="actValue">Value.</param>
	public void SetValue(int actValue)
	{
		activationValue = actValue;
	}

	/// <summary>
	/// Called when a registered event fires from a client or server.
	/// </summary>
	/// <param name="evt">Evt.</param>
	private void OnPlayerEvent(PlayerEventInfo evt)
	{
		// Is it a stat type? If so, check subtype
		if (evt.type == PlayerEventType.StatUpdate) {
			// statClass 0 accepts any class; statType must always match exactly.
			if ((statType != evt.statType) || (statClass != 0 && evt.statClass != statClass)) {
				return;
			}
		}
		
		for(int i=0; i < conditions.Count; i++)
		{
			// All conditions are ANDed; the first false one stops the update.
			if (conditions[i].CheckCondition(evt) == false) {
				return;
			}
		}
		
		// After checking the completion conditions, update the objective
		if (updateEvent != null) {
			updateEvent(this, evt);
		}
	}

	/// <summary>
	/// Equal is treated like GreaterEqual, so overshooting still completes. Less rules count as
	/// complete while below the target, e.g. progress 2 against 3, and LessEqual also at the
	/// target; NotEqual or other rules never complete.
	/// </summary>
	public bool IsCompleted(int progress, int targetValue)
	{
		if (activationRule == ComparisonType.Equal || activationRule == ComparisonType.GreaterEqual) {
			return (progress >= targetValue);
		} else if (activationRule == ComparisonType.LessThan) {
			return (progress < targetValue);
		} else if (activationRule == ComparisonType.LessEqual) {
			return (progress <= targetValue);
		} else {
			return false;
		}
	}

	/// <summary>
	/// Only the Less rules can fail, once progress reaches the target (LessThan) or passes it
	/// (LessEqual), e.g. 3 deaths against a LessThan limit of 3.
	/// </summary>
	public bool IsFailed(int progress, int targetValue)
	{
		if (activationRule == ComparisonType.LessThan) {
			return (progress >= targetValue);
		} else if (activationRule == ComparisonType.LessEqual) {
			return (progress > targetValue);
		} else {
			return false;
		}
	}

	public bool CanFail()
	{
		return activationRule == ComparisonType.LessThan || activationRule == ComparisonType.LessEqual;
	}
}
