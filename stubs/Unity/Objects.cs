// Stand-in for the Unity engine (UnityEngine): the object model, game objects with components in
// a hierarchy of transforms. Not the engine: written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, Object has no overloaded == here, so a destroyed object does not compare equal
    /// to null; only the destroyed flag marks it.
    /// </summary>
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>
        /// Copies a game object with its components and children. References inside the copied
        /// hierarchy point at the copies, and listeners added at run time are not copied.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject copy = Copy(source, map);
            // Every field is copied memberwise, private and non-serialized ones included, and
            // plain class objects stay shared; Unity copies serialized data, deep-copying
            // serializable classes.
            foreach (Component c in map.Values.OfType<Component>())
                foreach (FieldInfo f in Fields(c.GetType()))
                {
                    object v = f.GetValue(c);
                    if (v != null && map.ContainsKey(v))
                        f.SetValue(c, map[v]);
                    else if (v is Events.UnityEventBase)
                        f.SetValue(c, Activator.CreateInstance(v.GetType()));
                }
            // The copied components get no Awake call here, unlike Unity, which calls Awake on the
            // active ones during Instantiate.
            copy.transform.SetParent(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            return original is GameObject ? (T)(object)copy : (T)map[original];
        }

        static GameObject Copy(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            copy.activeSelf = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    continue;
                var clone = (Component)c.Clone();
                clone.gameObject = copy;
                clone.started = false;
                copy.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = Copy(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform);
                childCopy.transform.localPosition = child.localPosition;
                childCopy.transform.localRotation = child.localRotation;
            }
            return copy;
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        /// <summary>
        /// The components of this type on active objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>()
        {
            return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        public static void Destroy(Object obj)
        {
            GameObject go = obj as GameObject;
            // Destroying a component does nothing here, and a game object goes at once with no
            // OnDestroy; Unity removes components too and defers destruction to the end of the
            // frame.
            if (go == null)
                return;
            foreach (Transform child in go.transform.children.ToList())
                Destroy(child.gameObject);
            go.transform.SetParent(null);
            go.destroyed = true;
            GameObject.all.Remove(go);
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            Add(new Transform());
            all.Add(this);
        }

        public bool activeSelf { get; internal set; }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public Transform transform { get { return (Transform)components[0]; } }

        /// <summary>
        /// Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        internal void Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        /// <summary>
        /// Awake runs as soon as the component is added.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Add(c);
            PlayerLoop.Send(c, "Awake");
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>
        /// Depth first, this object first; inactive objects are left out.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            if (!go.activeInHierarchy)
                return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children)
                Collect(child.gameObject, found);
        }

        /// <summary>
        /// The first active object with this name.
        /// </summary>
        public static GameObject Find(string name)
        {
            return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        internal object Clone() { return MemberwiseClone(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>
    /// Position and rotation relative to the parent; no scale.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Quaternion _localRotation = Quaternion.identity;

        public Vector3 localPosition { get; set; }

        public Transform parent { get; private set; }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// The local position is kept, so the world position moves with the new parent; Unity's
        /// SetParent(parent) keeps the world position by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (parent != null)
                parent.children.Remove(this);
            parent = newParent;
            if (parent != null)
                parent.children.Add(this);
        }

        /// <summary>
        /// Stored normalised, so the unnormalised quaternions the game assigns still rotate.
        /// </summary>
        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value.normalized; }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        /// <summary>
        /// Moves along the object's own axes.
        /// </summary>
        public void Translate(Vector3 translation) { position += rotation * translation; }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero)
                rotation = Quaternion.LookRotation(d);
        }
    }
}
