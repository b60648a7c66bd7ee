// Stand-in for UnityEngine's coroutine types (YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation) and their scheduler (headless player).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
        public WaitForEndOfFrame()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        // Set when a bare IEnumerator was yielded: the nested routine stops with its parent.
        internal Coroutine parent;
        internal bool done;
        internal Headless.WaitKind wait;
        internal int waitFrame;
        internal float resumeAt;
        internal object waitObject;

        internal Coroutine()
        {
        }
    }

    // Operations of this player complete at once unless their maker says otherwise.
    public class AsyncOperation : YieldInstruction
    {
        internal AsyncOperation()
        {
            isDone = true;
        }

        /// <summary>
        /// isDone is the only completion state this stub keeps. Unity's AsyncOperation also has
        /// progress, allowSceneActivation and a completed event, and this stub has none of them.
        /// </summary>
        public bool isDone { get; internal set; }

        /// <summary>
        /// This stub only stores the priority. Unity uses it to decide the order in which pending
        /// async operations run.
        /// </summary>
        public int priority { get; set; }
    }
}

namespace Headless
{
    internal enum WaitKind
    {
        NextFrame,
        Seconds,
        EndOfFrame,
        Coroutine,
        Done
    }

    // Runs coroutines and Invoke calls against the loop's virtual clock.
    internal static class Coroutines
    {
        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string methodName;
            public float time;
            public int frame;
        }

        static readonly List<Coroutine> active = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly Dictionary<Type, Func<object, bool>> doneProbes = new Dictionary<Type, Func<object, bool>>();

        internal static void Reset()
        {
            active.Clear();
            invocations.Clear();
        }

        static bool OwnerAlive(Coroutine co)
        {
            MonoBehaviour b = co.owner;
            if ((object)b == null || b.destroyed) return false;
            return (object)b.owner == null || !b.owner.destroyed;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null.");
                return null;
            }
            if ((object)owner == null || owner.destroyed) return null;
            if ((object)owner.owner != null && !owner.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.routine = routine;
            co.name = name;
            active.Add(co);
            Advance(co);
            return co;
        }

        // Runs the routine up to its next yield and records what it waits for.
        static void Advance(Coroutine co)
        {
            if (co.done) return;
            if (!OwnerAlive(co))
            {
                Stop(co);
                return;
            }
            bool moved;
            try
            {
                moved = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                moved = false;
            }
            if (!moved || !OwnerAlive(co))
            {
                if (moved) Stop(co);
                else Finish(co);
                return;
            }
            Wait(co, co.routine.Current);
        }

        static void Wait(Coroutine co, object y)
        {
            co.waitFrame = EngineLoop.frameCount;
            co.waitObject = null;
            co.wait = WaitKind.NextFrame;
            if (y == null) return;
            WaitForSeconds seconds = y as WaitForSeconds;
            if (seconds != null)
            {
                co.wait = WaitKind.Seconds;
                co.resumeAt = Time.time + seconds.seconds;
                return;
            }
            if (y is WaitForEndOfFrame)
            {
                co.wait = WaitKind.EndOfFrame;
                return;
            }
            Coroutine inner = y as Coroutine;
            if (inner == null && y is IEnumerator)
            {
                inner = new Coroutine();
                inner.owner = co.owner;
                inner.routine = (IEnumerator)y;
                inner.parent = co;
                active.Add(inner);
                Advance(inner);
            }
            if (inner != null)
            {
                if (!inner.done)
                {
                    co.wait = WaitKind.Coroutine;
                    co.waitObject = inner;
                }
                return;
            }
            if (DoneProbe(y.GetType()) != null)
            {
                co.wait = WaitKind.Done;
                co.waitObject = y;
            }
        }

        // A reader of the object's `isDone` (AsyncOperation, WWW and the like), or null.
        static Func<object, bool> DoneProbe(Type type)
        {
            Func<object, bool> probe;
            lock (doneProbes)
            {
                if (doneProbes.TryGetValue(type, out probe)) return probe;
            }
            PropertyInfo p = type.GetProperty("isDone", BindingFlags.Public | BindingFlags.Instance);
            FieldInfo f = type.GetField("isDone", BindingFlags.Public | BindingFlags.Instance);
            if (p != null && p.PropertyType == typeof(bool)) probe = o => (bool)p.GetValue(o);
            else if (f != null && f.FieldType == typeof(bool)) probe = o => (bool)f.GetValue(o);
            lock (doneProbes)
            {
                doneProbes[type] = probe;
            }
            return probe;
        }

        // The routine ran to its end: whoever waits on it resumes now.
        static void Finish(Coroutine co)
        {
            co.done = true;
            foreach (Coroutine other in active.ToArray())
            {
                if (other.parent == co && !other.done) Stop(other);
            }
            foreach (Coroutine other in active.ToArray())
            {
                if (!other.done && other.wait == WaitKind.Coroutine && other.waitObject == co) Advance(other);
            }
        }

        // The routine is stopped: its nested routines stop too; whoever waits on it resumes next frame.
        static void Stop(Coroutine co)
        {
            if (co.done) return;
            co.done = true;
            foreach (Coroutine other in active.ToArray())
            {
                if (other.done) continue;
                if (other.parent == co) Stop(other);
                else if (other.wait == WaitKind.Coroutine && other.waitObject == co)
                {
                    other.wait = WaitKind.NextFrame;
                    other.waitFrame = EngineLoop.frameCount;
                }
            }
        }

        internal static void StopByName(MonoBehaviour owner, string name)
        {
            foreach (Coroutine co in active.ToArray())
                if (!co.done && ReferenceEquals(co.owner, owner) && co.name == name) Stop(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in active.ToArray())
                if (!co.done && ReferenceEquals(co.owner, owner) && co.parent == null) Stop(co);
        }

        internal static void StopAllOn(GameObject go)
        {
            foreach (Coroutine co in active.ToArray())
                if (!co.done && ReferenceEquals(co.owner.owner, go)) Stop(co);
        }

        internal static void Invoke(MonoBehaviour owner, string methodName, float delay)
        {
            Invocation inv = new Invocation();
            inv.owner = owner;
            inv.methodName = methodName;
            inv.time = Time.time + delay;
            inv.frame = EngineLoop.frameCount;
            invocations.Add(inv);
        }

        // The coroutine step after Update: timed Invoke calls, then routines whose wait is over.
        internal static void RunPass()
        {
            int frame = EngineLoop.frameCount;
            float now = Time.time;
            if (invocations.Count > 0)
            {
                foreach (Invocation inv in invocations.ToArray())
                {
                    if (inv.frame >= frame || now < inv.time) continue;
                    invocations.Remove(inv);
                    MonoBehaviour b = inv.owner;
                    if ((object)b == null || b.destroyed || ((object)b.owner != null && b.owner.destroyed)) continue;
                    object[] args;
                    MethodInfo m = Messages.Choose(b.GetType(), inv.methodName, null, false, out args);
                    if (m == null)
                    {
                        Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + inv.methodName + " couldn't be called.");
                        continue;
                    }
                    Messages.Call(b, m, args);
                }
            }
            foreach (Coroutine co in active.ToArray())
            {
                if (co.done) continue;
                if (!OwnerAlive(co))
                {
                    Stop(co);
                    continue;
                }
                if (co.waitFrame >= frame) continue;
                switch (co.wait)
                {
                    case WaitKind.NextFrame:
                        Advance(co);
                        break;
                    case WaitKind.Seconds:
                        if (now >= co.resumeAt) Advance(co);
                        break;
                    case WaitKind.Coroutine:
                        if (((Coroutine)co.waitObject).done) Advance(co);
                        break;
                    case WaitKind.Done:
                        if (DoneProbe(co.waitObject.GetType())(co.waitObject)) Advance(co);
                        break;
                }
            }
            active.RemoveAll(c => c.done);
        }

        // After OnGUI: routines that yielded WaitForEndOfFrame before this point.
        internal static void EndOfFramePass()
        {
            foreach (Coroutine co in active.ToArray())
            {
                if (!co.done && co.wait == WaitKind.EndOfFrame) Advance(co);
            }
            active.RemoveAll(c => c.done);
        }
    }
}
