/// <summary>
/// Serializable holder for one mystery box's contents: coin, honor and XP arrays plus item
/// references, as passed in.
/// </summary>
[System.Serializable]
public class LoadedMysteryBox
{
    public int[] coins;
    public int[] honors;
    public int[] xp;
    public ItemReference[] items;
    
    public LoadedMysteryBox(int[] coins, int[] honors, int[] xp, ItemReference[] items)
    {
        this.coins = coins;
        this.honors = honors;
        this.xp = xp;
        this.items = items;
    }
}
