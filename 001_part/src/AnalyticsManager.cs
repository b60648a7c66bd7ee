/*
 * Persistent singleton that reports player progress steps and data points to an analytics endpoint
 * as HTTP GET queries. Awake keeps the first instance across scene loads, destroys later ones and
 * clears five static flags, which logout also clears. logProgress sends a step only while
 * trackNewPlayer is set and the step is higher than the last one; submitDataPoint is skipped for
 * exiled clients. Both send platform, numeric id, escaped label, userID and version, then wait for
 * the reply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AnalyticsManager : MonoBehaviour {
    public int version;
	[System.NonSerialized]
	public static AnalyticsManager theInstance;
	[System.NonSerialized]
	public static int platform = -1;
	[System.NonSerialized]
	public static bool trackNewPlayer;
	
	//hack stuff
	[System.NonSerialized]
	public static bool nameVisibleHack;
	[System.NonSerialized]
	public static bool noRecoilHack;
	[System.NonSerialized]
	public static bool noSpreadHack;
	[System.NonSerialized]
	public static bool speedHack1;
	[System.NonSerialized]
	public static bool ammoHack;
	[System.NonSerialized]
	private static bool isProcessing;
	[System.NonSerialized]
	public string analyticsURL;
	[System.NonSerialized]
	static UserFlowType s_progress = (UserFlowType)(-1);
	
	public virtual void Awake() {
        // A second copy, such as one from reloading a scene, removes itself so theInstance stays
        // the first.
        if(theInstance)
            Destroy(gameObject);
        else {
        	theInstance = this;
			DontDestroyOnLoad(gameObject);
			
			nameVisibleHack = false;
			noRecoilHack = false;
			noSpreadHack = false;
			speedHack1 = false;
			ammoHack = false;
		}
	}
	
	public static void logout() {
		nameVisibleHack = false;
		noRecoilHack = false;
		noSpreadHack = false;
		speedHack1 = false;
		ammoHack = false;
	}
	
	/// <summary>
	/// The session and match steps of UserFlowType, as the numbers logProgress takes.
	/// </summary>
	public static class GameProgress {
		public const int SessionJoinedBaseCamp = (int)UserFlowType.SessionJoinedBaseCamp, SessionJoinedTutorial = (int)UserFlowType.SessionJoinedTutorial,
			SessionClosedBaseCamp = (int)UserFlowType.SessionClosedBaseCamp, SessionJoined = (int)UserFlowType.SessionJoined,
			SessionClosedSpawned = (int)UserFlowType.SessionClosedSpawned, SessionSpawned = (int)UserFlowType.SessionSpawned,
			MatchCompleted = (int)UserFlowType.MatchCompleted, RoundCompleted = (int)UserFlowType.RoundCompleted,
			ModeTDMCompleted = (int)UserFlowType.ModeTDMCompleted, ModeDMCompleted = (int)UserFlowType.ModeDMCompleted,
			ModeCTFCompleted = (int)UserFlowType.ModeCTFCompleted, ModeQDMCompleted = (int)UserFlowType.ModeQDMCompleted,
			ModeADCompleted = (int)UserFlowType.ModeADCompleted, ModeSCompleted = (int)UserFlowType.ModeSCompleted,
			ModeHPCompleted = (int)UserFlowType.ModeHPCompleted;
	}
	
	public static void logProgress(int progress) {
		if(!theInstance || !trackNewPlayer)	return;
			
		// s_progress starts at -1, so the first non-negative step passes; after 5, a later 3 or 5
		// is dropped and 7 is sent.
		if(progress <= (int)s_progress)
			return;
			
		// Steps of 20 or more are recorded as Done, but the submitted number is still the one
		// passed in.
		if(progress >= 20) {
			s_progress = UserFlowType.Done;
		}
		else {
			s_progress = (UserFlowType)progress;
		}
			
		// Started on the instance, since a static method has no MonoBehaviour to run coroutines
		// on.
		theInstance.StartCoroutine(theInstance.submitProgress((UserFlowType)progress));
	}
	
	public static void submitDataPoint(DataPointType type) {
		if(ClientScript.isExiled)	return;
		theInstance.StartCoroutine(theInstance.m_submitDataPoint((int)type, type.ToString()));
	}
	
	IEnumerator submitProgress(UserFlowType progress) {
		// The label is the enum name; a number with no matching UserFlowType member prints as its
		// digits.
		WWW www = new WWW(analyticsURL + "?method=friction&platform=" + platform + "&progress=" + (int)progress + "&label=" + WWW.EscapeURL(progress.ToString()) + "&userid=" + ClientScript.userID + "&ver=" + version);
		yield return www;

		isProcessing = false;
	}
	
	IEnumerator m_submitDataPoint(int id, string label) {
		WWW www = new WWW(analyticsURL + "?method=friction&platform=" + platform + "&datapoint=" + id + "&label=" + WWW.EscapeURL(label) + "&userid=" + ClientScript.userID + "&ver=" + version);
		yield return www;

		isProcessing = false;
	}
}
