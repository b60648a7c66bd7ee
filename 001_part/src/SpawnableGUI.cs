/*
 * On-screen picker with a single instance. Update moves the selection with the bracket keys, logs
 * the choice on P, and hides the picker once the linked trigger reports the player gone. Backslash
 * places a trigger prefab one unit below the first-person arm. OnGUI draws one button per entry,
 * in a row centred on screen, while showGUI is set.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SpawnableGUI : MonoBehaviour
{
	[System.NonSerialized]
	private static SpawnableGUI instance;
	
	private SpawnTrigger trigger;
	
	[SerializeField]
	private bool     showGUI = false;
	private int[]    spawnableList;
	private String[] spawnableNames;
	private int      selected;
	
	public GameObject triggerPrefab;
	
	public virtual void Awake () {
		if( instance )
		{
			LogMgr.Log( "too many spawnableGUIs! go away!" );
			Destroy( gameObject );
		}
		else
			instance = this;
	}

	public virtual void Update () {
		if( spawnableList != null && spawnableList.Length > 0 )
		{
			if( Input.GetKeyDown( KeyCode.LeftBracket ) )
			{
				selected--;
				
				// Wraps around; for example, with 3 entries, going left from 0 gives -1 and then
				// 2.
				if( selected < 0 )
					selected += spawnableList.Length;
			}
			else if( Input.GetKeyDown( KeyCode.RightBracket ) )
				selected = ++selected % spawnableList.Length;
			else if( Input.GetKeyDown( KeyCode.P ) )
			{
				LogMgr.Log( "spawning " + spawnableList[ selected ] );
				HideGUI();
			}
		}
		
		if( trigger && !trigger.isPlayerNearby )
			HideGUI();
		
		if( Input.GetKeyDown( KeyCode.Backslash ) ) {
			Vector3 pos = PlayerController.firstPersonArmInstance.transform.position;
			
			pos -= Vector3.up;
			
			GameObject triggerGO = GameObject.Instantiate( triggerPrefab, pos, Quaternion.identity );
			trigger = (SpawnTrigger)triggerGO.GetComponent( typeof(SpawnTrigger) );
		}
	}
	
	public virtual void OnGUI () {
		if( !showGUI || spawnableList == null )
			return;
			
		int boxWidth = 120;
		int boxHeight = 70;
		
		Vector2 SCREEN_MID = new Vector2( Screen.width / 2, Screen.height / 2 );
		// Centres the row; for example, with 3 entries OFFSET is 1, so boxes sit at -140, 0 and
		// +140 pixels from the middle.
		float OFFSET     = ( spawnableList.Length - 1 ) / 2.0f;
		
		Vector2 BOX_MID = new Vector2( 0, SCREEN_MID.y - boxHeight / 2 );
		Rect rect = new Rect( 0, 0, boxWidth, boxHeight );
		
		Rect helpMsg = new Rect( SCREEN_MID.x - 150, SCREEN_MID.y - boxHeight, 300, 30 );
		GUI.Box( helpMsg, "<--- '['   ('P')   ']' --->" );
		
		for( int i = 0; i < spawnableList.Length; i++ )
		{
			BOX_MID.x = ( i - OFFSET ) * ( boxWidth + 20 );
			
			rect.x = SCREEN_MID.x - boxWidth / 2 + BOX_MID.x;
			rect.y = BOX_MID.y;
			
			if( selected == i )
				GUI.backgroundColor = Color.yellow;
			else	
				GUI.backgroundColor = Color.white;
				
			GUI.Button( rect, spawnableNames[i] );
		}
		
		// Restores white so later GUI drawing is not tinted.
		GUI.backgroundColor = Color.white;
	}
	
	/// <summary>
	/// The static methods assume Awake has already set instance.
	/// </summary>
	public static void ShowGUI() {
		instance.showGUI = true;
	}
	
	public static void HideGUI() {
		instance.showGUI = false;
		// Clearing the list also stops OnGUI drawing and Update's key handling until a new list is
		// set.
		instance.spawnableList = null;
		instance.spawnableNames = null;
	}
	
	public static void SetTrigger( SpawnTrigger t ) {
		instance.trigger = t;
	}
	
	public static void UnsetTrigger( SpawnTrigger t ) { 
		if( instance.trigger == t )
			instance.trigger = null;
	}
}
