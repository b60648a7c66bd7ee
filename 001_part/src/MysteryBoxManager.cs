/*
 * A singleton that downloads zipped JSON mystery box data into the static boxList, and relays spin
 * and roll results to a GUI script. Awake keeps the first instance, destroys extras, and starts
 * the download. Until the download is parsed, IsInit is false and the lookups return null. The
 * type and rarity lookups map a name to its index in BoxTypes or BoxRarities, then filter the
 * boxes by that index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One prize entry in a box: id, type, quantity and chance, read from the JSON.
/// </summary>
[Serializable]
public class MysteryBoxContents
{
	public string id;
	public int type;
	public int quantity;
	public float chance;
}

[Serializable]
public class MysteryBoxManager : MonoBehaviour
{
	[NonSerialized]
	public static string[] BoxTypes = new string[]{
		@"Box",
		@"Wheel"};
	[NonSerialized]
	public static string[] BoxRarities = new string[]{ @"Common"};
	[NonSerialized]
	public static string[] BoxContentTypes = new string[]{
		@"Item",
		@"Bundle",
		@"Coins",
		@"Honor",
		@"XP"};
	[NonSerialized]
	public static List<MysteryBox> boxList;
	[NonSerialized]
	private static MysteryBoxManager instance;
	public MonoBehaviour guiScript;
	public int CurrentVersion;
	private bool bInit;
	private bool ready;
	private string url;

	public MysteryBoxManager(){
		CurrentVersion = 1;
		url = string.Empty;
	}

	public virtual void Awake(){
		if ( instance != null )
		{
			LogMgr.Log( "too many mystery box managers! go away!" );
			UnityEngine.Object.Destroy( this.gameObject );
		}
		else
		{
			instance = this;
			LoadFromFile( string.Empty );
		}
	}

	public static bool IsInit(){
		if ( instance )
		{
			return instance.bInit;
		}
		return false;
	}

	public static void LoadFromFile( string url ){
		if ( !( instance ) )
		{
			return;
		}
		// An empty url falls back to FeatureManager.mysteryBoxDataURL.
		if ( url == string.Empty )
		{
			url = FeatureManager.mysteryBoxDataURL;
		}
		instance.LoadFile( url );
	}

	public static void AssignGUIScript( MonoBehaviour script ){
		if ( instance )
		{
			instance.guiScript = script;
		}
	}

	public static MysteryBox GetBox( string name ){
		if ( ( !( instance ) || boxList == null || boxList.Count == 0 ) )
		{
			return null;
		}
		MysteryBox w = null;
		for ( int i = 0; i < boxList.Count; i++ )
		{
			w = boxList[i];
			if ( ( w.name == name ) )
			{
				return w;
			}
		}
		return null;
	}

	public static MysteryBox[] GetBoxesOfType( string type ){
		if ( !( instance ) || ( boxList == null || boxList.Count == 0 ) )
		{
			return null;
		}
		List<MysteryBox> tempBoxList = new List<MysteryBox>();
		int i = 0;
		// An unmatched name leaves typeIndex at 0, so it returns the boxes of type 0.
		int typeIndex = 0;
		MysteryBox b = null;
		for ( i = 0; i < BoxTypes.Length; i++ )
		{
			if ( BoxTypes[i] == type )
			{
				typeIndex = i;
				break;
			}
		}
		for ( i = 0; i < boxList.Count; i++ )
		{
			b = boxList[i];
			if ( ( b.type == typeIndex ) )
			{
				tempBoxList.Add( b );
			}
		}
		return tempBoxList.ToArray();
	}

	public static MysteryBox[] GetBoxesOfRarity( string rarity ){
		if ( !( instance ) || ( boxList == null || boxList.Count == 0 ) )
		{
			return null;
		}
		List<MysteryBox> tempBoxList = new List<MysteryBox>();
		int i = 0;
		int rarityIndex = 0;
		MysteryBox b = null;
		for ( i = 0; i < BoxRarities.Length; i++ )
		{
			if ( BoxRarities[i] == rarity )
			{
				rarityIndex = i;
				break;
			}
		}
		for ( i = 0; i < boxList.Count; i++ )
		{
			b = boxList[i];
			if ( ( b.rarity == rarityIndex ) )
			{
				tempBoxList.Add( b );
			}
		}
		return tempBoxList.ToArray();
	}

	public static void Spin( int boxIndex, int itemIndex ){
		Vector2 d;
		// Both indices are packed into a Vector2 because SendMessage passes a single argument.
		d.x = boxIndex;
		d.y = itemIndex;
		if ( instance && instance.guiScript )
		{
			instance.guiScript.SendMessage( "OnSpin", d );
		}
	}

	public static void Roll( int boxIndex, int[] items ){
		// Roll(2, {5, 7}) sends {2, 5, 7}; a null item list sends only the box index.
		List<int> specs = new List<int>();
		specs.Add( boxIndex );
		if ( items != null )
		{
			for ( int i = 0; i < items.Length; i++ )
			{
				specs.Add( items[i] );
			}
		}
		if ( instance && instance.guiScript )
		{
			instance.guiScript.SendMessage( "OnRoll", specs.ToArray() );
		}
	}

	public static void MultiBoxRoll( int boxIndex, int boxCount, int[] items ){
		List<int> specs = new List<int>();
		// The array is {boxIndex, boxCount, items...}.
		specs.Add( boxIndex );
		specs.Add( boxCount );
		specs.AddRange( items );
		if ( instance && instance.guiScript )
		{
			instance.guiScript.SendMessage( "OnMultiRoll", specs.ToArray() );
		}
	}

	private void LoadFile( string url ){
		MysteryBoxManager self_ = this;
		// StartCoroutine is an instance method, so the static LoadFromFile goes through the
		// instance.
		StartCoroutine( self_._Load( url ) );
	}

	private IEnumerator _Load( string url ){
		LogMgr.Log( "Downloading MysteryBox config from " + url );
		WWW www = new WWW( url );
		yield return www;
		// A download error ends the coroutine without replacing boxList or setting bInit.
		if ( !string.IsNullOrEmpty( www.error ) )
		{
			yield break;
		}
		// The payload is unzipped before JSON parsing.
		Dictionary<string, object> data = MiniJSON2.Json.Deserialize( CompressUtil.UnZip( www.text ) ) as Dictionary<string, object>;
		if ( data.ContainsKey( "version" ) )
		{
			CurrentVersion = System.Convert.ToInt32( data["version"] );
		}
		// A successful load replaces the list instead of adding to it.
		MysteryBoxManager.boxList = new List<MysteryBox>();
		object raw_boxes = data["boxes"];
		if ( ! (raw_boxes is  List<object> ) )
		{
			raw_boxes = System.Convert.ChangeType( raw_boxes, typeof( List<object>) );
		}
		List<object> boxes = ( ( List<object> )raw_boxes );
		Dictionary<string, object> box_data = null;
		Dictionary<string, object> data_data = null;
		List<object> contents_list = null;
		MysteryBox b = null;
		MysteryBoxContents d = null;
		for ( int i = 0; i < boxes.Count; i++ )
		{
			box_data = boxes[i] as Dictionary<string, object>;
			// Boxes whose active flag is false are left out of boxList.
			if ( object.Equals( box_data["active"], false ) )
			{
				continue;
			}
			contents_list = box_data["contents"] as List<object>;
			b = new MysteryBox();
			b.id = System.Convert.ToInt32( box_data["id"] );
			b.type = System.Convert.ToInt32( box_data["type"] );
			b.active = System.Convert.ToBoolean( box_data["active"] );
			MysteryBox x_ = b;
			object raw_name = box_data["name"];
			if ( ! (raw_name is  string ) )
			{
				raw_name = System.Convert.ChangeType( raw_name, typeof( string) );
			}
			x_.name = ( ( string )raw_name );
			b.rarity = System.Convert.ToInt32( box_data["rarity"] );
			b.rolls = System.Convert.ToInt32( box_data["rolls"] );
			List<MysteryBoxContents> x_contents = new List<MysteryBoxContents>();
			for ( int j = 0; j < contents_list.Count; j++ )
			{
				data_data = contents_list[j] as Dictionary<string, object>;
				d = new MysteryBoxContents();
				MysteryBoxContents _x_ = d;
				object raw_id = data_data["id"];
				if ( ! (raw_id is  string ) )
				{
					raw_id = System.Convert.ChangeType( raw_id, typeof( string) );
				}
				_x_.id = ( ( string )raw_id );
				d.type = System.Convert.ToInt32( data_data["type"] );
				d.quantity = System.Convert.ToInt32( data_data["quantity"] );
				d.chance = System.Convert.ToSingle( data_data["chance"] );
				x_contents.Add( d );
			}
			b.contents = x_contents;
			MysteryBoxManager.boxList.Add( b );
		}
		// Set only after every box has parsed, so IsInit reports a complete list.
		bInit = true;
		LogMgr.Log( "brought in " + MysteryBoxManager.boxList.Count + " mystery boxes!" );
	}
}
