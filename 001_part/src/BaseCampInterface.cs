/// <summary>
/// Forwards the local player's entry into this trigger to BaseCampController: it checks the
/// collider's root for a PlayerController owned by this client, then sends functionName with
/// functionParameter by name.
/// </summary>
[System.Serializable]
public class BaseCampInterface : UnityEngine.MonoBehaviour
{
    public string functionName = default(string);
    public int functionParameter = default(int);
    public BaseCampInterface()
    {
    }
    public virtual void OnTriggerEnter(UnityEngine.Collider other)
    {
        var playerController = ((PlayerController)other.transform.root.GetComponent(typeof(PlayerController)));
        if (((bool)playerController) && (playerController.networkPlayerScript.isMine()))
            BaseCampController.theInstance.SendMessage(functionName, functionParameter, UnityEngine.SendMessageOptions.DontRequireReceiver);
    }
    public virtual void Main()
    {
    }
}
