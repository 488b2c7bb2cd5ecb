// Stand-in for the Unity engine (the player loop and host API): written for this project, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static int seq, suspend, building;
        internal static bool running;
        internal static readonly List<GameObject> roots = new();
        static readonly List<MonoBehaviour> live = new();
        static MonoBehaviour[] snap;
        internal static readonly List<Coroutine> routines = new();
        static readonly List<Object> doomed = new();
        static readonly List<(Object o, double at)> timers = new();
        internal static readonly List<AsyncOperation> loads = new();
        static readonly Dictionary<string, Action> scenes = new();
        static readonly Dictionary<string, Object> resources = new();
        internal static string activeScene = "";
        static List<(MethodInfo m, RuntimeInitializeLoadType t)> inits;
        static readonly Dictionary<(Type, string), (MethodInfo m, int n)> methods = new();

        public static bool QuitRequested { get; internal set; }
        internal static event Action Resetting, InputUpdate, AfterInputUpdate;
        internal static event Action<float> PhysicsStep;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        internal static bool HasScene(string name) => name != null && scenes.ContainsKey(name);
        public static void RegisterResource(string path, Object asset) => resources[path] = asset;
        internal static Object Resource(string path) => resources.TryGetValue(path, out var o) ? o : null;

        public static GameObject CreatePrefab(string name)
        {
            var g = new GameObject(name) { prefabRoot = true };
            roots.Remove(g);
            return g;
        }

        public static IEnumerable<GameObject> SceneObjects =>
            roots.Where(g => !g.ddol).Concat(roots.Where(g => g.ddol)).ToArray().SelectMany(g => g.Tree());

        public static void Start(string firstScene)
        {
            running = false;
            foreach (var g in roots.ToArray()) DestroyNow(g);
            roots.Clear(); live.Clear(); snap = null; routines.Clear(); doomed.Clear(); timers.Clear(); loads.Clear();
            activeScene = ""; QuitRequested = false; suspend = building = 0;
            Time.Reset(); Screen.Reset(); Application.Reset(); PlayerPrefs.Reset(); SceneManager.Reset();
            Resetting?.Invoke();
            running = true;
            RunInits(RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
                RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad);
            LoadNow(firstScene, LoadSceneMode.Single);
            RunInits(RuntimeInitializeLoadType.AfterSceneLoad);
            Flush();
        }

        static void Flush() { while (doomed.Count > 0) { var o = doomed[0]; doomed.RemoveAt(0); DestroyNow(o); } }

        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds * 60); i < n && !QuitRequested; i++) Frame();
        }

        public static void Frame(float dt = 1f / 60f)
        {
            Time.Advance(dt);
            InputUpdate?.Invoke();
            AfterInputUpdate?.Invoke();
            float fdt = Time.fixedDeltaTime;
            while (Time.fixedT + fdt <= Time.t + 1e-6)
            {
                Time.fixedT += fdt; Time.inFixed = true;
                try { RunStarts(); Each("FixedUpdate"); PhysicsStep?.Invoke(fdt); }
                finally { Time.inFixed = false; }
            }
            RunStarts();
            Each("Update");
            foreach (var c in routines.ToArray()) if (c.Ready()) c.Step();
            Each("LateUpdate");
            foreach (var x in timers.Where(x => x.at <= Time.t).ToArray()) { timers.Remove(x); DestroyNow(x.o); }
            Flush();
            if (loads.Count > 0)
            {
                var op = loads[0];
                // Loading here takes a set number of frames rather than real load time as in
                // Unity: progress goes 0.3, 0.6, 0.9 over three frames, and activation is checked
                // on the fourth.
                if (op.progress < 0.9f) op.progress = Math.Min(0.9f, op.progress + 0.3f);
                else if (op.allowSceneActivation) { loads.RemoveAt(0); LoadNow(op.scene, op.mode); op.progress = 1f; op.isDone = true; Flush(); }
            }
            Time.frameCount++;
        }

        public static void SetFocus(bool focused)
        {
            Application.isFocused = focused;
            foreach (var m in Live()) if (m.go.activeInHierarchy) Call(m, "OnApplicationFocus", focused);
        }

        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (var m in Live()) Call(m, "OnApplicationQuit");
        }

        internal static void SendMessage(GameObject go, string method, object arg)
        {
            foreach (var c in go.comps.ToArray()) if (c is MonoBehaviour m && m.awoken && !m.IsDestroyed) Call(m, method, arg);
        }

        internal static void LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) foreach (var g in roots.ToArray()) if (!g.ddol) DestroyNow(g);
            activeScene = name;
            building++;
            try { scenes[name](); } finally { building--; }
            var wake = SceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<MonoBehaviour>()
                .Where(m => !m.awoken).OrderBy(m => m.order).ToList();
            foreach (var m in wake) Wake(m);
            SceneManager.Loaded(new Scene(name), mode);
        }

        static void RunInits(params RuntimeInitializeLoadType[] types)
        {
            if (inits == null)
            {
                inits = new();
                string me = typeof(Engine).Assembly.GetName().Name;
                foreach (var path in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                    try { var n = AssemblyName.GetAssemblyName(path); if (!n.Name.StartsWith("System") && !n.Name.StartsWith("Microsoft")) Assembly.Load(n); } catch { }
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (a.IsDynamic || !a.GetReferencedAssemblies().Any(r => r.Name == me)) continue;
                    Type[] ts;
                    try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in ts)
                        foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is { } at) inits.Add((m, at.loadType));
                }
            }
            foreach (var lt in types)
                foreach (var (m, t) in inits) if (t == lt) Guard(() => m.Invoke(null, null));
        }

        // ---- lifecycle ----
        static bool CanMessage(GameObject g) => running && suspend == 0 && building == 0 && !g.IsPrefab;

        internal static void Created(GameObject g) => roots.Add(g);

        internal static void Added(Component c)
        {
            if (c is not MonoBehaviour m) return;
            m.order = c.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
            m.seq = ++seq;
            if (CanMessage(m.go) && m.go.activeInHierarchy) Wake(m);
        }

        static void Wake(MonoBehaviour m)
        {
            if (m.IsDestroyed || !m.go.activeInHierarchy) return;
            if (!m.awoken)
            {
                m.awoken = true;
                int i = live.BinarySearch(m, Comparer<MonoBehaviour>.Create((a, b) => a.order != b.order ? a.order.CompareTo(b.order) : a.seq.CompareTo(b.seq)));
                live.Insert(i < 0 ? ~i : i, m); snap = null;
                Call(m, "Awake");
            }
            if (m.enabled && !m.on && !m.IsDestroyed && m.go.activeInHierarchy) { m.on = true; Call(m, "OnEnable"); }
        }

        static void Sleep(MonoBehaviour m, bool stopRoutines)
        {
            if (stopRoutines) m.StopAllCoroutines();
            if (m.on) { m.on = false; Call(m, "OnDisable"); }
        }

        internal static void Refresh(MonoBehaviour m)
        {
            if (!m.awoken || m.IsDestroyed) return;
            if (m.enabled && m.go.activeInHierarchy) Wake(m); else Sleep(m, false);
        }

        internal static void ActiveChanged(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (now && CanMessage(g))
                foreach (var x in g.Tree(false).ToArray())
                    foreach (var c in x.comps.ToArray()) if (c is MonoBehaviour m) Wake(m);
            if (was && !now)
                foreach (var x in g.Tree().ToArray())
                    foreach (var c in x.comps.ToArray()) if (c is MonoBehaviour m) Sleep(m, true);
        }

        internal static void Destroy(Object o, float t)
        {
            if ((object)o == null) return;
            if (t > 0) timers.Add((o, Time.t + t)); else if (!doomed.Contains(o)) doomed.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.IsDestroyed || o.dying) return;
            o.dying = true;
            if (o is GameObject g)
            {
                var all = g.Tree().ToArray();
                foreach (var x in all) foreach (var c in x.comps.ToArray()) if (c is MonoBehaviour m) Sleep(m, true);
                foreach (var x in all) foreach (var c in x.comps.ToArray()) if (c is MonoBehaviour m) Bury(m);
                if (g.tr._parent != null) g.tr._parent.children.Remove(g.tr); else roots.Remove(g);
                foreach (var x in all) { x.IsDestroyed = true; foreach (var c in x.comps) c.IsDestroyed = true; }
            }
            else if (o is Component c)
            {
                // Destroying a Transform is silently ignored here, while Unity logs an error
                // saying the game object should be destroyed instead.
                if (c is Transform) { o.dying = false; return; }
                if (c is MonoBehaviour m) { Sleep(m, true); Bury(m); }
                c.go.comps.Remove(c);
                c.IsDestroyed = true;
            }
            else o.IsDestroyed = true;
        }

        static void Bury(MonoBehaviour m)
        {
            m.StopAllCoroutines();
            if (!m.awoken) return;
            if (live.Remove(m)) snap = null;
            Call(m, "OnDestroy");
        }

        static MonoBehaviour[] Live() => snap ??= live.ToArray();

        static void RunStarts()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (var m in Live())
                    if (m.on && !m.started && !m.IsDestroyed)
                    {
                        m.started = again = true;
                        if (Call(m, "Start") is IEnumerator e && m.go.activeInHierarchy) m.StartCoroutine(e);
                    }
            }
        }

        static void Each(string name)
        {
            foreach (var m in Live()) if (m.on && m.started && !m.IsDestroyed) Call(m, name);
        }

        internal static object Call(MonoBehaviour m, string name, object arg = null)
        {
            var t = m.GetType();
            if (!methods.TryGetValue((t, name), out var mi))
            {
                MethodInfo f = null;
                for (var b = t; f == null && b != null && b != typeof(MonoBehaviour); b = b.BaseType)
                    f = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                methods[(t, name)] = mi = (f, f?.GetParameters().Length ?? 0);
            }
            if (mi.m == null) return null;
            try { return mi.m.Invoke(m, mi.n == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }
    
        // ---- Instantiate ----
        static readonly object Skip = new();

        internal static T Clone<T>(T original, Transform parent, bool stays, (Vector3 p, Quaternion r)? at) where T : Object
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            GameObject root;
            suspend++;
            try
            {
                root = Twin(src, map);
                foreach (var (a, b) in map.ToArray()) if (a is Component ca) Fill(ca, (Component)b, map);
                root.name = src.name + "(Clone)";
                if (parent != null) root.tr.SetParent(parent, stays);
                if (at is { } v) { root.tr.position = v.p; root.tr.rotation = v.r; }
                else if (parent == null || stays) { root.tr.position = src.tr.position; root.tr.rotation = src.tr.rotation; }
            }
            finally { suspend--; }
            ActiveChanged(root, false);
            return (T)map[original];
        }

        static GameObject Twin(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name) { self = s.self, tag = s.tag, layer = s.layer };
            map[s] = g;
            foreach (var c in s.comps)
            {
                if (c is Transform t)
                {
                    if (t.GetType() != typeof(Transform)) g.AddComponent(t.GetType());
                    map[t] = g.tr;
                    continue;
                }
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                Added(n);
                map[c] = n;
            }
            foreach (var ch in s.tr.children)
            {
                var cg = Twin(ch.go, map);
                roots.Remove(cg);
                cg.tr._parent = g.tr; g.tr.children.Add(cg.tr);
            }
            return g;
        }

        static void Fill(Component a, Component b, Dictionary<Object, Object> map)
        {
            if (a is Transform ta) ((Transform)b).CopyLocal(ta);
            if (a is Behaviour ba) ((Behaviour)b).en = ba.en;
            CopyFields(a, b, map, 0);
        }

        static bool Core(Type t) => t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Transform)
            || t == typeof(Object) || t == typeof(ScriptableObject) || t == typeof(object) || t == typeof(ValueType);
        static bool Builtin(Type t) => t.Assembly == typeof(Object).Assembly;

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (var t = from.GetType(); t != null && !Core(t); t = t.BaseType)
            {
                bool all = Builtin(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!all && (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serialized(f.FieldType))) continue;
                    var v = Copy(f.GetValue(from), map, depth);
                    if (v != Skip) f.SetValue(to, v);
                }
            }
        }

        static bool Serialized(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || (t.Namespace ?? "").StartsWith("System")) return false;
            return Builtin(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string or Enum: return v;
                case Delegate d:
                    // Delegates are copied, with any target that has a clone swapped for that
                    // clone, whereas Unity's Instantiate copies no delegate fields or runtime
                    // listeners.
                    return Delegate.Combine(d.GetInvocationList().Select(x =>
                        x.Target is Object xo && map.TryGetValue(xo, out var nt) ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x).ToArray());
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) { var e = Copy(a.GetValue(i), map, depth); if (e != Skip) na.SetValue(e, i); }
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) { var ne = Copy(e, map, depth); nl.Add(ne == Skip ? null : ne); }
                    return nl;
            }
            var t = v.GetType();
            if (t.IsPrimitive) return v;
            if (depth > 10 || !Serialized(t)) return Skip;
            object n;
            if (t.IsValueType) n = v;
            else try { n = Activator.CreateInstance(t, true); } catch { n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }
}
