[System.Serializable]
public class CharacterCulling : CullingBehaviour {

	// this object will contain the rig of culled characters, because it will be easier to find and keep track of
	// this only needs to be created once, since we will move other rigs to it, and then back to the original
	// this could break references later
	[System.NonSerialized]
	private static UnityEngine.Transform cullingParent;

	public CharacterControllerScript characterController;

	public UnityEngine.Animation animationComponent;
	public UnityEngine.Transform hipTransform;

	[System.NonSerialized]
	protected bool ignoreCulling = false;

	private UnityEngine.Vector3 hipPosition;
	private UnityEngine.Quaternion hipRotation;

	private UnityEngine.SkinnedMeshRenderer[] smrs;

	private bool visible;

	public virtual void Awake() {
		if (NetworkFunctions.network.isServer) { return; }
		// need to rely on awake since awake is called before startups from NetworkSpawnObject()
		Init();

		if (cullingParent == null) {
			cullingParent = new UnityEngine.GameObject("CharacterCulling").transform;
			// Its being inactive deactivates every parked rig, and it survives scene loads so the
			// static reference stays valid.
			cullingParent.gameObject.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(cullingParent.gameObject);
		}

		if (hipTransform == null) {
			hipTransform = transform.Find("mixamorig:Hips");
		}

		if (characterController == null) {
			characterController = GetComponent<CharacterControllerScript>();
		}
		if (animationComponent == null) {
			animationComponent = GetComponent<UnityEngine.Animation>();
		}

		hipPosition = hipTransform.localPosition;
		hipRotation = hipTransform.localRotation;

		// just find them immediatly
		smrs = GetComponentsInChildren<UnityEngine.SkinnedMeshRenderer>(true);
	}

	protected override void OnObjectChangedVisibility() {
		// The local player's character is never culled.
		if (characterController.isMine()) { return; }
		if (culledObject.BecameVisible) {
			SetVisible(true);
		} else if (culledObject.BecameInvisible) {
			SetVisible(false);
		}
	}

	public virtual void SetVisible(bool b) {
		SetVisible(b, false);
	}

	public virtual void SetVisible(bool b, bool force) {
		// Force bypasses a suspended culling state.
		if (ignoreCulling && !force) { return; }
		if (b) {
			// put the hips back in the character
			if (hipTransform.parent != transform) {
				hipTransform.parent = transform;
				// Assigning parent keeps the world pose, so the saved local offsets must be
				// reapplied.
				hipTransform.localPosition = hipPosition;
				hipTransform.localRotation = hipRotation;
			}
			animationComponent.enabled = true;
			foreach (UnityEngine.SkinnedMeshRenderer smr in smrs) {
				// Destroyed renderers test false and are skipped.
				if (smr) {
					smr.enabled = true;
				}
			}
			visible = true;
		} else {
			// put hips somewhere not being rendered
			if (hipTransform.parent != cullingParent) {
				// Save the pose only while the hips are still under the character, so a repeated
				// hide never overwrites it with offsets relative to the culling parent.
				hipPosition = hipTransform.localPosition;
				hipRotation = hipTransform.localRotation;
				hipTransform.parent = cullingParent;
			}
			animationComponent.enabled = false;
			foreach (UnityEngine.SkinnedMeshRenderer smr in smrs) {
				if (smr) {
					smr.enabled = false;
				}
			}
			visible = false;
		}
	}

	public virtual void IgnoreCulling(bool b) {
		ignoreCulling = b;
	}

	public override bool IsVisible() {
		return visible;
	}
}
