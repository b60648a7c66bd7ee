using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

// The prefabs of a match that the scenes' inspector fields point at, built from the project's own
// components. A prefab is an active object under an inactive holder that outlives scene loads: it
// runs no messages itself, and Instantiate gives an active copy, as the engine does with assets.
public static class MatchPrefabs
{
	static GameObject holder;

	// The holder of every prefab (made once a process).
	public static Transform Holder ()
	{
		if (holder == null)
		{
			holder = new GameObject ("Prefabs");
			holder.SetActive (false);
			Object.DontDestroyOnLoad (holder);
		}
		return holder.transform;
	}

	static GameObject Prefab (string name)
	{
		GameObject go = new GameObject (name);
		go.transform.parent = Holder ();
		return go;
	}

	static Object Clip (Type type, string name)
	{
		Object clip = (Object)Activator.CreateInstance (type, true);
		clip.name = name;
		return clip;
	}

	public static GameObject Child (GameObject parent, string name)
	{
		GameObject go = new GameObject (name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	// The network player: NetworkPlayerScript with its PlayerController and NetworkCharacterScript,
	// and the character (pooled, CharacterControllerScript) it takes for each life.
	public static NetworkPlayerScript Player ()
	{
		GameObject go = Prefab ("NetworkPlayer");
		NetworkPlayerScript player = go.AddComponent<NetworkPlayerScript> ();
		PlayerController controller = go.AddComponent<PlayerController> ();
		go.AddComponent<NetworkCharacterScript> ();
		// The player's marker on the HUD and the minimap.
		HUDObject marker = Child (go, "HUDObject").AddComponent<HUDObject> ();
		Rig (marker, "mapObject", "minimapTransform");
		controller.hudObject = marker;
		controller.characterPrefab = Character ();
		controller.deadReplacement = Ragdoll ();
		controller.firstPersonArmPrefab = FirstPersonArms ();
		return player;
	}

	// The body a killed soldier leaves (pooled): a rigid body with its head.
	public static DeadReplacement Ragdoll ()
	{
		GameObject go = Prefab ("DeadSoldier");
		DeadReplacement body = go.AddComponent<DeadReplacement> ();
		body.rb = go.AddComponent<Rigidbody> ();
		body.head = Child (go, "Head_Collision_9").transform;
		return body;
	}

	// The local player's first-person arms (FirstPersonScript), holding the gun in view.
	public static GameObject FirstPersonArms ()
	{
		GameObject go = Prefab ("FirstPersonArms");
		FirstPersonScript arms = go.AddComponent<FirstPersonScript> ();
		arms.myAnimation = go.AddComponent<Animation> ();
		Rig (arms, "upperSpine", "body", "arms", "hands", "rightGun", "knifeCollider");
		GameObject sleeve = Child (go, "Arm0");
		sleeve.AddComponent<MeshRenderer> ();
		arms.armList = new[] { sleeve };
		return go;
	}

	// The soldier: motor, character controller, weapons, animation, and the hit colliders the damage
	// code tells apart by name (head, chest, body).
	public static CharacterControllerScript Character ()
	{
		GameObject go = Prefab ("Soldier");
		CharacterController body = go.AddComponent<CharacterController> ();
		body.height = 1.8f;
		body.radius = 0.4f;
		body.center = new Vector3 (0f, 0.9f, 0f);
		GravityCharacterMotor motor = go.AddComponent<GravityCharacterMotor> ();
		go.AddComponent<WeaponsController> ();
		go.AddComponent<Animation> ();
		CharacterAnimationScript animation = go.AddComponent<CharacterAnimationScript> ();
		SimpleAppearanceController appearance = go.AddComponent<SimpleAppearanceController> ();
		CharacterControllerScript character = go.AddComponent<CharacterControllerScript> ();
		character.controller = body;
		character.motor = motor;
		character.theAnimationController = animation;
		character.simpleAppearanceController = appearance;
		character.soundEffectController = go.AddComponent<SoundEffectController> ();
		character.soundEffectController.audioSource = go.AddComponent<AudioSource> ();
		Rig (character.soundEffectController);
		go.AddComponent<FadeInScript> ();
		go.AddComponent<LODGroup> ();
		animation.controller = body;
		animation.character = character;
		animation.motor = motor;
		Rig (animation, "upperbody", "middleSpine", "lowerSpine", "headTransform");

		SphereCollider head = Child (go, "Head_Collision_9").AddComponent<SphereCollider> ();
		head.transform.localPosition = new Vector3 (0f, 1.65f, 0f);
		head.radius = 0.15f;
		character.headCollider = head;
		BoxCollider chest = Child (go, "Chest_Collision_10").AddComponent<BoxCollider> ();
		chest.transform.localPosition = new Vector3 (0f, 1.25f, 0f);
		chest.size = new Vector3 (0.5f, 0.5f, 0.3f);
		character.chestCollider = chest;
		BoxCollider legs = Child (go, "Collision_1").AddComponent<BoxCollider> ();
		legs.transform.localPosition = new Vector3 (0f, 0.5f, 0f);
		legs.size = new Vector3 (0.4f, 1f, 0.3f);
		Rig (character, "player", "aimTarget", "knifeCollider", "runOverCollider", "rightGun");
		return character;
	}

	// The inspector references of a prefab's component that its code dereferences: each named
	// field that is unset gets an object of its own under the component's (a child named after
	// the field, with the field's component), and every animation or sound clip, and every empty
	// list of clips, gets clips named after its field.
	static void Rig (Component c, params string[] names)
	{
		foreach (FieldInfo f in c.GetType ().GetFields (BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.IsNotSerialized)
				continue;
			Type clip = f.FieldType.IsArray ? f.FieldType.GetElementType () : f.FieldType;
			if (clip == typeof (AnimationClip) || clip == typeof (AudioClip))
			{
				if (!f.FieldType.IsArray && (Object)f.GetValue (c) == null)
					f.SetValue (c, Clip (clip, f.Name));
				else if (f.FieldType.IsArray && (f.GetValue (c) == null || ((Array)f.GetValue (c)).Length == 0))
				{
					Array list = Array.CreateInstance (clip, 1);
					list.SetValue (Clip (clip, f.Name), 0);
					f.SetValue (c, list);
				}
				continue;
			}
			if (!typeof (Object).IsAssignableFrom (f.FieldType) || (Object)f.GetValue (c) != null)
				continue;
			if (Array.IndexOf (names, f.Name) >= 0)
			{
				GameObject go = Child (c.gameObject, f.Name);
				Type t = f.FieldType;
				f.SetValue (c, t == typeof (GameObject) ? go : t == typeof (Transform) ? (object)go.transform : go.AddComponent (t == typeof (Renderer) ? typeof (MeshRenderer) : t));
			}
		}
	}

	// A match on the server: GameSession, instantiated for each session the master opens.
	public static GameSession Session ()
	{
		return Prefab ("GameSession").AddComponent<GameSession> ();
	}

	// An item: ItemScript on an object of its own.
	public static ItemScript Item (string name)
	{
		return Prefab (name).AddComponent<ItemScript> ();
	}

	// A gun: its ItemScript (the item it stands for) and the WeaponScript the item points at.
	public static ItemScript Weapon (string name, WeaponType type)
	{
		GameObject go = Prefab (name);
		ItemScript item = go.AddComponent<ItemScript> ();
		WeaponScript weapon = go.AddComponent<WeaponScript> ();
		weapon.type = type;
		weapon.primaryProjectile = Bullet ();
		item.weapon = weapon;
		return item;
	}

	// A gun's round: a hitscan bullet with its tracer.
	public static ProjectileBehavior Bullet ()
	{
		GameObject go = Prefab ("Bullet");
		ArtillerySmallCaliber bullet = go.AddComponent<ArtillerySmallCaliber> ();
		bullet.tracer = Child (go, "Tracer").AddComponent<MeshRenderer> ();
		return bullet;
	}

	// A spawnable object's stand-in before its asset loads.
	public static SpawnableObject Spawnable ()
	{
		return Prefab ("GenericSpawnable").AddComponent<SpawnableObject> ();
	}

	// The state view a player's state streams go through (ClientScript.player_NetworkView).
	public static Player_NetworkView PlayerNetworkView ()
	{
		return Prefab ("Player_NetworkView").AddComponent<Player_NetworkView> ();
	}

	// The match camera (GameControllerScript.gameCameraPrefab), made at the arena's camera
	// reference: CameraControllerScript with the main and first-person cameras, the camera
	// animator, the weather effects and the screen overlay; the first-person camera's Blur and
	// Fisheye (CameraControllerScript reads them; OnDeath turns the Fisheye off).
	public static GameObject GameCamera ()
	{
		GameObject go = Prefab ("GameCamera");
		go.tag = "MainCamera";
		CameraControllerScript controller = go.AddComponent<CameraControllerScript> ();
		controller.mainCamera = go.AddComponent<Camera> ();
		controller.antiAliasing = go.AddComponent<UnityStandardAssets.ImageEffects.Antialiasing> ();
		go.AddComponent<AudioSource> ();
		controller.cameraAnimation = go.AddComponent<Animator> ();
		controller.overrideController = new AnimatorOverrideController ();
		GameObject firstPerson = Child (go, "FirstPersonCamera");
		controller.firstPersonCamera = firstPerson.AddComponent<Camera> ();
		firstPerson.AddComponent<UnityStandardAssets.ImageEffects.Blur> ();
		firstPerson.AddComponent<UnityStandardAssets.ImageEffects.Fisheye> ();
		controller.rainEffect = Child (go, "Rain").transform;
		controller.snowEffect = Child (go, "Snow").transform;
		controller.overlay = go.AddComponent<CameraOverlay> ();
		controller.hurt_overlay = new Texture2D (1, 1);
		return go;
	}

	// The match's HUD canvas (HUDCtrl) under the HUD controller, its widgets made by Scenes.Fill.
	public static HUDCtrl HUD (Transform parent)
	{
		GameObject go = new GameObject ("HUDCanvas");
		go.SetActive (false);
		go.transform.parent = parent;
		go.AddComponent<RectTransform> ();
		go.AddComponent<Canvas> ();
		go.AddComponent<UnityEngine.UI.CanvasScaler> ();
		go.AddComponent<UnityEngine.UI.GraphicRaycaster> ();
		HUDCtrl hud = go.AddComponent<HUDCtrl> ();
		hud.teamColors = new[] { new Color (0.3f, 0.55f, 1f, 1f), new Color (1f, 0.3f, 0.25f, 1f) };
		// A chat line: the sender's text, sized to the name, and the message's.
		hud.chatLinePrefab = Prefab ("ChatLine");
		hud.chatLinePrefab.AddComponent<RectTransform> ();
		GameObject sender = Child (hud.chatLinePrefab, "Sender");
		sender.AddComponent<UnityEngine.UI.Text> ();
		sender.AddComponent<UnityEngine.UI.LayoutElement> ();
		Child (hud.chatLinePrefab, "Message").AddComponent<UnityEngine.UI.Text> ();
		Scenes.Fill (hud, go.transform, 12, typeof (HUDObjectiveObject), typeof (HUDItemObject), typeof (HUDKillFeedLine), typeof (HUDMissionObject),
			typeof (HUDHealthBar), typeof (HUDPlayerList), typeof (HUDPlayerListItem), typeof (HUDPlayerInfo));
		// As the editor does, each button and field draws with the graphic on its object.
		foreach (UnityEngine.UI.Selectable selectable in go.GetComponentsInChildren<UnityEngine.UI.Selectable> (true))
			if (selectable.targetGraphic == null)
				selectable.targetGraphic = (UnityEngine.UI.Graphic)selectable.GetComponent (typeof (UnityEngine.UI.Graphic));
		GameObject placeholder = Child (hud.chatInput.gameObject, "Placeholder");
		hud.chatInput.placeholder = placeholder.AddComponent<UnityEngine.UI.Text> ();
		hud.chatInput.onEndEdit.AddListener (hud.OnEndChatEdit);
		// A vehicle's passenger names sit in a panel of their own, which the HUD shows and hides.
		GameObject passengers = Child (go, "VehiclePassengers");
		foreach (UnityEngine.UI.Text name in hud.vehiclePassengers)
			name.transform.parent = passengers.transform;
		// The minimap's objective markers, which the HUD hands out to an arena's objectives.
		for (int i = 0; i < 12; i++)
		{
			HUDObjectiveObject marker = Object.Instantiate (hud.hudObjectivePrefab);
			marker.transform.parent = hud.minimapParent;
			hud.minimapObjectives.Add (marker);
		}
		go.SetActive (true);
		return hud;
	}

	// The match's part of the client scene (see Scenes.BuildLobby), before the scene wakes:
	// ClientScript's player prefab and state view, the object pools, the HUD canvas under the HUD
	// controller, the decals, the match camera, and the list of arenas (LobbyController.maps), one
	// built-in arena per id.
	public static void AddToLobby (GameObject root)
	{
		ClientScript client = (ClientScript)root.GetComponentInChildren (typeof (ClientScript), true);
		client.playerPrefab = Player ();
		client.player_NetworkView = PlayerNetworkView ();
		// GAME_TEST_AI=N: the client asks a test server for N AI players at the arena's spawn points.
		int ai;
		if (int.TryParse (Environment.GetEnvironmentVariable ("GAME_TEST_AI"), out ai) && ai > 0)
		{
			client.testWithAIPlayer = true;
			client.spawnLimitAIPlayer = ai;
		}
		Child (root, "Pooler").AddComponent<DynamicObjectPooler> ();
		HUDController hudController = (HUDController)root.GetComponentInChildren (typeof (HUDController), true);
		HUD (hudController.transform);
		// Bullet holes and blood on what the shots hit.
		DecalControllerScript decals = Child (root, "Decals").AddComponent<DecalControllerScript> ();
		decals.bulletDecal = decals.glassDecal = decals.metalDecal = decals.woodDecal = decals.concreteDecal = decals.bloodDecal = Prefab ("Decal").transform;
		GameControllerScript game = (GameControllerScript)root.GetComponentInChildren (typeof (GameControllerScript), true);
		game.gameCameraPrefab = GameCamera ();

		// The arenas' list is an object of its own beside the scene (the scene's other DynamicAssets
		// is the game assets' list, wired by type).
		GameObject go = new GameObject ("Maps");
		go.SetActive (false);
		Object.DontDestroyOnLoad (go);
		DynamicAssets maps = go.AddComponent<DynamicAssets> ();
		maps.isMapAsset = true;
		maps.dynamicAssets = new DynamicAsset[ArenaScene.Count];
		for (int i = 0; i < ArenaScene.Count; i++)
			maps.dynamicAssets [i] = new DynamicAsset { name = ArenaScene.Name (i), objectName = ArenaScene.Name (i), path = "arenas/" + ArenaScene.Name (i).ToLower (), version = 1 };
		go.SetActive (true);
		((LobbyController)root.GetComponentInChildren (typeof (LobbyController), true)).maps = maps;
	}
}
