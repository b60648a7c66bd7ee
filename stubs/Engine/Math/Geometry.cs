// Stand-in for UnityEngine's Bounds, Ray, BoundingSphere, Plane and GeometryUtility (headless player).
using System;
using System.Globalization;

namespace UnityEngine
{
    // Axis-aligned box.
    public struct Bounds
    {
        /// <summary>
        /// Unity's Bounds also offers Expand, ClosestPoint, SqrDistance and IntersectRay, which
        /// this stub lacks.
        /// </summary>
        Vector3 m_Center;
        Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
        public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
        public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax(min, value); } }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x
                && point.y >= lo.y && point.y <= hi.y
                && point.z >= lo.z && point.z <= hi.z;
        }

        public void Encapsulate(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            SetMinMax(
                new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z)),
                new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z)));
        }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.min);
            Encapsulate(bounds.max);
        }

        public bool Intersects(Bounds bounds)
        {
            Vector3 lo = min, hi = max, olo = bounds.min, ohi = bounds.max;
            return lo.x <= ohi.x && hi.x >= olo.x
                && lo.y <= ohi.y && hi.y >= olo.y
                && lo.z <= ohi.z && hi.z >= olo.z;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center, m_Extents);
        }
    }

    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

        public Vector3 GetPoint(float distance)
        {
            return m_Origin + m_Direction * distance;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", m_Origin, m_Direction);
        }
    }

    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;

        public BoundingSphere(Vector3 pos, float rad)
        {
            position = pos;
            radius = rad;
        }
    }

    // Points p with Dot(normal, p) + distance == 0; the normal side is positive.
    public struct Plane
    {
        /// <summary>
        /// Unity's Plane also has Raycast, GetSide, SameSide, Flip and ClosestPointOnPlane, none of
        /// which this stub has.
        /// </summary>
        Vector3 m_Normal;
        float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        public Plane(Vector3 inNormal, float d)
        {
            m_Normal = inNormal.normalized;
            m_Distance = d;
        }

        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }

        public float GetDistanceToPoint(Vector3 point)
        {
            return Vector3.Dot(m_Normal, point) + m_Distance;
        }
    }

    public sealed class GeometryUtility
    {
        // The six planes of a perspective camera's view volume (left, right, bottom, top, near, far),
        // normals pointing inwards, from its transform, field of view, clip planes and the screen aspect.
        // Without a camera (or with an unset field of view or clip range) every plane accepts everything.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Plane[] planes = new Plane[6];
            // Unity fails on a null camera. This stub instead returns six zero planes, on which
            // every point lies at distance 0, so TestPlanesAABB accepts any box.
            if (camera == null) return planes;
            float fov = camera.fieldOfView;
            float near = camera.nearClipPlane;
            float far = camera.farClipPlane;
            if (!(fov > 0f && fov < 180f) || !(far > near)) return planes;

            Transform t = camera.transform;
            Vector3 p = t.position;
            Quaternion q = t.rotation;
            Vector3 f = q * Vector3.forward;
            Vector3 u = q * Vector3.up;
            Vector3 r = q * Vector3.right;
            // Unity builds the planes from the camera's projection matrix, so orthographic cameras
            // and the camera's own aspect are taken into account. This stub always uses a
            // perspective volume and the screen's aspect: at 60 degrees on 1920 by 1080, tv = tan
            // 30° ≈ 0.577 and th ≈ 1.026.
            float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
            float tv = (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
            float th = tv * aspect;

            planes[0] = new Plane(r + f * th, p);
            planes[1] = new Plane(-r + f * th, p);
            planes[2] = new Plane(u + f * tv, p);
            planes[3] = new Plane(-u + f * tv, p);
            planes[4] = new Plane(f, p + f * near);
            planes[5] = new Plane(-f, p + f * far);
            return planes;
        }

        // False when the box lies wholly on the negative side of any plane.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center;
            Vector3 e = bounds.extents;
            for (int i = 0; i < planes.Length; i++)
            {
                Vector3 n = planes[i].normal;
                float reach = Math.Abs(n.x) * e.x + Math.Abs(n.y) * e.y + Math.Abs(n.z) * e.z;
                if (planes[i].GetDistanceToPoint(c) + reach < 0f) return false;
            }
            return true;
        }
    }
}
