/*
 * Draws a predicted projectile arc with a LineRenderer every frame and marks the first flat enough
 * landing spot with a sphere. The arc starts from the transform's position and heading, with roll
 * dropped. Each of lineLength steps moves velocity × timeStep along the heading and then pitches
 * it down by angleDelta × timeStep, until it points straight down. init copies speed and arc rate
 * from the projectile, so it must run before the arc matches that projectile.
 */
using System;
using UnityEngine;

[Serializable]
public class TrajectoryArcDisplay : MonoBehaviour
{
	public float angleDelta;
	public float velocity;
    public float timeStep = 0.03f;
    public int lineLength = 30;
    public GameObject sphere;
    
    public ArtilleryRifleGrenades projectile;
    
    private LineRenderer line;
	private float tick;
    
    public virtual void Awake()
    {
    	// The object starts inactive, so LateUpdate draws nothing until something activates it.
    	this.gameObject.SetActive(false);
        line = (LineRenderer) GetComponent(typeof(LineRenderer));
        line.SetVertexCount(lineLength);
    }
    
    public virtual void init()
    {
    	velocity = projectile.speed;
    	angleDelta = projectile.arcSpeedInDegrees;
    }
    
    
    public virtual void LateUpdate()
    {
        updateLine();
    }
    
    public virtual void updateLine()
    {
        var hit = new RaycastHit();
        // With velocity 50 and timeStep 0.03 each segment is 1.5 units long, and the 30 default
        // segments cover 0.9 s of flight.
        float disBetweenCheckPath = velocity * timeStep;
        float arcSpeedThisTick = angleDelta * timeStep;

        var position = transform.position;
        Quaternion localOrientation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 0);
        bool sphered = false;
        // localAngle is measured from straight up, so 180 means the heading points straight down,
        // which ends the pitching.
        float localAngle = Vector3.Angle(Vector3.up, transform.forward);
        int i;
        for (i = 0; i < lineLength; i++)
        {
            position += localOrientation * new Vector3(0, 0, disBetweenCheckPath);

            if ((localAngle + arcSpeedThisTick) <= 180)
            {
                localAngle += arcSpeedThisTick;
                localOrientation *= Quaternion.Euler(arcSpeedThisTick, 0, 0);
            } else 
            {
            	localOrientation = Quaternion.Euler(90, 0f, 0);
            }

            // Ground checks begin after 0.1 s of simulated flight, which is from step 4 with the
            // default timeStep (4 × 0.03 = 0.12).
            if (i * timeStep > 0.1f)
            {
                if (!sphered)
                {
                    // The ray covers one segment ahead, and only surfaces tilted less than 40°
                    // from horizontal count as a landing spot.
                    if (Physics.Raycast(position, position + localOrientation * new Vector3(0, 0, disBetweenCheckPath) - position, out hit, disBetweenCheckPath) && (Vector3.Angle(hit.normal, Vector3.up) < 40f))
                    {
                        sphere.SetActive(true);
                        sphere.transform.position = hit.point;
                        sphere.transform.rotation = Quaternion.FromToRotation(Vector3.up, Vector3.up);
                        sphered = true;
                    }
                }
            }
            if (i < lineLength)
                line.SetPosition(i, position);
        }
    }
    
    public virtual void Main()
    {
    }
}
