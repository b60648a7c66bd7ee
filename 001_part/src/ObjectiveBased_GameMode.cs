using System;

/// <summary>
/// The base of the game modes played for objectives (attack and defend, search and destroy, the
/// capture modes). Each mode sets the shared timings when its match wakes.
/// </summary>
[Serializable]
public class ObjectiveBased_GameMode : GameModeController {
	// seconds a capture takes to fill, or an armed bomb takes to go off; the control points' progress
	// counts up to it
	public static float completionTime = 10;
	// Time.time at which the armed bomb goes off, on a client; -1 while no bomb is armed
	public static float bombExplodingTime = -1;
	// how many objectives the attackers must complete to win a round
	public int objectivesRequired = 1;
}
