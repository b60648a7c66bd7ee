/// <summary>
/// Actor contract giving an integer ID, current health and maximum health.
/// </summary>
public interface IActor
{
	int GetID();

	int GetHealth();

	int GetMaxHealth();
}
