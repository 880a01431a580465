// Stand-in for the Unity engine's core (UnityEngine): objects, components, the frame loop, Invoke and
// coroutines, written from what src/, the start and the tests call. Not the engine: a plain host that lets
// the scripts run. The host's own side (scenes, resources, input, frames) is the Engine class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal int id = ++lastId;
        internal bool destroyed;
        string objectName;
        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, position, rotation, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, null, null, parent);
        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        /// <summary>
        /// Results come in hierarchy order, roots in the order they were made, in this stub; Unity
        /// promises no order for FindObjectsOfType.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Ordered().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components).OfType<T>().Where(c => !(c is Behaviour b) || b.enabled).ToArray();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool active = true, inScene;
        internal List<Component> components = new List<Component>();
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject(string name, params Type[] types) : this(name, types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform())
        {
            Engine.Register(this);
            foreach (var t in types.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        internal GameObject(string name, Transform tr)
        {
            this.name = name;
            transform = tr;
            tr.gameObject = this;
            components.Add(tr);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            var was = Engine.Tree(this, true).ToList();
            active = value;
            if (!inScene || Engine.loading) return;
            // Showing or hiding a UI object after loading also sends a line to the trace in this
            // stub; Unity logs nothing on SetActive.
            if (transform is RectTransform) Engine.Note((value ? "[shown] " : "[hidden] ") + Engine.Label(this));
            if (value) { foreach (var g in Engine.Tree(this, true).ToList()) foreach (var c in g.components.ToList()) Engine.Enable(c); }
            else Engine.Disable(was);
        }

        public Component AddComponent(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.gameObject = this;
            components.Add(c);
            Engine.version++;
            if (inScene && !Engine.loading && activeInHierarchy) Engine.Enable(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault(c => !((Object)(object)c).destroyed);
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => Engine.Tree(this, true).Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<T>()).Where(c => !((Object)(object)c).destroyed).ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<T>() is T c && c != null) return c;
            return default;
        }
        public bool CompareTag(string t) => tag == t;

        public void SendMessage(string methodName)
        {
            foreach (var m in components.OfType<MonoBehaviour>().ToList()) Engine.Call(m, methodName);
        }

        /// <summary>
        /// Only an exact name match is found in this stub; Unity's Find treats a name containing
        /// '/' as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.Ordered().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        public static GameObject FindGameObjectWithTag(string t) => Engine.Ordered().FirstOrDefault(g => g.activeInHierarchy && g.tag == t);
    }

    public class Component : Object
    {
        internal bool awoken;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public bool CompareTag(string t) => gameObject.tag == t;

        // Called by the engine each time the component becomes active (built-in components only).
        internal virtual void Enabled() { }

        internal virtual Component Copy(GameObject owner)
        {
            var c = (Component)MemberwiseClone();
            c.id = new Object().id;
            c.awoken = false;
            c.gameObject = owner;
            return c;
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy && this is MonoBehaviour) Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => isEnabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal override Component Copy(GameObject owner)
        {
            var c = (MonoBehaviour)base.Copy(owner);
            c.started = false;
            return c;
        }

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time });
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, rate = repeatRate });
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        public bool IsInvoking(string methodName) => Engine.invokes.Any(i => i.owner == this && i.method == methodName);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Engine.routines.Add(c);
            Engine.Step(c);
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() { foreach (var c in Engine.routines.Where(c => c.owner == this)) c.done = true; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        internal System.Threading.Tasks.Task task;
        public bool isDone => task == null || task.IsCompleted;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal float resumeAt;
        internal bool done;
    }

    public static class Time
    {
        /// <summary>
        /// Every frame advances the clock by a fixed 1/60 s in this stub, so motion and timers are
        /// the same on every run; in Unity deltaTime is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float time => Engine.time;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print(message?.ToString());
        public static void LogWarning(object message) => Engine.Print("[warning] " + message);
        public static void LogError(object message) => Engine.Print("[error] " + message);
        /// <summary>
        /// Draws nothing in this stub; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    /// <summary>
    /// The host's side of the stand-in: scenes, prefabs and resources, the input of the frame, and the frame
    /// loop itself. Trace receives every line a player would see (Debug lines included).
    /// </summary>
    public static class Engine
    {
        internal class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float at, rate;
        }

        public static Action<string> Trace;
        public static int frame, errors;
        public static float time;
        public static bool mouseHeld;
        public static float mouseX;
        public static Vector3 mousePosition;
        public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static bool prevHeld, loading;
        internal static List<GameObject> all = new List<GameObject>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        static List<(Object obj, float at)> doomed = new List<(Object, float)>();
        static List<Action> scenes = new List<Action>();
        static Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int sceneIndex, pendingScene = -1;
        internal static int SceneCount => scenes.Count;

        internal static void Print(string line)
        {
            if (Trace != null) Trace(line);
            else Console.WriteLine(line);
        }
        internal static void Note(string line) { if (Trace != null) Trace(line); }
        internal static string Label(GameObject g)
        {
            var root = g.transform;
            while (root.parent != null) root = root.parent;
            return root == g.transform ? g.name : root.gameObject.name + "/" + g.name;
        }

        /// <summary>Empties the scene, the scene list, the resources and the clock (for tests).</summary>
        public static void Reset()
        {
            Clear();
            scenes.Clear();
            resources.Clear();
            frame = errors = 0;
            time = 0;
            mouseHeld = prevHeld = false;
            mouseX = 0;
            keys.Clear();
            pendingScene = -1;
        }

        static void Clear()
        {
            foreach (var g in all.ToList()) Kill(g);
            all.Clear();
            version++;
            routines.Clear();
            invokes.Clear();
            doomed.Clear();
            Physics.pairs.Clear();
        }

        public static int AddScene(Action build)
        {
            scenes.Add(build);
            return scenes.Count - 1;
        }

        public static void AddResource(string name, Object obj) => resources[name] = obj;
        internal static Object Resource(string name) => resources.TryGetValue(name, out var o) ? o : null;

        /// <summary>Takes an object and its children out of the scene: a prefab, only copied by Instantiate.</summary>
        public static GameObject Prefab(GameObject g)
        {
            foreach (var x in Tree(g, false)) { x.inScene = false; all.Remove(x); }
            version++;
            return g;
        }

        /// <summary>Clears the scene, builds scene index, then wakes its active objects.</summary>
        public static void Load(int index)
        {
            Clear();
            sceneIndex = index;
            loading = true;
            try { scenes[index](); }
            finally { loading = false; }
            foreach (var g in Ordered().ToList())
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (var c in g.components.ToList()) if (!c.awoken) Enable(c);
        }

        /// <summary>Runs frames with the input as it is set; keys count as pressed in the first only.</summary>
        public static void Run(int frames = 1)
        {
            for (int i = 0; i < frames; i++) { Frame(); keys.Clear(); }
        }

        static void Frame()
        {
            frame++;
            time += Time.deltaTime;
            for (int pass = 0; pass < 8; pass++)
            {
                var toStart = Behaviours().Where(b => !b.started && b.awoken && b.enabled).ToList();
                if (toStart.Count == 0) break;
                foreach (var b in toStart)
                {
                    if (b.started || b.destroyed || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator e) b.StartCoroutine(e);
                }
            }
            Physics.Step();
            CallStarted("Update");
            foreach (var i in invokes.Where(i => i.at <= time).ToList())
            {
                if (i.rate > 0) i.at += i.rate; else invokes.Remove(i);
                if (i.owner.destroyed) invokes.Remove(i);
                else Call(i.owner, i.method);
            }
            Resume(false);
            foreach (var a in Ordered().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Animation>().ToList())
                if (a.enabled) a.Tick();
            CallStarted("LateUpdate");
            Resume(true);
            foreach (var d in doomed.Where(d => d.at <= time).ToList())
            {
                doomed.Remove(d);
                if (d.obj is GameObject g) { g.transform.parent?.children.Remove(g.transform); Kill(g); }
                else if (d.obj is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); version++; }
            }
            routines.RemoveAll(c => c.done);
            prevHeld = mouseHeld;
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                Note("[scene] load " + index);
                Load(index);
            }
        }

        // Update or LateUpdate on every started, active and enabled script.
        static void CallStarted(string method)
        {
            foreach (var b in Behaviours().Where(b => b.started).ToList())
                if (!b.destroyed && b.isActiveAndEnabled) Call(b, method);
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var c in routines.ToList())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if ((c.wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (!endOfFrame && c.frame >= frame) continue;
                if (c.wait is WaitForSeconds && time < c.resumeAt) continue;
                // In this stub, a coroutine waiting on an unfinished AsyncOperation blocks the
                // whole frame for up to 10 s until the task ends; Unity never blocks and resumes
                // the coroutine in a later frame once the operation is done.
                if (c.wait is AsyncOperation op && !op.isDone) op.task.Wait(10000);
                Step(c);
            }
        }

        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Fail(c.owner, e); c.done = true; return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                if (top.Current is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = top.Current;
                c.frame = frame;
                if (c.wait is WaitForSeconds w) c.resumeAt = time + w.seconds;
                return;
            }
        }

        static void Fail(Object where, Exception e)
        {
            errors++;
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Print("[exception] " + where?.GetType().Name + ": " + e);
        }

        internal static object Call(Component target, string name, params object[] args)
        {
            var type = target.GetType();
            if (!methods.TryGetValue((type, name), out var m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, args.Select(a => a.GetType() is var at && typeof(Collider).IsAssignableFrom(at) ? typeof(Collider) : at).ToArray(), null);
                methods[(type, name)] = m;
            }
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (Exception e) { Fail(target, e); return null; }
        }

        internal static void Enable(Component c)
        {
            if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour) Call(c, "Awake");
            }
            if (c is Behaviour b && !b.enabled) return;
            if (c is MonoBehaviour) Call(c, "OnEnable");
            else c.Enabled();
        }

        internal static void Disable(List<GameObject> were)
        {
            foreach (var g in were)
                foreach (var m in g.components.OfType<MonoBehaviour>().ToList())
                    if (m.awoken && m.enabled) Call(m, "OnDisable");
            foreach (var c in routines.Where(c => were.Contains(c.owner.gameObject))) c.done = true;
        }

        internal static void Register(GameObject g)
        {
            g.inScene = true;
            all.Add(g);
            version++;
        }

        static void Kill(GameObject g)
        {
            foreach (var x in Tree(g, false))
            {
                x.destroyed = true;
                foreach (var c in x.components) c.destroyed = true;
                all.Remove(x);
            }
            version++;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            doomed.Add((obj, time + t));
        }

        /// <summary>The object and its children, depth first; with activeOnly, inactive branches are left out.</summary>
        internal static IEnumerable<GameObject> Tree(GameObject g, bool activeOnly)
        {
            if (activeOnly && !g.activeInHierarchy) yield break;
            yield return g;
            foreach (var child in g.transform.children.ToList())
                foreach (var x in Tree(child.gameObject, activeOnly)) yield return x;
        }

        // Bumped on every change to the scene's objects, their parents or their components.
        internal static int version;
        static int orderedVersion = -1;
        static List<GameObject> ordered;
        static List<Collider> colliders;

        /// <summary>Every scene object in hierarchy order, roots in the order they were made.</summary>
        internal static List<GameObject> Ordered()
        {
            if (orderedVersion == version) return ordered;
            ordered = all.Where(g => g.transform.parent == null).ToList().SelectMany(g => Tree(g, false)).ToList();
            colliders = ordered.SelectMany(g => g.components).OfType<Collider>().ToList();
            orderedVersion = version;
            return ordered;
        }

        internal static List<Collider> Colliders()
        {
            Ordered();
            return colliders;
        }

        static IEnumerable<MonoBehaviour> Behaviours() => Ordered().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>();

        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var c in map.Values.OfType<Component>()) Remap(c, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation.Value; }
            foreach (var g in Tree(copy, false)) Register(g);
            if (!loading)
                foreach (var g in Tree(copy, true).ToList())
                    foreach (var c in g.components.ToList()) Enable(c);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var tr = (Transform)source.transform.Copy(null);
            var g = new GameObject(source.name, tr) { tag = source.tag, layer = source.layer, active = source.active };
            map[source] = g;
            map[source.transform] = tr;
            foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var copy = c.Copy(g);
                g.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(tr, false);
            return g;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (var t = c.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
                    else if (f.GetValue(c) is Object[] array && array.Any(e => e is not null && map.ContainsKey(e)))
                    {
                        var copy = (Object[])array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy[i] is not null && map.TryGetValue(copy[i], out var m)) copy[i] = m;
                        f.SetValue(c, copy);
                    }
                }
        }
    }
}
