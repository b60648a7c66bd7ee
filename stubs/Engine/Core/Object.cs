// Stand-in for UnityEngine's Object (headless player): identity, fake-null, Instantiate, Destroy, DontDestroyOnLoad, FindObjectsOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Every object, runtime ones included, gets a positive rising ID from this counter, unlike
        /// Unity, where objects created at runtime get negative instance IDs.
        /// </summary>
        static int nextInstanceId = 1;

        internal int instanceId;
        internal bool destroyed;
        string objectName = "";

        public Object()
        {
            instanceId = nextInstanceId++;
        }

        public string name
        {
            // Reading or setting name on a destroyed object still works in this stub, unlike
            // Unity, which throws MissingReferenceException.
            get { return GetObjectName(); }
            set { SetObjectName(value); }
        }

        // A field-by-field copy with its own identity (Instantiate of an asset).
        internal Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.instanceId = nextInstanceId++;
            copy.destroyed = false;
            return copy;
        }

        internal virtual string GetObjectName() { return objectName; }
        internal virtual void SetObjectName(string value) { objectName = value; }

        public int GetInstanceID()
        {
            return instanceId;
        }

        // True while the object exists: not destroyed.
        internal bool IsAlive
        {
            get { return !destroyed; }
        }

        internal static bool Alive(Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if ((object)o == null && other != null) return false;
            return Compare(this, o);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        static bool Compare(Object a, Object b)
        {
            bool aNull = (object)a == null;
            bool bNull = (object)b == null;
            if (aNull && bNull) return true;
            if (bNull) return a.destroyed;
            if (aNull) return b.destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b)
        {
            return Compare(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !Compare(a, b);
        }

        public static implicit operator bool(Object o)
        {
            return Alive(o);
        }

        public static Object Instantiate(Object original)
        {
            return Headless.Cloner.Instantiate(original, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Headless.Cloner.Instantiate(original, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Headless.Cloner.Instantiate(original, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Headless.Cloner.Instantiate(original, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            T copy = Instantiate(original);
            Transform copyTransform = copy is GameObject gameObject ? gameObject.transform : ((Component)(Object)copy).transform;
            copyTransform.SetParent(parent, instantiateInWorldSpace);
            return copy;
        }

        // Destroyed at the end of the frame (or after t seconds of game time).
        public static void Destroy(Object obj)
        {
            Headless.EngineLoop.ScheduleDestroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Headless.EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Headless.EngineLoop.DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // allowDestroyingAssets is ignored here, so assets are destroyed either way, unlike
            // Unity, which refuses to destroy an asset unless it is true.
            Headless.EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if ((object)c != null) go = c.gameObject;
            if ((object)go == null) return;
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        // Components (or GameObjects) of the given type on active objects, in creation order.
        // The array's runtime type is an array of the requested type, so callers may cast it.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Headless.EngineLoop.LiveGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            Object[] result = typeof(Object).IsAssignableFrom(type)
                ? (Object[])Array.CreateInstance(type, found.Count)
                : new Object[found.Count];
            for (int i = 0; i < found.Count; i++) result[i] = found[i];
            return result;
        }
    }
}
