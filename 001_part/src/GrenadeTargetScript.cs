/// <summary>
/// Adds pointValue to the linked ShootingRange's curPoints whenever a collider carrying a Grenades
/// component enters, but only while the range's canScore is set; every such entry adds again.
/// </summary>
[System.Serializable]
public class GrenadeTargetScript : UnityEngine.MonoBehaviour
{
    public int pointValue = default(int);
    public ShootingRange shootRange = null;
    public GrenadeTargetScript()
    {
    }
    public virtual void Start()
    {
    }
    public virtual void ApplyScore()
    {
        if ((shootRange.canScore))
        {
            shootRange.curPoints = (shootRange.curPoints) + (pointValue);
        }
    }
    public virtual void OnTriggerEnter(UnityEngine.Collider other)
    {
        var grenades = ((Grenades)other.GetComponent(typeof(Grenades)));
        if (((bool)grenades))
            ApplyScore();
    }
    public virtual void Main()
    {
    }
}
