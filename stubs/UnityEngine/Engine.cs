// Stand-in for the Unity engine's player loop: object registry, life cycle (Awake, OnEnable,
// Start, Update, OnGUI, OnDisable, OnDestroy), coroutines, Destroy, Instantiate's copy, scene
// loads, Time and SceneManager, plus the small host-only API (EngineHost) that example/ and the
// tests drive it with. Not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal const float frame = 1f / 60f;
        public static float timeScale = 1f;
        /// <summary>
        /// This is a fixed frame length scaled by timeScale, so at timeScale 1 each frame adds 1/60
        /// s to Time.time, whereas Unity measures the real time each frame took.
        /// </summary>
        public static float deltaTime => frame * timeScale;
        public static float time { get; internal set; }
    }

    internal static class Engine
    {
        static int orderCounter;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(Object obj, float at)> destroys = new List<(Object, float)>();
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string sceneToLoad, scene;
        internal static bool building;
        internal static int frameCount;
        static float fixedTime;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static int NextOrder() => ++orderCounter;
        internal static IEnumerable<GameObject> Objects() => objects.Where(g => !g.destroyed && !g.IsAsset).ToList();
        static IEnumerable<MonoBehaviour> Live() =>
            behaviours.Where(b => !b.destroyed && b.gameObject.live && !b.gameObject.IsAsset).ToList();

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        internal static void Created(GameObject go)
        {
            go.live = true;
            objects.Add(go);
        }

        internal static void Added(MonoBehaviour mb)
        {
            behaviours.Add(mb);
            if (!building && mb.gameObject.live && mb.gameObject.activeInHierarchy && !mb.gameObject.IsAsset) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                mb.Call("Awake");
            }
            if (mb.isActiveAndEnabled && !mb.onEnabled)
            {
                mb.onEnabled = true;
                mb.Call("OnEnable");
            }
        }

        internal static void Activated(GameObject go)
        {
            if (building || !go.live || go.IsAsset) return;
            foreach (Transform t in Subtree(go.transform).ToList())
                foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (t.gameObject.activeInHierarchy) Wake(mb);
        }

        internal static void Deactivating(GameObject go)
        {
            foreach (Transform t in Subtree(go.transform).ToList())
                foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                    Disable(mb);
        }

        static void Disable(MonoBehaviour mb)
        {
            coroutines.RemoveAll(c => c.owner == (object)mb);
            if (!mb.onEnabled) return;
            mb.onEnabled = false;
            mb.Call("OnDisable");
        }

        internal static IEnumerable<Transform> Subtree(Transform t) =>
            new[] { t }.Concat(t.children.ToList().SelectMany(Subtree));

        internal static void MakeLive(GameObject root)
        {
            foreach (Transform t in Subtree(root.transform))
            {
                Created(t.gameObject);
                behaviours.AddRange(t.gameObject.components.OfType<MonoBehaviour>());
            }
            if (root.activeInHierarchy) Activated(root);
        }

        // Copies the whole hierarchy: public and [SerializeField] fields of scripts, all state of
        // engine components; references inside the hierarchy point at the copies.
        internal static T Instantiate<T>(T original, Transform parent, bool live = true) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject Copy(GameObject s)
            {
                // The copy keeps the source's name unchanged, whereas Unity names a clone with
                // "(Clone)" appended.
                var d = new GameObject { name = s.name, tag = s.tag, activeSelfField = s.activeSelfField };
                map[s] = d;
                foreach (Component c in s.components.Where(c => !c.destroyed))
                {
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.gameObject = d;
                    d.components.Add(n);
                    map[c] = n;
                    pairs.Add((c, n));
                }
                foreach (Transform child in s.transform.children) Copy(child.gameObject);
                return d;
            }
            GameObject root = Copy(src);
            foreach (var (s, d) in pairs) CopyFields(s, d, map);
            root.transform.parentField = null;
            if (parent != null) root.transform.SetParent(parent, false);
            if (live) MakeLive(root);
            return (T)map[original];
        }

        static void CopyFields(object s, object d, Dictionary<object, object> map)
        {
            bool engine = d.GetType().Assembly == typeof(Engine).Assembly;
            for (Type t = d.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsLiteral) continue;
                    // Any public or [SerializeField] field is copied here whatever its type,
                    // whereas Unity copies only serializable types, so a field such as a
                    // Dictionary keeps its initial value in a Unity clone but is shared with the
                    // original here.
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(d, Map(f.GetValue(s), map));
                }
        }

        static object Map(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out object copy)) return copy;
            if (v is Array a)
            {
                var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Map(a.GetValue(i), map), i);
                return n;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (object o in l) n.Add(Map(o, map));
                return n;
            }
            if (v is UnityEngine.Events.UnityEvent e) return e.Copy();
            // Any other reference, including an instance of a plain [Serializable] class, is
            // shared by original and copy here, whereas Unity gives the copy its own deserialized
            // instance.
            return v;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj != null) destroys.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivating(go);
                List<Transform> all = Subtree(go.transform).ToList();
                foreach (Transform t in all)
                    foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>())
                        if (mb.awoken) mb.Call("OnDestroy");
                go.transform.parentField?.children.Remove(go.transform);
                foreach (Transform t in all)
                {
                    t.gameObject.destroyed = true;
                    t.gameObject.components.ForEach(c => c.destroyed = true);
                }
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    if (mb.awoken) mb.Call("OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            Advance(co);
            // A routine whose owner is inactive still runs up to its first yield before being
            // dropped, whereas Unity will not start a coroutine on an inactive object.
            if (!co.done && owner.isActiveAndEnabled) coroutines.Add(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                if (!top.MoveNext())
                {
                    co.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = top.Current;
                co.resumeAt = top.Current is WaitForSeconds w ? Time.time + w.seconds : frameCount;
                return;
            }
            co.done = true;
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || !coroutines.Contains(co) || !ready(co)) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
                Advance(co);
                if (co.done) coroutines.Remove(co);
            }
        }

        internal static void Frame()
        {
            frameCount++;
            Time.time += Time.deltaTime;
            // Only coroutines waiting on WaitForFixedUpdate run on each 0.02 s step, and no
            // FixedUpdate or LateUpdate method is ever called in this stub, whereas Unity calls
            // both.
            while (fixedTime + 0.02f <= Time.time)
            {
                fixedTime += 0.02f;
                Resume(co => co.wait is WaitForFixedUpdate);
            }
            for (List<MonoBehaviour> toStart; (toStart = Live().Where(b => !b.started && b.awoken && b.isActiveAndEnabled).ToList()).Count > 0;)
                foreach (MonoBehaviour mb in toStart)
                    if (!mb.started && mb.isActiveAndEnabled)
                    {
                        mb.started = true;
                        mb.Call("Start");
                    }
            foreach (MonoBehaviour mb in Live())
                if (mb.started && mb.isActiveAndEnabled) mb.Call("Update");
            Resume(co => co.wait == null && co.resumeAt < frameCount
                || co.wait is WaitForSeconds && co.resumeAt <= Time.time + 1e-5f);
            foreach (Animator an in Objects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Animator>()).Where(a => a != null).ToList())
                an.Tick(Time.frame);
            foreach (AudioSource src in Objects().SelectMany(g => g.components.OfType<AudioSource>()).ToList())
                src.Tick(Time.frame);
            GUI.labels.Clear();
            // The GUI events are the queued ones plus one Repaint, so OnGUI here never sees
            // EventType.Layout, which Unity sends as well.
            foreach (Event e in Event.queue.Append(new Event { type = EventType.Repaint }).ToList())
            {
                Event.current = e;
                foreach (MonoBehaviour mb in Live())
                    if (mb.started && mb.isActiveAndEnabled) mb.Call("OnGUI");
            }
            Event.queue.Clear();
            Input.touches.Clear();
            Resume(co => co.wait is WaitForEndOfFrame);
            foreach (var d in destroys.Where(d => d.at <= Time.time + 1e-5f).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            if (sceneToLoad != null) LoadNow();
        }

        internal static void LoadNow()
        {
            string name = sceneToLoad;
            sceneToLoad = null;
            foreach (GameObject go in Objects().Where(g => g.transform.parent == null && !g.keep))
                DestroyNow(go);
            objects.RemoveAll(g => g.destroyed || g.IsAsset);
            behaviours.RemoveAll(b => b.destroyed || b.gameObject.IsAsset);
            destroys.RemoveAll(d => d.obj == null);
            scene = name;
            building = true;
            // A name never added with AddScene throws KeyNotFoundException here, after the old
            // scene's objects are already destroyed, whereas Unity logs an error and keeps the
            // current scene.
            try { scenes[name](); }
            finally { building = false; }
            foreach (MonoBehaviour mb in Live().OrderBy(b => b.order))
                if (mb.gameObject.activeInHierarchy && !mb.destroyed) Wake(mb);
        }
    }

    namespace SceneManagement
    {
        public static class SceneManager
        {
            // The load happens at the end of the frame, as in the engine.
            public static void LoadScene(string sceneName) { Engine.sceneToLoad = sceneName; }
        }
    }

    /// <summary>Host-only API: what example/ and the tests use to play the engine's part.</summary>
    public static class EngineHost
    {
        public static void AddScene(string name, Action build) { Engine.scenes[name] = build; }

        /// <summary>Drops every object, resets time and input, then builds the first scene.</summary>
        public static void Start(string firstScene)
        {
            foreach (GameObject go in Engine.objects.ToList()) Engine.DestroyNow(go);
            Engine.objects.Clear();
            Engine.behaviours.Clear();
            Engine.coroutines.Clear();
            Engine.destroys.Clear();
            Time.timeScale = 1f;
            Input.touches.Clear();
            Event.queue.Clear();
            OpenedUrls.Clear();
            Played.Clear();
            PlayerPrefs.Reload();
            Engine.sceneToLoad = firstScene;
            Engine.LoadNow();
        }

        public static void Frame() => Engine.Frame();

        /// <summary>A prefab: an asset that is never live, only copied by Instantiate.</summary>
        public static GameObject Prefab(string name, params Type[] types) => new GameObject(name, types) { asset = true };
        public static string Scene => Engine.scene;
        public static IEnumerable<GameObject> Objects => Engine.Objects();
        public static void Touch(TouchPhase phase, Vector2 position) =>
            Input.touches.Add(new Touch { fingerId = 0, phase = phase, position = position });
        public static void GuiEvent(EventType type, Vector2 position) =>
            Event.queue.Add(new Event { type = type, mousePosition = position });
        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
        public static string PersistentDataPath { set { Application.persistentDataPathField = value; PlayerPrefs.Reload(); } }
        public static List<string> Labels => GUI.labels;
        /// <summary>URLs handed to the OS, oldest first.</summary>
        public static List<string> OpenedUrls { get; } = new List<string>();
        /// <summary>"source clip" for each audible Play, oldest first.</summary>
        public static List<string> Played { get; } = new List<string>();
    }
}
