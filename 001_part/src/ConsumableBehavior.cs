/// <summary>
/// Consumable items share one base type that decides whether a use is allowed and what happens when
/// it is applied. allowConsume returns string.Empty to accept a use. Any other string refuses it: a
/// localized message, or a single space when there is no target. OnConsume then applies the effect
/// to the target, or to the source when the target is null. Airdrop, Ammo, MedKit and RepairKit act
/// once on consume. Parachute instead lives on client-side: OnNetworkAwake attaches it to its
/// owner, Update waits first to deploy and then to land, and delayedDestroy, OnDeath and OnDestroy
/// tear it down.
/// </summary>
[System.Serializable]
public class ConsumableBehavior : UnityEngine.MonoBehaviour {
	public bool autoDestruct;
	public ConsumableBehavior() {
		this.autoDestruct = true;
	}
	/// <summary>
	/// Base rule: any non-null target is accepted. A null target yields a one-space string, which
	/// is not empty and so is not the accept value.
	/// </summary>
	public virtual string allowConsume(Player src, Player target) {
		if (((target != null))) {
			return string.Empty;
		}
		return (((" ")+"")+"");
	}
	/// <summary>
	/// A destPlayerID of -1 means no explicit target, so the source acts on itself: (4, -1) gives 4
	/// and (4, 7) gives 7.
	/// </summary>
	public virtual int getTargetPlayer(int srcPlayerID, int destPlayerID) {
		if ((destPlayerID == (-1))) {
			return srcPlayerID;
		}
		return destPlayerID;
	}
	public virtual void OnConsume(int id, Player src, Player target) {
	}
	public virtual void OnDeploy() {
	}
	public virtual void OnNetworkAwake(bool deployed) {
	}
}
[System.Serializable]
public class Airdrop : ConsumableBehavior {
	public Airdrop() {
	}
	/// <summary>
	/// Runs only off the client. It moves the airdrop's entry in the first game session's dynamic
	/// objects from type -1 to type 9, and leaves entries of any other type unchanged, so a
	/// repeated consume changes nothing more.
	/// </summary>
	public override void OnConsume(int id, Player src, Player target) {
		if ((NetworkFunctions.network.isClient)) {
			return;
		}
		GameSession session = ServerScript.gameSessions[0];
		// Unity's bool conversion is false for a null or destroyed session, and then nothing
		// changes.
		if (((bool)session)) {
			DynamicObject dynamicObject = session.dynamicObjects.items[id];
			if (((dynamicObject != null) && (dynamicObject.type == (-1)))) {
				dynamicObject.type = 9;
			}
		}
	}
}
[System.Serializable]
public class Ammo : ConsumableBehavior {
	public Ammo() {
	}
	/// <summary>
	/// A target is accepted when it is the source itself, when the source has teamID -1, or when
	/// both share a team. Any other target gets a localized refusal.
	/// </summary>
	public override string allowConsume(Player src, Player target) {
		if ((target != null)) {
			if (((Boo.Lang.Runtime.RuntimeServices.EqualityOperator(src, target) || ((src.teamID == (-1)) || (src.teamID == target.teamID))))) {
				return string.Empty;
			}
			return Language.getText("HUD","Can't refill that target!");
		}
		return (((" ")+"")+"");
	}
	public override void OnConsume(int id, Player src, Player target) {
		// Falls back to the source when no target is given. A player without a live
		// networkPlayerController is skipped.
		Player player = target;
		if (((player == null))) {
			player = src;
		}
		if (((player != null) && ((bool)player.networkPlayerController))) {
			player.networkPlayerController.refillWeaponClips();
		}
	}
}
[System.Serializable]
public class MedKit : ConsumableBehavior {
	public MedKit() {
	}
	public override string allowConsume(Player src, Player target) {
		if ((target != null)) {
			if (((Boo.Lang.Runtime.RuntimeServices.EqualityOperator(src, target) || ((src.teamID == (-1)) || (src.teamID == target.teamID))))) {
				// Refuses when damage is at or above 75% of max health, floored. With maxHealth
				// 200 the limit is 150, so damage 150 is refused and 149 is allowed.
				if ((target.damage >= UnityEngine.Mathf.Floor(target.networkPlayerController.thePlayerController.maxHealth*0.75f))) {
					return Language.getText("HUD","Health is already full!");
				}
				return string.Empty;
			}
			return Language.getText("HUD","Can't heal that target!");
		}
		return (((" ")+"")+"");
	}
	public override void OnConsume(int id, Player src, Player target) {
		Player player = target;
		if (((player == null))) {
			player = src;
		}
		// Armor comes from the item in equipment slot 11 at its level, or is 50 when that slot is
		// empty.
		int armor = default(int);
		if ((player.equipedItems[11] != null)) {
			armor = InventoryController.itemList[player.equipedItems[11].id].getArmor(player.equipedItems[11].level);
		} else {
			armor = 50;
		}
		float boost = player.getBoostArmor();
		// Sets damage outright rather than adding to it: armor 50 with boost 1.2 gives
		// round(50*1.2*0.75) = 45.
		player.damage = ((int)UnityEngine.Mathf.Round((((armor*boost)*0.75f))));
		UnityEngine.Object.Destroy(this.gameObject, 1f);
	}
}
[System.Serializable]
public class Parachute : ConsumableBehavior {
	public DeployableObject deployableObject;
	public UnityEngine.Transform parachuteObject;
	public UnityEngine.Animation parachuteAnimation;
	public UnityEngine.AnimationClip playerAnimation;
	/// <summary>
	/// True once OnDeploy has run on this client; from then on Update tracks landing instead of
	/// waiting to deploy.
	/// </summary>
	public bool deployed;
	/// <summary>
	/// Set only in OnNetworkAwake from the owner's player; Update destroys the object while
	/// networkPlayerController is still null.
	/// </summary>
	private CharacterControllerScript characterController;
	private NetworkPlayerScript networkPlayerController;
	public Parachute() {
	}
	public virtual void Awake() {
		// Clients cap the parachute's lifetime at 30 seconds, even if it never lands.
		if ((NetworkFunctions.network.isClient)) {
			UnityEngine.Object.Destroy(this.gameObject, 30);
		}
	}
	/// <summary>
	/// Client-only per-frame state machine. Before deployment it claims the character's parachute
	/// slot once the motor allows deploying and no other parachute holds that slot, then plays the
	/// deploy animation. After deployment it keeps the canopy aligned with the character. On
	/// touching ground it frees the slot, destroys the deployable, schedules removal in 3 seconds,
	/// and disables itself so this runs only once.
	/// </summary>
	public virtual void Update() {
		if ((NetworkFunctions.network.isServer)) {
			return;
		}
		if ((this.networkPlayerController == null)) {
			UnityEngine.Object.Destroy(this.gameObject);
		} else {
			if (this.deployed) {
				this.parachuteObject.rotation = this.characterController.myTransform.rotation;
				if ((this.characterController != null)) {
					if (characterController.motor.grounded) {
						this.deployableObject.destroyObject();
						this.characterController.parachute = null;
						this.characterController.pendingDeploy = false;
						this.StartCoroutine(this.delayedDestroy(3));
						this.enabled = false;
					}
				}
			} else {
				if ((this.networkPlayerController.thePlayerController.theCharacter.motor.allowDeployParachute() && (this.characterController.parachute == null)))
				{this.characterController.parachute = this;
					this.characterController.pendingDeploy = false;
					this.StartCoroutine(this.characterController.theAnimationController.playDeployAnimation(this.networkPlayerController.thePlayerController, this.deployableObject, "deploy_Parchute", false, true));
				}
			}
		}
	}
	/// <summary>
	/// This check has side effects. If the target is operating something, it forces an exit and
	/// flags pendingDeploy so the parachute can open after leaving. Otherwise the use is refused on
	/// the ground or wherever the motor disallows deploying.
	/// </summary>
	public override string allowConsume(Player src, Player target) {
		if ((target == null)) {
			return (((" ")+"")+"");
		}
		CharacterControllerScript character = target.networkPlayerController.thePlayerController.theCharacter;
		if (((bool)target.networkPlayerController.thePlayerController.operable)) {
			target.networkPlayerController.thePlayerController.attemptExit();
			character.pendingDeploy = true;
		} else {
			if ((character.motor.grounded || !character.motor.allowDeployParachute())) {
				return Language.getText("HUD","Can't deploy that here!");
			}
		}
		return string.Empty;
	}
	/// <summary>
	/// Client-only: plays the canopy opening, queues the fall clip with a 0.5 s crossfade once the
	/// opening completes, and starts the character's fall animation.
	/// </summary>
	public override void OnDeploy() {
		if ((NetworkFunctions.network.isServer)) {
			return;
		}
		this.deployed = true;
		this.parachuteAnimation.Play();
		this.parachuteAnimation.CrossFadeQueued("parachuteFall", 0.5f, UnityEngine.QueueMode.CompleteOthers);
		this.StartCoroutine(this.characterController.theAnimationController.playCustomAnimation(this.networkPlayerController.thePlayerController, this.playerAnimation, "characterFall", false, true));
	}
	/// <summary>
	/// Client-only setup once the network object exists. An ownerID of -1, an unknown owner, or an
	/// owner without a network controller destroys the object. Otherwise the canopy is parented to
	/// the owner's character at its origin. When not yet deployed, all its renderers, including
	/// inactive ones, are switched on.
	/// </summary>
	public override void OnNetworkAwake(bool deployed) {
		if ((NetworkFunctions.network.isServer)) {
			return;
		}
		if ((this.deployableObject.ownerID == (-1))) {
			UnityEngine.Object.Destroy(this.gameObject);
			return;
		}
		Player owner = ClientScript.players[this.deployableObject.ownerID];
		if ((owner == null)) {
			UnityEngine.Object.Destroy(this.gameObject);
			return;
		}
		this.networkPlayerController = owner.networkPlayerController;
		if ((this.networkPlayerController != null)) {
			this.characterController = this.networkPlayerController.thePlayerController.theCharacter;
			this.parachuteObject.parent = this.characterController.player;
			this.parachuteObject.localPosition = UnityEngine.Vector3.zero;
			this.parachuteObject.rotation = UnityEngine.Quaternion.identity;
			if ((!deployed)) {
				UnityEngine.Renderer[] renderers = parachuteObject.GetComponentsInChildren(typeof(UnityEngine.Renderer), true) as UnityEngine.Renderer[];
				if ((renderers != null)) {
					for (int index = 0; index < renderers.Length; index++) {
						renderers[index].enabled = true;
					}
				}
			}
		} else {
			UnityEngine.Object.Destroy(this.gameObject);
		}
	}
	/// <summary>
	/// Calls OnDeath with the owner's id to clear pendingDeploy and stop the fall animation before
	/// the object goes away.
	/// </summary>
	public virtual System.Collections.IEnumerator delayedDestroy(float delay) {
		yield return new UnityEngine.WaitForSeconds(delay);
		this.OnDeath(this.deployableObject.ownerID);
		UnityEngine.Object.Destroy(this.gameObject);
	}
	public virtual void OnDeath(int attackerID) {
		if ((NetworkFunctions.network.isServer)) {
			return;
		}
		if (((bool)this.characterController)) {
			this.characterController.pendingDeploy = false;
			this.StartCoroutine(this.characterController.theAnimationController.stopCustomAnimation(this.networkPlayerController.thePlayerController, "characterFall", false));
		}
	}
	/// <summary>
	/// Detaches the canopy so it outlives this object. It then plays the land clip and destroys the
	/// canopy after that clip's length, or destroys it at once when there is no animation.
	/// </summary>
	public virtual void OnDestroy() {
		this.parachuteObject.parent = null;
		if ((this.parachuteAnimation != null)) {
			this.parachuteAnimation.Play("land");
			UnityEngine.Object.Destroy(parachuteObject.gameObject, this.parachuteAnimation["land"].length);
		} else {
			UnityEngine.Object.Destroy(parachuteObject.gameObject);
		}
	}
	/// <summary>
	/// Server-only: removes the deployable across the network when its owner leaves.
	/// </summary>
	public virtual void OnOwnerLeft() {
		if ((NetworkFunctions.network.isClient)) {
			return;
		}
		NetworkFunctions.theInstance.destroyObject(this.deployableObject.id, -1, false);
	}
}
[System.Serializable]
public class RepairKit : ConsumableBehavior {
	public RepairKit() {
	}
	public override string allowConsume(Player src, Player target) {
		if ((target != null)) {
			// Only a target that is currently operating something can be repaired.
			if (!((bool)target.networkPlayerController.thePlayerController.operable)) {
				return Language.getText("HUD","Can't repair that!");
			}
			OperableController operable = target.networkPlayerController.thePlayerController.operable;
			if (((bool)operable)) {
				SpawnableObject spawnable = operable.spawnable;
				// Refuses when the spawnable's health is at or above 75% of its max, floored;
				// maxHealth 1000 gives a limit of 750.
				if (((bool)spawnable) && !(operable.spawnable.health < (UnityEngine.Mathf.Floor((spawnable.maxHealth*0.75f)))))
				{return Language.getText("HUD","The armor is already full!");
				}
			}
			return string.Empty;
		}
		return (((" ")+"")+"");
	}
	public override void OnConsume(int id, Player src, Player target) {
		Player player = target;
		if (((player == null))) {
			player = src;
		}
		// Without an operable or a spawnable nothing is repaired, but the kit's object is still
		// destroyed.
		OperableController operable = player.networkPlayerController.thePlayerController.operable;
		if (((bool)operable)) {
			SpawnableObject spawnable = operable.spawnable;
			if (((bool)spawnable)) {
				// Health is set to the 75% mark rather than increased, both on the live operable
				// and on its dynamic-object record keyed by the spawnable's id. The server reads
				// that record from game session 0; clients read it from their own dynamicObjects
				// table.
				operable.setHealth(((int)UnityEngine.Mathf.Floor((spawnable.maxHealth*0.75f))));
				DynamicObject dynamicObject = null;
				if ((NetworkFunctions.network.isServer)) {
					dynamicObject = ServerScript.gameSessions[0].dynamicObjects.items[spawnable.id];
				} else {
					dynamicObject = ClientScript.dynamicObjects[spawnable.id];
				}
				dynamicObject.health = ((int)UnityEngine.Mathf.Floor((spawnable.maxHealth*0.75f)));
			}
		}
		UnityEngine.Object.Destroy(this.gameObject, 1f);
	}
}
