using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Social-list entry. level, pool and pool_top are cached from xp and used by validateAntiHack.
/// In a match the same class is a player of the game session (the match members below): on the
/// game server each one belongs to a NetworkUser, on a client each is an entry of ClientScript.players.
/// </summary>
public class Player
{
    public int userID;
    public string playerName;
    public string profileText = string.Empty;
    public int level;
    public int pool;
    public int pool_top;
    public int xp;
    public UnityEngine.Texture flag;
    public int role;
    public int rank;
    public int newMessageCount = 0;
    public UnityScript.Lang.Array messages;
    public bool isOnline;
    public GameSessionInfo activeGame;
    public bool requested;
    public bool enabled = true;
    public Player() {
        messages = new UnityScript.Lang.Array();
    }
    /// <summary>
    /// The match code passes the player's id in the session here, the social lists a user id (or
    /// -1); both are set, and each caller then sets the other one it knows.
    /// </summary>
    public Player(int userID) : this() {
        this.userID = userID;
        this.id = userID;
    }
    /// <summary>
    /// A player of the game server, for a user that has just connected (null for an AI player).
    /// </summary>
    public Player(NetworkUser user) : this() {
        networkPlayer = user;
        responseTime = Time.time;
    }
    public virtual void updateAntiHack() {
        level = ProgressionController.getLevel(xp);
        pool = ProgressionController.getPool(level);
        pool_top = ProgressionController.getPoolTop(level);
    }
    /// <summary>
    /// Returns false and refreshes the cache when the pool no longer matches xp.
    /// </summary>
    public virtual bool validateAntiHack() {
        if (pool != ProgressionController.getPool(ProgressionController.getLevel(xp))) {
            updateAntiHack();
            return false;
        }
        return true;
    }

    // =============================================================================================
    // The match: identity and connection

    public NetworkUser networkPlayer;
    public Player_NetworkView networkConnection;
    public NetworkPlayerScript networkPlayerController;
    /// <summary>
    /// The player's place in ServerScript.players; id is its place in its game session (and in
    /// ClientScript.players), sessionID the session. Unset is GameConfigs.NO_ID.
    /// </summary>
    public int serverID = GameConfigs.NO_ID;
    public int id = GameConfigs.NO_ID;
    public int sessionID = GameConfigs.NO_ID;
    /// <summary>
    /// -1 no team, -2 not yet in the game, -3 the match has ended for the player.
    /// </summary>
    public int teamID = -1;
    public int adminRole = PlayerAdminRole.None;
    public SignedData signedData;
    public bool isAI;
    /// <summary>
    /// The build of the player's client.
    /// </summary>
    public int version;
    public string clanName = string.Empty;
    public int typeID;
    public int infantryClass;
    public bool isFriend;
    public bool isClan;
    public bool joined;

    // Connection checks (NetworkFunctions.pingServer, ClientScript, GameSession)
    public float clientTime;
    public float timePassed;
    public float lastStateTimestamp;
    private float responseTime;

    /// <summary>
    /// When the player was last heard from: its last message on the game server.
    /// </summary>
    public float lastResponse {
        get {
            SocketConnection socket = networkPlayer != null ? networkPlayer.socket : null;
            return socket != null ? Mathf.Max(responseTime, socket.lastReceiveTime) : responseTime;
        }
        set {
            responseTime = value;
        }
    }

    // Vote kick
    public bool voted;
    public int voteKickAttempts;
    public float allowVoteKickTime;

    // Anti-cheat timers of the weapons and seats (set when they change)
    public float exitOperableTimer;
    public float primaryFireRateTimer = -1;
    public float primaryReloadRateTimer = -1;
    public float secondaryFireRateTimer = -1;
    public float secondaryReloadRateTimer = -1;

    // =============================================================================================
    // The match: score and state

    public int score;
    public int kills;
    public int deaths;
    public int suicides;
    public int totalSuicides;
    public int streak;
    public int headStreak;
    public int knifeStreak;
    public int xpEarned;
    public int honorsEarned;
    /// <summary>
    /// Health left; characterHealth is the full health (-1 until the server sets it).
    /// </summary>
    public int damage;
    public int characterHealth = -1;
    public bool isDead;
    public float deathTime;
    public int sortOrder;
    /// <summary>
    /// The push the body gets when the player dies.
    /// </summary>
    public Vector3 velocity;
    public Player lastAttacker;
    /// <summary>
    /// Blocks of profile statistics gathered in the match: all classes first, then one per class
    /// played. Sent to the master server with the result (MSConnectionServerSide.submitProfileStats).
    /// </summary>
    public PlayerStats[] stats;
    public float timePlayedTimer;

    private List<Player> attackers = new List<Player>();
    private float battleStartTime;
    private int operableDamage;
    private float lastDamageTime;

    // Equipment
    public InventoryItem[] equipedItems = new InventoryItem[50];
    public byte[] equipedItemData;
    /// <summary>
    /// False for a slot while the master server has not yet confirmed its last use.
    /// </summary>
    public bool[] isEquippedItemReady = newReadySlots();
    /// <summary>
    /// Item id to the time (Time.time) its spawn cooldown ends.
    /// </summary>
    public Dictionary<int, float> itemCoolDowns;

    // Achievements and missions, by achievement id (made at the first progress)
    public PlayerAchievement[] playerAchievements;
    public PlayerAchievement[] playerMissions = new PlayerAchievement[AchievementController.maxActiveMissions];

    private static bool[] newReadySlots() {
        bool[] ready = new bool[50];
        for (int i = 0; i < ready.Length; i++)
            ready[i] = true;
        return ready;
    }

    // =============================================================================================
    // Score

    public virtual void addScore(int points) {
        score += points;
    }

    public virtual void addKills(int count) {
        kills += count;
        addStats(PlayerStatType.Kills, count);
    }

    public virtual void addDeaths(int count) {
        deaths += count;
        addStats(PlayerStatType.Deaths, count);
    }

    public virtual void addSuicides(int count) {
        suicides += count;
        addStats(PlayerStatType.Suicides, count);
    }

    /// <summary>
    /// Counts value into the all-classes block and the block of the class played now.
    /// </summary>
    public virtual void addStats(PlayerStatType type, float value) {
        getStatsBlock(PlayerStats.allClasses).addStat(type, value);
        PlayerStatsClass playedClass = getClassStats();
        if (playedClass != PlayerStatsClass.All)
            getStatsBlock((int)playedClass).addStat(type, value);
        if (type == PlayerStatType.VehiclePointsEarned)
            operableDamage += (int)value;
    }

    private PlayerStats getStatsBlock(int statsClass) {
        if (stats == null)
            stats = new PlayerStats[] { new PlayerStats() };
        foreach (PlayerStats block in stats) {
            if (block.statsClass == statsClass)
                return block;
        }
        PlayerStats added = new PlayerStats(statsClass);
        PlayerStats[] grown = new PlayerStats[stats.Length + 1];
        Array.Copy(stats, grown, stats.Length);
        grown[stats.Length] = added;
        stats = grown;
        return added;
    }

    /// <summary>
    /// Clears the statistics once they have been sent.
    /// </summary>
    public virtual void resetPlayerStats() {
        if (stats == null)
            return;
        foreach (PlayerStats block in stats)
            block.reset();
    }

    /// <summary>
    /// The class the player plays now: the seat's vehicle class (Passenger off the driver's seat),
    /// else the infantry class.
    /// </summary>
    public virtual PlayerStatsClass getClassStats() {
        PlayerController pc = networkPlayerController != null ? networkPlayerController.thePlayerController : null;
        if (pc != null && pc.operable != null) {
            OperableSeat seat = pc.operable.getPlayerSeat(pc);
            if (seat == null || seat.type != SeatType.Driver)
                return PlayerStatsClass.Passenger;
            OperableData data = pc.operable.spawnable != null ? SpawnableDataManager.GetItem(pc.operable.spawnable.itemID) as OperableData : null;
            if (data != null) {
                switch (data.operableClass) {
                case OperableClass.Tank: return PlayerStatsClass.Tank;
                case OperableClass.APC: return PlayerStatsClass.APC;
                case OperableClass.Transport: return PlayerStatsClass.Transport;
                case OperableClass.AntiAir: return PlayerStatsClass.AntiAir;
                case OperableClass.Artillery: return PlayerStatsClass.Artillery;
                case OperableClass.TransportHelicopter: return PlayerStatsClass.TransportHelicopter;
                default: return PlayerStatsClass.AttackHelicopter;
                }
            }
            return PlayerStatsClass.Tank;
        }
        if (infantryClass >= 0 && infantryClass <= 3)
            return (PlayerStatsClass)(infantryClass + (int)PlayerStatsClass.Assault);
        return PlayerStatsClass.All;
    }

    public virtual bool hasRespawns(int respawnLimit) {
        return respawnLimit == -1 || deaths <= respawnLimit;
    }

    // =============================================================================================
    // Damage and kills

    public virtual void addAttacker(Player attacker) {
        if (attacker != null && attacker != this && !attackers.Contains(attacker))
            attackers.Add(attacker);
    }

    public virtual void clearAttackers() {
        attackers.Clear();
    }

    public virtual void addDamageDone(int amount, float time) {
        addStats(PlayerStatType.DamageDone, amount);
        lastDamageTime = time;
    }

    /// <summary>
    /// Damage done to vehicles in this match (the VehiclePointsEarned counted).
    /// </summary>
    public virtual int getOperableDamage() {
        return operableDamage;
    }

    public virtual void resetOperableDamage() {
        operableDamage = 0;
    }

    // =============================================================================================
    // Rewards

    /// <summary>
    /// Adds a reward, with the master server's multipliers and the player's XP boost: the server
    /// counts it into what the match earns, a client also shows it to the local player (when it has
    /// a name).
    /// </summary>
    public virtual void addReward(string rewardName, int xp, int honors, Vector3 position) {
        xp = Mathf.RoundToInt(xp * RewardController.xpMultiplier * getBoostXP());
        honors = Mathf.RoundToInt(honors * RewardController.honorsMultiplier);
        xpEarned += xp;
        honorsEarned += honors;
        addStats(PlayerStatType.XP, xp);
        addStats(PlayerStatType.Honors, honors);
        if (NetworkFunctions.network.isServer || id != ClientScript.playerID || string.IsNullOrEmpty(rewardName))
            return;
        HUDReward notice = new HUDReward(2);
        notice.text[0] = rewardName.ToUpper();
        if (xp > 0)
            notice.text[1] = "+" + xp + " " + Language.getText("Store", "XP");
        if (honors > 0)
            notice.text[1] = (notice.text[1] + "  +" + honors + " " + Language.getText("Store", "Honors")).Trim();
        RewardGUI.AddReward(notice);
    }

    /// <summary>
    /// A client's local kill notice (ClientScript.killPlayer): vehicleType 1 a ground vehicle, 2 an
    /// aircraft; killType 0 knife, 1 head shot, 2 explosive, 3 long range, 4 vehicle, -1 plain. The
    /// last two numbers, when not -1, are the xp and honors it pays.
    /// </summary>
    public virtual void addReward(int vehicleType, int killType, int xp, int honors) {
        string rewardName;
        if (vehicleType == 1)
            rewardName = Language.getText("HUD", "Vehicle Kill!");
        else if (vehicleType == 2)
            rewardName = Language.getText("HUD", "Aircraft Kill!");
        else if (killType == 0)
            rewardName = Language.getText("HUD", "Knife Kill!");
        else if (killType == 1)
            rewardName = Language.getText("HUD", "Head Shot!");
        else if (killType == 2)
            rewardName = Language.getText("HUD", "Explosive Kill!");
        else if (killType == 3)
            rewardName = Language.getText("HUD", "Long Range Kill!");
        else
            rewardName = Language.getText("HUD", "Kill!");
        if (id == ClientScript.playerID && ClientScript.matchStats != null)
            ClientScript.matchStats.logStat(rewardName, Mathf.Max(0, xp), Mathf.Max(0, honors));
        addReward(rewardName, Mathf.Max(0, xp), Mathf.Max(0, honors), GameControllerScript.nullPosition);
    }

    public virtual void reward_Kill(string message, Vector3 position) {
        addReward(message, RewardController.xpPerKill, RewardController.honorsPerKill, position);
    }

    public virtual void reward_Headshot(Vector3 position) {
        addReward(Language.getText("HUD", "Head Shot!"), RewardController.xpHeadKill, RewardController.honorsHeadKill, position);
    }

    public virtual void reward_KnifeKill(Vector3 position) {
        addReward(Language.getText("HUD", "Knife Kill!"), RewardController.xpKnifeKill, RewardController.honorsKnifeKill, position);
    }

    /// <summary>
    /// A kill that extends a streak: paid as the kind of kill it was (method 7 head shot, 8 knife),
    /// shown with the streak's message; the streaks are kept as bests.
    /// </summary>
    public virtual void reward_KillStreak(int method, string message, Vector3 position) {
        if (method == 7)
            addReward(message, RewardController.xpHeadKill, RewardController.honorsHeadKill, position);
        else if (method == 8)
            addReward(message, RewardController.xpKnifeKill, RewardController.honorsKnifeKill, position);
        else
            addReward(message, RewardController.xpPerKill, RewardController.honorsPerKill, position);
        addStats(PlayerStatType.KillStreak, streak);
        addStats(PlayerStatType.HeadStreak, headStreak);
        addStats(PlayerStatType.KnifeStreak, knifeStreak);
    }

    /// <summary>
    /// This player was killed by killer: everyone else who damaged it gets an assist, and on the
    /// server is told so (RewardAssistedKill).
    /// </summary>
    public virtual void reward_AssistedKill(Player killer, Vector3 position) {
        foreach (Player assistant in attackers.ToArray()) {
            if (assistant == null || assistant == killer || assistant.id == GameConfigs.NO_ID)
                continue;
            assistant.addReward(string.Empty, RewardController.xpPerAssistedKill, RewardController.honorsPerAssistedKill, position);
            assistant.addStats(PlayerStatType.Assists, 1f);
            if (NetworkFunctions.network.isServer && !assistant.isAI)
                NetworkFunctions.network.RPC(GameNetworkCommand.RewardAssistedKill, assistant.networkPlayer, id);
        }
    }

    /// <summary>
    /// The match's win reward: placement 0 first, 1 second, 2 third (free for all), 3 the winning
    /// team. First and a team win get the game mode's full reward, second two thirds, third one third.
    /// </summary>
    public virtual void reward_Wins(int placement) {
        GameMode mode = getGameMode();
        float share = placement == 1 ? 2f / 3f : (placement == 2 ? 1f / 3f : 1f);
        int xp = mode != null ? Mathf.RoundToInt(mode.xpReward * share) : 0;
        int honors = mode != null ? Mathf.RoundToInt(mode.honorReward * share) : 0;
        string rewardName = placement == 3 ? Language.getText("HUD", "Victory!") : Language.getText("HUD", "Winner!");
        int xpBefore = xpEarned, honorsBefore = honorsEarned;
        addReward(rewardName, xp, honors, GameControllerScript.nullPosition);
        // The local player's match result (a special stat, "_" in its name): the results' stats
        // add what it paid after the subtotal.
        if (id == ClientScript.playerID && ClientScript.matchStats != null)
            ClientScript.matchStats.logStat("_" + rewardName, xpEarned - xpBefore, honorsEarned - honorsBefore);
        if (placement == 0)
            addStats(PlayerStatType.Wins, 1f);
        else if (placement == 3)
            addStats(PlayerStatType.TeamWins, 1f);
    }

    private GameMode getGameMode() {
        if (NetworkFunctions.network.isServer) {
            GameSession session = ServerScript.gameSessions != null && sessionID >= 0 && sessionID < ServerScript.gameSessions.Length ? ServerScript.gameSessions[sessionID] : null;
            return session != null ? session.gameMode : null;
        }
        return GameControllerScript.gameModeController != null ? GameControllerScript.gameModeController.gameMode : null;
    }

    // =============================================================================================
    // Time played

    /// <summary>
    /// The player's character is in the game: battle time runs, and so does the time played if it
    /// was not running.
    /// </summary>
    public virtual void startBattleTime() {
        battleStartTime = Time.time;
        if (timePlayedTimer < 1)
            timePlayedTimer = Time.time;
    }

    public virtual void stopBattleTime() {
        if (battleStartTime <= 0)
            return;
        addStats(PlayerStatType.BattleTime, Time.time - battleStartTime);
        battleStartTime = 0;
    }

    /// <summary>
    /// Seconds played since the time played was last submitted (0 when it is not running).
    /// </summary>
    public virtual float getTimePlayed() {
        return timePlayedTimer >= 1 ? Time.time - timePlayedTimer : 0f;
    }

    // =============================================================================================
    // Equipment and boosts

    public virtual int getItemSlot(int itemID) {
        if (equipedItems == null)
            return -1;
        for (int i = 0; i < equipedItems.Length; i++) {
            if (equipedItems[i] != null && equipedItems[i].id == itemID)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// True when the item is equipped, or is the default weapon of an empty weapon slot.
    /// </summary>
    public virtual bool isEquipped(int itemID) {
        if (getItemSlot(itemID) != -1)
            return true;
        for (int slot = 0; slot < 3; slot++) {
            if ((equipedItems == null || slot >= equipedItems.Length || equipedItems[slot] == null) && InventoryController.getWeaponSlot(typeID, infantryClass, slot) == itemID)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Puts the weapon itemID in its slot (the base camp's weapon rack) and re-equips the character.
    /// </summary>
    public virtual void setWeapon(int itemID) {
        InventoryItem item = InventoryController.itemList != null && itemID >= 0 && itemID < InventoryController.itemList.Length ? InventoryController.itemList[itemID] : null;
        if (item == null)
            return;
        int slot = InventoryController.getItemSlot(item.itemType);
        if (slot < 0 || slot > 2)
            slot = 0;
        if (equipedItems == null || equipedItems.Length <= slot)
            equipedItems = new InventoryItem[50];
        equipedItems[slot] = new InventoryItem(itemID);
        updatePlayerObjectEquipedItems();
    }

    /// <summary>
    /// Puts the equipment on the player's character: its looks, its three weapons and its boosts.
    /// </summary>
    public virtual void updatePlayerObjectEquipedItems() {
        if (networkPlayerController == null)
            return;
        CharacterControllerScript body = networkPlayerController.networkCharacter != null ? networkPlayerController.networkCharacter.theCharacterController : null;
        if (!NetworkFunctions.network.isServer) {
            if (body != null && equipedItems != null)
                body.updateAppearance(equipedItems, teamID);
            for (int slot = 0; slot < 3; slot++) {
                ItemScript weapon = InventoryController.getWeaponSlot(this, slot);
                if (weapon != null && weapon.weapon != null)
                    networkPlayerController.equipWeapon(weapon.weapon, slot);
            }
        }
        networkPlayerController.setBoosts(this);
    }

    /// <summary>
    /// After a change of weapon the round counters are unknown until the client reports them.
    /// </summary>
    public virtual void updateBulletCounter() {
        if (networkPlayerController != null)
            networkPlayerController.resetLocalBulletCount();
    }

    public virtual float getBoostArmor() {
        return getBoost(0);
    }

    public virtual float getBoostPower() {
        return getBoost(1);
    }

    public virtual float getBoostSpeed() {
        return getBoost(2);
    }

    /// <summary>
    /// The item data has no XP field: the boost items (slots 19 to 25) raise XP by what they add to
    /// armor, power and speed together.
    /// </summary>
    public virtual float getBoostXP() {
        int total = 0;
        for (int slot = 19; slot <= 25 && equipedItems != null && slot < equipedItems.Length; slot++) {
            InventoryItem data = itemData(equipedItems[slot]);
            if (data != null)
                total += data.add_armor + data.add_power + data.add_speed;
        }
        return 1 + total / 100f;
    }

    /// <summary>
    /// 1 plus the percent that the equipped items (not vehicles or hats) add: kind 0 armor, 1 power,
    /// 2 speed.
    /// </summary>
    private float getBoost(int kind) {
        int total = 0;
        for (int slot = 0; equipedItems != null && slot < equipedItems.Length; slot++) {
            ItemType slotType = InventoryController.getSlotType(slot);
            InventoryItem data = slotType == ItemType.Operable || slotType == ItemType.Hat ? null : itemData(equipedItems[slot]);
            if (data != null)
                total += kind == 0 ? data.add_armor : (kind == 1 ? data.add_power : data.add_speed);
        }
        return 1 + total / 100f;
    }

    private static InventoryItem itemData(InventoryItem equipped) {
        if (equipped == null || InventoryController.itemList == null || equipped.id < 0 || equipped.id >= InventoryController.itemList.Length)
            return null;
        return InventoryController.itemList[equipped.id];
    }

    // =============================================================================================
    // Spawn cooldowns (game server)

    /// <summary>
    /// Starts the cooldown of spawning item spawnItemID; false while it is still cooling down. The
    /// player's client is told how long it lasts.
    /// </summary>
    public virtual bool activateCoolDown(int spawnItemID) {
        if (itemCoolDowns == null)
            itemCoolDowns = new Dictionary<int, float>();
        float end;
        if (itemCoolDowns.TryGetValue(spawnItemID, out end) && Time.time < end)
            return false;
        OperableData data = SpawnableDataManager.GetItem(spawnItemID) as OperableData;
        float seconds = data != null ? data.cooldown : 0f;
        if (seconds <= 0)
            return true;
        itemCoolDowns[spawnItemID] = Time.time + seconds;
        if (networkPlayer != null)
            NetworkFunctions.network.RPC(GameNetworkCommand.SetItemCoolDown, networkPlayer, spawnItemID, seconds);
        return true;
    }

    /// <summary>
    /// Tells the player's client the cooldowns still running (after it rejoined).
    /// </summary>
    public virtual void sendItemCoolDowns() {
        if (itemCoolDowns == null || networkPlayer == null)
            return;
        foreach (KeyValuePair<int, float> cooldown in itemCoolDowns) {
            float remaining = cooldown.Value - Time.time;
            if (remaining > 0)
                NetworkFunctions.network.RPC(GameNetworkCommand.SetItemCoolDown, networkPlayer, cooldown.Key, remaining);
        }
    }

    public virtual void resetCoolDowns() {
        if (itemCoolDowns != null)
            itemCoolDowns.Clear();
    }

    // =============================================================================================
    // Achievements and missions (game server)

    public virtual PlayerAchievement GetOrAddPlayerAchievement(int achievementID) {
        return GetOrAddPlayerAchievement(achievementID, false);
    }

    /// <summary>
    /// The player's progress of an achievement, made when missing; a mission only when addMission
    /// (and it is then active).
    /// </summary>
    public virtual PlayerAchievement GetOrAddPlayerAchievement(int achievementID, bool addMission) {
        if (playerAchievements == null)
            playerAchievements = new PlayerAchievement[1000];
        if (achievementID < 0 || achievementID >= playerAchievements.Length)
            return null;
        PlayerAchievement pa = playerAchievements[achievementID];
        if (pa == null) {
            Achievement a = AchievementController.GetAchievement(achievementID);
            if (a == null || (a.type == AchievementType.Mission && !addMission))
                return null;
            pa = new PlayerAchievement(a);
            if (pa.achievement == null)
                return null;
            playerAchievements[achievementID] = pa;
        }
        if (addMission && pa.achievement.type == AchievementType.Mission)
            pa.active = true;
        return pa;
    }

    public virtual void unregisterMission(int index) {
        if (index < 0 || index >= playerMissions.Length || playerMissions[index] == null)
            return;
        playerMissions[index].active = false;
        playerMissions[index] = null;
    }

    public virtual void unregisterMissions() {
        for (int i = 0; i < playerMissions.Length; i++)
            unregisterMission(i);
    }

    /// <summary>
    /// Drops the progress that lasts one match only.
    /// </summary>
    public virtual void cleanUpAchievements() {
        for (int i = 0; playerAchievements != null && i < playerAchievements.Length; i++) {
            PlayerAchievement pa = playerAchievements[i];
            if (pa != null && pa.achievement.lifetime == AchievementLifetime.Match && Array.IndexOf(playerMissions, pa) < 0)
                playerAchievements[i] = null;
        }
    }

    /// <summary>
    /// An event of this player for the achievements: other is the other player in it (the victim
    /// of a kill, the killer of a death).
    /// </summary>
    public virtual PlayerEventInfo getPlayerEventInfo(PlayerEventType type, int count, Player other) {
        PlayerEventInfo e = new PlayerEventInfo();
        e.type = type;
        e.count = count;
        e.playerID = id;
        e.serverID = serverID;
        e.userID = userID;
        e.playerClass = infantryClass >= 0 && infantryClass <= 3 ? (ItemWeaponType)infantryClass : ItemWeaponType.NONE;
        e.playerKillStreak = streak;
        if (playerAchievements == null)
            playerAchievements = new PlayerAchievement[1000];
        e.playerAchievements = playerAchievements;
        describeForEvent(this, out e.playerItemID, out e.playerWeaponType, out e.playerOperableItemID, out e.playerOperableType, out e.playerSeatType);
        if (other != null) {
            e.enemyID = other.id;
            e.enemyKillStreak = other.streak;
            describeForEvent(other, out e.enemyItemID, out e.enemyWeaponType, out e.enemyOperableItemID, out e.enemyOperableType, out e.enemySeatType);
        }
        if (NetworkFunctions.network.isServer) {
            GameSession session = ServerScript.gameSessions != null && sessionID >= 0 && sessionID < ServerScript.gameSessions.Length ? ServerScript.gameSessions[sessionID] : null;
            if (session != null) {
                e.mapID = session.map;
                e.gameMode = session.gameMode != null ? session.gameMode.id : session.gameType;
            }
        } else {
            e.mapID = ClientScript.mapID;
            e.gameMode = ClientScript.gameType;
        }
        return e;
    }

    /// <summary>
    /// The weapon in p's hands and the vehicle seat p sits in, as the events carry them.
    /// </summary>
    private static void describeForEvent(Player p, out int itemID, out ItemWeaponType weaponType, out int operableItemID, out ItemType operableType, out int seatType) {
        itemID = -1;
        weaponType = ItemWeaponType.NONE;
        operableItemID = -1;
        operableType = ItemType.Undefined;
        seatType = -1;
        NetworkPlayerScript nps = p.networkPlayerController;
        if (nps == null)
            return;
        int slot = nps.weaponSlot;
        itemID = p.equipedItems != null && slot >= 0 && slot < p.equipedItems.Length && p.equipedItems[slot] != null ? p.equipedItems[slot].id : InventoryController.getWeaponSlot(p.typeID, p.infantryClass, slot);
        InventoryItem weapon = itemData(new InventoryItem(itemID));
        if (weapon != null)
            weaponType = (ItemWeaponType)weapon.weaponType;
        PlayerController pc = nps.thePlayerController;
        if (pc != null && pc.operable != null) {
            OperableSeat seat = pc.operable.getPlayerSeat(pc);
            seatType = seat != null ? (int)seat.type : -1;
            operableItemID = pc.operable.spawnable != null ? pc.operable.spawnable.itemID : -1;
            InventoryItem vehicle = itemData(new InventoryItem(operableItemID));
            operableType = vehicle != null ? vehicle.itemType : ItemType.Operable;
        }
    }
}
