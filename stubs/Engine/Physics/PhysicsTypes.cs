// Stand-in for UnityEngine's RaycastHit, ContactPoint, Collision, ControllerColliderHit, PhysicMaterial and the physics enums (headless player).
namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider m_Collider;
        Vector3 m_Point;
        Vector3 m_Normal;
        float m_Distance;

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
    }

    public struct ContactPoint
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal Collider m_ThisCollider;
        internal Collider m_OtherCollider;
        internal float m_Separation;

        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public Collider thisCollider { get { return m_ThisCollider; } }
        public Collider otherCollider { get { return m_OtherCollider; } }
        public float separation { get { return m_Separation; } }
    }

    // What a collider is told about the other one it touches.
    public class Collision
    {
        internal Collider m_Collider;
        internal Vector3 m_RelativeVelocity;
        internal ContactPoint[] m_Contacts = new ContactPoint[0];

        public Collider collider { get { return m_Collider; } }
        public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
        /// <summary>
        /// This returns the stored array itself, so a caller that writes into it changes what later
        /// reads see. Unity hands back a new array on every read.
        /// </summary>
        public ContactPoint[] contacts { get { return m_Contacts; } }
    }

    // What CharacterController.Move reports for each collider it runs into.
    public class ControllerColliderHit
    {
        internal CharacterController m_Controller;
        internal Collider m_Collider;
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal Vector3 m_MoveDirection;
        internal float m_MoveLength;

        public CharacterController controller { get { return m_Controller; } }
        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public Vector3 moveDirection { get { return m_MoveDirection; } }
        public float moveLength { get { return m_MoveLength; } }
    }

    /// <summary>
    /// This class has no friction or bounciness members. Contacts in this stub always use the fixed
    /// PhysicsDriver.Friction and never bounce, whatever material a collider would have had in
    /// Unity.
    /// </summary>
    public class PhysicMaterial : Object
    {
    }

    [System.Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    /// <summary>
    /// Only Force and Impulse exist here. Unity also has VelocityChange and Acceleration, so code
    /// that uses them cannot run against this stub.
    /// </summary>
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1
    }

    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1
    }

    public enum CollisionDetectionMode
    {
        Discrete = 0,
        ContinuousDynamic = 2
    }
}
