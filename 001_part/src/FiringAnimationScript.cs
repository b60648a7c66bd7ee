/*
 * Plays a firing clip on a chosen animation layer. Awake registers the clip and caches its state.
 * Without a clip, that state stays null and every method returns without acting. playFireAnimation
 * either restarts the clip at once or starts it only when it is not already playing. loadRound and
 * playAmmoOutAnimation enable the state, or disable and rewind it.
 */
using System;
using UnityEngine;

[Serializable]
public class FiringAnimationScript : MonoBehaviour
{
	public Animation fireAnimation;

	public AnimationClip fireAnimationClip;

	public float speed;

	public int layer;

	public bool interuptAnimation;

	private bool visible;

	private AnimationState firingState;

	public FiringAnimationScript()
	{
		speed = 1f;
		layer = 2;
		interuptAnimation = true;
		visible = true;
	}

	public virtual void Awake()
	{
		if (!fireAnimationClip)
		{
			return;
		}
		fireAnimation.playAutomatically = false;
		fireAnimation.AddClip(fireAnimationClip, fireAnimationClip.name);
		firingState = fireAnimation[fireAnimationClip.name];
		fireAnimation[fireAnimationClip.name].layer = layer;
		firingState.normalizedSpeed = speed;
	}

	public virtual void playFireAnimation()
	{
		if (!interuptAnimation)
		{
			if (!firingState)
			{
				return;
			}
			// This checks the Animation's default clip name, not the firing clip's name, to decide
			// whether a crossfade is needed.
			if ((bool)fireAnimation && (bool)fireAnimation.clip && (!firingState.enabled || !fireAnimation.IsPlaying(fireAnimation.clip.name)))
			{
				fireAnimation.CrossFade(firingState.name, 0f);
			}
		}
		else
		{
			if (!firingState)
			{
				return;
			}
			// A zero-length queued crossfade with PlayNow starts the firing clip immediately, even
			// if it is already running.
			fireAnimation.CrossFadeQueued(firingState.name, 0f, QueueMode.PlayNow);
			firingState.enabled = true;
		}
	}

	public virtual void loadRound()
	{
		if ((bool)firingState)
		{
			firingState.enabled = true;
		}
	}

	public virtual void playAmmoOutAnimation()
	{
		if ((bool)firingState)
		{
			firingState.enabled = false;
			firingState.time = 0f;
		}
	}
}
