using UnityEngine;

// The frag grenade's prefab (item 26, "CO_Grenade"), as its asset bundle holds it: the item, the
// deployable the thrower holds through the deploy animation, the Grenades script with its blue and
// red models, and the splash that damages what is near where it explodes.
public static class GrenadePrefab
{
	public static DeployableObject Build ()
	{
		GameObject go = new GameObject ("CO_Grenade");
		go.transform.parent = MatchPrefabs.Holder ();
		ItemScript item = go.AddComponent<ItemScript> ();
		Rigidbody body = go.AddComponent<Rigidbody> ();
		body.isKinematic = true;
		go.AddComponent<SphereCollider> ().radius = 0.05f;
		go.AddComponent<AudioSource> ();
		DeployableObject deployable = go.AddComponent<DeployableObject> ();
		item.spawnable = deployable;
		deployable.deployAnimation = new AnimationClip { name = "deploy", length = 0.5f };
		deployable.deployOtherAnimation = new AnimationClip { name = "deployOther", length = 0.5f };
		deployable.allowWhileFalling = true;
		Grenades grenade = go.AddComponent<Grenades> ();
		grenade.deployable = deployable;
		grenade.grenadeOffset = MatchPrefabs.Child (go, "GrenadeOffset").transform;
		grenade.grenade_blue = MatchPrefabs.Child (grenade.grenadeOffset.gameObject, "Grenade_Blue");
		grenade.grenade_blue.AddComponent<MeshRenderer> ();
		grenade.grenade_red = MatchPrefabs.Child (grenade.grenadeOffset.gameObject, "Grenade_Red");
		grenade.grenade_red.AddComponent<MeshRenderer> ();
		grenade.grenadeHUD = new Texture2D (1, 1);
		grenade.hitSound = new AudioClip { name = "hitSound" };
		grenade.impactType = ExplosiveParticleType.None;
		GameObject splash = MatchPrefabs.Child (go, "SplashDamage");
		splash.AddComponent<Rigidbody> ().isKinematic = true;
		SphereCollider area = splash.AddComponent<SphereCollider> ();
		area.isTrigger = true;
		area.radius = 6f;
		grenade.splashDamage = splash.AddComponent<SplashDamageScript> ();
		grenade.splashDamage.splashDamage = 80f;
		return deployable;
	}
}
