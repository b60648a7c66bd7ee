// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (headless player).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public Component()
        {
        }

        public Transform transform
        {
            get { return (object)owner == null ? null : owner.transformRef; }
        }

        public GameObject gameObject
        {
            get { return owner; }
        }

        internal override string GetObjectName()
        {
            return (object)owner == null ? base.GetObjectName() : owner.name;
        }

        internal override void SetObjectName(string value)
        {
            if ((object)owner == null) base.SetObjectName(value);
            else owner.name = value;
        }

        public string tag
        {
            get { return (object)owner == null ? "Untagged" : owner.tag; }
            set { if ((object)owner != null) owner.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return (object)owner != null && owner.CompareTag(tag);
        }

        public Component GetComponent(Type type)
        {
            return (object)owner == null ? null : owner.GetComponent(type);
        }

        public T GetComponent<T>()
        {
            return (object)owner == null ? default(T) : owner.GetComponent<T>();
        }

        public Component GetComponentInChildren(Type type)
        {
            return (object)owner == null ? null : owner.GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return (object)owner == null ? null : owner.GetComponentInChildren(type, includeInactive);
        }

        public T GetComponentInChildren<T>()
        {
            return (object)owner == null ? default(T) : owner.GetComponentInChildren<T>();
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return (object)owner == null ? new Component[0] : owner.GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return (object)owner == null ? new Component[0] : owner.GetComponentsInChildren(type, includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return (object)owner == null ? new T[0] : owner.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return (object)owner == null ? new T[0] : owner.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName)
        {
            Headless.Messages.Send(owner, methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            Headless.Messages.Send(owner, methodName, value, true, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Headless.Messages.Send(owner, methodName, value, true, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Headless.Messages.Send(owner, methodName, null, false, options);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            Headless.Messages.SendUpwards(owner, methodName, null, false, options);
        }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            Headless.Messages.SendUpwards(owner, methodName, value, true, options);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        // OnEnable has been sent and OnDisable not yet.
        internal bool enableNotified;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                Headless.EngineLoop.BehaviourEnabledChanged(this);
            }
        }

        /// <summary>
        /// Unity offers this check as the public isActiveAndEnabled. Here it is internal and has
        /// another name, so scripts cannot call it.
        /// </summary>
        internal bool IsActiveAndEnabled
        {
            get { return enabledField && !destroyed && (object)owner != null && owner.activeInHierarchy; }
        }
    }

    /// <summary>
    /// Unlike Unity's MonoBehaviour, this stub has no InvokeRepeating, CancelInvoke or IsInvoking.
    /// It also has no StopCoroutine overloads that take a Coroutine or an IEnumerator, so scripts
    /// that use them do not compile against it.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool startQueued;
        internal Headless.MessageTable messages;

        public MonoBehaviour()
        {
            messages = Headless.MessageTable.For(GetType());
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Headless.Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            System.Reflection.MethodInfo m = Headless.Messages.FindCoroutineMethod(GetType(), methodName, value != null);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            IEnumerator routine;
            try
            {
                routine = m.Invoke(this, args) as IEnumerator;
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            // A plain method of that name has run; there is nothing to schedule.
            if (routine == null) return null;
            return Headless.Coroutines.Start(this, routine, methodName);
        }

        // Stops the coroutines started on this behaviour by that name.
        public void StopCoroutine(string methodName)
        {
            Headless.Coroutines.StopByName(this, methodName);
        }

        public void StopAllCoroutines()
        {
            Headless.Coroutines.StopAll(this);
        }

        public void Invoke(string methodName, float time)
        {
            Headless.Coroutines.Invoke(this, methodName, time);
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
