/// <summary>
/// A checkpoint trigger on a vehicle path. It finds the VehiclePathScript at its hierarchy root on
/// Start. When a collider leaves, it reports its number and bonus time, 5 by default, but only if
/// the path's vehicle has a driver owned by this client.
/// </summary>
[System.Serializable]
public class CheckPointScript : UnityEngine.MonoBehaviour
{
    private VehiclePathScript vehiclePath = null;
    public int checkPointNum = default(int);
    public int plusTime = default(int);
    public CheckPointScript()
    {
        plusTime = 5;
    }
    public virtual void Start()
    {
        vehiclePath = ((VehiclePathScript)transform.root.GetComponent(typeof(VehiclePathScript)));
    }
    public virtual void OnTriggerExit(UnityEngine.Collider other)
    {
        if (((bool)vehiclePath.isVehicle))
        {
            var playerController = vehiclePath.isVehicle.getDriver();
            if (((bool)playerController) && (playerController.networkPlayerScript.isMine()))
                vehiclePath.CheckpointPassed(checkPointNum, plusTime);
        }
    }
    public virtual void Main()
    {
    }
}
