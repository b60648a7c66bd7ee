/*
 * Fires a missile on each Primary Fire key press by cloning the projectile prefab at the launch
 * tip's position and rotation.
 */
using System;
using UnityEngine;

[Serializable]
public class LauncherScript : MonoBehaviour
{
	public MissileScript projectile;
	public Transform launchTip;

	public virtual void Update(){
		if ( InputMapper.GetKeyDown( "Primary Fire" ) )
		{
			launchMissile();
		}
	}

	public virtual void launchMissile(){
		MissileScript missile = null;
		missile = UnityEngine.Object.Instantiate( this.projectile, this.launchTip.position, this.launchTip.rotation );
	}
}
