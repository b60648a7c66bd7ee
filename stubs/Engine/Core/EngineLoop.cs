// Stand-in for the player's frame loop and object lifecycle (headless player): scenes, Awake/Start/Update order, destroy, quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace Headless
{
    public static class EngineLoop
    {
        sealed class PendingDestroy
        {
            public UnityEngine.Object target;
            public float time;
        }

        sealed class Scene
        {
            public string name;
            public Action build;
        }

        internal static int frameCount;

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();
        static readonly List<Scene> scenes = new List<Scene>();
        static int pendingScene = -1;
        static int loadedScene = -1;
        static bool inFrame;
        static bool quitRequested;
        static bool quitSent;
        static double fixedAccumulator;

        // ---- public surface ----

        // Adds a scene builder; its build index is the order of registration.
        public static void RegisterScene(string name, Action build)
        {
            Scene s = new Scene();
            s.name = name;
            s.build = build;
            scenes.Add(s);
        }

        // Runs exactly one frame, the virtual clock advanced by deltaTime.
        public static void Step(float deltaTime)
        {
            RunFrame(deltaTime);
        }

        // Runs frames in real time at EngineSettings.FrameRate until Application.Quit() or a bound.
        // Loads the first registered scene if none has been loaded yet.
        public static void Run(int maxFrames = -1, double maxSeconds = -1)
        {
            quitRequested = false;
            quitSent = false;
            if (loadedScene < 0 && pendingScene < 0 && scenes.Count > 0) LoadSceneNow(0);
            double interval = 1.0 / Math.Max(1, EngineSettings.FrameRate);
            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            double next = 0;
            int frames = 0;
            while (!quitRequested)
            {
                if (maxFrames >= 0 && frames >= maxFrames) break;
                if (maxSeconds >= 0 && clock.Elapsed.TotalSeconds >= maxSeconds) break;
                double now = clock.Elapsed.TotalSeconds;
                double dt = frames == 0 ? interval : Math.Min(now - last, 1.0 / 3.0);
                last = now;
                RunFrame((float)dt);
                frames++;
                next += interval;
                double wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                else if (wait < -0.25) next = clock.Elapsed.TotalSeconds;
            }
            if (!quitSent) SendQuit();
        }

        // Destroys everything and clears all state (for tests).
        public static void Reset()
        {
            inFrame = false;
            foreach (GameObject go in LiveGameObjects())
            {
                if ((object)go.transformRef.parentRef == null) DestroyGameObject(go);
            }
            gameObjects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            pendingDestroys.Clear();
            Coroutines.Reset();
            scenes.Clear();
            pendingScene = -1;
            loadedScene = -1;
            quitRequested = false;
            quitSent = false;
            fixedAccumulator = 0;
            frameCount = 0;
            Time.ResetClock();
            UnityEngine.Random.ResetState();
            PlayerPrefs.Unload();
            Screen.ResetState();
            Application.ResetState();
            PhysicsDriver.Reset();
            GUIDriver.Reset();
            InputDriver.Reset();
        }

        public static IEnumerable<GameObject> AllGameObjects
        {
            get { return LiveGameObjects(); }
        }

        // ---- the frame ----

        static void RunFrame(float deltaTime)
        {
            inFrame = true;
            try
            {
                if (pendingScene >= 0) LoadSceneNow(pendingScene);
                frameCount++;
                Time.BeginFrame(deltaTime);
                Guard(InputDriver.BeginFrame);
                RunStarts();
                FixedSteps(deltaTime);
                RunStarts();
                Dispatch(MessageKind.Update);
                Coroutines.RunPass();
                Dispatch(MessageKind.LateUpdate);
                Guard(() => GUIDriver.RunOnGUI(() => Dispatch(MessageKind.OnGUI)));
                Coroutines.EndOfFramePass();
                ProcessDestroys();
                if (pendingScene >= 0) LoadSceneNow(pendingScene);
                if (quitRequested && !quitSent) SendQuit();
                Guard(InputDriver.EndFrame);
                Compact();
            }
            finally
            {
                inFrame = false;
            }
        }

        static void Guard(Action step)
        {
            try
            {
                step();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        static void FixedSteps(float deltaTime)
        {
            float step = Time.fixedDeltaTime > 0f ? Time.fixedDeltaTime : 0.02f;
            fixedAccumulator += deltaTime * Time.timeScale;
            int count = 0;
            while (fixedAccumulator >= step - 1e-6 && count < 10)
            {
                fixedAccumulator -= step;
                count++;
                Time.EnterFixedStep(step);
                Dispatch(MessageKind.FixedUpdate);
                Guard(PhysicsDriver.FixedStep);
                Time.LeaveFixedStep();
            }
            // At most 10 fixed steps run in one frame, and any time still owed after that is
            // dropped. Unity has no such step count. It bounds catch-up through
            // Time.maximumDeltaTime instead.
            if (count == 10) fixedAccumulator = 0;
        }

        enum MessageKind
        {
            FixedUpdate,
            Update,
            LateUpdate,
            OnGUI
        }

        static void Dispatch(MessageKind kind)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.destroyed || !b.started) continue;
                MessageTable t = b.messages;
                MethodInfo m = kind == MessageKind.Update ? t.Update
                    : kind == MessageKind.LateUpdate ? t.LateUpdate
                    : kind == MessageKind.FixedUpdate ? t.FixedUpdate
                    : t.OnGUI;
                if (m == null || !b.IsActiveAndEnabled) continue;
                Messages.Call(b, m);
            }
        }

        // Start for scripts enabled since the last call, before their first update.
        static void RunStarts()
        {
            for (int round = 0; round < 16 && pendingStart.Count > 0; round++)
            {
                MonoBehaviour[] batch = pendingStart.ToArray();
                pendingStart.Clear();
                bool any = false;
                foreach (MonoBehaviour b in batch)
                {
                    if (b.destroyed || b.started)
                    {
                        b.startQueued = false;
                        continue;
                    }
                    if (!b.IsActiveAndEnabled)
                    {
                        pendingStart.Add(b);
                        continue;
                    }
                    b.startQueued = false;
                    b.started = true;
                    any = true;
                    if (b.messages.Start == null) continue;
                    IEnumerator routine = Messages.Call(b, b.messages.Start) as IEnumerator;
                    if (routine != null) Coroutines.Start(b, routine, null);
                }
                if (!any) break;
            }
        }

        static void SendQuit()
        {
            quitSent = true;
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.destroyed || !b.awoken || b.messages.OnApplicationQuit == null) continue;
                Messages.Call(b, b.messages.OnApplicationQuit);
            }
            PlayerPrefs.Save();
        }

        internal static void RequestQuit()
        {
            quitRequested = true;
            if (!inFrame && !quitSent) SendQuit();
        }

        // ---- registry ----

        internal static void RegisterGameObject(GameObject go)
        {
            gameObjects.Add(go);
        }

        internal static void RegisterComponent(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if ((object)b != null) behaviours.Add(b);
        }

        internal static GameObject[] LiveGameObjects()
        {
            List<GameObject> live = new List<GameObject>(gameObjects.Count);
            foreach (GameObject go in gameObjects)
                if (!go.destroyed) live.Add(go);
            return live.ToArray();
        }

        static void Compact()
        {
            gameObjects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        // ---- lifecycle ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                UnityEngine.Debug.LogError("AddComponent: '" + (type == null ? "null" : type.Name) + "' is not a component type that can be added.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(go.transformRef)) return go.transformRef;
                return ReplaceTransform(go, type);
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in rc.Types)
                {
                    if (required != null && (object)go.GetComponent(required) == null) AddComponent(go, required);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            SerializedDefaults.Fill(c);
            c.owner = go;
            go.components.Add(c);
            RegisterComponent(c);
            if (go.activeState)
            {
                MonoBehaviour b = c as MonoBehaviour;
                if ((object)b != null) Awaken(b);
                Behaviour behaviour = c as Behaviour;
                if ((object)behaviour != null && behaviour.enabledField && !behaviour.destroyed && go.activeState) Enable(behaviour);
            }
            return c;
        }

        // A RectTransform (or other Transform subclass) takes the place of the plain Transform.
        static Transform ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.transformRef;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.owner = go;
            t.localPositionField = old.localPositionField;
            t.localRotationField = old.localRotationField;
            t.localScaleField = old.localScaleField;
            t.parentRef = old.parentRef;
            if ((object)old.parentRef != null)
            {
                int index = old.parentRef.children.IndexOf(old);
                old.parentRef.children[index] = t;
            }
            foreach (Transform child in old.children)
            {
                child.parentRef = t;
                t.children.Add(child);
            }
            old.children.Clear();
            old.parentRef = null;
            old.destroyed = true;
            go.components[go.components.IndexOf(old)] = t;
            go.transformRef = t;
            return t;
        }

        static void Awaken(MonoBehaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            if (b.messages.Awake != null) Messages.Call(b, b.messages.Awake);
        }

        static void Enable(Behaviour b)
        {
            if (b.enableNotified) return;
            b.enableNotified = true;
            MonoBehaviour m = b as MonoBehaviour;
            if ((object)m == null) return;
            if (m.messages.OnEnable != null) Messages.Call(m, m.messages.OnEnable);
            if (!m.started && !m.startQueued && !m.destroyed)
            {
                m.startQueued = true;
                pendingStart.Add(m);
            }
        }

        static void Disable(Behaviour b)
        {
            if (!b.enableNotified) return;
            b.enableNotified = false;
            MonoBehaviour m = b as MonoBehaviour;
            if ((object)m != null && m.messages.OnDisable != null) Messages.Call(m, m.messages.OnDisable);
        }

        internal static void BehaviourEnabledChanged(Behaviour b)
        {
            if (b.destroyed || (object)b.owner == null) return;
            if (!b.enabledField)
            {
                Disable(b);
                return;
            }
            if (!b.owner.activeState) return;
            MonoBehaviour m = b as MonoBehaviour;
            if ((object)m != null) Awaken(m);
            if (b.enabledField && !b.destroyed && b.owner.activeState) Enable(b);
        }

        // Brings the object and its children in line with their activeInHierarchy:
        // Awake/OnEnable when they become active, OnDisable (and their coroutines stop) when they don't.
        internal static void RefreshActive(GameObject go)
        {
            if (go.destroyed) return;
            bool now = go.activeInHierarchy;
            if (now == go.activeState) return;
            go.activeState = now;
            if (now)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!go.activeState) return;
                    Behaviour b = c as Behaviour;
                    if ((object)b == null || b.destroyed) continue;
                    MonoBehaviour m = b as MonoBehaviour;
                    if ((object)m != null) Awaken(m);
                    if (b.enabledField && !b.destroyed && go.activeState) Enable(b);
                }
            }
            else
            {
                foreach (Component c in go.components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if ((object)b != null) Disable(b);
                }
                Coroutines.StopAllOn(go);
            }
            foreach (Transform child in go.transformRef.children.ToArray())
            {
                if ((object)child.owner != null) RefreshActive(child.owner);
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(UnityEngine.Object target, float delay)
        {
            if (!UnityEngine.Object.Alive(target)) return;
            Transform t = target as Transform;
            if ((object)t != null && (object)t.owner != null && (object)t.owner.transformRef == t)
            {
                UnityEngine.Debug.LogError("Can't destroy Transform component of '" + t.owner.name + "'. Destroy the game object instead.");
                return;
            }
            PendingDestroy p = new PendingDestroy();
            p.target = target;
            p.time = Time.time + Math.Max(0f, delay);
            pendingDestroys.Add(p);
        }

        static void ProcessDestroys()
        {
            float now = Time.time;
            for (int round = 0; round < 64 && pendingDestroys.Count > 0; round++)
            {
                List<PendingDestroy> due = pendingDestroys.FindAll(p => p.time <= now);
                if (due.Count == 0) break;
                pendingDestroys.RemoveAll(p => p.time <= now);
                foreach (PendingDestroy p in due) DestroyNow(p.target);
            }
        }

        internal static void DestroyNow(UnityEngine.Object target)
        {
            if (!UnityEngine.Object.Alive(target)) return;
            GameObject go = target as GameObject;
            if ((object)go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Transform t = target as Transform;
            if ((object)t != null && (object)t.owner != null && (object)t.owner.transformRef == t)
            {
                UnityEngine.Debug.LogError("Can't destroy Transform component of '" + t.owner.name + "'. Destroy the game object instead.");
                return;
            }
            Component c = target as Component;
            if ((object)c != null)
            {
                DestroyComponent(c);
                return;
            }
            target.destroyed = true;
        }

        static void CollectTree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transformRef.children)
                if ((object)child.owner != null && !child.owner.destroyed) CollectTree(child.owner, into);
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (GameObject g in tree)
            {
                g.activeState = false;
                foreach (Component c in g.components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if ((object)b != null) Disable(b);
                }
                Coroutines.StopAllOn(g);
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour m = c as MonoBehaviour;
                    if ((object)m != null && m.awoken && !m.destroyed && m.messages.OnDestroy != null)
                        Messages.Call(m, m.messages.OnDestroy);
                }
            }
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            Transform t = go.transformRef;
            if ((object)t.parentRef != null)
            {
                t.parentRef.children.Remove(t);
                t.parentRef = null;
            }
        }

        static void DestroyComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            if ((object)b != null) Disable(b);
            MonoBehaviour m = c as MonoBehaviour;
            if ((object)m != null)
            {
                Coroutines.StopAll(m);
                if (m.awoken && m.messages.OnDestroy != null) Messages.Call(m, m.messages.OnDestroy);
            }
            c.destroyed = true;
            if ((object)c.owner != null) c.owner.components.Remove(c);
        }

        // ---- scenes ----

        internal static int SceneCount
        {
            get { return scenes.Count; }
        }

        internal static void RequestScene(int index)
        {
            if (index < 0 || index >= scenes.Count)
            {
                UnityEngine.Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (inFrame) pendingScene = index;
            else LoadSceneNow(index);
        }

        internal static void RequestScene(string name)
        {
            int index = scenes.FindIndex(s => s.name == name);
            if (index < 0) index = scenes.FindIndex(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                UnityEngine.Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            RequestScene(index);
        }

        // Destroys every object not kept with DontDestroyOnLoad, then runs the scene's builder.
        static void LoadSceneNow(int index)
        {
            pendingScene = -1;
            foreach (GameObject go in LiveGameObjects())
            {
                if (go.destroyed || (object)go.transformRef.parentRef != null || go.dontDestroyOnLoad) continue;
                DestroyGameObject(go);
            }
            Compact();
            loadedScene = index;
            Action build = scenes[index].build;
            if (build != null) Guard(build);
            // What the scene's Awakes destroyed (a second copy of a kept object) is gone before a
            // frame starts or updates it.
            ProcessDestroys();
        }
    }
}
