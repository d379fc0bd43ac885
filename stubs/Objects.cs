// Stand-in for the Unity engine (not Unity itself): objects, components, their lifecycle messages
// and the frame loop, written from what the game's scripts call. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsInactive { Exclude, Include }
    public enum FindObjectsSortMode { None }

    public class Object
    {
        internal bool destroyed;
        static readonly List<GameObject> pendingDestroy = new List<GameObject>();

        public string name { get; set; }

        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        static bool Dead(Object o) => o is null || o.destroyed;

        /// <summary>Takes effect at the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            // Only GameObjects are queued. A component passed here is ignored in this stub, unlike
            // Unity, which removes that component.
            if (obj is GameObject g && !g.destroyed) pendingDestroy.Add(g);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = Copy(original, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            // The copy's root is always activated, unlike Unity, which gives the copy the
            // original's active state.
            copy.SetActive(true);
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            var g = new GameObject(original.name, false) { layer = original.layer };
            if (parent != null) g.activeSelf = original.activeSelf;
            g.transform.SetParent(parent, false);
            g.transform.localPosition = original.transform.localPosition;
            g.transform.localRotation = original.transform.localRotation;
            g.transform.localScale = original.transform.localScale;
            foreach (var c in original.components.Where(c => !(c is Transform)))
            {
                var made = g.GetComponent(c.GetType()) ?? g.AddComponent(c.GetType());
                // Field values are copied as they are, so references to objects inside the
                // original still point there. Unity instead redirects such references to the
                // matching parts of the copy.
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)
                            f.SetValue(made, f.GetValue(c));
            }
            foreach (var child in original.transform.children) Copy(child.gameObject, g.transform);
            return g;
        }

        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
            => GameObject.all.Where(g => findObjectsInactive == FindObjectsInactive.Include || g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<T>()).ToArray();

        internal static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var g = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(g);
            }
        }

        internal static void DestroyNow(GameObject g)
        {
            if (g.destroyed) return;
            var behaviours = g.components.OfType<MonoBehaviour>().ToList();
            if (g.activeInHierarchy) foreach (var b in behaviours) b.Send("OnDisable");
            foreach (var b in behaviours) if (b.awoken) b.Send("OnDestroy");
            g.destroyed = true;
            foreach (var c in g.components) c.destroyed = true;
            GameObject.all.Remove(g);
            foreach (var child in g.transform.children.ToList()) DestroyNow(child.gameObject);
            g.transform.SetParent(null, true);
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; }
        public int layer { get; set; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            activeSelf = active;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public void SetActive(bool value)
        {
            if (destroyed || activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Propagate(value);
        }

        void Propagate(bool on)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
                if (on) b.Activate(); else b.Send("OnDisable");
            foreach (var child in transform.children.ToList())
                if (child.gameObject.activeSelf) child.gameObject.Propagate(on);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) is null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b && activeInHierarchy) b.Activate();
            return c;
        }

        internal Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>Itself first, then its children, inactive ones too.</summary>
        public T GetComponentInChildren<T>()
        {
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken, started;
        readonly List<IEnumerator> routines = new List<IEnumerator>();

        /// <summary>Runs to the first yield now; the rest is resumed once a frame, after Update.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // Each resume takes one frame whatever was yielded, so a wait such as WaitForSeconds
            // lasts a single frame here, unlike Unity. Nothing is returned, whereas Unity returns
            // a Coroutine.
            if (routine.MoveNext()) routines.Add(routine);
        }

        internal void Activate()
        {
            if (!awoken) { awoken = true; Send("Awake"); }
            Send("OnEnable");
        }

        /// <summary>Calls a message by name, private ones too, as Unity does.</summary>
        internal void Send(string message)
        {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                messages[key] = method;
            }
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal void ResumeCoroutines()
        {
            foreach (var r in routines.ToList())
                if (!r.MoveNext()) routines.Remove(r);
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type type) => this.type = type;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            // A child's position adds the parent's position only and ignores its rotation and
            // scale, unlike Unity.
            get => parent is null ? localPosition : parent.position + localPosition;
            set => localPosition = parent is null ? value : value - parent.position;
        }

        public Quaternion rotation
        {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 localEulerAngles => localRotation.eulerAngles;

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            Quaternion worldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
            if (worldPositionStays) { position = world; rotation = worldRotation; }
        }

        /// <summary>A direct child by name, or null.</summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.gameObject.name == childName);
    }

    public class RectTransform : Transform { }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Application
    {
        public static bool isPlaying => true;
    }

    /// <summary>
    /// The stand-in's frame loop, called by the host program in place of Unity's player loop.
    /// </summary>
    public static class Engine
    {
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            var behaviours = GameObject.all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in behaviours) if (!b.started && Running(b)) { b.started = true; b.Send("Start"); }
            foreach (var b in behaviours) if (b.started && Running(b)) b.Send("Update");
            foreach (var b in behaviours) if (Running(b)) b.ResumeCoroutines();
            Object.FlushDestroys();
            SceneManagement.SceneManager.FinishLoad();
            InputSystem.ButtonControl.Release();
        }

        static bool Running(MonoBehaviour b) => !b.destroyed && b.gameObject.activeInHierarchy;

        internal static void DestroyAll()
        {
            foreach (var g in GameObject.all.ToList()) Object.DestroyNow(g);
        }
    }
}
