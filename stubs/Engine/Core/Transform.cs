// Stand-in for UnityEngine's Transform (headless player): hierarchy and position/rotation/scale math.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionField;
        internal Quaternion localRotationField = Quaternion.identity;
        internal Vector3 localScaleField = Vector3.one;

        protected internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return localPositionField; }
            set { localPositionField = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationField; }
            set { localRotationField = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleField; }
            set { localScaleField = value; }
        }

        public Vector3 position
        {
            get { return (object)parentRef == null ? localPositionField : parentRef.TransformPoint(localPositionField); }
            set { localPositionField = (object)parentRef == null ? value : parentRef.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)parentRef == null ? localRotationField : parentRef.rotation * localRotationField; }
            set { localRotationField = (object)parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotationField.eulerAngles; }
            set { localRotationField = Quaternion.Euler(value); }
        }

        // Scale in world space, ignoring skew from rotated parents.
        internal Vector3 LossyScale
        {
            get { return (object)parentRef == null ? localScaleField : Mul(parentRef.LossyScale, localScaleField); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Transform parent
        {
            get { return parentRef; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.parentRef != null) t = t.parentRef;
                return t;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        /// <summary>
        /// An out-of-range index throws the list's ArgumentOutOfRangeException here, unlike Unity,
        /// which throws a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if ((object)parent == (object)parentRef) return;
            for (Transform t = parent; (object)t != null; t = t.parentRef)
            {
                if ((object)t == (object)this)
                {
                    Debug.LogError("Cannot make a transform a child of itself or of its own children.");
                    return;
                }
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = LossyScale;
            if ((object)parentRef != null) parentRef.children.Remove(this);
            parentRef = parent;
            if ((object)parent != null) parent.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                localScaleField = (object)parent == null ? worldScale : Div(worldScale, parent.LossyScale);
            }
            if ((object)owner != null) Headless.EngineLoop.RefreshActive(owner);
        }

        public int GetSiblingIndex()
        {
            // Every root transform reports index 0 here, unlike Unity, which gives a root its
            // place among the scene's root objects.
            return (object)parentRef == null ? 0 : parentRef.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // On a root transform this does nothing in the stub, while Unity reorders it among the
            // scene's root objects.
            if ((object)parentRef == null) return;
            List<Transform> list = parentRef.children;
            list.Remove(this);
            if (index < 0) index = 0;
            if (index > list.Count) index = list.Count;
            list.Insert(index, this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        // A descendant by path of child names separated by '/'.
        public Transform Find(string name)
        {
            if (name == null) return null;
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if ((object)next == null) return null;
                current = next;
            }
            return current;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 v = localRotationField * Mul(localScaleField, position) + localPositionField;
            return (object)parentRef == null ? v : parentRef.TransformPoint(v);
        }

        public Vector3 TransformPoint(float x, float y, float z)
        {
            return TransformPoint(new Vector3(x, y, z));
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 v = (object)parentRef == null ? position : parentRef.InverseTransformPoint(position);
            return Div(Quaternion.Inverse(localRotationField) * (v - localPositionField), localScaleField);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 TransformDirection(float x, float y, float z)
        {
            return TransformDirection(new Vector3(x, y, z));
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        // Moves along the object's own axes.
        public void Translate(Vector3 translation)
        {
            position = position + TransformDirection(translation);
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z));
        }

        // Rotates about the object's own axes by Euler angles in degrees.
        public void Rotate(Vector3 eulerAngles)
        {
            localRotationField = localRotationField * Quaternion.Euler(eulerAngles);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        // Rotates about a world-space axis through a world-space point.
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target)
        {
            if ((object)target != null) LookAt(target.position);
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(dir);
        }

        internal static Vector3 Mul(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        internal static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(SafeDiv(a.x, b.x), SafeDiv(a.y, b.y), SafeDiv(a.z, b.z));
        }

        static float SafeDiv(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        internal static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float len = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            Quaternion q = Quaternion.identity;
            if (len < 1e-9f) return q;
            double half = angle * Math.PI / 360.0;
            float s = (float)Math.Sin(half) / len;
            q.x = axis.x * s;
            q.y = axis.y * s;
            q.z = axis.z * s;
            q.w = (float)Math.Cos(half);
            return q;
        }
    }
}
