// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform,
// RectTransform, Behaviour, MonoBehaviour, ScriptableObject and the Inspector attributes.
// Not the engine itself: the life cycle and frame loop behind it are in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal int order = Engine.NextOrder();
        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => order;

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            go.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.Objects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Instantiate(original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Engine.Instantiate(original, null, false);
            Transform t = (copy as GameObject)?.transform ?? (copy as Component).transform;
            t.position = position;
            t.rotation = rotation;
            Engine.MakeLive(t.gameObject);
            return copy;
        }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool keep, asset, live;
        internal bool activeSelfField = true;
        public string tag = "Untagged";

        public GameObject(string name) : this(name, typeof(Transform)) { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            bool rect = types.Contains(typeof(RectTransform));
            AddComponent(rect ? typeof(RectTransform) : typeof(Transform));
            foreach (Type t in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
            Engine.Created(this);
        }
        internal GameObject() { }

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => activeSelfField && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool IsAsset => asset || (transform.parent != null && transform.parent.gameObject.IsAsset);

        public void SetActive(bool value)
        {
            if (value == activeSelfField) return;
            bool was = activeInHierarchy;
            if (!value) Engine.Deactivating(this);
            activeSelfField = value;
            if (value && !was && activeInHierarchy) Engine.Activated(this);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.Added(mb);
            return c;
        }

        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            foreach (GameObject go in Engine.Objects().Where(g => g.activeInHierarchy && g.name == parts[parts.Length - 1]))
            {
                Transform t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parent;
                    ok = t != null && t.name == parts[i];
                }
                if (ok) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject { get => go; internal set { go = value; } }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        /// <summary>
        /// Read-only here; in the engine a component's name can also be set, which renames its
        /// GameObject.
        /// </summary>
        public new string name => gameObject.name;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 local;
        internal Quaternion rot = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentField;
        public Transform root => parentField == null ? this : parentField.root;
        public Vector3 localPosition { get => local; set => local = value; }
        public Vector3 position
        {
            // Only the parent's position is added: the parent's rotation and scale do not move a
            // child's world position, as they do in the engine.
            get => parentField == null ? local : parentField.position + local;
            set => local = parentField == null ? value : value - parentField.position;
        }
        /// <summary>
        /// Stored per object and never combined with the parent's, so turning a parent does not
        /// turn its children, unlike the engine.
        /// </summary>
        public Quaternion rotation { get => rot; set => rot = value; }
        public Vector3 up => rot * Vector3.up;
        public Vector3 lossyScale => parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale);
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];

        /// <summary>
        /// Only the world position is kept; localScale is left unchanged, so the world scale
        /// changes under a scaled parent, where the engine keeps it.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 world = position;
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// This is simply the local position; the engine measures it from the anchors, which this
        /// stub lacks.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, local.z); }
        public Vector3 anchoredPosition3D { set => localPosition = value; }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        /// <summary>
        /// Read-only here, where the engine lets scripts set it; only this assembly can change
        /// enabledField.
        /// </summary>
        public bool enabled => enabledField;
        internal bool isActiveAndEnabled => enabledField && !destroyed && gameObject.activeInHierarchy;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, onEnabled;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        internal void Call(string method)
        {
            MethodInfo m = Engine.Method(GetType(), method);
            if (m == null) return;
            try { m.Invoke(this, null); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the instance; the engine also runs its Awake and OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class WaitForEndOfFrame { }
    public class WaitForFixedUpdate { }
    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
