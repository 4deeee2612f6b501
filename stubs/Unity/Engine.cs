// Stand-in for the Unity engine core (UnityEngine): objects, scenes, components, coroutines and the
// frame loop. It is not Unity; it runs the scripts' Start/Update/coroutines in a console process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => !a ? !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        internal Object CloneShallow() => (Object)MemberwiseClone();

        public static void Destroy(Object o) { if (o) EngineHost.pendingDestroy.Add(o); }
        public static void DontDestroyOnLoad(Object o)
        {
            Transform t = (o as GameObject)?.transform ?? ((Component)o).transform;
            while (t.parent != null) t = t.parent;
            t.gameObject.persistent = true;
        }
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject src = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            EngineHost.CloneTree(src, null, map);
            EngineHost.Remap(map);
            // Awake runs here on every copy, active or not, and OnEnable is never called. Unity
            // calls Awake on an instantiated object only once it is active, and also calls
            // OnEnable.
            foreach (Object c in map.Values) if (c is MonoBehaviour mb) EngineHost.Call(mb, "Awake");
            return (T)map[original];
        }
        public static T FindObjectOfType<T>() where T : Object => EngineHost.ActiveComponents().OfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool selfActive = true, persistent, asset;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            EngineHost.objects.Add(this);
        }
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes. Unity calls OnEnable and OnDisable when activation changes; this
        /// stub calls neither.
        /// </summary>
        public void SetActive(bool value) => selfActive = value;
        internal GameObject Root() { Transform t = transform; while (t.parent != null) t = t.parent; return t.gameObject; }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// Inactive children, and the object itself when inactive, are searched too. Unity's
        /// overload without includeInactive returns only components on active objects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T c = GetComponent<T>();
            if (c != null) return c;
            foreach (Transform child in transform.children)
                if ((c = child.gameObject.GetComponentInChildren<T>()) != null) return c;
            return default;
        }
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) EngineHost.Call(mb, "Awake");
            return c;
        }
        /// <summary>
        /// Matches the object's name only, so a '/'-separated path finds nothing here. Unity's
        /// GameObject.Find accepts such a path.
        /// </summary>
        public static GameObject Find(string name) =>
            EngineHost.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        /// <summary>
        /// A tag that is not defined simply finds nothing in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) =>
            EngineHost.Live().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag: changing it calls no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = new Vector3(1, 1, 1);
        /// <summary>
        /// World position is a plain field, not derived from the parent as in Unity, so moving a
        /// parent does not move its children.
        /// </summary>
        public Vector3 position;
        public Vector3 eulerAngles;

        public Transform parent { get => parentT; set => SetParent(value); }
        public int childCount => children.Count;
        /// <summary>
        /// worldPositionStays is ignored, and reparenting adjusts neither position nor scale,
        /// unlike Unity.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
        }
        public Transform GetChild(int index) => children[index];
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed)) == null) return null;
            return t;
        }
        public void SetSiblingIndex(int index)
        {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(Math.Min(index, parentT.children.Count), this);
        }
        /// <summary>
        /// Adds the angles component by component. Unity composes rotations as quaternions about
        /// the object's local axes by default.
        /// </summary>
        public void Rotate(Vector3 euler) => eulerAngles = eulerAngles + euler;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine c in EngineHost.coroutines.Where(c => c.root == routine)) c.done = true;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// The host side of the stand-in: scene builders, the frame step and the run loop.
    /// </summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static string activeScene = string.Empty, pendingScene;

        public static void RegisterScene(string name, Action build) => builders[name] = build;

        /// <summary>Marks a built object as an asset: outside every scene, never found.</summary>
        public static GameObject Prefab(GameObject go) { go.asset = true; return go; }

        /// <summary>Every component of the live objects, inactive ones too.</summary>
        public static IEnumerable<Component> Components() => Live().SelectMany(g => g.components).ToList();

        internal static IEnumerable<GameObject> Live() =>
            objects.ToList().Where(g => !g.destroyed && !g.Root().asset);

        public static void LoadScene(string name)
        {
            foreach (GameObject g in Live().Where(g => !g.Root().persistent).ToList()) DestroyNow(g);
            activeScene = name;
            if (builders.TryGetValue(name, out Action build)) build();
            else Debug.Log("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
        }

        /// <summary>Runs one frame: Start, Update, coroutines, deferred destroys, a pending scene load.</summary>
        public static void Step()
        {
            float now = (float)clock.Elapsed.TotalSeconds;
            Time.deltaTime = now - Time.time;
            Time.time = now;
            List<MonoBehaviour> live = Behaviours().ToList();
            foreach (MonoBehaviour mb in live.Where(m => !m.started && Running(m)))
            {
                mb.started = true;
                if (Call(mb, "Start") is IEnumerator e) StartCoroutine(mb, e);
            }
            // Only Start and Update run each frame. Unity also calls LateUpdate and FixedUpdate,
            // which this loop never invokes.
            foreach (MonoBehaviour mb in live.Where(m => Running(m))) Call(mb, "Update");
            foreach (Coroutine c in coroutines.ToList()) Advance(c);
            coroutines.RemoveAll(c => c.done);
            foreach (Object o in pendingDestroy.ToList()) DestroyNow(o);
            pendingDestroy.Clear();
            objects.RemoveAll(g => g.destroyed);
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
        }

        /// <summary>Runs frames in real time (about 60 a second) while keepRunning holds.</summary>
        public static void Run(Func<bool> keepRunning)
        {
            while (keepRunning())
            {
                Step();
                System.Threading.Thread.Sleep(15);
            }
        }

        /// <summary>Ends the run as a quitting player does: OnApplicationQuit everywhere, prefs saved.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in Behaviours().ToList()) Call(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            Reset();
        }

        /// <summary>Destroys every object, persistent ones too, and drops all coroutines.</summary>
        public static void Reset()
        {
            foreach (GameObject g in Live().ToList()) DestroyNow(g);
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            pendingScene = null;
            activeScene = string.Empty;
        }

        internal static IEnumerable<Component> ActiveComponents() => Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components);
        static IEnumerable<MonoBehaviour> Behaviours() => ActiveComponents().OfType<MonoBehaviour>();
        static bool Running(MonoBehaviour mb) => mb && mb.enabled && mb.gameObject.activeInHierarchy;

        internal static object Call(MonoBehaviour mb, string method)
        {
            MethodInfo m = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try { return m?.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                go.destroyed = go.transform.destroyed = true;
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.Where(c => !(c is Transform)).ToList()) DestroyNow(c);
                go.transform.SetParent(null);
            }
            else if (o is Transform t) DestroyNow(t.gameObject);
            else
            {
                if (o is MonoBehaviour mb) Call(mb, "OnDestroy");
                o.destroyed = true;
                ((Component)o).gameObject.components.Remove((Component)o);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static bool Waiting(object w)
        {
            switch (w)
            {
                case float until: return Time.time < until;
                case Coroutine inner: return !inner.done;
                case WWW www: return !www.isDone;
                default: return false;
            }
        }

        static void Advance(Coroutine c)
        {
            if (c.done) return;
            if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
            if (Waiting(c.waitFor)) return;
            c.waitFor = null;
            try
            {
                while (c.stack.Count > 0)
                {
                    IEnumerator top = c.stack.Peek();
                    if (!top.MoveNext()) { c.stack.Pop(); continue; }
                    object y = top.Current;
                    if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                    c.waitFor = y is WaitForSeconds w ? Time.time + w.seconds : y;
                    return;
                }
            }
            catch (Exception e) { Debug.LogException(e); }
            c.done = true;
        }

        internal static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name, whereas Unity gives an instantiated object the
            // suffix "(Clone)".
            var go = new GameObject(src.name) { tag = src.tag, selfActive = src.selfActive };
            go.transform.localScale = src.transform.localScale;
            go.transform.position = src.transform.position;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component comp in src.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)comp.CloneShallow();
                copy.gameObject = go;
                if (copy is MonoBehaviour mb) mb.started = false;
                go.components.Add(copy);
                map[comp] = copy;
            }
            foreach (Transform child in src.transform.children) CloneTree(child.gameObject, go.transform, map);
            go.transform.SetParent(parent);
            return go;
        }

        /// <summary>Points references inside a cloned tree at the copies.</summary>
        internal static void Remap(Dictionary<Object, Object> map)
        {
            foreach (Object copy in map.Values.Where(v => v is Component && !(v is Transform)))
                for (Type t = copy.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(copy);
                        if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(copy, mapped);
                        else if (v is Object[] arr)
                        {
                            var a = (Object[])arr.Clone();
                            for (int i = 0; i < a.Length; i++) if (a[i] is Object e && map.TryGetValue(e, out Object m)) a[i] = m;
                            f.SetValue(copy, a);
                        }
                    }
        }
    }
}
