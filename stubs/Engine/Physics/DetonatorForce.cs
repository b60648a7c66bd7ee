// Stand-in for the third-party Detonator explosion-force component (headless player: the layer mask the game configures for it).
using UnityEngine;

public class DetonatorForce : MonoBehaviour
{
    public static LayerMask physicsForceLayer;
}
