/*
 * Starts the default clip at a random point in its length so copies don't animate in step.
 */
using UnityEngine;

[System.Serializable]
public class AnimationOffset : MonoBehaviour {
    public virtual void Start() {
        Animation anim = GetComponent(typeof(Animation)) as Animation;
        anim[anim.clip.name].time = Random.Range(0.0f, anim[anim.clip.name].length);
    }
}
