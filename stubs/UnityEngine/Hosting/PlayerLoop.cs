// Stand-in for the Unity engine's player loop: lifecycle messages, animators, coroutines, Invoke, Destroy and
// a fixed time step. The host program (stubs/UnityPlayer) and the tests drive it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.Hosting
{
    public static class PlayerLoop
    {
        /// <summary>Game time that each frame adds (1/30 s), so a run is repeatable.</summary>
        public const float FrameStep = 1f / 30f;

        private static readonly List<GameObject> GameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Invocation> Invocations = new List<Invocation>();
        private static readonly List<KeyValuePair<Object, float>> PendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> MethodCache = new Dictionary<string, MethodInfo>();

        /// <summary>Set while prefabs are built: objects made then are assets, outside every scene.</summary>
        internal static bool CreatingAssets;

        /// <summary>Set when the game asks to quit (Application.Quit).</summary>
        public static bool QuitRequested { get; internal set; }

        private sealed class Invocation
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Repeat;
        }

        public static IEnumerable<GameObject> LiveGameObjects() => GameObjects.Where(g => !g.IsDestroyed).ToList();

        internal static void Register(GameObject go) => GameObjects.Add(go);

        /// <summary>Runs one frame: scene loads, Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, Destroy.</summary>
        public static void Step()
        {
            // while the network answers, game time keeps to real time, so timeouts mean what they say
            if (WWW.InFlight > 0) System.Threading.Thread.Sleep((int)(FrameStep * 1000));
            Time.Advance(FrameStep);
            SceneManager.ProcessPendingLoads();
            Input.BeginFrame();
            RunStarts();
            // Runs exactly once per frame here, whatever the fixed time step is; Unity runs
            // FixedUpdate zero or more times a frame to keep pace with Time.fixedDeltaTime.
            Broadcast("FixedUpdate");
            Broadcast("Update");
            Animator.UpdateAll();
            RunInvokes();
            RunCoroutines(false);
            RunStarts();
            Broadcast("LateUpdate");
            RunCoroutines(true);
            RunDestroys(false);
        }

        /// <summary>Runs frames until the given game seconds have passed.</summary>
        public static void Run(float seconds)
        {
            var frames = (int)Math.Ceiling(seconds / FrameStep - 1e-4);
            for (var i = 0; i < frames && !QuitRequested; i++) Step();
        }

        /// <summary>Runs frames until the condition holds or the game seconds run out; returns the condition.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            var end = Time.time + maxSeconds;
            while (!condition())
            {
                if (Time.time >= end || QuitRequested) return false;
                Step();
            }
            return true;
        }

        /// <summary>Destroys every object and forgets all scenes, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (var go in GameObjects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            GameObjects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            Invocations.Clear();
            PendingDestroys.Clear();
            SceneManager.ResetScenes();
            Resources.ClearCache();
            Input.Clear();
            Random.InitState(1); // a run is repeatable: the same draws each start
            QuitRequested = false;
        }

        // ---- components and lifecycle ----

        internal static Component AddComponent(GameObject go, Type type, int? wireDepth)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first two types of a RequireComponent are added here; Unity's attribute
                // can also name a third.
                foreach (var needed in new[] { require.m_Type0, require.m_Type1 })
                    if (needed != null && go.GetComponent(needed) == null) AddComponent(go, needed, wireDepth);
            }
            var component = CreateRaw(go, type);
            // Given a depth, Prefabs.Wire fills the new component's empty serialized fields, for
            // example with blank child objects for references; a component added by Unity's
            // AddComponent keeps them null.
            if (wireDepth.HasValue) Prefabs.Wire(component, wireDepth.Value);
            if (component is MonoBehaviour && go.activeInHierarchy) RefreshActiveState(go);
            return component;
        }

        internal static Component CreateRaw(GameObject go, Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.GameObjectRef = go;
            go.Components.Add(component);
            if (component is MonoBehaviour mb && !go.IsAsset) Behaviours.Add(mb);
            return component;
        }

        /// <summary>Calls Awake, OnEnable and OnDisable where the object's active state has changed.</summary>
        internal static void RefreshActiveState(GameObject go)
        {
            if (go.IsAsset || go.IsDestroyed) return;
            var active = go.activeInHierarchy;
            foreach (var mb in go.Components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.IsDestroyed) continue;
                if (active && !mb.Awoken)
                {
                    mb.Awoken = true;
                    CallMessage(mb, "Awake", null);
                }
                if (mb.IsDestroyed) continue;
                var shouldEnable = active && mb.enabled;
                if (shouldEnable && !mb.EnabledState)
                {
                    mb.EnabledState = true;
                    CallMessage(mb, "OnEnable", null);
                }
                else if (!shouldEnable && mb.EnabledState)
                {
                    mb.EnabledState = false;
                    CallMessage(mb, "OnDisable", null);
                }
                if (!active) StopCoroutine(mb, null, null);
            }
            foreach (var child in go.transform.Children.ToList()) RefreshActiveState(child.gameObject);
        }

        private static void RunStarts()
        {
            bool any;
            do
            {
                any = false;
                foreach (var mb in Behaviours.ToList())
                {
                    if (mb.IsDestroyed || mb.Started || !mb.isActiveAndEnabled) continue;
                    mb.Started = true;
                    any = true;
                    if (CallMessage(mb, "Start", null) is IEnumerator routine) StartCoroutine(mb, routine);
                }
            } while (any);
        }

        private static void Broadcast(string message)
        {
            foreach (var mb in Behaviours.ToList())
            {
                if (!mb.IsDestroyed && mb.Started && mb.isActiveAndEnabled) CallMessage(mb, message, null);
            }
        }

        /// <summary>Sends a message to every live script, as the engine does for application events.</summary>
        public static void BroadcastMessage(string message, object argument)
        {
            foreach (var mb in Behaviours.ToList())
            {
                if (!mb.IsDestroyed && mb.isActiveAndEnabled) CallMessage(mb, message, argument);
            }
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            var key = type.FullName + "::" + name;
            if (MethodCache.TryGetValue(key, out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                         .OrderBy(m => m.GetParameters().Length)
                         .FirstOrDefault();
            }
            MethodCache[key] = found;
            return found;
        }

        /// <summary>Calls a message by name; an exception is logged and the loop goes on, as in the engine.</summary>
        internal static object CallMessage(MonoBehaviour mb, string name, object argument)
        {
            var method = FindMethod(mb.GetType(), name);
            if (method == null) return null;
            try
            {
                var args = method.GetParameters().Length == 0 ? null : new[] { argument };
                return method.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        /// <summary>Calls a method by name, as SendMessage and StartCoroutine(string) do.</summary>
        public static object Invoke(MonoBehaviour mb, string name, object argument) => CallMessage(mb, name, argument);

        // ---- Invoke ----

        internal static void ScheduleInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            Invocations.Add(new Invocation { Owner = mb, Method = method, Time = Time.time + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            Invocations.RemoveAll(i => i.Owner == mb && (method == null || i.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour mb, string method) => Invocations.Any(i => i.Owner == mb && i.Method == method);

        private static void RunInvokes()
        {
            foreach (var invocation in Invocations.Where(i => i.Time <= Time.time + 1e-5f).ToList())
            {
                if (invocation.Owner == null)
                {
                    Invocations.Remove(invocation);
                    continue;
                }
                if (invocation.Repeat > 0) invocation.Time += invocation.Repeat;
                else Invocations.Remove(invocation);
                CallMessage(invocation.Owner, invocation.Method, null);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            var coroutine = new Coroutine(owner, routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                coroutine.Done = true;
                return coroutine;
            }
            Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine coroutine, IEnumerator routine)
        {
            foreach (var c in Coroutines.Where(c => ReferenceEquals(c.Owner, owner)
                                                    && (coroutine == null || c == coroutine)
                                                    && (routine == null || c.Root == routine)).ToList())
            {
                c.Done = true;
                Coroutines.Remove(c);
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in Coroutines.ToList())
            {
                if (c.Done) { Coroutines.Remove(c); continue; }
                if (c.Owner == null || !c.Owner.gameObject.activeInHierarchy) { c.Done = true; Coroutines.Remove(c); continue; }
                if (c.StartedFrame == Time.frameCount && !endOfFrame) continue;
                if (IsReady(c, endOfFrame)) Advance(c);
            }
        }

        private static bool IsReady(Coroutine c, bool endOfFrame)
        {
            var waiting = c.Waiting;
            if (waiting is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (waiting)
            {
                case null: return true;
                case WaitForSeconds w: return Time.time + 1e-5f >= c.ResumeTime;
                case Coroutine other: return other.Done;
                case AsyncOperation op: return op.isDone;
                // Any other yielded value resumes on the next frame's pass after Update, as null
                // does; in Unity, WaitForFixedUpdate waits for the physics step instead.
                default: return true;
            }
        }

        private static void Advance(Coroutine c)
        {
            c.StartedFrame = Time.frameCount;
            while (true)
            {
                if (c.Done) return;
                var top = c.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.Done = true;
                    Coroutines.Remove(c);
                    return;
                }
                if (!moved)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0)
                    {
                        c.Done = true;
                        Coroutines.Remove(c);
                        return;
                    }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is Coroutine))
                {
                    c.Stack.Push(nested);
                    continue;
                }
                c.Waiting = current;
                if (current is WaitForSeconds w) c.ResumeTime = Time.time + w.Seconds;
                return;
            }
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null)) return;
            PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void RunDestroys(bool all)
        {
            foreach (var pending in PendingDestroys.Where(p => all || p.Value <= Time.time + 1e-5f).ToList())
            {
                PendingDestroys.Remove(pending);
                DestroyNow(pending.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.IsDestroyed) return;
            switch (obj)
            {
                case GameObject go:
                    var tree = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
                    foreach (var g in tree)
                        foreach (var mb in g.Components.OfType<MonoBehaviour>().Where(m => m.EnabledState).ToList())
                        {
                            mb.EnabledState = false;
                            CallMessage(mb, "OnDisable", null);
                        }
                    // the engine no longer finds the objects whose OnDestroy runs
                    GameObjects.RemoveAll(tree.Contains);
                    foreach (var g in tree)
                        foreach (var mb in g.Components.OfType<MonoBehaviour>().Where(m => m.Awoken).ToList())
                            CallMessage(mb, "OnDestroy", null);
                    if (go.transform.parent != null) go.transform.parent.Children.Remove(go.transform);
                    foreach (var g in tree)
                    {
                        foreach (var c in g.Components) Forget(c);
                        g.IsDestroyed = true;
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component component:
                    if (component is MonoBehaviour behaviour)
                    {
                        if (behaviour.EnabledState)
                        {
                            behaviour.EnabledState = false;
                            CallMessage(behaviour, "OnDisable", null);
                        }
                        if (behaviour.Awoken) CallMessage(behaviour, "OnDestroy", null);
                    }
                    component.gameObject.Components.Remove(component);
                    Forget(component);
                    break;
                default:
                    obj.IsDestroyed = true;
                    break;
            }
        }

        private static void Forget(Component c)
        {
            c.IsDestroyed = true;
            if (c is MonoBehaviour mb)
            {
                Behaviours.Remove(mb);
                StopCoroutine(mb, null, null);
                CancelInvoke(mb, null);
            }
        }

        // ---- finding ----

        /// <summary>The names from the root down, joined by '/'.</summary>
        public static string PathOf(GameObject go)
            => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        /// <summary>An active object whose name, or whose path's end, is the given text.</summary>
        public static GameObject FindGameObject(string nameOrPath)
        {
            var trimmed = nameOrPath.TrimStart('/');
            // "name#n" is the n-th such object (from 1), for rows of a list that share a name
            var hash = trimmed.LastIndexOf('#');
            var nth = 1;
            if (hash > 0 && int.TryParse(trimmed.Substring(hash + 1), out nth) && nth > 0) trimmed = trimmed.Substring(0, hash);
            else nth = 1;
            return LiveGameObjects().Where(g => g.activeInHierarchy)
                                    .Where(g => g.name == trimmed || PathOf(g).EndsWith("/" + trimmed) || PathOf(g) == trimmed)
                                    .Skip(nth - 1).FirstOrDefault();
        }
    }
}
