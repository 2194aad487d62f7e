// Stand-in only (not a Unity API): the engine's world, frame loop and lifecycle, with the hooks the player and
// tests use to set the engine up (scene and prefab builders, Resources folders, reset, frame stepping).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Builders of the scenes, by scene name: they create the scene's GameObjects.</summary>
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Builders of prefab assets, by asset path (or name): they return the prefab's root.</summary>
        public static readonly Dictionary<string, Func<GameObject>> PrefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>The folders that Resources.Load reads.</summary>
        public static readonly List<string> ResourceFolders = new List<string>();
        /// <summary>Every line Debug.Log and friends printed since the last reset.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Called once a frame after LateUpdate (e.g. the audio mix).</summary>
        public static event Action FrameEnding;
        /// <summary>Called by Reset: other products' stand-ins drop their state with the world.</summary>
        public static event Action WorldReset;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Action> sceneQueue = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int suspended;
        static MainThreadContext mainThread;
        internal static bool BuildingAsset;
        public static string CurrentScene { get; private set; } = "";

        /// <summary>The main thread's SynchronizationContext, as Unity's: callbacks posted from any thread (e.g. a
        /// WebClient's download events) run on the main thread, in order, once a frame.</summary>
        class MainThreadContext : System.Threading.SynchronizationContext
        {
            readonly System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback, object)> posted = new System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback, object)>();

            public override void Post(System.Threading.SendOrPostCallback callback, object state) { posted.Enqueue((callback, state)); }

            public void Execute()
            {
                for (int n = posted.Count; n > 0 && posted.TryDequeue(out var item); n--)
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        /// <summary>Whether the caller is on the thread that runs the frames.</summary>
        internal static bool OnMainThread { get { return mainThread != null && System.Threading.SynchronizationContext.Current == mainThread; } }

        class Timer
        {
            public float due; public float repeat; public Action action; public MonoBehaviour owner; public string name;
        }

        /// <summary>Drops the whole world: every object, coroutine, timer, log line and clock.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear(); coroutines.Clear(); timers.Clear(); destroyQueue.Clear(); sceneQueue.Clear(); Log.Clear();
            FrameEnding = null;
            suspended = 0; BuildingAsset = false; CurrentScene = "";
            Time.Reset();
            Input.Reset();
            // The thread that resets the world runs its frames; what the last world posted is dropped with it.
            System.Threading.SynchronizationContext.SetSynchronizationContext(mainThread = new MainThreadContext());
            WorldReset?.Invoke();
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.Advance();
            RunStarts();
            // FixedUpdate runs exactly once per stepped frame here, whereas Unity runs it zero or
            // more times per frame, depending on how many fixed timesteps fit into the elapsed
            // time.
            ForEachBehaviour("FixedUpdate");
            ForEachBehaviour("Update");
            RunStarts();
            RunTimers();
            RunCoroutines(false);
            mainThread?.Execute();
            ForEachBehaviour("LateUpdate");
            FrameEnding?.Invoke();
            RunCoroutines(true);
            FlushDestroy();
            while (sceneQueue.Count > 0) { Action a = sceneQueue[0]; sceneQueue.RemoveAt(0); a(); }
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given number of seconds of game time.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds * 30f));
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Loads a scene at once (what the start does for its first scene).</summary>
        public static void LoadSceneNow(string name, bool additive = false) { DoLoadScene(name, additive); }

        internal static void QueueSceneLoad(string name, bool additive, AsyncOperation op)
        {
            sceneQueue.Add(() => { DoLoadScene(name, additive); if (op != null) op.Complete(); });
        }

        static void DoLoadScene(string name, bool additive)
        {
            if (name == null || !SceneBuilders.TryGetValue(name, out Action builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            if (!additive)
            {
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) go.DestroyNow();
                CurrentScene = name;
            }
            HashSet<GameObject> old = new HashSet<GameObject>(objects);
            suspended++;
            try { builder(); }
            finally { suspended--; }
            foreach (GameObject go in objects.ToArray())
                if (!old.Contains(go) && go.transform.parent == null) Activate(go);
            // Unity passes the scene's build index here, but the stub passes the scene's position
            // in the list of registered SceneBuilders keys. That position depends only on the
            // order in which the scene builders were added.
            if (!additive) Broadcast("OnLevelWasLoaded", SceneBuilders.Keys.ToList().IndexOf(name));
        }

        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed).ToArray(); }

        /// <summary>Builds a prefab asset from its registered builder (null when none).</summary>
        public static GameObject BuildPrefab(string path)
        {
            Func<GameObject> builder = FindPrefabBuilder(path);
            if (builder == null) return null;
            bool was = BuildingAsset;
            BuildingAsset = true;
            try { return builder(); }
            finally { BuildingAsset = was; }
        }

        internal static Func<GameObject> FindPrefabBuilder(string path)
        {
            if (PrefabBuilders.TryGetValue(path, out Func<GameObject> b)) return b;
            string bare = System.IO.Path.ChangeExtension(path, null);
            foreach (KeyValuePair<string, Func<GameObject>> pair in PrefabBuilders)
            {
                string key = System.IO.Path.ChangeExtension(pair.Key, null);
                if (string.Equals(key, bare, StringComparison.OrdinalIgnoreCase) || key.EndsWith("/" + bare, StringComparison.OrdinalIgnoreCase))
                    return pair.Value;
            }
            return null;
        }

        // ---- lifecycle ----

        internal static void ComponentAdded(Component c)
        {
            if (suspended > 0 || c.gameObject.isAsset || !c.gameObject.activeInHierarchy) return;
            Wake(c);
        }

        static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken) { c.awoken = true; Call(c, "Awake", null); }
            if (c is Behaviour b && b.enabled && !b.enableFired && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                b.enableFired = true;
                Call(c, "OnEnable", null);
            }
        }

        internal static void Activate(GameObject go)
        {
            if (suspended > 0 || go.isAsset || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) Wake(c);
            foreach (Transform child in go.transform.Children()) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform child in go.transform.Children()) Deactivate(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b && b.enableFired) { b.enableFired = false; Call(c, "OnDisable", null); }
                if (c is MonoBehaviour m) StopCoroutines(m);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (suspended > 0 || b.gameObject.isAsset || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b);
            else if (b.enableFired) { b.enableFired = false; Call(b, "OnDisable", null); }
        }

        internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }

        static void FlushDestroy()
        {
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (!o.destroyed) o.DestroyNow();
            }
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform.Children()) DestroyGameObject(child.gameObject);
            // As in Unity, the components still see each other in their OnDisable and OnDestroy.
            Component[] all = go.components.ToArray();
            foreach (Component c in all) if (!c.destroyed) Disable(c);
            foreach (Component c in all) if (!c.destroyed && c.awoken) { c.awoken = false; Call(c, "OnDestroy", null); }
            foreach (Component c in all) DestroyComponent(c);
            go.destroyed = true;
            Transform p = go.transform.parent;
            if (p != null) p.children.Remove(go.transform);
            objects.Remove(go);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            Disable(c);
            if (c.awoken) Call(c, "OnDestroy", null);
            if (c is MonoBehaviour m) { StopCoroutines(m); CancelInvoke(m, null); }
            c.destroyed = true;
            if (!(c is Transform)) c.gameObject.components.Remove(c);
        }

        static void Disable(Component c)
        {
            if (c is Behaviour b && b.enableFired) { b.enableFired = false; Call(c, "OnDisable", null); }
        }

        static void RunStarts()
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour m) || m.started || !m.enabled || !m.awoken || m.destroyed || !go.activeInHierarchy) continue;
                    // A behaviour destroyed before its first frame never starts.
                    if (PendingDestroy(m)) continue;
                    m.started = true;
                    object r = Call(m, "Start", null);
                    if (r is IEnumerator e) m.StartCoroutine(e);
                }
            }
        }

        static bool PendingDestroy(Component c)
        {
            if (destroyQueue.Count == 0) return false;
            if (destroyQueue.Any(o => ReferenceEquals(o, c))) return true;
            for (Transform t = c.transform; t != null; t = t.parent)
                if (destroyQueue.Any(o => ReferenceEquals(o, t.gameObject))) return true;
            return false;
        }

        static void ForEachBehaviour(string message)
        {
            foreach (GameObject go in SceneObjects())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour m && m.started && m.enabled && !m.destroyed && go.activeInHierarchy) Call(m, message, null);
        }

        /// <summary>Sends a message to every active behaviour (e.g. OnApplicationPause).</summary>
        public static void Broadcast(string message, object value)
        {
            foreach (GameObject go in SceneObjects())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour m && m.enabled && !m.destroyed && go.activeInHierarchy) Invoke(m, message, value, false);
        }

        // ---- reflection ----

        static MethodInfo Find(Type type, string name, int args)
        {
            (Type, string) key = (type, name + "/" + args);
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && !x.IsGenericMethod && x.GetParameters().Length == args);
            methods[key] = m;
            return m;
        }

        /// <summary>Calls a message on a component if it has one; exceptions are logged as Unity does.</summary>
        internal static object Call(Component c, string name, object arg)
        {
            MethodInfo m = Find(c.GetType(), name, 0);
            if (m == null) return null;
            try { return m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        /// <summary>Invokes a method by name with an optional argument (SendMessage).</summary>
        internal static bool Invoke(Component c, string name, object value, bool log)
        {
            MethodInfo m = value != null ? Find(c.GetType(), name, 1) : null;
            object[] args = null;
            if (m != null)
            {
                Type p = m.GetParameters()[0].ParameterType;
                object v = value;
                if (v != null && !p.IsInstanceOfType(v))
                {
                    try { v = p.IsEnum ? Enum.Parse(p, v.ToString(), true) : Convert.ChangeType(v, p, System.Globalization.CultureInfo.InvariantCulture); }
                    catch (Exception) { m = null; }
                }
                args = new[] { v };
            }
            if (m == null) m = Find(c.GetType(), name, 0);
            if (m == null && value == null) { m = Find(c.GetType(), name, 1); args = m != null ? new object[] { null } : null; }
            if (m == null) return false;
            if (m.GetParameters().Length == 0) args = null;
            try
            {
                object r = m.Invoke(c, args);
                if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return new Coroutine { done = true };
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            c.running = true;
            while (!c.done)
            {
                bool more;
                try { more = c.routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (!more) { Finish(c); break; }
                object y = c.routine.Current;
                c.endOfFrame = false;
                int frame = Time.frameCount;
                switch (y)
                {
                    case WaitForSeconds w: { float due = Time.time + w.seconds - 1E-4f; c.ready = () => Time.time >= due; break; }
                    case WaitForSecondsRealtime w: { float due = Time.realtimeSinceStartup + w.waitTime - 1E-4f; c.ready = () => Time.realtimeSinceStartup >= due; break; }
                    case WaitForEndOfFrame _: c.endOfFrame = true; c.ready = () => true; break;
                    case CustomYieldInstruction cy: c.ready = () => !cy.keepWaiting; break;
                    case AsyncOperation op: c.ready = () => op.isDone; break;
                    case Coroutine child: c.ready = () => child.done; break;
                    case IEnumerator e:
                        {
                            Coroutine child = StartCoroutine(c.owner, e);
                            c.ready = () => child.done;
                            if (child.done) continue;
                            break;
                        }
                    // WaitForFixedUpdate, null and any other yielded value end up here and resume
                    // in the next frame's coroutine pass after Update. Unity, by contrast, resumes
                    // a WaitForFixedUpdate after the physics step.
                    default: c.ready = () => Time.frameCount > frame; break;
                }
                if (y is Coroutine cc && cc.done) continue;
                break;
            }
            c.running = false;
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            foreach (Coroutine parent in coroutines.ToArray())
                if (!parent.running && !parent.done && !parent.endOfFrame && parent.ready != null && parent.ready() && IsWaitingOn(parent, c)) Advance(parent);
        }

        static bool IsWaitingOn(Coroutine parent, Coroutine child)
        {
            object y = parent.routine.Current;
            return ReferenceEquals(y, child) || ReferenceEquals(y, child.routine);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.running || c.endOfFrame != endOfFrame) continue;
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
                bool ready;
                try { ready = c.ready == null || c.ready(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); continue; }
                if (ready) Advance(c);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (ReferenceEquals(c.owner, owner)) { c.done = true; coroutines.Remove(c); }
        }

        internal static void StopCoroutine(MonoBehaviour owner, object which)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                bool match = ReferenceEquals(c, which) || ReferenceEquals(c.routine, which)
                    || (which is string s && c.routine.GetType().Name.StartsWith("<" + s + ">"));
                if (match && ReferenceEquals(c.owner, owner)) { c.done = true; coroutines.Remove(c); }
            }
        }

        // ---- timers (Invoke, delayed Destroy) ----

        internal static void Delay(float seconds, Action action) { timers.Add(new Timer { due = Time.time + seconds, repeat = -1f, action = action }); }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
        {
            timers.Add(new Timer { due = Time.time + time, repeat = repeat, owner = owner, name = name, action = () => Call(owner, name, null) });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            timers.RemoveAll(t => ReferenceEquals(t.owner, owner) && (name == null || t.name == name));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return timers.Any(t => ReferenceEquals(t.owner, owner) && (name == null || t.name == name));
        }

        static void RunTimers()
        {
            foreach (Timer t in timers.ToArray())
            {
                if (!timers.Contains(t) || Time.time < t.due - 1E-4f) continue;
                if (t.owner != null && t.owner.destroyed) { timers.Remove(t); continue; }
                if (t.repeat > 0f) t.due += t.repeat; else timers.Remove(t);
                try { t.action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
