/*
 * Copies the state of every animation on this object's Animation component into a public
 * serializable array of plain snapshots, rebuilt each frame. Start turns the component off outside
 * the editor or when no Animation is present, so Update runs only when there is something to read.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class AnimationStateView
{
    public string name;
    public AnimationBlendMode blendMode;
    public bool enabled;
    public int layer;
    public float weight;
    public float time;
    public float speed;

    public AnimationStateView(AnimationState state)
    {
        name = state.name;
        blendMode = state.blendMode;
        enabled = state.enabled;
        layer = state.layer;
        weight = state.weight;
        // Stores normalizedTime, so this is the fraction of the clip played rather than seconds.
        time = state.normalizedTime;
        speed = state.speed;
    }
}

[Serializable]
public class AnimationStateViewer : MonoBehaviour
{
    public AnimationStateView[] animationStates;
    private Animation myAnimation;

    public AnimationStateViewer()
    {
    }

    public virtual void Start()
    {
        myAnimation = (Animation) gameObject.GetComponent(typeof(Animation));
        // Turning the component off stops Update, which would otherwise enumerate a missing
        // Animation.
        if (!Application.isEditor || !myAnimation)
            enabled = false;
    }

    public virtual void Update()
    {
        // The first pass counts states to size the array, and the second fills it in the same
        // enumeration order.
        int num = 0;
        foreach (AnimationState animationState in myAnimation)
            ++num;
        animationStates = new AnimationStateView[num];
        int index = 0;
        foreach (AnimationState animationState in myAnimation)
        {
            animationStates[index] = new AnimationStateView(animationState);
            ++index;
        }
    }

    public virtual void Main()
    {
    }
}
