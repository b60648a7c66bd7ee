/*
 * Runs an immediate-mode GUI for mystery boxes that lets a player pick a box and then either watch
 * a single box open or spin a prize wheel. Button handlers pick weighted random content indices
 * and pass them to MysteryBoxManager. The manager calls back into OnRoll, OnSpin or OnMultiRoll,
 * which fill the results and resultImages arrays that the drawing methods read. The string field
 * state selects which GUIState_ method OnGUI draws. LateUpdate advances the needle and box-open
 * animations that those methods display.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MysteryBoxGUI : MonoBehaviour {
	
	/// <summary>
	/// Holds one of "waiting", "showboxes", "spinwheel", "openbox" or "openmultibox"; OnGUI's
	/// switch draws nothing for any other value.
	/// </summary>
	public  string state;
	private Vector2 scrollPos;
	/// <summary>
	/// Index into MysteryBoxManager.boxList, with -1 meaning no box is selected; the callbacks
	/// overwrite it with the index the manager sends back.
	/// </summary>
	public  int selectedBox = -1;
	public  Texture2D coinTex;
	public  Texture2D honorTex;
	public  Texture2D xpTex;
	
	
	public  Texture2D arrowTex;
	/// <summary>
	/// Needle speed in degrees per second at full speed (speedPercent 1), also used as the fixed
	/// rate at which extraAngle is used up.
	/// </summary>
	public  float arrowSpeed = 180;
	public  float timeToStop = 4;
	private bool canSpin;
	private bool isSpinning;
	private bool hasSpun;
	private bool showArrow;
	private int rollResult;
	private string[] results;
	private Texture2D[] resultImages;
	/// <summary>
	/// Needle rotation in degrees, kept in [0,360) by LateUpdate and drawn clockwise from the top
	/// of the wheel.
	/// </summary>
	private float needleAngle;
	/// <summary>
	/// Degrees the needle still travels at full speed after Stop is pressed before wind-down
	/// starts.
	/// </summary>
	private float extraAngle;
	private float stopAngle;
	/// <summary>
	/// Multiplier from 0 to 1 on arrowSpeed: it rises during windUp and falls during windDown.
	/// </summary>
	private float speedPercent;
	private	bool windUp;
	private	bool windDown;
	public  float boxOpenAnimTime = 2;
	private string tooltip;
	private Vector2 mousePos;
	private bool showBoxOpenAnim;
	/// <summary>
	/// Box-open progress from 0 to 1; the open views scale their boxes by it and show contents only
	/// once it is exactly 1.
	/// </summary>
	private float boxOpenTimer;
	
	public virtual void Awake() {
		// The component starts disabled, so OnGUI and LateUpdate do not run until something
		// enables it.
		enabled = false;
		state = "showboxes";
	}
	
	public virtual void Start() {
		// Registers this instance with the manager, which later delivers roll and spin results
		// through the On* callbacks.
		MysteryBoxManager.AssignGUIScript( this );
	}
	
	public virtual void LateUpdate() {
		
		if (state == "spinwheel") {
			
			// Wind-up takes about one second, because speedPercent gains Time.deltaTime per frame;
			// reaching 1 turns on isSpinning, which makes the Stop button appear.
			if (windUp) {
				speedPercent += Time.deltaTime;
				if (speedPercent > 1) {
					speedPercent = 1;
					windUp = false;
					isSpinning = true;
				}
			} else if (windDown) {
				// Speed drops linearly over timeToStop seconds, so the needle covers about
				// arrowSpeed*timeToStop/2 degrees while stopping. With the defaults that is
				// 180*4/2 = 360, one full turn, so it still lands near stopAngle.
				speedPercent -= Time.deltaTime / timeToStop;
				if (speedPercent < 0) {
					speedPercent = 0;
					windDown = false;
					hasSpun = true;
				}
			}
			
			// extraAngle counts down at the full arrowSpeed while the needle also moves at
			// speedPercent 1, so the needle reaches stopAngle just as wind-down begins.
			if (extraAngle > 0) {
				extraAngle -= arrowSpeed * Time.deltaTime ;
				if (extraAngle <= 0) {
					windDown = true;
				}
			}	
			
			if (speedPercent != 0) {
				needleAngle += arrowSpeed * Time.deltaTime * speedPercent;
				// Subtracting 360 once is enough because a single frame's step is far below a full
				// turn at normal speeds.
				if (needleAngle >= 360) {
					needleAngle -= 360;	
				}
			}
		} else if (state == "openbox" || state == "openmultibox") {
			
			if (showBoxOpenAnim) {
				boxOpenTimer += Time.deltaTime / boxOpenAnimTime;
				// Clamping to exactly 1 matters because the drawing code tests boxOpenTimer == 1
				// before it shows results and the Dismiss button.
				if (boxOpenTimer >= 1) {
					boxOpenTimer = 1;
					showBoxOpenAnim = false;
				}
			}
			
		}
	}
	
	public virtual void OnGUI() {
		
		// The tooltip is cleared at the start of every GUI event, so the state method must set it
		// again on each pass while the mouse is over a slot.
		tooltip = string.Empty;
		mousePos = Event.current.mousePosition;
		
		GUI.depth = -1;
		
		// The full-screen box is drawn twice so the two backgrounds stack over whatever is drawn
		// underneath.
		GUI.Box( new Rect(0,0,Screen.width , Screen.height) , string.Empty );
		GUI.Box( new Rect(0,0,Screen.width , Screen.height) , string.Empty );
		
		GUILayout.BeginArea( new Rect( 0,0,Screen.width , Screen.height ) );
		
		switch (state) {
			
			case "waiting" : GUIState_Waiting(); break;
			case "showboxes" : GUIState_ShowBoxes(); break;
			case "spinwheel" : GUIState_SpinWheel(); break;
			case "openbox" : GUIState_OpenBox(); break;
			case "openmultibox" : GUIState_OpenMultiBox(); break;
			
		}
		
		GUILayout.EndArea();
		
		if(tooltip != string.Empty){
			float tooltipHeight = 30;
			// Width is estimated at 10 pixels per character. The box is centred horizontally on
			// the cursor and placed 20 pixels below it.
			float tooltipWidth = 10 * tooltip.Length;
			Rect tooltipRect = new Rect(mousePos.x - tooltipWidth / 2, mousePos.y + 20, tooltipWidth, tooltipHeight);
			
			GUI.Box (tooltipRect, string.Empty);
			GUI.Box (tooltipRect, tooltip);
		}
		
	}
	
	
	public virtual void GUIState_Waiting() {
		
		GUILayout.Button( "Click to look at a box" );
		
	}
	
	public virtual void GUIState_ShowBoxes() {
		
		scrollPos = GUILayout.BeginScrollView( scrollPos );
		
		MysteryBox boxInfo;
		
		for (int i = 0; i < MysteryBoxManager.boxList.Count; i++) {
			
			boxInfo = MysteryBoxManager.boxList[i];
			
			GUI.color = Color.red;
			
			
			if ( GUILayout.Button( boxInfo.name , GUI.skin.box , GUILayout.Width(100) , GUILayout.Height(30) ) ) {	
				
				selectedBox = i;
				
				// Type 0 boxes roll immediately and open; type 1 boxes go to the wheel, where the
				// roll waits for the Spin button.
				if (boxInfo.type == 0) {

					state = "openbox";
						
					canSpin = true;
					speedPercent = 0;
					boxOpenTimer = 0;
					showBoxOpenAnim = true;
					
					PerformRoll(boxInfo);
					
				} else if (boxInfo.type == 1) {
					
					state = "spinwheel";	
					canSpin = true;
					speedPercent = 0;
					
					
				}
				
			}
			
			GUI.color = Color.white;
				
		}
		
		// The MultiBox button only switches views and sets selectedBox to 1; the lines in that
		// view come from OnMultiRoll.
		if ( GUILayout.Button( "MultiBox" ) ) {
			
			state = "openmultibox";
			speedPercent = 0;
			boxOpenTimer = 0;
			showBoxOpenAnim = true;
			selectedBox = 1;
			
		}
		
		GUILayout.EndScrollView();
		
	}
	
	public virtual void GUIState_SpinWheel() {
		
		if ( GUILayout.Button( "Back" , GUILayout.Width(50) ) ) {
			
			selectedBox = -1;
			state = "showboxes";
			canSpin = false;
			// Clears all wheel flags and the needle, so a return to the wheel starts again from
			// the Spin button.
			isSpinning = hasSpun = showArrow = windUp = windDown = false;
			extraAngle = needleAngle = 0;
			
		} else {
		
			MysteryBox box = MysteryBoxManager.boxList[selectedBox];	
			MysteryBoxContents boxContents;
			
			int boxContentCount = box.contents.Count;
			// Integer division: 8 contents give 45 degrees per slot, and an empty contents list
			// makes this throw.
			float angleInterval = 360 / boxContentCount;
			
			float buttonSize = Screen.height/10;
			Vector2 center = new Vector2( Screen.width/2 , Screen.height * 0.4f );
			float radius = Screen.height/3;
			Vector2 loc = Vector2.zero;
			Rect rect = new Rect(0,0,buttonSize , buttonSize);
			float angle;
			
			GUI.backgroundColor = Color.red;
			string contentType;
			
			for ( int i = 0; i < boxContentCount; i++ ) {
				
				boxContents = box.contents[i];
				contentType = MysteryBoxManager.BoxContentTypes[boxContents.type];
				
				// Slots are laid out clockwise from the top: sin moves right and -cos moves up in
				// GUI coordinates. With 8 contents, i = 2 gives 90 degrees, directly right of
				// centre.
				angle = i * angleInterval * Mathf.Deg2Rad;
				
				loc.x = center.x + Mathf.Sin(angle) * radius;
				loc.y = center.y - Mathf.Cos(angle) * radius;
				
				rect.x = loc.x - buttonSize/2;
				rect.y = loc.y - buttonSize/2;
				
				Texture2D img = null;
				ItemScript contentItem = null;
				
				switch ( contentType ) {
					case "Item" :
							// For "Item" contents, id is parsed as an integer index into the
							// master item list.
							contentItem = InventoryController.theInstance.masterItemList[ int.Parse(boxContents.id) ];
							img = contentItem.image;
							break;
					
					
					case "Bundle" : 	img = null;
										break;
					case "Coins" : 		img = coinTex;
										break;
					case "Honor" : 		img = honorTex;
										break;
					case "XP" : 		img = xpTex;
										break;				
				}
				
				// Relies on Unity's object truth test, so only "Item" contents take this branch;
				// the other types are drawn as a text label.
				if (contentItem) {
														
					GUI.Box( rect , img , GUI.skin.button );
					
					if (rect.Contains(mousePos)) {
						switch (contentItem.itemType){
		
							case ItemType.AddOn :
								tooltip = contentItem.title + " (AddOn)";
								break;
							
							case ItemType.Weapon :	
								switch (contentItem.weapon.type){
										case WeaponType.ASSAULT : tooltip = contentItem.title + " (Aassault)";break;
										case WeaponType.SUPPORT : tooltip = contentItem.title + " (Support)";break;
										case WeaponType.SNIPER : tooltip = contentItem.title + " (Sniper)";break;
										case WeaponType.DEMOLITION : tooltip = contentItem.title + " (Demolitions)";break;
								}	
								break;
								
							case ItemType.SecondaryItem :
								tooltip = contentItem.title + " (Secondary)";
								break;
							
							case ItemType.COSTUME :
								tooltip = contentItem.title + " (Character Skin)";
								break;
							case ItemType.Belts:
							case ItemType.HeadGear:
							case ItemType.EyeWear:
							case ItemType.RESPIRATOR:
							case ItemType.Vest:
							case ItemType.RING:
							case ItemType.Mask:							
							case ItemType.COLLAR:
							case ItemType.GILLIE:
							case ItemType.BackPack:
							case ItemType.Shirt:
							case ItemType.Hands:
								// These equipment types share one format that prints the enum name
								// in brackets.
								ItemType type = contentItem.itemType;
								tooltip = contentItem.title + " (" + type + ")";
								break;
								
							case ItemType.Package :
								tooltip = boxContents.quantity.ToString() + " " + contentItem.title;
								break;
							default:
								tooltip = boxContents.quantity.ToString() + " " + contentItem.title + " (Unknkown)";
								break;
					
						}
					}
					
				} else {
					
					GUI.Box( rect , contentType , GUI.skin.button );
					if (rect.Contains(mousePos)) tooltip = boxContents.quantity.ToString() + " " + contentType;
					
				}
				
			}
			
			Rect spinRect = new Rect( center.x - buttonSize * 2 , Screen.height - buttonSize * 2, buttonSize * 4 , buttonSize * 2 );
			
			if (canSpin) {
				
				if (GUI.Button( spinRect , "Spin!" )) {
				
					canSpin = false;
					// The roll is requested before the needle starts moving, and the manager's
					// reply through OnSpin sets stopAngle, which the Stop button uses.
					PerformSpin(box);
					
					showArrow = true;
					windUp = true;
					
				}
				
			} else if (isSpinning) {
				
				if (GUI.Button( spinRect , "Stop!" )) {
					windUp = false;
					isSpinning = false;
	
					// Gives the forward distance from the needle to the target, from just above 0
					// up to 360. For example, stopAngle 90 with the needle at 300 gives -210, then
					// 150.
					float tmpRot = (stopAngle - needleAngle);
					if (tmpRot > 0) {
						extraAngle = tmpRot;
					} else {
						extraAngle = tmpRot + 360;
					}
				}
				
			}
			
			if (showArrow) {
				
				float myWidth = buttonSize;
				float myHeight = buttonSize * 2.5f;
				
				// The arrow rectangle runs upward from the wheel centre, so at needleAngle 0 it
				// points at slot 0.
				Rect arrowRect = new Rect(center.x - myWidth/2 , center.y - myHeight , myWidth , myHeight);
				
				GUIUtility.RotateAroundPivot (needleAngle , center );
				GUI.DrawTexture( arrowRect , arrowTex , ScaleMode.StretchToFill);
				// Resets the GUI matrix that RotateAroundPivot changed, so later controls are
				// drawn unrotated.
				GUI.matrix = Matrix4x4.identity;
				
			}
			
			if ( hasSpun ) {
				
				GUI.backgroundColor = Color.green;
				
				// After the needle stops, the spin button area shows the result text. Clicking it
				// clears the result and returns to the Spin state.
				if (GUI.Button( spinRect , results[0] )) {
				
					canSpin = true;
					hasSpun = false;
					
					rollResult = -1;
					results[0] = string.Empty;
					
					showArrow = false;
					needleAngle = 0;
					
				}
				
				
			}
			
			GUI.backgroundColor = Color.white;
			
		}
		
	}
	
	public virtual void GUIState_OpenBox() {
		
		if ( GUILayout.Button( "Back" , GUILayout.Width(50) ) ) {
			
			selectedBox = -1;
			state = "showboxes";
			
		} else {
		
			float boxWidth = 120 * boxOpenTimer;
			float boxHeight = 70 * boxOpenTimer;
			
			Vector2 myCenter = new Vector2(Screen.width/2,Screen.height/2);
			
			Rect rect;
			
			// Centres the row of result boxes: with 3 results halfTotal is 1, so the offsets are
			// -1, 0 and +1 box widths plus a 20-pixel gap.
			float halfTotal = (results.Length-1)/2f;
			
	
			GUIContent guiContent;
			
			GUI.backgroundColor = Color.red;
			
			for (int i = 0; i < results.Length; i++) {
				
				float posDif = (i - halfTotal) * (boxWidth+20);
				
				rect = new Rect( myCenter.x - boxWidth / 2 + posDif , myCenter.y - boxHeight / 2 , boxWidth , boxHeight );
				
				if (boxOpenTimer == 1) {
					
					// resultImages is null after an empty roll, so that message is shown as text
					// only.
					if (resultImages != null){
						guiContent = new GUIContent(results[i] , resultImages[i]);
					} else {
						guiContent = new GUIContent(results[i]);
					}
					GUI.Box( rect , guiContent , GUI.skin.button );
				}
				else {
					GUI.Box( rect , "..." , GUI.skin.button );
				}
				
			}
			
			Rect dismissRect = new Rect( myCenter.x - boxWidth / 4 , myCenter.y + boxHeight , boxWidth / 2 , boxHeight / 2 );
			
			if ( boxOpenTimer == 1 ) {
				
				GUI.backgroundColor = Color.green;
				
				if (GUI.Button( dismissRect , "Dismiss" )) {
				
					selectedBox = -1;
					state = "showboxes";
					
				}
				
			}
			
		}
		
	}
	
	public virtual void GUIState_OpenMultiBox() {
		
		if ( GUILayout.Button( "Back" , GUILayout.Width(50) ) ) {
			
			selectedBox = -1;
			state = "showboxes";
			
		} else {
		
			float boxWidth = 140 * boxOpenTimer;
			float boxHeight = 250 * boxOpenTimer;
			
			Vector2 myCenter = new Vector2(Screen.width/2,Screen.height/2);
			
			Rect rect = new Rect(myCenter.x - boxWidth/2,myCenter.y - boxHeight/2,boxWidth,boxHeight);
			
			GUI.backgroundColor = Color.red;
			
			if (boxOpenTimer == 1) {
				
				GUI.Box( rect , string.Empty , GUI.skin.button );
				GUILayout.BeginArea (rect);
				
				// One label per result line: the header from OnMultiRoll first, then one line per
				// content.
				for (int i = 0; i < results.Length; i++) GUILayout.Label( results[i] );
				
				GUILayout.EndArea();
				
			}
			else {
				
				GUI.Box( rect , "..." , GUI.skin.button );
				
			}
			
			Rect dismissRect = new Rect( myCenter.x - boxWidth / 4 , myCenter.y + boxHeight , boxWidth / 2 , boxHeight / 2 );
			
			if ( boxOpenTimer == 1 ) {
				
				GUI.backgroundColor = Color.green;
				
				if (GUI.Button( dismissRect , "Dismiss" )) {
				
					selectedBox = -1;
					state = "showboxes";
					
				}
				
			}
			
		}
		
	}
	
	public virtual void PerformSpin(MysteryBox box) {
		
		float total = 0;
		MysteryBoxContents box_content;
		
		// Random.value runs from 0 to 1 inclusive, so roll runs from 0 to 100.
		float roll = UnityEngine.Random.value * 100;
		
		
		for ( int i = 0; i < box.contents.Count; i++ ) {
			
			box_content = box.contents[i];
			// Entries with chance 100 are always included by PerformRoll, so they are left out of
			// the weighted pick here.
			if (box_content.chance == 100) continue;			// skip fixed rolls
			
			
			total += box_content.chance;
			// Cumulative pick: with chances 50, 30 and 20, a roll of 65 passes 50 and stops at 80,
			// which selects index 1. If no running total exceeds the roll, no spin request is
			// sent.
			if ( roll < total ) {
				
				MysteryBoxManager.Spin(selectedBox , i);
				break;
				
			}
			
		}
		
	}
	
	public virtual void PerformRoll(MysteryBox box) {
		float roll;
		MysteryBoxContents box_content;
		List<int> rolled = new List<int>();
		float total;
		
		int i;
		
		//first check for 100% chance items
		for (i = 0; i < box.contents.Count; i++) {
			box_content = box.contents[i];
			// Every chance-100 entry is granted once and placed ahead of the random picks.
			if(box_content.chance == 100) rolled.Add(i);
		}
		
		// Makes box.rolls independent weighted picks over the non-fixed entries; a roll above the
		// summed chances adds nothing.
		for(int roll_count = 0 ; roll_count < box.rolls ; roll_count++ ) {
			total = 0;
			roll = UnityEngine.Random.value * 100f;
			for ( i = 0; i < box.contents.Count; i++ ) {
				box_content = box.contents[i];
				if (box_content.chance == 100) continue; // skip fixed rolls
			
				total += box_content.chance;
				if ( roll < total ) {
					rolled.Add(i);
					break;
				}
			}
			
		}
		
		// The picked content indices may repeat. The manager's reply comes back through OnRoll.
		MysteryBoxManager.Roll(selectedBox , rolled.ToArray());
		
	}
	
	public virtual void OnSpin(Vector2 v) {
		
		// v packs the box index in x and the content index in y.
		selectedBox = (int)v.x;
		rollResult = (int)v.y;
		results = new string[1];
		
		MysteryBox box = MysteryBoxManager.boxList[selectedBox];
		MysteryBoxContents reward = box.contents[rollResult];
		string rewardType = MysteryBoxManager.BoxContentTypes[reward.type];
		
		// Integer arithmetic that matches the slot layout: with 8 contents, index 3 gives 1080/8 =
		// 135 degrees.
		stopAngle = rollResult * 360 / box.contents.Count;
		
		if (reward.quantity > 1) {
			results[0] = "You won " + reward.quantity + " ";
		} else {
			results[0] = "You won ";
		}
		
		ItemScript item;
		switch (rewardType) {
			
			case "Item" : 
					item = InventoryController.theInstance.masterItemList[ int.Parse( reward.id ) ];
					results[0] += item.title + "!"; 
					break;
			
			case "Bundle" : 
					results[0] +=  "the " + reward.id + " bundle!";
					break;	
			
			case "Coins" :
					results[0] += "Coins!";
					break;
					
			case "Honor" :
					results[0] += "Hodor!";
					break;
					
			case "XP" :
					results[0] += "XP!";
					break;
			
		}
		
		results[0] += "\n\n(Click to dismiss)";
		
	}
	
	/// <summary>
	/// items[0] is the box index and the remaining entries are content indices. For example,
	/// {2,0,4} lists contents 0 and 4 of box 2.
	/// </summary>
	public virtual void OnRoll(int[] items) {
		
		selectedBox = items[0];
		
		MysteryBox box = MysteryBoxManager.boxList[selectedBox];
		MysteryBoxContents reward;
		string rewardType;
		int i;
		
		// A reply that holds only the box index means nothing was won, so a single message is
		// shown with no images.
		if (items.Length == 1) {
			results = new string[1];
			results[0] = "Oh no, it's empty!\nTry again..";
			resultImages = null;
			return;
		} 
		
		
		results = new string[items.Length-1];
		resultImages = new Texture2D[results.Length];
		
		
		for (i = 1; i < items.Length; i++) {
			results[i-1] = string.Empty;
			int itemIndex = items[i];
			reward = box.contents[  itemIndex  ];
			rewardType = MysteryBoxManager.BoxContentTypes[reward.type];
			
			ItemScript item;
			
			switch (rewardType) {
				
				case "Item" : 
						item = InventoryController.theInstance.masterItemList[ int.Parse( reward.id )];
						if (reward.quantity > 1) {
							results[i-1] = reward.quantity.ToString() + " " + item.title + "!\n";
						} else {
							results[i-1] = item.title + "!\n";
						}
						resultImages[i-1] = item.image;
						break;
				
				case "Bundle" : 
						// Appends to the empty string set at the start of the loop, unlike the
						// other cases, which assign.
						results[i-1] += reward.id + " bundle!\n";
						resultImages[i-1] = InventoryController.theInstance.genericItem.image;
						break;
				
				case "Coins" :
						results[i-1] = reward.quantity.ToString() + " Coins!\n";
						resultImages[i-1] = coinTex;
						break;
						
				case "Honor" :
						results[i-1] = reward.quantity.ToString() + " Hodor!\n";
						resultImages[i-1] = honorTex;
						break;
						
				case "XP" :
						results[i-1] = reward.quantity.ToString() + " XP!\n";
						resultImages[i-1] = xpTex;
						break;
				
			}
			
		}
		
	}
	
	/// <summary>
	/// items holds the box index, the number of boxes opened, then count content indices followed
	/// by count amounts. For example, {1,5,0,3,2,4} means box 1 and 5 boxes, with content 0 twice
	/// and content 3 four times.
	/// </summary>
	public virtual void OnMultiRoll(int[] items) {
		
		selectedBox = items[0];
		int qty = items[1];
		
		int count = (items.Length-2)/2;
		
		MysteryBox box = MysteryBoxManager.boxList[selectedBox];
		MysteryBoxContents box_content;
		string type;
		int amount;
		int i;
		int roll;
		
		results = new string[count+1];
		results[0] = "You received the following items from " + qty + " boxes:";
		
		for (i = 0; i < count; i++) {
			roll = items[2+i];
			amount = items[2+i+count];
			
			box_content = box.contents[  roll  ];
			type = MysteryBoxManager.BoxContentTypes[box_content.type];
			
			// The amount the manager sends is multiplied by the content's own quantity: 4 picks of
			// a content with quantity 10 show as 40.
			amount *= box_content.quantity;
			
			
			results[i+1] = "- " + amount + " ";
			
			ItemScript item;
			
			switch (type) {
				
				case "Item" : 
						item = InventoryController.theInstance.masterItemList[ int.Parse( box_content.id ) ];
						results[i+1] += item.title;
						break;
				
				case "Bundle" : 
						results[i+1] += box_content.id + " bundle";
						break;
				
				case "Coins" : 
				case "Honor" :
				case "XP" :
						results[i+1] += type;
						break;
				
			}
			
		}
		
	}
	
}
