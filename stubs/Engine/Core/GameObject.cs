// Stand-in for UnityEngine's GameObject (headless player).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformRef;
        internal bool activeSelfField = true;
        // The last activeInHierarchy the loop acted on (OnEnable/OnDisable sent accordingly).
        internal bool activeState;
        internal bool dontDestroyOnLoad;
        int layerField;
        string tagField = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            AttachTransform(new Transform());
            activeState = true;
            Headless.EngineLoop.RegisterGameObject(this);
        }

        // For Instantiate: starts with no lifecycle state; the cloner activates the tree when complete.
        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            AttachTransform(transform);
            activeState = false;
            Headless.EngineLoop.RegisterGameObject(this);
        }

        internal void AttachTransform(Transform t)
        {
            t.owner = this;
            transformRef = t;
            components.Insert(0, t);
        }

        public Transform transform
        {
            get { return transformRef; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfField; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfField) return false;
                Transform p = transformRef.parentRef;
                return (object)p == null || p.owner.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            activeSelfField = value;
            Headless.EngineLoop.RefreshActive(this);
        }

        public int layer
        {
            get { return layerField; }
            // Any int is stored here. Unity accepts only layers 0 to 31 and logs an error for
            // other values.
            set { layerField = value; }
        }

        public string tag
        {
            get { return tagField; }
            // Any string is kept here, and null becomes "Untagged". Unity rejects a tag that is
            // not defined in the tag manager.
            set { tagField = value ?? "Untagged"; }
        }

        public bool CompareTag(string tag)
        {
            // This is plain string equality, so a tag that is not defined just gives false. Unity
            // reports an error for a tag that is not defined.
            return tagField == tag;
        }

        public Component AddComponent(Type componentType)
        {
            return Headless.EngineLoop.AddComponent(this, componentType);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Headless.EngineLoop.AddComponent(this, typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            foreach (Transform child in transformRef.children)
            {
                Component found = child.owner.GetComponentInChildren(type, includeInactive);
                if ((object)found != null) return found;
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T), false);
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        // The array's runtime element type is the requested type, so `as Renderer[]` works.
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(type, includeInactive, found);
            Component[] result = typeof(Component).IsAssignableFrom(type)
                ? (Component[])Array.CreateInstance(type, found.Count)
                : new Component[found.Count];
            for (int i = 0; i < found.Count; i++) result[i] = found[i];
            return result;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, found);
            T[] result = new T[found.Count];
            for (int i = 0; i < found.Count; i++) result[i] = (T)(object)found[i];
            return result;
        }

        internal void CollectInChildren(Type type, bool includeInactive, List<Component> into)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) into.Add(c);
            foreach (Transform child in transformRef.children)
                child.owner.CollectInChildren(type, includeInactive, into);
        }

        public void SendMessage(string methodName)
        {
            Headless.Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            Headless.Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Headless.Messages.Send(this, methodName, value, true, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Headless.Messages.Send(this, methodName, null, false, options);
        }

        // An active object by name, or by path ("Root/Child") from a root object.
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            foreach (GameObject go in Headless.EngineLoop.LiveGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (slash < 0)
                {
                    if (go.name == path) return go;
                }
                else if ((object)go.transformRef.parentRef == null && go.name == path.Substring(0, slash))
                {
                    Transform t = go.transformRef.Find(path.Substring(slash + 1));
                    if ((object)t != null && t.owner.activeInHierarchy) return t.owner;
                }
            }
            return null;
        }
    }
}
