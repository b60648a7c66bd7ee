using UnityEngine;

// What the explosive items' asset bundles hold, registered with the engine stand-in by the items' names
// (the catalogue's objectName): the frag grenade (GrenadePrefab), the land mine and the artillery strike.
// Their trigger volumes sit on the engine's "Ignore Raycast" layer, so the splash's line of sight
// (GameControllerScript.projectileIgnoreMaskIncludeSelf) passes them.
public static class ExplosivePrefabs
{
	public static void Register ()
	{
		Headless.BundleContents.Register ("CO_Grenade", () => GrenadePrefab.Build ().gameObject);
		Headless.BundleContents.Register ("CO_Mine", Mine);
		Headless.BundleContents.Register ("CO_ArtilleryStrike", Strike);
	}

	// The item and the deployable the soldier holds through the deploy animation.
	static DeployableObject Deployable (string name)
	{
		GameObject go = new GameObject (name);
		go.transform.parent = MatchPrefabs.Holder ();
		ItemScript item = go.AddComponent<ItemScript> ();
		go.AddComponent<AudioSource> ();
		DeployableObject deployable = go.AddComponent<DeployableObject> ();
		deployable.deployAnimation = new AnimationClip { name = "deploy", length = 0.5f };
		deployable.deployOtherAnimation = new AnimationClip { name = "deployOther", length = 0.5f };
		item.spawnable = deployable;
		return deployable;
	}

	static SplashDamageScript Splash (GameObject parent, float radius, float damage)
	{
		GameObject splash = MatchPrefabs.Child (parent, "SplashDamage");
		splash.layer = RCUtils.IgnoreRaycastLayer;
		splash.AddComponent<Rigidbody> ().isKinematic = true;
		SphereCollider area = splash.AddComponent<SphereCollider> ();
		area.isTrigger = true;
		area.radius = radius;
		SplashDamageScript script = splash.AddComponent<SplashDamageScript> ();
		script.splashDamage = damage;
		return script;
	}

	// Set down at the soldier's feet; it goes off on the client of the enemy who touches it, so that
	// client applies the splash.
	static GameObject Mine ()
	{
		DeployableObject deployable = Deployable ("CO_Mine");
		deployable.alwaysDeploy = false;
		GameObject go = deployable.gameObject;
		go.layer = RCUtils.IgnoreRaycastLayer;
		go.AddComponent<Rigidbody> ().isKinematic = true;
		SphereCollider trigger = go.AddComponent<SphereCollider> ();
		trigger.isTrigger = true;
		trigger.radius = 1f;
		MineScript mine = go.AddComponent<MineScript> ();
		mine.deployable = deployable;
		mine.objectOri = MatchPrefabs.Child (go, "Mine").transform;
		mine.mine_blue = MatchPrefabs.Child (mine.objectOri.gameObject, "Mine_Blue");
		mine.mine_blue.AddComponent<MeshRenderer> ();
		mine.mine_red = MatchPrefabs.Child (mine.objectOri.gameObject, "Mine_Red");
		mine.mine_red.AddComponent<MeshRenderer> ();
		mine.triggerDetection = TriggerDetection.both;
		mine.impactType = ExplosiveParticleType.None;
		mine.splashDamage = Splash (go, 5f, 120f);
		mine.splashDamage.receiverControlsDamage = true;
		return go;
	}

	// Called in by phone at the point aimed at: bombs from high above fall around it.
	static GameObject Strike ()
	{
		DeployableObject deployable = Deployable ("CO_ArtilleryStrike");
		ArtilleryStrikeScript strike = deployable.gameObject.AddComponent<ArtilleryStrikeScript> ();
		strike.deployable = deployable;
		strike.phoneGO = MatchPrefabs.Child (deployable.gameObject, "Phone");
		GameObject bomb = new GameObject ("AirstrikeBomb");
		bomb.transform.parent = MatchPrefabs.Holder ();
		strike.projectile = bomb.AddComponent<ArtilleryGuidedAirstrike> ();
		strike.projectile.bomb = MatchPrefabs.Child (bomb, "Bomb").transform;
		strike.projectile.damagePoints = 200f;
		strike.projectile.impactType = ExplosiveParticleType.None;
		strike.projectile.splashDamage = Splash (bomb, 8f, 100f);
		return deployable.gameObject;
	}
}
