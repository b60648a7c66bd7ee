/// <summary>
/// Callback receiving a PlayerEventInfo for each observed player event.
/// </summary>
public delegate void PlayerEventObserver(PlayerEventInfo info);
