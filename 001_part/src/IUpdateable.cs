/// <summary>
/// An object ticked by GameControllerScript's Update (registerUpdateableObject) instead of having
/// an Update message of its own.
/// </summary>
public interface IUpdateable
{
	void DoUpdate();

	void DoLateUpdate();
}
