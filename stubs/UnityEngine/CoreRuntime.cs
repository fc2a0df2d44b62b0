// Stand-in runtime (not a Unity type): plays Unity's player loop, lifecycle messages, Destroy and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        public static Action<int> SceneBuilder;
        public static event Action FrameStart;
        public static bool QuitRequested { get; private set; }

        /// <summary>
        /// The list has no FixedUpdate, OnGUI or other messages, so those methods are never called
        /// here, while Unity calls FixedUpdate on each physics step.
        /// </summary>
        static readonly string[] messages = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy", "OnApplicationQuit" };
        const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, LateUpdate = 4, OnDisable = 5, OnDestroy = 6, OnApplicationQuit = 7;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> ticking = new List<Component>();
        static readonly List<Component> snapshot = new List<Component>();
        static readonly List<Component> pending = new List<Component>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly Dictionary<Type, TypeInfo> infos = new Dictionary<Type, TypeInfo>();
        static bool building, inStep, quitDone, dirty;
        static int sceneToLoad = -1;

        internal sealed class TypeInfo
        {
            internal readonly MethodInfo[] methods = new MethodInfo[messages.Length];
            internal readonly bool ticks;

            internal TypeInfo(Type type)
            {
                for (int m = 0; m < messages.Length; m++)
                    for (Type t = type; t != null && methods[m] == null; t = t.BaseType)
                    {
                        MethodInfo mi = t.GetMethod(messages[m], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                        // Only void methods with no parameters are kept, so a Start that returns
                        // IEnumerator is never run, while Unity runs such a Start as a coroutine.
                        if (mi != null && mi.ReturnType == typeof(void))
                            methods[m] = mi;
                    }
                ticks = methods[Start] != null || methods[Update] != null || methods[LateUpdate] != null;
            }
        }

        internal static TypeInfo Info(Type type)
        {
            if (!infos.TryGetValue(type, out TypeInfo info))
                infos[type] = info = new TypeInfo(type);
            return info;
        }

        static void Call(Component c, int message)
        {
            MethodInfo mi = c.info.methods[message];
            if (mi == null)
                return;
            Safe((c.calls ??= new Action[messages.Length])[message] ??= (Action)mi.CreateDelegate(typeof(Action), c));
        }

        // A script's exception is logged and the frame goes on, as in Unity.
        internal static void Safe(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static void LoadFirstScene(int index) => LoadScene(index);

        public static IEnumerable<GameObject> SceneObjects(bool includeInactive)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                GameObject go = objects[i];
                if (!go.destroyed && !go.IsPrefab && (includeInactive || go.activeInHierarchy))
                    yield return go;
            }
        }

        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.prefabRoot = true;
            return go;
        }

        public static void RequestQuit()
        {
            QuitRequested = true;
            if (!inStep)
                FinishQuit();
        }

        internal static void RequestScene(int index) => sceneToLoad = index;

        internal static IEnumerable<T> FindAll<T>(bool includeInactive)
        {
            foreach (GameObject go in SceneObjects(includeInactive))
                foreach (Component c in go.components)
                    if (c is T match)
                        yield return match;
        }

        public static void Step(float deltaSeconds)
        {
            inStep = true;
            Time.Advance(deltaSeconds);
            HostInput.BeginFrame();
            if (FrameStart != null)
                foreach (Action handler in FrameStart.GetInvocationList())
                    Safe(handler);

            TakeSnapshot();
            foreach (Component c in snapshot)
                if (!c.started && Live(c))
                {
                    c.started = true;
                    Call(c, Start);
                }
            TakeSnapshot();
            foreach (Component c in snapshot)
                if (c.started && Live(c))
                    Call(c, Update);
            ResumeRoutines(false);
            TakeSnapshot();
            foreach (Component c in snapshot)
                if (c.started && Live(c))
                    Call(c, LateUpdate);
            ResumeRoutines(true);

            for (int i = 0; i < destroyQueue.Count; i++)
                if (destroyQueue[i].at <= Time.time)
                {
                    Object obj = destroyQueue[i].obj;
                    destroyQueue.RemoveAt(i--);
                    DestroyNow(obj);
                }
            if (sceneToLoad >= 0)
            {
                int index = sceneToLoad;
                sceneToLoad = -1;
                LoadScene(index);
            }
            if (QuitRequested)
                FinishQuit();
            Cleanup();
            inStep = false;
        }

        static void TakeSnapshot()
        {
            snapshot.Clear();
            snapshot.AddRange(ticking);
        }

        static bool Live(Component c) => !c.destroyed && c.awoken && c.IsEnabled && c.owner.activeInHierarchy;

        static void Cleanup()
        {
            if (!dirty)
                return;
            dirty = false;
            objects.RemoveAll(go => go.destroyed);
            ticking.RemoveAll(c => c.destroyed);
            destroyQueue.RemoveAll(d => !d.obj);
        }

        static void LoadScene(int index)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentTransform == null && !go.keepOnLoad && !go.prefabRoot)
                    DestroyNow(go);
            Cleanup();
            SceneManager.activeIndex = index;
            building = true;
            try
            {
                SceneBuilder?.Invoke(index);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                building = false;
            }
            Component[] added = pending.ToArray();
            pending.Clear();
            foreach (Component c in added)
                if (!c.destroyed && !c.owner.IsPrefab)
                    Activate(c);
        }

        static void FinishQuit()
        {
            if (quitDone)
                return;
            quitDone = true;
            List<GameObject> live = new List<GameObject>(SceneObjects(true));
            foreach (GameObject go in live)
                foreach (Component c in go.components.ToArray())
                    if (c.awoken)
                        Call(c, OnApplicationQuit);
            foreach (GameObject go in live)
                if (go.transform.parentTransform == null)
                    DestroyNow(go);
        }

        internal static void Register(GameObject go) => objects.Add(go);

        // A component joined a GameObject (AddComponent, or a copy made by Instantiate).
        internal static void Added(Component c)
        {
            if (c.info.ticks)
                ticking.Add(c);
            if (building)
                pending.Add(c);
            else if (!c.owner.IsPrefab)
                Activate(c);
        }

        static void Activate(Component c)
        {
            if (!c.owner.activeInHierarchy)
                return;
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, Awake);
                if (c.destroyed || !c.owner.activeInHierarchy)
                    return;
            }
            Enable(c);
        }

        internal static void Enable(Component c)
        {
            if (c.IsEnabled && !c.enableCalled)
            {
                c.enableCalled = true;
                Call(c, OnEnable);
            }
        }

        internal static void Disable(Component c)
        {
            if (c.enableCalled)
            {
                c.enableCalled = false;
                Call(c, OnDisable);
            }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (!go.IsPrefab)
                Propagate(go, active);
        }

        static void Propagate(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed)
                    continue;
                if (active && (c.awoken || !building))
                    Activate(c);
                else if (!active && !go.activeInHierarchy)
                    Deactivate(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeFlag)
                    Propagate(child.gameObject, active);
        }

        // Only root objects are kept across loads (LoadScene looks at roots), as in Unity.
        internal static void KeepOnLoad(Object target) => (target as GameObject ?? ((Component)target).gameObject).keepOnLoad = true;

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj)
                destroyQueue.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            dirty = true;
            if (obj is GameObject go)
            {
                DisableTree(go);
                DestroyTree(go);
                go.transform.parentTransform?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                // A Transform is removed here like any other component, whereas Unity refuses to
                // destroy a Transform component and logs an error.
                Deactivate(c);
                if (c.awoken)
                    Call(c, OnDestroy);
                c.destroyed = true;
                c.owner.components.Remove(c);
            }
            else
                obj.destroyed = true;
        }

        static void Deactivate(Component c)
        {
            Disable(c);
            if (c is MonoBehaviour mb)
                StopRoutines(mb);
        }

        static void DisableTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                Deactivate(c);
            foreach (Transform child in go.transform.children.ToArray())
                DisableTree(child.gameObject);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (!c.destroyed)
                {
                    if (c.awoken)
                        Call(c, OnDestroy);
                    c.destroyed = true;
                }
            foreach (Transform child in go.transform.children.ToArray())
                DestroyTree(child.gameObject);
            go.destroyed = true;
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            owner.routines.Add(co);
            routines.Add(co);
            Advance(co);
            return co;
        }

        static void StopRoutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in mb.routines.ToArray())
                co.Stop();
        }

        // Runs the routine until it yields something to wait for.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.Stop();
                    return;
                }
                if (co.done)
                    return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0)
                        continue;
                    co.Stop();
                    for (int i = 0; i < routines.Count; i++)
                        if (!routines[i].done && routines[i].waiting == co)
                            Advance(routines[i]);
                    return;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (current is Coroutine other && other.done)
                    continue;
                co.waiting = current;
                co.yieldFrame = Time.frameCount;
                if (current is WaitForSeconds wait)
                    co.resumeAt = Time.time + wait.seconds;
                return;
            }
        }

        static void ResumeRoutines(bool endOfFrame)
        {
            int count = routines.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine co = routines[i];
                if (!co.done && Ready(co, endOfFrame))
                    Advance(co);
            }
            routines.RemoveAll(co => co.done);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object waiting = co.waiting;
            if (waiting is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame)
                return false;
            if (waiting is Coroutine other)
                return other.done;
            if (co.yieldFrame >= Time.frameCount)
                return false;
            return !(waiting is WaitForSeconds) || Time.time >= co.resumeAt;
        }
    }
}
