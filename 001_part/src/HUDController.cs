using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The match HUD's controller (the scene's instance, GameControllerScript.hudController). It
/// drives the uGUI view HUDCtrl (hud): each frame it feeds it the viewed player's health, ammo,
/// reticle and zoom, the match time and scores, the name tags of the other players, the objective
/// markers and the player list, and it ticks the view's own fades. The rest of the game reaches
/// the HUD through the static calls here (messages, chat, kills, hits, progress, interaction).
/// </summary>
[Serializable]
public class HUDController : MonoBehaviour
{
	[NonSerialized]
	public static HUDController instance;

	/// <summary>
	/// Whether the match GUI lets the HUD show the other players' name tags.
	/// </summary>
	[NonSerialized]
	public static bool showPlayers = true;

	public HUDCtrl hud;

	public Color[] teamColors = new Color[] { new Color(0.3f, 0.55f, 1f, 1f), new Color(1f, 0.3f, 0.25f, 1f) };

	public GUIStyle backgroundFrame;

	public Texture2D mmPlayerIcon;

	/// <summary>
	/// Name tags further than this are not shown; within nameDetailDistance they show everything.
	/// </summary>
	public float nameDistance = 60f;

	public float nameDetailDistance = 20f;

	private static float hudScale = 1f;

	private static float bombExplodeTime = -1f;

	private static List<HUDObject> hudObjects = new List<HUDObject>();

	/// <summary>
	/// Set between OnMatchOpened and OnMatchClosed: the view's per-player name tags exist only
	/// then.
	/// </summary>
	private static bool matchOpened;

	private bool chatTyping;

	private bool playerListShown;

	private float playerListTimer;

	private bool showFPS;

	private float fpsTimer;

	private int fpsFrames;

	private float fps;

	private int leaderID = -1;

	public virtual void Awake()
	{
		if ((bool)instance && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		if (!hud)
		{
			hud = GetComponentInChildren<HUDCtrl>();
		}
		if ((bool)hud)
		{
			hud.chatMessageCallback = OnChatEntered;
			hud.chatCancelCallback = OnChatCancelled;
			if (hud.teamColors != null && hud.teamColors.Length >= 2)
			{
				teamColors = hud.teamColors;
			}
		}
	}

	public virtual void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	private static bool hasHUD()
	{
		return (bool)instance && (bool)instance.hud;
	}

	// ---- per frame

	public virtual void Update()
	{
		if (!hud)
		{
			return;
		}
		hud.OnUpdate();
		bool inMatch = NetworkFunctions.network != null && NetworkFunctions.network.isClient && ClientScript.sessionID != -1 && GameControllerScript.isActiveMatch;
		bool visible = inMatch && !GameSettingsController.hideHUD && !NavMenuViewController.IsVisible();
		hud.isActive = inMatch;
		if (HUDCtrl.IsVisible() != visible)
		{
			HUDCtrl.SetVisible(visible);
		}
		if (!inMatch)
		{
			return;
		}
		if ((bool)CameraControllerScript.theInstance)
		{
			hud.theCamera = CameraControllerScript.theInstance.mainCamera;
			hud.cameraTransform = CameraControllerScript.theInstance.transform;
		}
		updatePlayerInfo();
		updateMatchInfo();
		updatePlayerNames();
		updateHUDObjects();
		updatePlayerList();
		updateFPS();
	}

	public virtual void LateUpdate()
	{
		if ((bool)hud)
		{
			hud.OnLateUpdate();
		}
	}

	/// <summary>
	/// Health, ammo and reticle of the viewed player.
	/// </summary>
	private void updatePlayerInfo()
	{
		PlayerController pc = GameControllerScript.thePlayerController;
		if (!pc || !pc.networkPlayerScript || pc.networkPlayerScript.playerID < 0 || pc.networkPlayerScript.playerID >= ClientScript.players.Length)
		{
			hud.SetWeaponReticle(false, false, false, false, false);
			return;
		}
		Player p = ClientScript.players[pc.networkPlayerScript.playerID];
		if (p != null && pc.maxHealth > 0)
		{
			int health = Mathf.Max(0, p.damage);
			int percent = Mathf.CeilToInt(100f * Mathf.Min(health, pc.maxHealth) / pc.maxHealth);
			int armor = Mathf.Max(0, health - pc.maxHealth);
			hud.SetPlayerHealth(percent.ToString(), armor > 0 ? armor.ToString() : string.Empty);
		}
		WeaponsController w = pc.weaponsControllerScript;
		bool hasGun = (bool)w && (bool)w.currentGun && !pc.operable;
		if (hasGun)
		{
			if (w.currentGun.primaryUseReload)
			{
				hud.SetPlayerAmmo(w.getPrimaryRoundsInMagazine().ToString(), w.getPrimarySpareRounds().ToString());
			}
			else
			{
				hud.SetPlayerAmmo(string.Empty, string.Empty);
			}
		}
		bool hit = Time.time - pc.hitMarkerTime < 0.3f;
		hud.SetWeaponReticle((bool)pc.operable, pc.zooming, hit, false, hasGun && !pc.isIronSight());
	}

	/// <summary>
	/// Match time (or the bomb's), scores, and the leader.
	/// </summary>
	private void updateMatchInfo()
	{
		float remaining;
		if (bombExplodeTime > 0f && Time.time < bombExplodeTime)
		{
			remaining = bombExplodeTime - Time.time;
			hud.UpdateMatchTimer(ClientScript.formatTime(Mathf.CeilToInt(remaining)), true);
		}
		else if ((bool)ClientScript.theInstance)
		{
			remaining = Mathf.Max(0f, ClientScript.theInstance.getTimeRemaining());
			hud.UpdateMatchTimer(ClientScript.formatTime((int)remaining), remaining < 60f);
		}
		if (ClientScript.teamCount > 0 && ClientScript.teamScore != null)
		{
			int count = ClientScript.teamScore.Length;
			float[] percent = new float[count];
			for (int i = 0; i < count; i++)
			{
				percent[i] = ClientScript.scoreLimit > 0 ? Mathf.Clamp01((float)ClientScript.teamScore[i] / ClientScript.scoreLimit) : 0f;
			}
			hud.UpdateScores(ClientScript.teamScore, percent);
		}
		else if (ClientScript.player != null)
		{
			int best = -1;
			int bestScore = int.MinValue;
			for (int i = 0; i < ClientScript.players.Length; i++)
			{
				Player p = ClientScript.players[i];
				if (p != null && p.teamID != -2 && p.score > bestScore)
				{
					best = i;
					bestScore = p.score;
				}
			}
			// A new leader is announced; ClientScript.leader keeps who leads for the other screens.
			if (best != -1 && best != leaderID && bestScore > 0)
			{
				if (leaderID != -1)
				{
					string text = best == ClientScript.playerID ? Language.getText("HUD", "You have taken the lead!") : Language.getText("HUD", "^0 has taken the lead!").Replace("^0", ClientScript.players[best].playerName);
					printMessage(text, Color.yellow);
				}
				leaderID = best;
				ClientScript.leader = best;
			}
			int[] scores = new int[] { ClientScript.player.score, bestScore == int.MinValue ? 0 : bestScore };
			float[] percent = new float[2];
			for (int i = 0; i < 2; i++)
			{
				percent[i] = ClientScript.scoreLimit > 0 ? Mathf.Clamp01((float)scores[i] / ClientScript.scoreLimit) : 0f;
			}
			hud.UpdateScores(scores, percent);
		}
	}

	/// <summary>
	/// Name tags over the other players: near and in view, detailed when close; teammates always
	/// in view, enemies only when nothing is in the way.
	/// </summary>
	private void updatePlayerNames()
	{
		if (!matchOpened || ClientScript.players == null || !hud.theCamera)
		{
			return;
		}
		PlayerController viewed = GameControllerScript.thePlayerController;
		Vector3 cam = hud.cameraTransform.position;
		for (int i = 0; i < ClientScript.players.Length; i++)
		{
			Player p = ClientScript.players[i];
			if (p == null || !p.networkPlayerController || !p.networkPlayerController.thePlayerController)
			{
				continue;
			}
			PlayerController pc = p.networkPlayerController.thePlayerController;
			if (pc == viewed || !pc.theCharacter || !pc.theCharacter.gameObject.activeInHierarchy)
			{
				hud.UpdatePlayerVisibility(i, 0);
				continue;
			}
			Vector3 head = pc.theCharacter.transform.position + Vector3.up * 2.1f;
			float distance = (head - cam).magnitude;
			int level = 0;
			if (showPlayers && distance < nameDistance && RCUtils.isPointWithinView(hud.theCamera, head))
			{
				bool teammate = ClientScript.teamCount > 0 && p.teamID == ClientScript.teamID;
				bool clear = teammate || !Physics.Linecast(cam, head - Vector3.up * 0.5f, GameControllerScript.theInstance.visibilityIgnoreMask.value);
				if (clear)
				{
					level = distance < nameDetailDistance ? 2 : 1;
				}
			}
			hud.UpdatePlayerVisibility(i, level);
			if (level > 0)
			{
				hud.UpdatePlayerScreenPosition(i, head);
			}
		}
	}

	/// <summary>
	/// Objective markers on screen and on the minimap.
	/// </summary>
	private void updateHUDObjects()
	{
		if (!hud.theCamera)
		{
			return;
		}
		Vector3 cam = hud.cameraTransform.position;
		for (int i = hudObjects.Count - 1; i >= 0; i--)
		{
			HUDObject o = hudObjects[i];
			if (!o)
			{
				hudObjects.RemoveAt(i);
				continue;
			}
			if (o.isPlayerObject)
			{
				continue;
			}
			Transform t = (bool)o.primaryTransform ? o.primaryTransform : o.transform;
			float distance = (t.position - cam).magnitude;
			bool active = o.isActive && (o.alwaysDraw || o.maxDistance <= 0f || distance <= o.maxDistance);
			Vector3 screen = hud.theCamera.WorldToViewportPoint(t.position);
			if (screen.z < 0f)
			{
				// Behind the camera the marker sticks to the nearest edge.
				screen.x = screen.x < 0.5f ? 1f : 0f;
				screen.y = 0f;
				active = active && o.showOffscreen;
			}
			float alpha = (o.minDistance > 0f && distance < o.minDistance) ? Mathf.Clamp01(distance / o.minDistance) : 1f;
			int team = (int)o.curTeam - 1;
			int index = indexOfScreenObject(o);
			if (index != -1)
			{
				hud.UpdateScreenHudObject(index, active, alpha, o.progress, team, Mathf.RoundToInt(distance) + "m", screen);
			}
			hud.UpdateMinimapObjective(o, active);
		}
	}

	private int indexOfScreenObject(HUDObject o)
	{
		if (hud.screenHUDObjects == null)
		{
			return -1;
		}
		for (int i = 0; i < hud.screenHUDObjects.Count; i++)
		{
			if ((bool)hud.screenHUDObjects[i] && hud.screenHUDObjects[i].hudObject == o)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The player list shows while Match Info is held, or for a moment after a round.
	/// </summary>
	private void updatePlayerList()
	{
		bool show = (GameControllerScript.allowKeyInput && InputMapper.GetKey("Match Info")) || Time.time < playerListTimer;
		if (show != playerListShown)
		{
			setPlayerListVisible(show);
		}
		if (show)
		{
			fillPlayerList();
		}
	}

	private void fillPlayerList()
	{
		List<Player> list = new List<Player>();
		for (int i = 0; i < ClientScript.players.Length; i++)
		{
			Player p = ClientScript.players[i];
			if (p != null && p.teamID != -2)
			{
				list.Add(p);
			}
		}
		list.Sort((a, b) => b.score.CompareTo(a.score));
		if (ClientScript.teamCount > 0)
		{
			fillList(hud.Team1List, list, 0);
			fillList(hud.Team2List, list, 1);
			fillList(hud.NoTeamList, null, -1);
		}
		else
		{
			fillList(hud.NoTeamList, list, -1);
			fillList(hud.Team1List, null, 0);
			fillList(hud.Team2List, null, 1);
		}
	}

	private void fillList(HUDPlayerList column, List<Player> players, int team)
	{
		if (!column)
		{
			return;
		}
		if ((bool)column.title)
		{
			column.title.text = team == -1 ? string.Empty : getTeamName(team).ToUpper();
		}
		int row = 0;
		if (players != null)
		{
			foreach (Player p in players)
			{
				if (row >= column.players.Length)
				{
					break;
				}
				if (team != -1 && p.teamID != team)
				{
					continue;
				}
				Color c = p.id == ClientScript.playerID ? Color.yellow : (team == -1 ? Color.white : teamColors[team]);
				column.players[row].Set(p.id, p.playerName, p.clanName, p.score, p.kills, p.deaths, c);
				row++;
			}
		}
		for (; row < column.players.Length; row++)
		{
			column.players[row].Clear();
		}
	}

	private void updateFPS()
	{
		if (!showFPS)
		{
			return;
		}
		fpsFrames++;
		if (Time.time >= fpsTimer)
		{
			fps = fpsFrames / Mathf.Max(0.001f, Time.time - fpsTimer + 1f);
			fpsFrames = 0;
			fpsTimer = Time.time + 1f;
			int ping = 0;
			if (NetworkFunctions.network.connections != null && NetworkFunctions.network.connections.Count > 0 && NetworkFunctions.network.connections[0] != null)
			{
				ping = NetworkFunctions.network.connections[0].ping;
			}
			hud.UpdateStats(0, ping, fps);
		}
	}

	// ---- instance calls

	public virtual void printMessage(string msg, Color c)
	{
		printMessage(msg, c, 3f, false);
	}

	public virtual void printMessage(string msg, Color c, float time, bool persist)
	{
		if ((bool)hud)
		{
			hud.PrintMessage(msg, c, time, persist);
		}
	}

	/// <summary>
	/// A team's name: the clan's in a clan match, else the team colour's.
	/// </summary>
	public virtual string getTeamName(int team)
	{
		string opponent = team == 0 ? ClientScript.opponent1 : (team == 1 ? ClientScript.opponent2 : string.Empty);
		if (!string.IsNullOrEmpty(opponent) && opponent != "_P")
		{
			return opponent;
		}
		if (team == 0)
		{
			return Language.getText("HUD", "Blue Team");
		}
		if (team == 1)
		{
			return Language.getText("HUD", "Red Team");
		}
		return string.Empty;
	}

	public virtual void resetHitDirections()
	{
		if ((bool)hud)
		{
			hud.ClearHitAndDeathIndicators();
		}
	}

	public virtual void addHitDirectionIndicator(Vector3 location)
	{
		if ((bool)hud)
		{
			hud.AddHitDirectionIndicator(location);
		}
	}

	public virtual void setPlayerListVisible(bool visible)
	{
		playerListShown = visible;
		if (!visible)
		{
			playerListTimer = 0f;
		}
		if ((bool)hud)
		{
			hud.SetPlayerListVisible(visible);
			if (visible)
			{
				fillPlayerList();
			}
		}
	}

	/// <summary>
	/// Shows the player list for a few seconds (after a round).
	/// </summary>
	public virtual void showPlayerListTimed()
	{
		playerListTimer = Time.time + 5f;
	}

	public virtual void AddChat(int senderID, string sender, string message, Color color, ChatMessageType type)
	{
		if ((bool)hud)
		{
			hud.AddChat(senderID, sender, message, color, type);
		}
	}

	/// <summary>
	/// Opens or closes the chat input; while it is open the game takes no keys.
	/// </summary>
	public virtual void SetChatTyping(bool typing)
	{
		chatTyping = typing;
		if ((bool)hud)
		{
			// The field sends in the chat's mode (the setting, team chat by default).
			if (typing)
			{
				hud.SetChatMode(NetworkChatScript.chatMode, chatModeNames[NetworkChatScript.chatMode]);
			}
			hud.SetChatTyping(typing);
		}
	}

	private static readonly string[] chatModeNames = new string[] { "Chat", "Team Chat", "Friend Chat", "Private Message", "Clan Chat" };

	private void OnChatEntered(int mode, string text)
	{
		if ((bool)NetworkChatScript.theInstance)
		{
			NetworkChatScript.theInstance.SendChat(mode, text);
		}
		SetChatTyping(false);
	}

	private void OnChatCancelled()
	{
		SetChatTyping(false);
	}

	public virtual void SetScale(float scale)
	{
		hudScale = scale;
		if ((bool)hud)
		{
			hud.UpdateUIScale(scale);
		}
	}

	/// <summary>
	/// Switches the stats line (ping, frame rate) on or off.
	/// </summary>
	public virtual void ShowFPS()
	{
		showFPS = GameSettingsController.displayFPS;
		if ((bool)hud)
		{
			hud.SetStatsEnabled(showFPS);
		}
	}

	public virtual void OnSaveSettings()
	{
		ShowFPS();
		SetScale(hudScale);
		if ((bool)hud)
		{
			hud.SetChatEnabled(!GameSettingsController.hideChat);
			hud.SetItemBindings(getItemKeys());
		}
	}

	/// <summary>
	/// The item bar shows the items in the local player's first four quickbar slots (26 to 29), where
	/// the lobby equips consumables.
	/// </summary>
	public virtual void OnEquippedItemsLoaded()
	{
		if (!hud || InventoryController.equipedItems == null || !InventoryViewController.instance)
		{
			return;
		}
		ItemReference[] items = new ItemReference[4];
		float[] timers = new float[4];
		float[] cooldowns = new float[4];
		for (int i = 0; i < 4; i++)
		{
			InventoryItem item = (26 + i < InventoryController.equipedItems.Length) ? InventoryController.equipedItems[26 + i] : null;
			if (item != null)
			{
				items[i] = InventoryViewController.instance.GetItemReference(item.id, InventoryState.Required);
				if (items[i] != null)
				{
					items[i].count = InventoryController.getItemCount(item.id);
				}
			}
			cooldowns[i] = 1f;
		}
		hud.UpdateItemBar(items, timers, cooldowns, true);
		hud.SetItemBindings(getItemKeys());
	}

	private static string[] getItemKeys()
	{
		string[] keys = new string[instance.hud.itemObjects.Length];
		for (int i = 0; i < keys.Length; i++)
		{
			KeyBinding binding = InputMapper.GetKeyBinding("Item " + (i + 1));
			keys[i] = binding != null && binding.primaryKey != KeyCode.None ? binding.primaryKey.ToString() : string.Empty;
		}
		return keys;
	}

	public virtual void OnPlayerJoined(int id, int role, int team, int playerClass, string playerName, string clanName, int level)
	{
		if (matchOpened && (bool)hud && hud.classSprites != null && hud.classSprites.Length > 0)
		{
			hud.OnPlayerJoined(id, role, team, Mathf.Clamp(playerClass, 0, hud.classSprites.Length - 1), playerName, clanName, level);
		}
	}

	public virtual void UpdateConsumableCount(int slot, int count)
	{
		// The bar holds quickbar slots 26 to 29.
		int barSlot = slot >= 26 ? slot - 26 : slot;
		if ((bool)hud && barSlot >= 0 && barSlot < hud.itemObjects.Length)
		{
			hud.UpdateConsumableCount(barSlot, count);
		}
	}

	// ---- static calls

	/// <summary>
	/// Marks a player's name tag while the player is spawn protected.
	/// </summary>
	public static void SetPlayerInvincible(int id, bool invincible)
	{
		if (matchOpened && hasHUD() && id >= 0)
		{
			instance.hud.SetPlayerInvincibleState(id, invincible);
		}
	}

	/// <summary>
	/// What a player said, over the player's name tag.
	/// </summary>
	public static void ShowPlayerChat(int id, string message)
	{
		if (matchOpened && hasHUD() && id >= 0)
		{
			instance.hud.ShowPlayerChat(id, message);
		}
	}

	/// <summary>
	/// Hides a player's name tag (the player is gone).
	/// </summary>
	public static void HidePlayer(int id)
	{
		if (matchOpened && hasHUD() && id >= 0)
		{
			instance.hud.UpdatePlayerVisibility(id, 0);
		}
	}

	public static bool IsChatActive()
	{
		return hasHUD() && instance.chatTyping;
	}

	public static void OnBeginGame()
	{
		bombExplodeTime = -1f;
		if (hasHUD())
		{
			instance.hud.OnBeginGame();
		}
	}

	public static void OnEndGame()
	{
		bombExplodeTime = -1f;
		if (hasHUD())
		{
			instance.hud.OnEndGame();
		}
	}

	/// <summary>
	/// A match was joined: the HUD starts clean.
	/// </summary>
	public static void OnMatchOpened()
	{
		bombExplodeTime = -1f;
		if (!hasHUD())
		{
			return;
		}
		HUDCtrl.OnMatchOpened();
		matchOpened = true;
		instance.SetChatTyping(false);
		instance.OnSaveSettings();
		instance.OnEquippedItemsLoaded();
	}

	public static void OnMatchClosed()
	{
		bombExplodeTime = -1f;
		hudObjects.Clear();
		matchOpened = false;
		if (hasHUD())
		{
			HUDCtrl.OnMatchClosed();
			instance.SetChatTyping(false);
			instance.setPlayerListVisible(false);
		}
	}

	/// <summary>
	/// The bomb was planted: the timer counts down to the explosion.
	/// </summary>
	public static void OnPlantedBomb(float explodeTime)
	{
		bombExplodeTime = explodeTime;
		if (hasHUD())
		{
			instance.printMessage(Language.getText("HUD", "The bomb has been planted!"), Color.yellow);
		}
	}

	/// <summary>
	/// The local player spawned: the HUD shows its name and class, is laid out for the mode (its
	/// teams and round, known by now), and name tags colour by its team.
	/// </summary>
	public static void OnSpawnedPlayer(int id, int team, int playerClass, string playerName)
	{
		if (!hasHUD())
		{
			return;
		}
		instance.hud.SetPlayerNameAndClass(playerName, playerClass, team);
		GameMode mode = GameModeManager.getItem(ClientScript.gameType);
		int rounds = mode != null ? mode.rounds : 0;
		instance.hud.SetGameMode(ClientScript.teamCount, rounds, rounds > 0 ? Language.getText("HUD", "Round") + " " + (GameModeController.round + 1) : string.Empty);
		if (matchOpened)
		{
			instance.hud.UpdatePlayerNamesByTeam(ClientScript.teamCount > 0 ? team : -1);
		}
		instance.hud.OnExitVehicle();
		instance.OnEquippedItemsLoaded();
	}

	/// <summary>
	/// The view moved to another player: its name shows and the weapon slots are redrawn.
	/// </summary>
	public static void OnSpectatedPlayerChanged()
	{
		if (!hasHUD())
		{
			return;
		}
		PlayerController pc = GameControllerScript.thePlayerController;
		if (!pc || !pc.networkPlayerScript || pc.networkPlayerScript.playerID < 0)
		{
			instance.hud.SetWeaponReticle(false, false, false, false, false);
			return;
		}
		Player p = ClientScript.players[pc.networkPlayerScript.playerID];
		int playerClass = ClientScript.GetPlayerClass(p);
		instance.hud.SetPlayerNameAndClass(pc.playerName, playerClass, pc.teamID);
		bool hasPrimary = (bool)pc.weaponSlot[0];
		bool hasSecondary = (bool)pc.weaponSlot[1];
		instance.hud.SetWeaponsEnabled(hasPrimary, hasSecondary, hasPrimary ? (int)pc.weaponSlot[0].type : 0, hasSecondary ? (int)pc.weaponSlot[1].type : 0);
		instance.resetHitDirections();
	}

	/// <summary>
	/// A seat of a vehicle the local player is in, or has just left, changed (OperableController):
	/// while in it the HUD shows the vehicle and who rides in it.
	/// </summary>
	public static void OnVehicleSeatsChanged(OperableController o)
	{
		if (!hasHUD())
		{
			return;
		}
		if (!o.getLocalPlayer())
		{
			instance.hud.OnExitVehicle();
			return;
		}
		List<string> passengers = new List<string>();
		foreach (OperableSeat seat in o.seats)
		{
			if ((bool)seat && (bool)seat.playerController)
			{
				passengers.Add(seat.playerController.playerName);
			}
		}
		instance.hud.OnEnterVehicle(o.operableBehavior is StationaryController);
		instance.hud.OnVehiclePassengerChanged(passengers.ToArray());
	}

	/// <summary>
	/// Shows the capture progress of an objective the local player stands at.
	/// </summary>
	public static void ShowProgress(HUDObject o)
	{
		if (!hasHUD() || !o)
		{
			return;
		}
		int team = (int)o.curTeam - 1;
		instance.hud.ShowProgress(o.progress, team, o.primarySpriteID, o.letter);
		instance.hud.SetProgressPlayerCount(o.team1Count, o.team2Count);
	}

	public static void HideProgress()
	{
		if (hasHUD())
		{
			instance.hud.HideProgress(false);
		}
	}

	public static void ShowInteract(object o, string message)
	{
		if (hasHUD())
		{
			instance.hud.ShowInteract(o, message);
		}
	}

	public static void HideInteract(object o)
	{
		if (hasHUD())
		{
			instance.hud.HideInteract(o, false);
		}
	}

	public static void AddHUDObject(HUDObject o)
	{
		if (!o || hudObjects.Contains(o))
		{
			return;
		}
		hudObjects.Add(o);
		if (hasHUD() && !o.isPlayerObject)
		{
			instance.hud.AddScreenHUDObject(o);
			instance.hud.AddMinimapObjective(o);
		}
	}

	public static void RemoveHUDObject(HUDObject o)
	{
		hudObjects.Remove(o);
		if (hasHUD() && (bool)o)
		{
			instance.hud.RemoveScreenHUDObject(o.id);
			instance.hud.RemoveMinimapObjective(o.id);
		}
	}

	public static void AddDamageDisplay(Transform t, Vector3 position, int damage, Color color)
	{
		if (hasHUD())
		{
			instance.hud.AddDamageDisplay(t, position, damage, color);
		}
	}

	public static void AddHealthBar(Transform t, SpawnableObject spawnable, Bounds bounds, bool occupied)
	{
		if (hasHUD() && (bool)spawnable)
		{
			instance.hud.AddHealthBar(new HealthBarDisplay(spawnable, t, bounds, occupied));
		}
	}

	public static void addDeathIndicator(Vector3 position, int team)
	{
		if (hasHUD())
		{
			instance.hud.AddDeathIndicator(position, team);
		}
	}

	/// <summary>
	/// A kill in the kill feed: the attacker, how (knife, headshot, explosive or the weapon), and
	/// the victim, each in the team's colour.
	/// </summary>
	public static void PrintConsoleMessage(Player attacker, Player victim, int method)
	{
		if (!hasHUD() || victim == null)
		{
			return;
		}
		string how;
		if (method == 8)
		{
			how = Language.getText("HUD", "Knife");
		}
		else if (method == 7)
		{
			how = Language.getText("HUD", "Headshot");
		}
		else if (method == 1)
		{
			how = Language.getText("HUD", "Run Over");
		}
		else if (method == 4 || method == 9)
		{
			how = Language.getText("HUD", "Explosive");
		}
		else if (method == -1 || method == -2 || method == 10)
		{
			how = Language.getText("HUD", "Died");
		}
		else
		{
			how = Language.getText("HUD", "Killed");
		}
		if (attacker == null || attacker == victim)
		{
			instance.hud.AddKillFeed(new string[] { victim.playerName, how }, new Color[] { instance.nameColor(victim), Color.white }, new int[] { victim.teamID < 0 ? -1 : victim.teamID, -1 });
			return;
		}
		instance.hud.AddKillFeed(new string[] { attacker.playerName, how, victim.playerName }, new Color[] { instance.nameColor(attacker), Color.white, instance.nameColor(victim) }, new int[] { attacker.teamID < 0 ? -1 : attacker.teamID, -1, victim.teamID < 0 ? -1 : victim.teamID });
	}

	private Color nameColor(Player p)
	{
		if (p.id == ClientScript.playerID)
		{
			return Color.yellow;
		}
		if (ClientScript.teamCount > 0 && p.teamID >= 0 && p.teamID < teamColors.Length)
		{
			return teamColors[p.teamID];
		}
		return Color.white;
	}

	/// <summary>
	/// Shows the tracked missions: up to three of the active ones with their first objective's
	/// progress (only when mission tracking is on).
	/// </summary>
	public static void UpdateActiveMissions(PlayerAchievement changed, bool reset)
	{
		if (!hasHUD())
		{
			return;
		}
		HUDMissionObject[] slots = new HUDMissionObject[] { instance.hud.mission1, instance.hud.mission2, instance.hud.mission3 };
		List<PlayerAchievement> missions = AchievementController.activeMissions;
		bool show = GameSettingsController.missionTracking && missions != null && missions.Count > 0;
		if (instance.hud.missionTrackingParent.gameObject.activeSelf != show)
		{
			instance.hud.missionTrackingParent.gameObject.SetActive(show);
		}
		for (int i = 0; i < slots.Length; i++)
		{
			if (!slots[i])
			{
				continue;
			}
			PlayerAchievement pa = (show && i < missions.Count) ? missions[i] : null;
			if (pa == null || pa.achievement == null || pa.objectiveProgress == null || pa.objectiveProgress.Length == 0)
			{
				slots[i].Clear();
				continue;
			}
			AchievementRank[] ranks = pa.achievement.ranks;
			int target = (ranks != null && ranks.Length > 0 && ranks[ranks.Length - 1].objectiveValues.Length > 0) ? ranks[ranks.Length - 1].objectiveValues[0] : 0;
			slots[i].Set(pa.achievement.achievementName, pa.objectiveProgress[0], target);
		}
	}

	/// <summary>
	/// An achievement was earned in the match: it is announced in the message line and the chat.
	/// </summary>
	public static void DisplayEarnedAchievement(Achievement achievement, PlayerAchievement playerAchievement)
	{
		if (!hasHUD() || achievement == null)
		{
			return;
		}
		string text = Language.getText("HUD", "Achievement earned:") + " " + achievement.achievementName;
		instance.printMessage(text, new Color(1f, 0.6f, 0f, 1f), 5f, false);
		instance.AddChat(-1, string.Empty, text, new Color(1f, 0.6f, 0f, 1f), ChatMessageType.Award);
		UpdateActiveMissions(playerAchievement, false);
	}

	/// <summary>
	/// The scale the HUD draws at: the player's HUD scale times the canvas's.
	/// </summary>
	public static float GetActualScale()
	{
		if (!hasHUD())
		{
			return hudScale;
		}
		return hudScale * instance.hud.GetScaleFactor();
	}

	/// <summary>
	/// Forgets the match's leader (free-for-all scores).
	/// </summary>
	public static void resetLeader()
	{
		if ((bool)instance)
		{
			instance.leaderID = -1;
		}
	}
}
