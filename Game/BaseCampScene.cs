using UnityEngine;

// The base camp's part of arena 14 (ArenaScene.Build), made in code: the camp's controller, the
// training voice clips, the basic-training area in front of the spawn and the firing range beyond
// it, with the inspector values their scripts dereference; blank art. The player spawns at z 30
// facing -z: the training area holds the spawn, its door (z 20) opens when training is done, the
// range's entrance gate is at z 18, its targets at z 8 and its exit gate at z 4. Trigger volumes sit on
// the engine's "Ignore Raycast" layer, as the editor leaves them, so shots pass through them.
public static class BaseCampScene
{
	public static void Build (GameObject root)
	{
		// BaseCampController destroys the object of an earlier instance, so it has one of its own.
		Child (root, "BaseCamp", Vector3.zero).AddComponent<BaseCampController> ();
		BootcampAudioController voice = Child (root, "BootcampAudio", Vector3.zero).AddComponent<BootcampAudioController> ();
		voice.bootcampAudio = new AudioClip[8];
		for (int i = 0; i < voice.bootcampAudio.Length; i++)
			voice.bootcampAudio [i] = new AudioClip { name = "Bootcamp" + i };
		Training (root);
		Range (root);
	}

	// Basic training: intro clip, look at the target, shoot it, aim down the sights, reload; then
	// the barrier goes and the door opens (TrainingArea's checkpoints 0..5).
	static void Training (GameObject root)
	{
		GameObject go = Child (root, "_BasicTraining", new Vector3 (0f, 2f, 30f));
		go.layer = RCUtils.IgnoreRaycastLayer;
		BoxCollider volume = go.AddComponent<BoxCollider> ();
		volume.size = new Vector3 (40f, 4f, 20f);
		volume.isTrigger = true;
		go.AddComponent<AudioSource> ();
		TrainingArea area = go.AddComponent<TrainingArea> ();
		area.guiStyle2 = new GUIStyle2 ();
		area.voiceClips = new[] { 0, 1, 2, 3, 4, 5 };
		area.instructions = new[] { "Welcome to basic training.", "Look at the target.", "Shoot the target.", "Aim down your sights.", "Reload your weapon.", "Proceed through the gate." };
		area.instructTexture = new Texture[area.instructions.Length];
		for (int i = 0; i < area.instructTexture.Length; i++)
			area.instructTexture [i] = new Texture2D (1, 1);
		GameObject target = Target (go, "TrainingTarget", new Vector3 (0f, 1.5f, 22f), null);
		area.shootTarget = target;
		area.lookTarget = target.transform;
		area.arrowPos = new[] { Child (go, "ArrowStart", new Vector3 (0f, 3f, 22f)).transform, Child (go, "ArrowEnd", new Vector3 (0f, 3f, 20f)).transform };
		area.lookIndicator = Child (Child (go, "Arrow", area.arrowPos [0].position), "Indicator", area.arrowPos [0].position).AddComponent<MeshRenderer> ();
		area.barriers = new Collider[] { Wall (go, "BackBarrier", 40f), Wall (go, "FrontBarrier", 20f) };
		area.door = Gate (go, "TrainingDoor", 20f, false, false);
	}

	// An infantry firing range: it scores while its targets are shown (from the entrance gate on), up
	// to pointsToWin, then opens the exit.
	static void Range (GameObject root)
	{
		GameObject go = Child (root, "_FiringRange", Vector3.zero);
		go.AddComponent<AudioSource> ();
		ShootingRange range = go.AddComponent<ShootingRange> ();
		range.infantry = true;
		range.canScore = true;
		range.pointsToWin = 3;
		range.guiStyle2 = new GUIStyle2 ();
		range.scoreGUIStyle2 = new GUIStyle2 ();
		range.voiceClips = new[] { 6 };
		range.completionAudio = 7;
		range.instructMessage = new[] { "Shoot the targets to gain points and continue." };
		range.instructImage = new Texture[] { new Texture2D (1, 1) };
		range.guidingArrows = new Renderer[] { Child (go, "ArrowIn", new Vector3 (0f, 3f, 16f)).AddComponent<MeshRenderer> (), Child (go, "ArrowOut", new Vector3 (0f, 3f, 4f)).AddComponent<MeshRenderer> () };
		range.targets = Child (go, "Targets", Vector3.zero);
		for (int i = 0; i < 3; i++)
			Target (range.targets, "RangeTarget" + i, new Vector3 (-4f + 4f * i, 1.5f, 8f), range);
		range.entrance = Gate (go, "RangeEntrance", 18f, true, true);
		range.exit = Gate (go, "RangeExit", 4f, false, false);
	}

	// A target on a post: a box the shots hit and a blank mesh; one point a hit.
	static GameObject Target (GameObject parent, string name, Vector3 position, ShootingRange range)
	{
		GameObject go = Child (parent, name, position);
		go.AddComponent<BoxCollider> ().size = new Vector3 (1f, 1.5f, 0.2f);
		go.AddComponent<MeshRenderer> ();
		TargetScript target = go.AddComponent<TargetScript> ();
		target.pointValue = 1;
		target.shootingRange = range;
		return go;
	}

	// A gate across the camp at z: solid while shut, a trigger while open (DoorScript).
	static DoorScript Gate (GameObject parent, string name, float z, bool open, bool entrance)
	{
		GameObject go = Child (parent, name, new Vector3 (0f, 2f, z));
		go.layer = RCUtils.IgnoreRaycastLayer;
		BoxCollider box = go.AddComponent<BoxCollider> ();
		box.size = new Vector3 (40f, 4f, 1f);
		box.isTrigger = open;
		DoorScript door = go.AddComponent<DoorScript> ();
		door.doorOpen = open;
		door.entrance = entrance;
		return door;
	}

	static Collider Wall (GameObject parent, string name, float z)
	{
		BoxCollider box = Child (parent, name, new Vector3 (0f, 2f, z)).AddComponent<BoxCollider> ();
		box.size = new Vector3 (40f, 4f, 1f);
		return box;
	}

	static GameObject Child (GameObject parent, string name, Vector3 position)
	{
		GameObject go = new GameObject (name);
		go.transform.parent = parent.transform;
		go.transform.position = position;
		return go;
	}
}
