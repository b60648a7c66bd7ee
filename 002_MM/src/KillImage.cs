/// <summary>
/// An image waiting in one of HUDCtrl's kill-banner queues.
/// </summary>
public class KillImage
{
}
