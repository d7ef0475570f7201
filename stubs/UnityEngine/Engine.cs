// Stand-in for Unity's player loop: the host API (Engine), scenes, frame order, lifecycle calls, deferred Destroy, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<GameObject> prefabs = new List<GameObject>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        static readonly HashSet<KeyCode> keysPending = new HashSet<KeyCode>();
        static readonly HashSet<int> mousePending = new HashSet<int>();
        static string pendingScene;
        internal static string activeScene = "";
        internal static int frame;
        internal static bool quit;

        public static bool QuitRequested { get { return quit; } }
        public static string DataFolder { get; set; } = Env("GAME_DATA_DIR") ?? "./data";
        public static string ServerBase { get; set; } = Env("GAME_SERVER");
        /// <summary>
        /// Time moves a fixed 1/60 second per Step whatever the wall clock does, so WaitForSeconds
        /// and delayed Destroy count frames, unlike Unity, whose frame time varies.
        /// </summary>
        internal static double Now { get { return frame / 60.0; } }

        static string Env(string name)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? null : v;
        }

        public static IEnumerable<GameObject> Objects { get { return objects.FindAll(o => !o.destroyed); } }

        public static void Reset()
        {
            foreach (GameObject go in objects) Kill(go);
            foreach (GameObject go in prefabs) Kill(go);
            objects.Clear(); prefabs.Clear(); coroutines.Clear(); destroys.Clear();
            keysPending.Clear(); mousePending.Clear(); Input.keysUp.Clear(); Input.mouseUp.Clear();
            pendingScene = null; activeScene = ""; frame = 0; quit = false;
        }

        static void Kill(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) Kill(child.gameObject);
        }

        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        public static void LoadScene(string name)
        {
            if (!builders.TryGetValue(name, out Action build)) throw new ArgumentException("Scene '" + name + "' is not registered.");
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroy) DestroyTree(go);
            objects.RemoveAll(o => o.destroyed);
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
            activeScene = name;
            build();
        }

        internal static void RequestLoad(string name) { pendingScene = name; }

        public static void Step()
        {
            frame++;
            Input.keysUp.UnionWith(keysPending); keysPending.Clear();
            Input.mouseUp.UnionWith(mousePending); mousePending.Clear();
            var mbs = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
                if (!go.destroyed) foreach (Component c in go.components) if (c is MonoBehaviour mb) mbs.Add(mb);
            foreach (MonoBehaviour mb in mbs) if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
            // Only Start, Update and LateUpdate are called each frame in this stub, so
            // FixedUpdate, which Unity calls on its physics step, never runs.
            foreach (MonoBehaviour mb in mbs) if (mb.live && mb.started && !mb.destroyed) Call(mb, "Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) c.Stop();
                else if (c.lastFrame != frame && c.Ready()) c.Advance();
            }
            coroutines.RemoveAll(c => c.done);
            foreach (MonoBehaviour mb in mbs) if (mb.live && mb.started && !mb.destroyed) Call(mb, "LateUpdate");
            for (int pass = 0; pass < 100; pass++)
            {
                var due = destroys.FindAll(d => d.Value <= Now + 1e-6);
                if (due.Count == 0) break;
                destroys.RemoveAll(d => d.Value <= Now + 1e-6);
                foreach (var d in due) DestroyNow(d.Key);
            }
            objects.RemoveAll(o => o.destroyed);
            Input.keysUp.Clear(); Input.mouseUp.Clear();
            if (pendingScene != null)
            {
                try { LoadScene(pendingScene); } catch (Exception e) { LogException(e, "SceneManager.LoadScene"); }
            }
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds * 60.0 - 1e-4);
            for (int i = 0; i < n; i++) Step();
        }

        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name, false);
            prefabs.Add(go);
            return go;
        }

        public static void PressKey(KeyCode key) { keysPending.Add(key); }
        public static void ReleaseMouse(int button = 0) { mousePending.Add(button); }

        internal static void Register(GameObject go) { go.inScene = true; objects.Add(go); }

        internal static void SetInScene(GameObject go, bool inScene)
        {
            if (go.inScene != inScene)
            {
                go.inScene = inScene;
                if (inScene) objects.Add(go); else objects.Remove(go);
            }
            foreach (Transform child in go.transform.children) SetInScene(child.gameObject, inScene);
        }

        internal static void ScheduleDestroy(Object obj, float t) { destroys.Add(new KeyValuePair<Object, double>(obj, Now + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go) DestroyTree(go);
            else if (obj is Transform) LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c) { Teardown(c); c.destroyed = true; c.go.components.Remove(c); }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            Teardown(go);
            Kill(go);
            go.transform.Attach(null);
        }

        static void Teardown(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Teardown(c);
            foreach (Transform child in go.transform.children.ToArray()) Teardown(child.gameObject);
        }

        static void Teardown(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            StopCoroutines(mb);
            if (mb.live) { mb.live = false; Call(mb, "OnDisable"); }
            if (mb.awoken) { mb.awoken = false; Call(mb, "OnDestroy"); }
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in coroutines) if (ReferenceEquals(c.owner, mb)) c.Stop();
        }

        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) RefreshComponent(c);
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void RefreshComponent(Component c)
        {
            if (c.destroyed) return;
            bool active = c.go.inScene && c.go.activeInHierarchy;
            if (c is ParticleSystem ps) { ps.SetLive(active); return; }
            if (!(c is MonoBehaviour mb)) return;
            if (!active)
            {
                if (mb.live) { mb.live = false; StopCoroutines(mb); Call(mb, "OnDisable"); }
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.destroyed || !mb.go.activeInHierarchy) return;
            }
            if (mb.enabled && !mb.live) { mb.live = true; Call(mb, "OnEnable"); }
            else if (!mb.enabled && mb.live) { mb.live = false; Call(mb, "OnDisable"); }
        }

        static readonly Dictionary<Type, Dictionary<string, List<KeyValuePair<MethodInfo, Type>>>> methodCache =
            new Dictionary<Type, Dictionary<string, List<KeyValuePair<MethodInfo, Type>>>>();

        // Methods of that name with 0 or 1 parameter (value: the parameter's type or null), public or private, most derived class first.
        static List<KeyValuePair<MethodInfo, Type>> Methods(Type type, string name)
        {
            if (!methodCache.TryGetValue(type, out var byName)) methodCache[type] = byName = new Dictionary<string, List<KeyValuePair<MethodInfo, Type>>>();
            if (byName.TryGetValue(name, out var list)) return list;
            list = new List<KeyValuePair<MethodInfo, Type>>();
            for (Type t = type; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length <= 1) list.Add(new KeyValuePair<MethodInfo, Type>(m, ps.Length == 1 ? ps[0].ParameterType : null));
                }
            return byName[name] = list;
        }

        internal static void Call(Component c, string name)
        {
            foreach (var m in Methods(c.GetType(), name)) if (m.Value == null) { Invoke(c, m.Key, null); return; }
        }

        internal static void Send(Component c, string name, object arg, bool hasArg)
        {
            MethodInfo none = null, one = null;
            foreach (var m in Methods(c.GetType(), name))
            {
                if (m.Value == null) none = none ?? m.Key;
                else if (hasArg && (arg == null ? !m.Value.IsValueType : m.Value.IsInstanceOfType(arg))) one = one ?? m.Key;
            }
            if (one != null) Invoke(c, one, new[] { arg });
            else if (none != null) Invoke(c, none, null);
        }

        static void Invoke(Component c, MethodInfo m, object[] args)
        {
            try
            {
                object r = m.Invoke(c, args);
                if (r is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException, c.GetType().Name + "." + m.Name); }
        }

        internal static void LogException(Exception e, string where) { Console.Error.WriteLine("Exception in " + where + ": " + e); }
        internal static void LogError(string message) { Console.Error.WriteLine("Error: " + message); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        double until;
        internal bool done;
        internal int lastFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

        internal void Stop() { done = true; }

        internal bool Ready()
        {
            switch (wait)
            {
                case WaitForSeconds _: return Engine.Now + 1e-6 >= until;
                case WWW w: w.WaitUntilDone(); return true;
                case Coroutine c: return c.done;
                // WaitForEndOfFrame and a null yield fall through here, so both resume on the next
                // Step after Update, unlike Unity, which resumes WaitForEndOfFrame at the end of
                // the same frame after rendering.
                default: return true;
            }
        }

        // Runs the routine (and the nested routines it yields) up to its next yield that waits.
        internal void Advance()
        {
            lastFrame = Engine.frame;
            wait = null;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.LogException(e, owner.GetType().Name + " coroutine"); done = true; return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is WWW)) { stack.Push(nested); continue; }
                if (y is Coroutine c && c.done) continue;
                if (y is WaitForSeconds w) until = Engine.Now + w.seconds;
                wait = y;
                return;
            }
        }

        void Finish()
        {
            done = true;
            foreach (Coroutine c in Engine.coroutines.ToArray())
                if (!c.done && ReferenceEquals(c.wait, this) && !c.owner.destroyed && c.owner.go.activeInHierarchy) c.Advance();
        }
    }
}
