/// <summary>
/// One row of the end-of-match summary: a named count with the honors and XP it earned.
/// </summary>
public class StatItem
{
	public string name;
	public int count;
	public int honors;
	public int xp;

	public StatItem(string name)
	{
		this.name = name;
	}
}
