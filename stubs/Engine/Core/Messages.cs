// Stand-in for the engine's script message dispatch (headless player): reflection lookup of Awake/Update/... and SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Headless
{
    // The message methods one script type declares: the most-derived instance method of each name, any visibility.
    internal sealed class MessageTable
    {
        static readonly Dictionary<Type, MessageTable> cache = new Dictionary<Type, MessageTable>();

        public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit;

        public static MessageTable For(Type type)
        {
            MessageTable table;
            lock (cache)
            {
                if (cache.TryGetValue(type, out table)) return table;
            }
            table = new MessageTable();
            table.Awake = Messages.FindMessage(type, "Awake");
            table.OnEnable = Messages.FindMessage(type, "OnEnable");
            table.Start = Messages.FindMessage(type, "Start");
            table.FixedUpdate = Messages.FindMessage(type, "FixedUpdate");
            table.Update = Messages.FindMessage(type, "Update");
            table.LateUpdate = Messages.FindMessage(type, "LateUpdate");
            table.OnGUI = Messages.FindMessage(type, "OnGUI");
            table.OnDisable = Messages.FindMessage(type, "OnDisable");
            table.OnDestroy = Messages.FindMessage(type, "OnDestroy");
            table.OnApplicationQuit = Messages.FindMessage(type, "OnApplicationQuit");
            lock (cache)
            {
                cache[type] = table;
            }
            return table;
        }
    }

    internal static class Messages
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<(Type, string), MethodInfo[]> byName = new Dictionary<(Type, string), MethodInfo[]>();

        // Script classes end where the engine's own base classes begin.
        static bool IsEngineBase(Type t)
        {
            return t == null || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)
                || t == typeof(UnityEngine.Object) || t == typeof(object);
        }

        // The most-derived parameterless instance method with this name (static ones are not messages).
        internal static MethodInfo FindMessage(Type type, string name)
        {
            for (Type t = type; !IsEngineBase(t); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition) return m;
                }
            }
            return null;
        }

        // Instance methods with this name, most-derived first, each signature once.
        internal static MethodInfo[] FindByName(Type type, string name)
        {
            MethodInfo[] found;
            lock (byName)
            {
                if (byName.TryGetValue((type, name), out found)) return found;
            }
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; !IsEngineBase(t); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                    bool hidden = false;
                    foreach (MethodInfo seen in list)
                    {
                        if (SameParameters(seen, m))
                        {
                            hidden = true;
                            break;
                        }
                    }
                    if (!hidden) list.Add(m);
                }
            }
            found = list.ToArray();
            lock (byName)
            {
                byName[(type, name)] = found;
            }
            return found;
        }

        static bool SameParameters(MethodInfo a, MethodInfo b)
        {
            ParameterInfo[] pa = a.GetParameters();
            ParameterInfo[] pb = b.GetParameters();
            if (pa.Length != pb.Length) return false;
            for (int i = 0; i < pa.Length; i++)
                if (pa[i].ParameterType != pb[i].ParameterType) return false;
            return true;
        }

        // For StartCoroutine(name): a method returning IEnumerator is preferred over a plain one.
        internal static MethodInfo FindCoroutineMethod(Type type, string name, bool hasValue)
        {
            MethodInfo plain = null;
            foreach (MethodInfo m in FindByName(type, name))
            {
                int n = m.GetParameters().Length;
                if (n == 1 && !hasValue && m.GetParameters()[0].ParameterType.IsValueType) continue;
                if (typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return m;
                if (plain == null) plain = m;
            }
            return plain;
        }

        // Chooses the overload for a call with (or without) one argument; fills the argument list.
        internal static MethodInfo Choose(Type type, string name, object value, bool hasValue, out object[] args)
        {
            args = null;
            MethodInfo noArgs = null;
            foreach (MethodInfo m in FindByName(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    if (noArgs == null) noArgs = m;
                    continue;
                }
                if (!hasValue) continue;
                object converted;
                if (TryConvert(value, ps[0].ParameterType, out converted))
                {
                    args = new object[] { converted };
                    return m;
                }
            }
            return noArgs;
        }

        static bool TryConvert(object value, Type target, out object result)
        {
            result = value;
            if (value == null) return !target.IsValueType || Nullable.GetUnderlyingType(target) != null;
            if (target.IsInstanceOfType(value)) return true;
            if (target.IsPrimitive && value is IConvertible && value.GetType().IsPrimitive)
            {
                try
                {
                    result = Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }

        // Calls a message on a script; exceptions are logged as the player does, and the loop goes on.
        internal static object Call(MonoBehaviour target, MethodInfo method, object[] args = null)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // Calls the method on every script of the object; a coroutine method is started.
        internal static bool Deliver(GameObject go, string methodName, object value, bool hasValue)
        {
            if ((object)go == null || go.destroyed || !go.activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if ((object)b == null || b.destroyed) continue;
                object[] args;
                MethodInfo m = Choose(b.GetType(), methodName, value, hasValue, out args);
                if (m == null) continue;
                received = true;
                object result = Call(b, m, args);
                IEnumerator routine = result as IEnumerator;
                if (routine != null) Coroutines.Start(b, routine, null);
            }
            return received;
        }

        internal static void Send(GameObject go, string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = Deliver(go, methodName, value, hasValue);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal static void SendUpwards(GameObject go, string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = (object)go == null ? null : go.transformRef; (object)t != null; t = t.parentRef)
            {
                if (Deliver(t.owner, methodName, value, hasValue)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
