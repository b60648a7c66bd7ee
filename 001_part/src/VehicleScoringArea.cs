/*
 * Turns scoring on for the ShootingRange on this object's root while a vehicle driven by the local
 * player is inside this trigger, and turns it off when that vehicle leaves.
 */
using UnityEngine;

[System.Serializable]
public class VehicleScoringArea : MonoBehaviour {

    public ShootingRange shootingRange;

    public virtual void Start() {
        // The range is found on this object's root, so this area must sit in the range's
        // hierarchy.
        shootingRange = (ShootingRange)transform.root.GetComponent(typeof(ShootingRange));
    }

    public virtual void OnTriggerEnter(Collider other) {
        OperableController opt = (OperableController)other.transform.root.GetComponent(typeof(OperableController));
        if (opt) {
            PlayerController driver = opt.getDriver();
            // Only a vehicle whose driver is the local player changes canScore.
            if (driver && driver.networkPlayerScript.isMine()) shootingRange.canScore = true;
        }
    }

    public virtual void OnTriggerExit(Collider other) {
        OperableController cntrl = (OperableController)other.transform.root.GetComponent(typeof(OperableController));
        if (cntrl) {
            PlayerController driver = cntrl.getDriver();
            if (driver && driver.networkPlayerScript.isMine()) shootingRange.canScore = false;
        }
    }

    public virtual void Main() {

    }
}
