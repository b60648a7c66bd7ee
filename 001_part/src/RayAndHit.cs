using UnityEngine;

/// <summary>
/// A bullet's ray and what it hit, passed with the OnBulletHit message.
/// </summary>
[System.Serializable]
public class RayAndHit
{
	public Ray ray;
	public RaycastHit hit;
	public Vector3 forward;

	public RayAndHit(Ray ray, RaycastHit hit, Vector3 forward)
	{
		this.ray = ray;
		this.hit = hit;
		this.forward = forward;
	}
}
