/*
 * Holds match time settings and a time-of-day controller base class whose virtual methods do
 * nothing or return fixed defaults: the epoch, zero, Vector3.zero or false. Subclasses override
 * them, and the static instance field is declared but never assigned here.
 */
using UnityEngine;

[System.Serializable]
public class TimeProgressInfo{
	/// <summary>
	/// The ranges keep the start time a valid clock reading, for example 7:00 with the defaults.
	/// </summary>
	[Range(0,59)]
	[Tooltip("Minutes the match starts at")]
	public int startMinute = 0;
	[Range(0,23)]
	[Tooltip("Hour the match starts at")]
	public int startHour = 7;
	[Tooltip("How many minutes the match lasts")]
	public float matchLength = 10f;
	[Tooltip("How many cycle hours to progress in so many minutes")]
	public float hoursToProgress = 4f;
	[Tooltip("Does time progress stop after so many hours")]
	public bool stopAfterSetTime = true;
}

public class ITimeOfDayController : MonoBehaviour {
	
	public static ITimeOfDayController instance;
	
	/// <summary>
	/// Midnight on 1 January 1970 UTC, the Unix epoch; GetDateTime returns it unless overridden.
	/// </summary>
	protected System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc); //can use .ToUniversalTime().ToString() for universal outside of unity.
	
	public virtual void OnArenaLoaded(Camera playerCamera){
		
	}
	
	public virtual void SetTimeOfDay(int year, int month, int day, int hour, int minute){
		
	}
	
	public virtual void SetTimeOfDay(int seconds){
		
	}
	
	public virtual void SetTimeOfDayOffset(int secondsOffset){
	}
	
	public virtual void SetCloudPosition(Vector3 position){
		
	}
	
	public virtual System.DateTime GetDateTime(){
		return epoch;
	}
	
	public virtual int GetTimeOfDay(){
		return 0;
	}
	
	public virtual int GetTimeOfDayOffset(){
		return 0;
	}
	
	public virtual Vector3 GetCloudPosition(){
		return Vector3.zero;
	}
	
	/// <summary>
	/// Returns false here, so time never progresses without an override.
	/// </summary>
	public virtual bool IsTimeProgressing(){
		return false;
	}
	
	public virtual void ProgressTime(bool b){
	}
	
	public virtual void PickRandomStartTime(){
	}
	
	public virtual void SetToStartTime(){
	}
	
	public virtual int GetTimeProgressIndex(){
		return 0;
	}
	
	public virtual void SetTimeProgressIndex(int index){
	}
	
	public virtual float RealSecondsToGameHours(float seconds){
		return 0f;
	}
	
	public virtual float GameHoursToRealSeconds(float hours){
		return 0f;
	}
	
}
