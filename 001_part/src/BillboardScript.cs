/// <summary>
/// Turns this object each frame to face the main camera about the vertical axis only, and fetches
/// Camera.main again while none is held.
/// </summary>
[System.Serializable]
public class BillboardScript : UnityEngine.MonoBehaviour
{
    public UnityEngine.Camera targetCamera = null;
    public BillboardScript()
    {
    }
    public virtual void Start()
    {
        targetCamera = UnityEngine.Camera.main;
    }
    public virtual void Update()
    {
        if (!(((bool)targetCamera)))
        {
            targetCamera = UnityEngine.Camera.main;
        }
        else
        {
            var target = targetCamera.transform.position - this.transform.position;
            // Zeroing x and z leaves only the height gap, so the look target sits at the camera's
            // x and z but at this object's height, and the object stays upright.
            target.x = target.z = 0;
            this.transform.LookAt(targetCamera.transform.position - target);
        }
    }
    public virtual void Main()
    {
    }
}
