/// <summary>
/// Social-list entry. level, pool and pool_top are cached from xp and used by validateAntiHack.
/// </summary>
public class Player
{
    public int userID;
    public string playerName;
    public string profileText = string.Empty;
    public int level;
    public int pool;
    public int pool_top;
    public int xp;
    public UnityEngine.Texture flag;
    public int role;
    public int rank;
    public int newMessageCount = 0;
    public UnityScript.Lang.Array messages;
    public bool isOnline;
    public GameSessionInfo activeGame;
    public bool requested;
    public bool enabled = true;
    public Player() {
        messages = new UnityScript.Lang.Array();
    }
    public Player(int userID) : this() {
        this.userID = userID;
    }
    public virtual void updateAntiHack() {
        level = ProgressionController.getLevel(xp);
        pool = ProgressionController.getPool(level);
        pool_top = ProgressionController.getPoolTop(level);
    }
    /// <summary>
    /// Returns false and refreshes the cache when the pool no longer matches xp.
    /// </summary>
    public virtual bool validateAntiHack() {
        if (pool != ProgressionController.getPool(ProgressionController.getLevel(xp))) {
            updateAntiHack();
            return false;
        }
        return true;
    }
}
