// Stand-in for the Unity engine: objects, components, transforms, MonoBehaviour messages, coroutines, time,
// Resources and the frame loop. Plain implementations that let the game's scripts run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
namespace UnityEngine
{
    /// <summary>
    /// Runs the game's scripts without Unity. Every GameObject, MonoBehaviour and asset is kept in
    /// EngineHost's lists, and EngineHost.Tick plays each frame in Unity's order: Start, fixed
    /// steps with physics, mouse messages, Update, coroutines, LateUpdate and OnGUI, and finally
    /// destruction of whatever Object.Destroy queued. Activation changes go through Cloner, which
    /// compares active states before and after a change to send Awake, OnEnable and OnDisable.
    /// Instantiate copies serialized fields and points references into the clone. Time advances by
    /// a set frame length, not by the clock.
    /// </summary>
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        string objectName;
        public string name
        {
            get => this is Component c && c.go != null ? c.go.name : objectName;
            set
            {
                if (this is Component c && c.go != null)
                    c.go.name = value;
                else
                    objectName = value;
            }
        }
        public int GetInstanceID() => id;
        public override string ToString() => (name ?? "") + " (" + GetType().FullName + ")";
        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static void Destroy(Object o)
        {
            if (!IsNull(o))
                EngineHost.destroyQueue.Add(o);
        }
        public static void DontDestroyOnLoad(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            // Marks the root of the object's hierarchy, so calling this on a child keeps the whole
            // tree; Unity logs a warning instead, because it only accepts root objects or their
            // components.
            if (go != null)
                go.transform.root.gameObject.keepOnLoad = true;
        }
        public static T Instantiate<T>(T o) where T : Object => (T)Cloner.Clone(o, null, true);
        public static T Instantiate<T>(T o, Transform parent) where T : Object => (T)Cloner.Clone(o, parent, false);
        public static T Instantiate<T>(T o, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(o, parent, worldPositionStays);
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type t) => EngineHost.AllObjects(t, false).ToArray();
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => id;
    }
    public class Component : Object
    {
        internal GameObject go;
        public Transform transform => go?.transform;
        public GameObject gameObject => go;
        public string tag
        {
            get => go.tag;
            set => go.tag = value;
        }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> r)
        {
            r.Clear();
            r.AddRange(go.GetComponentsInChildren<T>(includeInactive));
        }
        public bool CompareTag(string t) => go.CompareTag(t);
        public override string ToString() => (go?.name ?? "") + " (" + GetType().FullName + ")";
    }
    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value)
                    return;
                bool was = isActiveAndEnabled;
                on = value;
                if (this is MonoBehaviour mb && mb.awoken && was != isActiveAndEnabled)
                    Messages.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => on && go != null && go.activeInHierarchy;
    }
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        public Coroutine StartCoroutine(IEnumerator r)
        {
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + go?.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this };
            c.stack.Push(r);
            coroutines.Add(c);
            c.Step();
            return c;
        }
        public void StopCoroutine(Coroutine c)
        {
            if (c != null)
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }
        public void StopAllCoroutines()
        {
            foreach (var c in coroutines)
                c.done = true;
            coroutines.Clear();
        }
    }
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type t)
        {
            var so = (ScriptableObject)Activator.CreateInstance(t, true);
            EngineHost.assets.Add(so);
            Cloner.InitSerialized(so);
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
            return so;
        }
    }
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true, keepOnLoad, isAsset;
        Transform tr;
        public GameObject(string n) : this(n, new Type[0]) { }
        public GameObject(string n, params Type[] c)
        {
            name = n;
            tag = "Untagged";
            isAsset = EngineHost.makingAssets;
            tr = c.Any(t => t == typeof(RectTransform)) ? new RectTransform() : new Transform();
            tr.go = this;
            components.Add(tr);
            EngineHost.gameObjects.Add(this);
            foreach (var t in c)
                if (t != typeof(RectTransform) && t != typeof(Transform))
                    AddComponent(t);
        }
        public Transform transform => tr;
        /// <summary>
        /// Any int is kept as the layer; Unity accepts only 0 to 31 and logs an error for anything
        /// else.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws for a tag that is not defined in its
        /// tag list.
        /// </summary>
        public string tag { get; set; }
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && !destroyed && (tr.parentT == null || tr.parentT.go.activeInHierarchy);
        internal bool IsAsset => transform.root.go.isAsset;
        public void SetActive(bool b)
        {
            if (activeSelfFlag == b)
                return;
            var before = Cloner.ActiveStates(this);
            activeSelfFlag = b;
            Cloner.ApplyActivation(this, before);
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            if (t == typeof(RectTransform))
            {
                if (!(tr is RectTransform))
                    ReplaceTransform(new RectTransform());
                return tr;
            }
            if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine.UI") && !(tr is RectTransform))
                ReplaceTransform(new RectTransform());
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            components.Add(c);
            Cloner.InitSerialized(c);
            if (c is MonoBehaviour mb)
            {
                EngineHost.behaviours.Add(mb);
                if (activeInHierarchy && !IsAsset)
                    Cloner.Wake(mb);
            }
            return c;
        }
        void ReplaceTransform(Transform n)
        {
            var o = tr;
            n.go = this;
            n.lp = o.lp;
            n.lr = o.lr;
            n.ls = o.ls;
            n.parentT = o.parentT;
            n.children.AddRange(o.children);
            foreach (var ch in n.children)
                ch.parentT = n;
            if (o.parentT != null)
                o.parentT.children[o.parentT.children.IndexOf(o)] = n;
            components[components.IndexOf(o)] = n;
            tr = n;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool i) => GetComponentsInChildren<T>(i).FirstOrDefault();
        public T GetComponentInParent<T>()
        {
            for (var t = tr; t != null; t = t.parentT)
                if (t.go.activeInHierarchy)
                {
                    var c = t.go.GetComponent(typeof(T));
                    if (c != null)
                        return (T)(object)c;
                }
            return default;
        }
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool i)
        {
            var r = new List<T>();
            if (!i && !activeInHierarchy)
                return r.ToArray();
            r.AddRange(GetComponents<T>());
            foreach (var ch in tr.children)
                r.AddRange(ch.go.GetComponentsInChildren<T>(i));
            return r.ToArray();
        }
        public bool CompareTag(string t) => tag == t;
    }
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition
        {
            get => lp;
            set => lp = value;
        }
        public Vector3 localScale
        {
            get => ls;
            set => ls = value;
        }
        public Vector3 position
        {
            get => parentT == null ? lp : parentT.TransformPoint(lp);
            set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }
        public Vector3 localEulerAngles
        {
            get => lr.eulerAngles;
            set => lr = Quaternion.Euler(value);
        }
        /// <summary>
        /// Multiplies scales axis by axis and ignores rotation, so under a rotated, non-uniformly
        /// scaled parent the result differs from Unity's, which reads the scale from the world
        /// matrix.
        /// </summary>
        public Vector3 lossyScale => parentT == null ? ls : Mul(parentT.lossyScale, ls);
        public Vector3 forward => rotation * Vector3.forward;
        public Transform parent
        {
            get => parentT;
            set => SetParent(value);
        }
        public Transform root => parentT == null ? this : parentT.root;
        public int childCount => children.Count;
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT)
                return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            var before = Cloner.ActiveStates(go);
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                if (p != null)
                {
                    var s = p.lossyScale;
                    ls = new Vector3(s.x == 0 ? 0 : ws.x / s.x, s.y == 0 ? 0 : ws.y / s.y, s.z == 0 ? 0 : ws.z / s.z);
                }
                else
                    ls = ws;
            }
            Cloner.ApplyActivation(go, before);
        }
        public void Translate(Vector3 v) => Translate(v, Space.Self);
        public void Translate(Vector3 v, Space s) => position += s == Space.Self ? TransformDirection(v) : v;
        public void Rotate(Vector3 e) => lr = lr * Quaternion.Euler(e);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public Vector3 TransformPoint(Vector3 v)
        {
            var l = lp + lr * Mul(ls, v);
            return parentT == null ? l : parentT.TransformPoint(l);
        }
        public Vector3 InverseTransformPoint(Vector3 v)
        {
            var l = Quaternion.Inverse(lr) * ((parentT == null ? v : parentT.InverseTransformPoint(v)) - lp);
            return new Vector3(ls.x == 0 ? 0 : l.x / ls.x, ls.y == 0 ? 0 : l.y / ls.y, ls.z == 0 ? 0 : l.z / ls.z);
        }
        public Vector3 TransformDirection(Vector3 v) => rotation * v;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }
    public enum Space
    {
        World, Self
    }
    // UI layout is not computed: a RectTransform keeps its values, and its anchored position is its local position.
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector3 anchoredPosition3D
        {
            get => localPosition;
            set => localPosition = value;
        }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    }
    public class YieldInstruction
    {
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float until, yieldFixed;
        internal int yieldFrame;
        internal bool done;
        // Runs the coroutine until its next yield; returns false once it has finished.
        internal void Step()
        {
            while (!done)
            {
                bool more;
                try
                {
                    more = stack.Peek().MoveNext();
                }
                catch (Exception e)
                {
                    EngineHost.exceptionCount++;
                    Debug.LogException(e);
                    more = false;
                    stack.Clear();
                }
                if (!more)
                {
                    if (stack.Count > 0)
                        stack.Pop();
                    if (stack.Count == 0)
                    {
                        done = true;
                        owner.coroutines.Remove(this);
                        return;
                    }
                    continue;
                }
                var y = stack.Peek().Current;
                if (y is IEnumerator e2 && !(y is CustomYieldInstruction))
                {
                    stack.Push(e2);
                    continue;
                }
                waitFor = y;
                yieldFrame = Time.frameCount;
                yieldFixed = Time.fixedTime;
                if (y is WaitForSeconds w)
                    until = Time.time + w.seconds;
                return;
            }
        }
        internal bool Ready(string phase)
        {
            if (phase == "update" && Time.frameCount == yieldFrame || phase == "fixed" && Time.fixedTime == yieldFixed)
                return false;
            switch (waitFor)
            {
                case WaitForEndOfFrame _:
                    return phase == "end";
                case WaitForFixedUpdate _:
                    return phase == "fixed";
                case WaitForSeconds _:
                    return phase == "update" && Time.time >= until;
                case CustomYieldInstruction c:
                    return phase == "update" && !c.keepWaiting;
                case Coroutine c:
                    return phase == "update" && c.done;
                case AsyncOperation a:
                    return phase == "update" && a.isDone;
                default:
                    return phase == "update";
            }
        }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset()
        {
        }
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float s)
        {
            seconds = s;
        }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float end;
        public WaitForSecondsRealtime(float t)
        {
            end = Time.realtimeSinceStartup + t;
        }
        public override bool keepWaiting => Time.realtimeSinceStartup < end;
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get;
            internal set; }
    }
    // Assets: ScriptableObjects are JSON files under src/Resources/<path>/, named <Name>.<TypeName>.json and read with JsonUtility;
    // prefabs under a path are the ones the host registers with Resources.HostRegister.
    public sealed class Resources
    {
        static readonly List<(string path, Object asset)> registered = new List<(string, Object)>();
        static readonly Dictionary<string, ScriptableObject> loaded = new Dictionary<string, ScriptableObject>();
        public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static void HostRegister(string path, Object asset) => registered.Add((path ?? "", asset));
        // An asset the scene refers to directly (not under Resources, so LoadAll does not find it): a JSON file in the output folder.
        public static T HostLoadAsset<T>(string file) where T : ScriptableObject
        {
            var so = ScriptableObject.CreateInstance<T>();
            so.name = Path.GetFileName(file).Split('.')[0];
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, file)), so);
            return so;
        }
        public static T[] LoadAll<T>(string p) where T : Object => LoadAll(p, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string p, Type t)
        {
            var r = new List<Object>();
            var dir = Path.Combine(folder, p ?? "");
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    var parts = Path.GetFileName(f).Split('.');
                    if (parts.Length < 3)
                        continue;
                    var type = AssetType(parts[parts.Length - 2]);
                    if (type == null || !t.IsAssignableFrom(type))
                        continue;
                    if (!loaded.TryGetValue(f, out var so))
                    {
                        so = ScriptableObject.CreateInstance(type);
                        so.name = parts[0];
                        JsonUtility.FromJsonOverwrite(File.ReadAllText(f), so);
                        loaded[f] = so;
                    }
                    r.Add(so);
                }
            foreach (var (path, asset) in registered)
            {
                if (p != "" && path != p && !path.StartsWith(p + "/"))
                    continue;
                if (t.IsInstanceOfType(asset))
                    r.Add(asset);
                else if (asset is GameObject g && g.GetComponent(t) is Component c)
                    r.Add(c);
            }
            return r.ToArray();
        }
        static Type AssetType(string n) => AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "Game")
          .SelectMany(a => a.GetTypes()).FirstOrDefault(x => x.Name == n && typeof(ScriptableObject).IsAssignableFrom(x));
        /// <summary>
        /// Prefabs built inside EngineHost.Prefab are left out here, because AllObjects skips asset
        /// objects; Unity's FindObjectsOfTypeAll also returns loaded assets.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => EngineHost.AllObjects(typeof(T), true).Cast<T>().ToArray();
    }
    public class Time
    {
        public static float time { get;
            internal set; }
        /// <summary>
        /// deltaTime is never clamped to maximumDeltaTime here, since frames last a set
        /// frameSeconds; in Unity maximumDeltaTime caps deltaTime. Here it only caps the fixed-step
        /// accumulator.
        /// </summary>
        public static float deltaTime => EngineHost.inFixed ? fixedDeltaTime : unscaledDeltaTime * timeScale;
        public static float unscaledDeltaTime => EngineHost.frameSeconds;
        public static float unscaledTime { get;
            internal set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get;
            internal set; }
        /// <summary>
        /// Follows simulated frames, not the wall clock as in Unity: each Tick adds frameSeconds to
        /// it, even when the frame took more or less real time.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get;
            internal set; }
        public static float maximumDeltaTime { get; set; } = 1f / 3;
    }
    // Calls MonoBehaviour messages by reflection: the most-derived declaration of that name, public or not.
    static class Messages
    {
        static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();
        internal static MethodInfo Find(Type t, string m, bool withArg)
        {
            if (cache.TryGetValue((t, m, withArg), out var mi))
                return mi;
            for (var x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(ScriptableObject) && x != typeof(Object) && mi == null; x = x.BaseType)
                mi = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(y => y.Name == m && y.GetParameters().Length <= (withArg ? 1 : 0) && !y.IsGenericMethod);
            return cache[(t, m, withArg)] = mi;
        }
        internal static bool Call(Object target, string m, object arg = null)
        {
            var mi = Find(target.GetType(), m, arg != null);
            if (mi == null)
                return false;
            try
            {
                var r = mi.Invoke(target, mi.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && target is MonoBehaviour mb)
                    mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e)
            {
                EngineHost.exceptionCount++;
                Debug.LogException(e.InnerException);
            }
            return true;
        }
        internal static void Send(GameObject go, string m, object arg)
        {
            foreach (var c in go.components.OfType<MonoBehaviour>().ToList())
                if (c.isActiveAndEnabled)
                    Call(c, m, arg);
        }
    }
    // Instantiate: clones a GameObject hierarchy (or a ScriptableObject) with the fields Unity would serialize;
    // references into the cloned hierarchy point at the clone. Also the activation rules (Awake/OnEnable/OnDisable).
    static class Cloner
    {
        internal static Object Clone(Object o, Transform parent, bool worldStays, bool activate = true)
        {
            if (o is ScriptableObject so)
            {
                var c = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                EngineHost.assets.Add(c);
                CopyFields(so, c, new Dictionary<Object, Object>());
                c.name = so.name + "(Clone)";
                Messages.Call(c, "Awake");
                Messages.Call(c, "OnEnable");
                return c;
            }
            var src = o as GameObject ?? ((Component)o).gameObject;
            var map = new Dictionary<Object, Object>();
            bool was = EngineHost.makingAssets;
            EngineHost.makingAssets = false;
            var root = Shell(src, map);
            EngineHost.makingAssets = was;
            foreach (var kv in map)
                if (kv.Key is Component k)
                    CopyFields(k, (Component)kv.Value, map);
            root.name = src.name + "(Clone)";
            var t = root.transform;
            t.lp = src.transform.lp;
            t.lr = src.transform.lr;
            t.ls = src.transform.ls;
            if (parent != null)
            {
                if (worldStays)
                {
                    var wp = src.transform.position;
                    var wr = src.transform.rotation;
                    t.parentT = parent;
                    parent.children.Add(t);
                    t.position = wp;
                    t.rotation = wr;
                }
                else
                {
                    t.parentT = parent;
                    parent.children.Add(t);
                }
            }
            if (activate)
                Activate(root);
            return o is GameObject ? root : map[o];
        }
        static GameObject Shell(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            g.activeSelfFlag = src.activeSelfFlag;
            map[src] = g;
            foreach (var c in src.components)
            {
                if (c.destroyed)
                    continue;
                if (c is Transform tr)
                {
                    if (tr is RectTransform)
                        g.AddComponent(typeof(RectTransform));
                    map[c] = g.transform;
                    continue;
                }
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.components.Add(n);
                map[c] = n;
                if (n is MonoBehaviour mb)
                    EngineHost.behaviours.Add(mb);
            }
            foreach (var ch in src.transform.children)
            {
                if (ch.destroyed)
                    continue;
                var cg = Shell(ch.go, map);
                var t = cg.transform;
                t.lp = ch.lp;
                t.lr = ch.lr;
                t.ls = ch.ls;
                t.parentT = g.transform;
                g.transform.children.Add(t);
            }
            return g;
        }
        // Awake (once) and OnEnable for every active behaviour under go, parents first.
        internal static void Activate(GameObject go) => ApplyActivation(go, new Dictionary<GameObject, bool>());
        internal static Dictionary<GameObject, bool> ActiveStates(GameObject go)
        {
            var d = new Dictionary<GameObject, bool>();
            void Walk(Transform t)
            {
                d[t.go] = t.go.activeInHierarchy;
                foreach (var c in t.children)
                    Walk(c);
            }
            Walk(go.transform);
            return d;
        }
        internal static void ApplyActivation(GameObject go, Dictionary<GameObject, bool> before)
        {
            if (go.IsAsset)
                return;
            var list = new List<GameObject>();
            void Walk(Transform t)
            {
                list.Add(t.go);
                foreach (var c in t.children)
                    Walk(c);
            }
            Walk(go.transform);
            foreach (var g in list)
            {
                before.TryGetValue(g, out bool was);
                bool now = g.activeInHierarchy;
                if (was == now || g.destroyed)
                    continue;
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (mb.destroyed)
                        continue;
                    if (now)
                        Wake(mb);
                    else
                    {
                        mb.StopAllCoroutines();
                        if (mb.enabled && mb.awoken)
                            Messages.Call(mb, "OnDisable");
                    }
                }
            }
        }
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Call(mb, "Awake");
            }
            if (mb.enabled && mb.isActiveAndEnabled && !mb.destroyed)
                Messages.Call(mb, "OnEnable");
        }
        static bool IsEngine(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
        static IEnumerable<FieldInfo> Fields(Type t, bool all)
        {
            for (var x = t; x != null && x != typeof(Object) && x != typeof(object); x = x.BaseType)
                foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (all || IsEngine(x) || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))))
                        yield return f;
        }
        // As Unity's loader does for a new component or asset: serialized fields of serializable class types, arrays and lists are never null.
        internal static void InitSerialized(object o, int depth = 0)
        {
            // Nulls are filled to eight levels deep here (depth 0 to 7), fewer than the ten
            // nesting levels that Unity's serializer goes through.
            if (depth > 7)
                return;
            foreach (var f in Fields(o.GetType(), false))
            {
                var t = f.FieldType;
                if (f.GetValue(o) != null || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || IsEngine(f.DeclaringType))
                    continue;
                if (t.IsArray)
                    f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (!t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    var n = Activator.CreateInstance(t);
                    InitSerialized(n, depth + 1);
                    f.SetValue(o, n);
                }
            }
        }
        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsEngine(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Serializable(t.GetGenericArguments()[0]);
            // Of the framework's own types Unity keeps only those above (not a Queue, Stack or HashSet, though marked [Serializable]).
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        }
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            if (depth > 10)
                return;
            foreach (var f in Fields(from.GetType(), false))
            {
                if (f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(Transform) || f.DeclaringType == typeof(MonoBehaviour))
                    continue;
                f.SetValue(to, Copy(f.GetValue(from), map, depth));
            }
        }
        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var m) ? m : o;
                case string _:
                    return v;
                case Delegate d:
                    return Delegate.Combine(d.GetInvocationList().Select(x => x.Target is Object t && map.TryGetValue(t, out var nt) ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x).ToArray());
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        na.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l)
                        nl.Add(Copy(x, map, depth + 1));
                    return nl;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum)
                return v;
            if (t.IsValueType && IsEngine(t))
                return v;
            if (depth > 10 || !Serializable(t) || t.IsValueType && !t.IsDefined(typeof(SerializableAttribute), false))
                return v;
            var n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            foreach (var f in Fields(t, IsEngine(t)))
                f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
            return n;
        }
    }
    // The host's side of the engine: the frame loop that the start program and the tests run.
    public static class EngineHost
    {
        public static bool quitRequested;
        public static int exceptionCount;
        internal static bool makingAssets, inFixed;
        internal static float frameSeconds = 1f / 60, fixedAccumulator;
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static Action endOfFrame;
        // Prefabs: objects created inside this call are assets (no messages, not found by FindObjectsOfType) until instantiated.
        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            makingAssets = true;
            try
            {
                var g = new GameObject(name);
                build?.Invoke(g);
                return g;
            }
            finally
            {
                makingAssets = false;
            }
        }
        internal static IEnumerable<Object> AllObjects(Type t, bool includeInactive)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(t))
                return assets.Where(a => !a.destroyed && t.IsInstanceOfType(a));
            var gos = gameObjects.Where(g => !g.destroyed && !g.IsAsset && (includeInactive || g.activeInHierarchy));
            if (t == typeof(GameObject))
                return gos;
            return gos.SelectMany(g => g.components).Where(c => !c.destroyed && t.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled));
        }
        static void ForEachLive(Action<MonoBehaviour> a)
        {
            foreach (var mb in behaviours.ToList())
                if (!mb.destroyed && mb.isActiveAndEnabled && !mb.go.IsAsset)
                    a(mb);
        }
        static void RunCoroutines(string phase)
        {
            foreach (var mb in behaviours.ToList())
                foreach (var c in mb.coroutines.ToList())
                    if (!c.done && c.Ready(phase))
                        c.Step();
        }
        public static void Tick(int frames = 1)
        {
            for (int f = 0; f < frames && !quitRequested; f++)
            {
                Time.frameCount++;
                Input.NextFrame();
                Time.unscaledTime += frameSeconds;
                Time.time += Time.deltaTime;
                ForEachLive(mb =>
                {
                    if (!mb.started)
                    {
                        mb.started = true;
                        Messages.Call(mb, "Start");
                    }
                });
                fixedAccumulator = Math.Min(fixedAccumulator + Time.deltaTime, Time.maximumDeltaTime);
                while (fixedAccumulator >= Time.fixedDeltaTime)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    Time.fixedTime += Time.fixedDeltaTime;
                    inFixed = true;
                    ForEachLive(mb => Messages.Call(mb, "FixedUpdate"));
                    Physics2D.Step(Time.fixedDeltaTime);
                    inFixed = false;
                    RunCoroutines("fixed");
                }
                MouseMessages();
                ForEachLive(mb => Messages.Call(mb, "Update"));
                RunCoroutines("update");
                ForEachLive(mb => Messages.Call(mb, "LateUpdate"));
                GUI.labels.Clear();
                // OnGUI runs once per frame here; Unity calls it several times per frame, once for
                // each layout, repaint and input event.
                ForEachLive(mb => Messages.Call(mb, "OnGUI"));
                RunCoroutines("end");
                EndFrame();
            }
        }
        // OnMouseOver/OnMouseExit/OnMouseDown, as Unity sends them before Update: to the object whose 3D collider the main
        // camera's ray through the mouse meets first, and apart from it to the 2D collider under the point where the ray meets z = 0.
        static readonly GameObject[] mouseOver = new GameObject[2];
        /// <summary>
        /// Only OnMouseOver, OnMouseExit and OnMouseDown are sent; Unity also sends OnMouseEnter,
        /// OnMouseDrag, OnMouseUp and OnMouseUpAsButton.
        /// </summary>
        static void MouseMessages()
        {
            var camera = Camera.main;
            if (camera == null)
                return;
            Ray ray = camera.ScreenPointToRay(Input.mousePosition);
            var hits = new GameObject[2];
            if (Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity, -5))
                hits[0] = hit.collider.gameObject;
            if (ray.direction.z != 0)
                hits[1] = Physics2D.OverlapCircle(ray.GetPoint(-ray.origin.z / ray.direction.z), 0, -5)?.gameObject;
            for (int i = 0; i < 2; i++)
            {
                if (mouseOver[i] != hits[i] && mouseOver[i] != null)
                    Messages.Send(mouseOver[i], "OnMouseExit", null);
                mouseOver[i] = hits[i];
                if (hits[i] == null)
                    continue;
                Messages.Send(hits[i], "OnMouseOver", null);
                if (Input.GetMouseButtonDown(0))
                    Messages.Send(hits[i], "OnMouseDown", null);
            }
        }
        internal static void EndFrame()
        {
            while (destroyQueue.Count > 0)
            {
                var o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (!Object.IsNull(o))
                    DestroyNow(o);
            }
            var e = endOfFrame;
            endOfFrame = null;
            e?.Invoke();
        }
        internal static void DestroyNow(Object o)
        {
            switch (o)
            {
                case GameObject g:
                    if (g.activeSelfFlag)
                    {
                        var before = Cloner.ActiveStates(g);
                        g.activeSelfFlag = false;
                        Cloner.ApplyActivation(g, before);
                    }
                    foreach (var ch in g.transform.children.ToList())
                        DestroyNow(ch.go);
                    foreach (var c in g.components.ToList())
                        if (!c.destroyed)
                        {
                            if (c is MonoBehaviour mb && mb.awoken)
                                Messages.Call(mb, "OnDestroy");
                            Gone(c);
                        }
                    g.transform.parentT?.children.Remove(g.transform);
                    g.destroyed = true;
                    gameObjects.Remove(g);
                    break;
                case Transform t:
                    DestroyNow(t.go);
                    break;
                case Component c:
                    if (c is MonoBehaviour m)
                    {
                        if (m.isActiveAndEnabled && m.awoken)
                            Messages.Call(m, "OnDisable");
                        m.StopAllCoroutines();
                        if (m.awoken)
                            Messages.Call(m, "OnDestroy");
                    }
                    c.go.components.Remove(c);
                    Gone(c);
                    break;
                default:
                    if (o is ScriptableObject so)
                    {
                        // A destroyed ScriptableObject gets only OnDestroy here; Unity calls
                        // OnDisable on it first.
                        Messages.Call(so, "OnDestroy");
                        assets.Remove(so);
                    }
                    o.destroyed = true;
                    break;
            }
        }
        static void Gone(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                behaviours.Remove(mb);
            }
        }
        // Scene change: everything but DontDestroyOnLoad objects and assets goes.
        internal static void ClearScene()
        {
            foreach (var g in gameObjects.ToList())
                if (!g.destroyed && g.transform.parentT == null && !g.keepOnLoad && !g.isAsset)
                    DestroyNow(g);
        }
    }
}
