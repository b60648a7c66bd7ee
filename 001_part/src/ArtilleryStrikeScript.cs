/*
 * Runs a deployed artillery strike. Once deployed, it places a firing origin 200 units out from
 * the target, on the side facing its owner, and 300 units above it. It then plays three audio cues
 * and fires six guided projectiles in three pairs at points around the target. Finally it destroys
 * its own object.
 */
using UnityEngine;
using System.Collections;

#pragma warning disable 0108
#pragma warning disable 0219
#pragma warning disable 0618

[System.Serializable]

public class ArtilleryStrikeScript : MonoBehaviour
{
  public DeployableObject deployable;
  public ArtilleryGuidedAirstrike projectile;
  public GameObject phoneGO;
  private AudioSource m_audio;
  
  public virtual void Awake ( ) 
  {
    m_audio = ((AudioSource)gameObject.GetComponent(typeof(AudioSource)));
  }
  
  /// <summary>
  /// Each projectile aims at v plus a fixed offset of up to 12 units, in the order (0,0,0),
  /// (0,0,8), (0,0,-8), (8,0,0), (-8,0,0), (0,0,12); shells within a pair are 0.15 s apart and
  /// pairs are a further 0.3 s apart.
  /// </summary>
  public virtual IEnumerator setTarget ( Vector3 origin , Vector3 v , int playerID  )
  {
    m_audio.PlayOneShot(m_audio.clip);
    //bomb 1
    yield return new WaitForSeconds(0.3f);
    m_audio.PlayOneShot(m_audio.clip);
    //bomb 2
    yield return new WaitForSeconds(0.3f);
    m_audio.PlayOneShot(m_audio.clip);
    //bomb 3
    yield return new WaitForSeconds(2);
    int i = 0;
    ArtilleryGuidedAirstrike proj;
    while (i<2)
    {
      proj = Object.Instantiate(projectile, origin + new Vector3(0, -10, 0), Quaternion.identity);
      if (i == 0)
      {
        proj.setTarget(v+new Vector3(0, 0, 0), playerID);
      }
      else
      {
        if (i == 1)
        {
          proj.setTarget(v+new Vector3(0, 0, 8), playerID);
        }
      }
      yield return new WaitForSeconds(0.15f);
      i++;
    }
    //bomb 1
    yield return new WaitForSeconds(0.3f);
    i = 0;
    while (i<2)
    {
      proj = Object.Instantiate(projectile, origin + new Vector3(0, -10, 0), Quaternion.identity);
      if (i == 0)
      {
        proj.setTarget(v+new Vector3(0, 0, -8), playerID);
      }
      else
      {
        if (i == 1)
        {
          proj.setTarget(v+new Vector3(8, 0, 0), playerID);
        }
      }
      yield return new WaitForSeconds(0.15f);
      i++;
    }
    //bomb 2
    yield return new WaitForSeconds(0.3f);
    i = 0;
    while (i<2)
    {
      proj = Object.Instantiate(projectile, origin + new Vector3(0, -10, 0), Quaternion.identity);
      if (i == 0)
      {
        proj.setTarget(v+new Vector3(-8, 0, 0), playerID);
      }
      else
      {
        if (i == 1)
        {
          proj.setTarget(v+new Vector3(0, 0, 12), playerID);
        }
      }
      yield return new WaitForSeconds(0.15f);
      i++;
    }
    //bomb 3
    yield return new WaitForSeconds(5);
    //delay before destroying the attacker
    Destroy(gameObject);
  }
  
  /// <summary>
  /// Schedules this object's destruction 10 s after a network awake, whatever the deployed flag
  /// says.
  /// </summary>
  public virtual void OnNetworkAwake ( bool deployed  )
  {
    Destroy(gameObject, 10);
    return;
  }

  public virtual IEnumerator OnDeploy()
  {
    Vector3 theTarget = deployable.targetPosition;
    Player owner = ClientScript.players[deployable.ownerID];
    // Without an owner character there is no direction to fire from, so the strike ends without
    // firing.
    if (!owner.networkPlayerController)
    {
      yield break;
    }
    
    // Example: an owner at (100, 5, 0) and a target at (0, 10, 0) give v = (1, 0, 0) and an origin
    // of (200, 310, 0); projectiles then spawn at (200, 300, 0).
    Vector3 v = owner.networkPlayerController.theCharacterTransform.position - theTarget;
    v.y = 0;
    v.Normalize();
    //3d artillery offset code. 200meter x. 300m+target height y.
    v = theTarget + v * 200;
    v.y = theTarget.y + 300;
    StartCoroutine(setTarget(v, deployable.targetPosition, deployable.ownerID));
    yield return new WaitForSeconds(0.5f);
    //remove the phone shortly after
    Destroy(phoneGO);
  }
  
  public virtual void Main ( ) 
  {
  }
}
