/*
 * Controls a pooled explosion effect. Init caches the audio source and particle systems, stops
 * them, and removes TimedObjectDestructor components so the pool ends the object's life instead of
 * a timer. Each OnSpawn restores the decal, picks a near sound plus a camera shake or a far sound
 * by distance to the camera, and restarts the particles. It despawns after duration, or after
 * duration plus a 4-second decal sink when a decal exists.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;
[Serializable]
[RequireComponent(typeof(AudioSource))]
public partial class ExplosionController : IRecyclable
{
    public float power = 4000f;
    public float radius = 1f;
    public float duration = 4f;
    public AudioClip[] nearSound;
    public AudioClip[] farSound;
    public Transform decal;
    private AudioSource theAudio;
    private ParticleSystem[] particles;
    private Vector3 myPosition;
    private Vector3 lastPosition;
    private Vector3 decalOrigPosition;

    /// <summary>
    /// Returns an empty enumerator, so all setup happens synchronously when the method is called.
    /// </summary>
    public override IEnumerator Init()
    {
        if ((decal != null))
        {
            // The decal's starting position is saved so each spawn can undo DoFade's movement.
            decalOrigPosition = decal.position;
        }

        theAudio = GetComponent<AudioSource>();
        theAudio.playOnAwake = false;
        theAudio.Stop();
        particles = GetComponentsInChildren<ParticleSystem>();
        {
            ParticleSystem up;
            ParticleSystem[] systems = particles;
            int count = systems.Length;
            for (int index = 0; index < count; index++)
            {
                up = systems[index];
                up.Stop(true);
            }
        }
        TimedObjectDestructor[] ttd = GetComponentsInChildren<TimedObjectDestructor>();
        {
            TimedObjectDestructor uaa;
            TimedObjectDestructor[] destructors = ttd;
            int count = destructors.Length;
            for (int index = 0; index < count; index++)
            {
                uaa = destructors[index];
                Destroy(uaa);
            }
        }
        return UnityScript.Lang.UnityRuntimeServices.EmptyEnumerator;
    }
    public override void InitImmediate()
    {
        this.StartCoroutine(Init());
    }

    public override void OnSpawn()
    {
        gameObject.SetActive(true);
        isReady = true;
        myPosition = transform.position;
        if ((decal != null))
        {
            decal.position = decalOrigPosition;
        }

        // A squared distance below 22500 means within 150 units of the camera, which gives the
        // near sound at 0.6 volume and a shake scaled by radius. Farther away only the far sound
        // plays.
        if (!((CameraControllerScript.theInstance.transform.position - myPosition).sqrMagnitude >= 22500))
        {
            if (UnityScript.Lang.Extensions.get_length(nearSound) > 0)
            {
                // The integer Random.Range excludes its upper bound, so any clip in the array can
                // be chosen.
                theAudio.PlayOneShot(nearSound[UnityEngine.Random.Range(0, UnityScript.Lang.Extensions.get_length(nearSound))], 0.6f);
            }

            CameraControllerScript.shake(radius, myPosition);
        }
        else if (UnityScript.Lang.Extensions.get_length(farSound) > 0)
        {
            theAudio.PlayOneShot(farSound[UnityEngine.Random.Range(0, UnityScript.Lang.Extensions.get_length(farSound))], 0.6f);
        }

        {
            ParticleSystem up;
            ParticleSystem[] systems = particles;
            int count = systems.Length;
            for (int index = 0; index < count; index++)
            {
                up = systems[index];
                // Rewinding each system to 0 makes a reused instance play from the start.
                up.time = 0;
                up.Play(true);
            }
        }
        if ((decal != null))
        {
            StartCoroutine(DoFade());
        }
        else
        {
            Invoke("Despawn", duration);
        }
    }

    /// <summary>
    /// Waits for duration, then for 4 seconds sinks the decal along its local -z axis before
    /// despawning.
    /// </summary>
    public virtual IEnumerator DoFade()
    {
        Vector3 decalPosition = decal.position;
        yield return new WaitForSeconds((duration));
        float startTimer = Time.time;
        if ((bool)(decal))
        {
            float t = Time.time + 4f;
            lastPosition = decalPosition;
            while (Time.time < t)
            {
                updateTransparency((Time.time - startTimer));
                yield return null;
            }
        }

        Despawn();
        yield break;
    }

    public virtual void updateTransparency(float f)
    {
        // Each call restores the start position and applies the full offset for the elapsed time,
        // so movement does not build up frame by frame; 2 seconds gives 0.24 units.
        decal.position = lastPosition;
        decal.Translate(0, 0, -0.12f * f);
    }

    public virtual void Main()
    {
    }
}
