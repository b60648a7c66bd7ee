/// <summary>
/// Waits until the player ID is no longer -1. It then destroys its parent, or itself if it has
/// none, when opponent1 is empty; otherwise it puts opponent1 into the ^0 slot of a child TextMesh.
/// </summary>
[System.Serializable]
public class ClanRecruiterScript : UnityEngine.MonoBehaviour
{
    public ClanRecruiterScript()
    {
    }
    public virtual System.Collections.IEnumerator Start()
    {
        while (ClientScript.playerID == -1)
            yield return null;
        if ((ClientScript.opponent1) == (string.Empty))
        {
            if (((bool)transform.parent))
                UnityEngine.Object.Destroy(transform.parent.gameObject);
            else UnityEngine.Object.Destroy(gameObject);
            yield break;
        }
        var display = ((UnityEngine.TextMesh)this.GetComponentInChildren(typeof(UnityEngine.TextMesh)));
        if (((bool)display))
            display.text = display.text.Replace("^0", ClientScript.opponent1);
    }
    public virtual void Main()
    {
    }
}
