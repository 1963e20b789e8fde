// Stand-in for the Unity player loop and core services (Unity engine API): host-driven Engine, cloning, coroutines, Time, Resources, Application, Debug, Input, JsonUtility, Social.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>Host-driven frame loop (Step/Run), lifecycle messages by reflection.</summary>
    public static class Engine
    {
        /// <summary>
        /// Each Step advances time by this fixed amount before timeScale, so deltaTime is the same
        /// every frame. In Unity it follows real elapsed time.
        /// </summary>
        public static float FrameStep = 1f / 60f;
        internal const BindingFlags All =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<(Object o, float due)> destroys = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static readonly List<Inv> invokes = new();
        internal static bool loading;
        internal class Inv
        {
            public MonoBehaviour o;
            public string m;
            public float due, rate;
            public bool dead;
        }
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new();
        static readonly Assembly Stub = typeof(Engine).Assembly, Core = typeof(object).Assembly;
        static Dictionary<object, object> map;
        const float Eps = 1e-4f;

        /// <summary>Ends the scene as quitting does (OnDestroy runs), and forgets all state.</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToArray())
            {
                Kill(g);
            }
            objects.Clear();
            destroys.Clear();
            coroutines.Clear();
            invokes.Clear();
            loading = false;
            Resources.registry.Clear();
            Time.Reset();
            Input.Reset();
            PhotonNetwork.Reset();
            SceneManager.Reset();
            Random.InitState(0);
        }
        public static void BeginLoad() => loading = true;
        public static void EndLoad()
        {
            loading = false;
            objects.ToList().ForEach(g => Wake(g, false));
        }

        public static void Step()
        {
            Time.Advance(FrameStep);
            foreach (var c in Live())
            {
                if (Ok(c) && c.awoken && !c.started && (c.started = true) && Call(c, "Start") is IEnumerator e)
                {
                    ((MonoBehaviour)c).StartCoroutine(e);
                }
            }
            foreach (var c in Live())
            {
                if (Ok(c) && c.started)
                {
                    Call(c, "Update");
                }
            }
            foreach (var i in invokes.ToArray())
            {
                if (i.dead || (i.dead = !Object.Alive(i.o)) || Time.time + Eps < i.due)
                {
                    continue;
                }
                if (i.rate < 0)
                {
                    i.dead = true;
                }
                else
                {
                    i.due += i.rate;
                }
                Call(i.o, i.m);
            }
            invokes.RemoveAll(i => i.dead);
            foreach (var co in coroutines.ToArray())
            {
                if (!co.done && co.frame != Time.frameCount)
                {
                    Tick(co, false);
                }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var c in Live())
            {
                if (Ok(c) && c.started)
                {
                    Call(c, "LateUpdate");
                }
            }
            var due = destroys.FindAll(d => Time.time + Eps >= d.due);
            destroys.RemoveAll(due.Contains);
            due.ForEach(d => Kill(d.o));
            Input.EndFrame();
        }

        internal static List<GameObject> Scene() => objects.Where(g => !g.dead && g.activeInHierarchy).ToList();
        static List<Component> Live() => Scene().SelectMany(g => g.comps).ToList();
        static bool Ok(Component c) => !c.dead && (c is not Behaviour b || b.enabled) && c.gameObject.activeInHierarchy;

        internal static MethodInfo Method(Type type, string name, int argc)
        {
            if (cache.TryGetValue((type, name, argc), out var r))
            {
                return r;
            }
            for (var t = type; t != null && r == null; t = t.BaseType)
            {
                r = t.GetMethods(All).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc);
            }
            return cache[(type, name, argc)] = r;
        }
        internal static object Invoke(MethodInfo m, object target, object[] args) =>
            m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, CultureInfo.InvariantCulture);
        static object Call(object target, string name)
        {
            var m = Method(target.GetType(), name, 0);
            return m == null ? null : Invoke(m, target, null);
        }
        internal static object Conv(object v, Type t) => v == null || t.IsInstanceOfType(v)
            ? v
            : t.IsEnum
                ? (v is string s ? Enum.Parse(t, s, true) : Enum.ToObject(t, v))
                : Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        internal static void Send(GameObject g, string name, bool has, object value)
        {
            bool any = false;
            foreach (var c in g.comps.ToArray())
            {
                var m = Method(c.GetType(), name, has ? 1 : 0) ?? (has ? Method(c.GetType(), name, 0) : null);
                if (m == null)
                {
                    continue;
                }
                any = true;
                Invoke(m, c, m.GetParameters().Select(p => Conv(value, p.ParameterType)).ToArray());
            }
            if (!any)
            {
                // With no method of that name on any component, this stub throws
                // MissingMethodException. Unity's SendMessage with a required receiver only logs
                // an error and carries on.
                throw new MissingMethodException("SendMessage " + name + " has no receiver on " + g.name);
            }
        }

        internal static void Wake(GameObject g, bool deep = true)
        {
            foreach (var c in g.comps.ToArray())
            {
                if (!c.awoken && !c.dead && !g.dead && g.activeInHierarchy)
                {
                    c.awoken = true;
                    Call(c, "Awake");
                }
            }
            foreach (var t in g.transform.kids.ToArray())
            {
                if (deep && g.activeInHierarchy)
                {
                    Wake(t.gameObject);
                }
            }
        }
        internal static void Refresh(GameObject g)
        {
            if (g.asset || g.dead)
            {
                return;
            }
            if (g.activeInHierarchy)
            {
                if (!loading)
                {
                    Wake(g);
                }
            }
            else
            {
                foreach (var c in coroutines)
                {
                    if (!c.owner.gameObject.activeInHierarchy)
                    {
                        c.done = true;
                    }
                }
            }
        }
        internal static void MakeAsset(GameObject g)
        {
            Mark(g);
            g.transform.SetParent(null);
            static void Mark(GameObject x)
            {
                x.asset = true;
                objects.Remove(x);
                foreach (var k in x.transform.kids)
                {
                    Mark(k.gameObject);
                }
            }
        }
        static void Kill(Object o)
        {
            if (!Object.Alive(o) || o is Transform)
            {
                return;
            }
            var g = o as GameObject;
            if (g != null)
            {
                foreach (var t in g.transform.kids.ToArray())
                {
                    Kill(t.gameObject);
                }
            }
            var cs = g != null ? g.comps.ToArray() : o is Component one ? new[] { one } : new Component[0];
            foreach (var c in cs)
            {
                if (c.awoken)
                {
                    Call(c, "OnDestroy");
                }
            }
            foreach (var c in cs)
            {
                c.dead = true;
            }
            if (o is Component k)
            {
                k.gameObject.comps.Remove(k);
            }
            else if (g != null)
            {
                g.transform.p?.kids.Remove(g.transform);
                objects.Remove(g);
            }
            o.dead = true;
        }

        internal static Coroutine StartCo(MonoBehaviour m, IEnumerator routine)
        {
            var c = new Coroutine { owner = m, frame = Time.frameCount };
            c.stack.Push(routine);
            coroutines.Add(c);
            Tick(c, true);
            return c;
        }
        static void Tick(Coroutine c, bool first)
        {
            if (!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy)
            {
                c.done = true;
                return;
            }
            if (!first && c.waitFor != null)
            {
                if (!c.waitFor.done)
                {
                    return;
                }
                c.waitFor = null;
            }
            if (!first && c.wait > 0)
            {
                c.wait -= Time.deltaTime;
                if (c.wait > 1e-5f)
                {
                    return;
                }
                c.wait = 0;
            }
            while (c.stack.Count > 0 && !c.done)
            {
                var it = c.stack.Peek();
                if (!it.MoveNext())
                {
                    c.stack.Pop();
                    continue;
                }
                if (c.done)
                {
                    return;
                }
                if (it.Current is IEnumerator e)
                {
                    c.stack.Push(e);
                    continue;
                }
                if (it.Current is WaitForSeconds w)
                {
                    c.wait = w.seconds;
                }
                else
                {
                    c.waitFor = it.Current as Coroutine;
                }
                return;
            }
            c.done = true;
        }

        internal static Object Clone(Object src, Vector3? pos, Quaternion? rot)
        {
            map = new();
            if (src is not GameObject && src is not Component)
            {
                var o = src.GetType().Assembly == Stub ? src.Shallow() : (Object)Activator.CreateInstance(src.GetType(), true);
                CopyFields(src, o);
                o.name = src.name + "(Clone)";
                return o;
            }
            var pairs = new List<(Component, Component)>();
            var root = Dup((src as Component)?.gameObject ?? (GameObject)src, null, pairs).transform;
            root.name += "(Clone)";
            foreach (var (a, b) in pairs)
            {
                CopyFields(a, b);
            }
            if (pos != null)
            {
                root.localPosition = pos.Value;
            }
            if (rot != null)
            {
                root.rotation = rot.Value;
            }
            var res = (Object)map[src];
            if (!loading)
            {
                Wake(root.gameObject);
            }
            return res;
        }
        static GameObject Dup(GameObject s, Transform parent, List<(Component, Component)> pairs)
        {
            var g = new GameObject(s.name) { act = s.act };
            Transform st = s.transform, t = g.transform;
            map[s] = g;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.rotation = st.rotation;
            t.localEulerAngles = st.localEulerAngles;
            t.eulerAngles = st.eulerAngles;
            t.localScale = st.localScale;
            if (parent != null)
            {
                t.p = parent;
                parent.kids.Add(t);
            }
            foreach (var c in s.comps)
            {
                if (c is not Transform)
                {
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.gameObject = g;
                    g.comps.Add(n);
                    if (c is Behaviour b)
                    {
                        ((Behaviour)n).enabled = b.enabled;
                    }
                    pairs.Add((c, (Component)(map[c] = n)));
                }
            }
            foreach (var k in st.kids)
            {
                Dup(k.gameObject, t, pairs);
            }
            return g;
        }
        internal static bool NonSer(FieldInfo f) => f.IsDefined(typeof(NonSerializedAttribute));
        // Copies what Unity serializes (all fields of stand-in types), remapping references into the source hierarchy.
        static void CopyFields(object a, object b)
        {
            for (var t = a.GetType(); t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (var f in t.GetFields(All))
                {
                    if (!NonSer(f)
                        && (t.Assembly == Stub || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && Ser(f.FieldType)))
                    {
                        f.SetValue(b, Copy(f.GetValue(a)));
                    }
                }
            }
        }
        static bool Ser(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray
                ? Ser(t.GetElementType())
                : t.IsGenericType
                    ? t.GetGenericTypeDefinition() == typeof(List<>) && Ser(t.GetGenericArguments()[0])
                    : t.Assembly != Core && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                        && !typeof(Delegate).IsAssignableFrom(t));
        static object Copy(object v)
        {
            var t = v?.GetType();
            if (v == null || v is Object)
            {
                return v != null && map.TryGetValue(v, out var m) ? m : v;
            }
            if (v is Delegate d)
            {
                Delegate r = null;
                foreach (var x in d.GetInvocationList())
                {
                    r = Delegate.Combine(r,
                        x.Target is Object o && map.TryGetValue(o, out var n) ? Delegate.CreateDelegate(t, n, x.Method) : x);
                }
                return r;
            }
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)(t.IsArray ? ((Array)v).Clone() : Activator.CreateInstance(t, v));
                for (int i = 0; i < l.Count; i++)
                {
                    l[i] = Copy(l[i]);
                }
                return l;
            }
            if (t.Assembly == Core || t.IsValueType && t.Assembly == Stub || !t.IsDefined(typeof(SerializableAttribute), false))
            {
                return v;
            }
            var c = Activator.CreateInstance(t, true);
            CopyFields(v, c);
            return c;
        }
    }

    /// <summary>Base of values a coroutine can yield.</summary>
    public class YieldInstruction { }

    /// <summary>Suspends a coroutine for scaled seconds.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Running coroutine; yield it to wait for its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new();
        internal bool done;
        internal int frame;
        internal float wait;
        internal Coroutine waitFor;
    }

    /// <summary>Frame timing, advanced by Engine.Step.</summary>
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        internal static void Advance(float s)
        {
            unscaledDeltaTime = s;
            deltaTime = s * timeScale;
            time += deltaTime;
            unscaledTime += s;
            frameCount++;
        }
        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    /// <summary>Assets: host-registered, else files under BaseDirectory/Resources.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new();
        /// <summary>Host side: a registered GameObject becomes a prefab outside the scene.</summary>
        public static void Register(string path, Object asset)
        {
            registry[path] = asset;
            if (asset is GameObject g)
            {
                Engine.MakeAsset(g);
            }
        }
        public static Object Load(string path)
        {
            if (registry.TryGetValue(path, out var o))
            {
                return o;
            }
            foreach (var ext in new[] { "", ".txt", ".json", ".bytes" })
            {
                var f = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(f))
                {
                    var t = TextAsset.FromBytes(File.ReadAllBytes(f));
                    t.name = Path.GetFileName(path);
                    return t;
                }
            }
            return null;
        }
        public static T Load<T>(string path) where T : Object
        {
            var o = Load(path);
            return o as T ?? (o as GameObject)?.GetComponent<T>();
        }
    }

    /// <summary>Text or binary data asset.</summary>
    public class TextAsset : Object
    {
        public string text { get; private set; }
        public byte[] bytes { get; private set; }
        public TextAsset(string text)
        {
            this.text = text;
            bytes = System.Text.Encoding.UTF8.GetBytes(text);
        }
        public static TextAsset FromBytes(byte[] data) => new(new StreamReader(new MemoryStream(data)).ReadToEnd()) { bytes = data };
    }

    /// <summary>Application paths.</summary>
    public static class Application
    {
        static string path;
        /// <summary>
        /// Unity's persistentDataPath is read-only and set by the platform. This stub lets the host
        /// assign it, otherwise uses a folder under the system temp directory, and creates the
        /// folder on each read.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                path ??= Path.Combine(Path.GetTempPath(), "unity-persistent");
                Directory.CreateDirectory(path);
                return path;
            }
            set => path = value;
        }
    }

    /// <summary>Console logging.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    /// <summary>
    /// Only two keys exist here and Escape has the value 1. Unity's KeyCode lists every key and
    /// gives Escape 27, so casts between KeyCode and int differ.
    /// </summary>
    public enum KeyCode { None, Escape }

    /// <summary>Pointer/key state fed by the host between frames.</summary>
    public static class Input
    {
        static bool down, up;
        static readonly HashSet<KeyCode> keys = new();
        internal static GameObject target;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only the left button (0) can ever read as pressed, and any other button always returns
        /// false. Unity reports each mouse button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        /// <summary>Host side: pointer down over uiTarget (null = open screen).</summary>
        public static void Press(Vector2 position, GameObject uiTarget)
        {
            mousePosition = position;
            down = true;
            target = uiTarget;
        }
        public static void Release()
        {
            up = true;
        }
        public static void PressKey(KeyCode key) => keys.Add(key);
        internal static void EndFrame()
        {
            down = up = false;
            keys.Clear();
        }
        internal static void Reset()
        {
            EndFrame();
            target = null;
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>JSON of public and [SerializeField] fields via System.Text.Json.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions plain = Options(false), pretty = Options(true);
        static JsonSerializerOptions Options(bool indent) =>
            new() { WriteIndented = indent, TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { Fields } } };
        static void Fields(JsonTypeInfo ti)
        {
            if (ti.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            var type = ti.Type;
            ti.Properties.Clear();
            if (!type.IsAbstract)
            {
                ti.CreateObject = () => Activator.CreateInstance(type, true);
            }
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Engine.All))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !Engine.NonSer(f)
                        && ti.Properties.All(p => p.Name != f.Name))
                    {
                        var p = ti.CreateJsonPropertyInfo(f.FieldType, f.Name);
                        p.Get = f.GetValue;
                        p.Set = f.SetValue;
                        ti.Properties.Add(p);
                    }
                }
            }
        }
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : plain);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, plain);
    }

    /// <summary>Social platform; no service here, every call reports failure.</summary>
    public static class Social
    {
        public static ILocalUser localUser { get; } = new LocalUser();
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
        class LocalUser : ILocalUser
        {
            public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
        }
    }
}
