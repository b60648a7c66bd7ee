/*
 * Controls one timed section of an obstacle course. When the local player, on foot or driving a
 * vehicle, enters its trigger, it may open or close the parent ObstacleCourseScript course; if the
 * course is open, StartArea starts a zoneTime countdown and raises either all targets or one
 * random target. Update ends the area when the countdown passes or, for fixed targets, when enough
 * non-friendly targets are down. EndArea lowers everything, plays areaAudio and shows a message
 * for displayTime seconds. Random areas keep going through RaiseRandom, which each lowered target
 * calls back.
 */
using UnityEngine;

[System.Serializable]
public class TargetArea : MonoBehaviour {

    public int zoneTime;
    public int targetTime = 3;
    
    /// <summary>
    /// Whole-second Time.time at which the countdown ends the area.
    /// </summary>
    public int startTime;

    public bool randomizeTargets;

    public bool isCourseExit;
    public bool isCourseEntrance;

    [System.NonSerialized]
    public bool startCountdown = false;
    public bool hasStarted = false;

    /// <summary>
    /// Taken from the parent transform, so this object needs a parent that has
    /// ObstacleCourseScript.
    /// </summary>
    ObstacleCourseScript courseParent;

    TargetAnimationScript randomTarget;
    OperableController isVehicle;

    public AudioSource areaAudio;

    public TargetAnimationScript[] targets;

    /// <summary>
    /// Starts at 0, so on the first random raise index 0 is also skipped unless it is the only
    /// target.
    /// </summary>
    int lastRaised;

    public int numTargets;
    public int hitTargets;
    public int friendlyTargets;

    public bool displayMessage = false;
    public int displayTime;
    public int startDisplayTime;

    [System.NonSerialized]
    public GUIStyle guiStyle;
    public GUIStyle2 guiStyle2;


	// Use this for initialization

	public void Awake()
	{
		guiStyle = guiStyle2.GetGUIStyle();
		
	}
	public void Start () {

        courseParent = transform.parent.GetComponent<ObstacleCourseScript>();
        targets = GetComponentsInChildren<TargetAnimationScript>(true);

        GetComponent<Collider>().enabled = true;

        numTargets = targets.Length;
	}
	
	// Update is called once per frame
	public void Update () {
        
        if (startCountdown)
        {
            if (Time.time > startTime)
                EndArea();

            // For example, 6 targets with 2 friendly end the area at 4 hits.
            if(!randomizeTargets)
                if (hitTargets >= (numTargets - friendlyTargets))
                    EndArea();
        }


        if (displayMessage)
        {
            if (Time.time > startDisplayTime)
                displayMessage = false;
        }
	}

    public void OnTriggerEnter(Collider other)
    {
        // The PlayerController or OperableController is looked up on the hit collider's parent;
        // a collider at the hierarchy root yields neither.
        Transform parent = other.transform.parent;
        PlayerController isInfantry = (parent == null) ? null : parent.GetComponent<PlayerController>();

        if (isInfantry)
        {
            if (isInfantry.networkPlayerScript.isMine())
            {
                if (isCourseEntrance)
                    courseParent.OpenCourse();

                else if (isCourseExit)
                    courseParent.CloseCourse();

                // hasStarted is set after StartArea runs, so later trigger entries do not restart
                // the area.
                if (courseParent.courseOpen)
                {
                    StartArea();
                    hasStarted = true;
                }
            }
        }

        OperableController vehicleHit = (parent == null) ? null : parent.GetComponent<OperableController>();

         if (vehicleHit)
         {
             isVehicle = vehicleHit;
             // A vehicle counts only if it has a driver and that driver is the local player.
             PlayerController driver = isVehicle.getDriver();

             if (driver)
             {
                 if (driver.networkPlayerScript.isMine())
                 {
                     if (isCourseEntrance)
                         courseParent.OpenCourse();

                     else if (isCourseExit)
                         courseParent.CloseCourse();

                     if (courseParent.courseOpen)
                     {
                         StartArea();
                         hasStarted = true;
                     }
                 }
             }
         }
    }

    public void StartArea()
    {
        if (!hasStarted)
        {
            hitTargets = 0;

            startCountdown = true;
            startTime = (int)(Time.time + zoneTime);

            if (randomizeTargets)
                RaiseRandom();
			else
			{
				foreach (TargetAnimationScript target in targets)
                	target.RaiseTargets();
			}

            displayMessage = true;
            startDisplayTime = (int)(Time.time + displayTime);
        }
    }

    public void EndArea()
    {
        // Cleared first so the RaiseRandom calls made by each LowerTargets below raise nothing.
        startCountdown = false;

        foreach (TargetAnimationScript target in targets)
            target.LowerTargets();

        displayMessage = true;
        startDisplayTime = (int)(Time.time + displayTime);

        if (areaAudio)
            areaAudio.Play();
    }

    public void RaiseRandom()
    {
        int randomIndex = 0;

        if (randomizeTargets && startCountdown)
        {
            randomIndex = Random.Range(0, targets.Length);

            // Rerolls by recursion until the index differs from the last one, unless there is only
            // one target.
            if (randomIndex != lastRaised || targets.Length == 1)
            {
                randomTarget = targets[randomIndex];
                randomTarget.RaiseTargets();

                lastRaised = randomIndex;
            }
            else
                RaiseRandom();
        }
    }

    /// <summary>
    /// Shows the area's rule while the countdown runs and "Move on" after it ends, for displayTime
    /// seconds.
    /// </summary>
    public void OnGUI()
    {
        
        if (displayMessage)
        {
            if (startCountdown)
            {
                if (!randomizeTargets)
                    GameControllerScript.printMessage(Language.getText("Obstacle Course", "Clear area of enemies before time runs out!"), Color.red);
                else
                    GameControllerScript.printMessage(Language.getText("Obstacle Course", "Hit as many targets as possible untill the time runs out."), Color.red);
            }
            else
                GameControllerScript.printMessage(Language.getText("Obstacle Course", "Move on to next area!"), Color.red);
        }
    }
}
