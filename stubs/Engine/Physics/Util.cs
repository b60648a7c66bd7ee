// Stand-in for the third-party character-motor helper class Util (headless player): the two vector helpers GravityCharacterMotor calls, as plain math.
using UnityEngine;

public class Util
{
    // The vector with its component along the plane's normal removed.
    public static Vector3 ProjectOntoPlane(Vector3 v, Vector3 normal)
    {
        float n2 = normal.sqrMagnitude;
        if (n2 < 1e-12f) return v;
        return v - normal * (Vector3.Dot(v, normal) / n2);
    }

    // Turns `from` toward `to` by at most `angle` degrees, its length moving toward that of `to`
    // in the same proportion.
    public static Vector3 ConstantSlerp(Vector3 from, Vector3 to, float angle)
    {
        float between = Vector3.Angle(from, to);
        float t = between > 1e-5f ? Mathf.Min(1f, angle / between) : 1f;
        Vector3 dir = Quaternion.Slerp(Quaternion.identity, Quaternion.FromToRotation(from, to), t) * from;
        float length = Mathf.Lerp(from.magnitude, to.magnitude, t);
        return dir.sqrMagnitude > 1e-12f ? dir.normalized * length : to;
    }
}
