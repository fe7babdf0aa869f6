// Stand-in for part of Unity's UnityEngine (not the engine): Object, GameObject, Component,
// Transform, Behaviour and MonoBehaviour with coroutines. The frame loop that sends the messages is
// in Engine.cs; Instantiate's deep copy is in Engine.cs too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        /// <summary>False for null and for destroyed objects, as in Unity.</summary>
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && ReferenceEquals(o, null)) return false;
            return this == o;
        }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null); }
        public static Object Instantiate(Object original) { return Engine.Clone(original, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, new KeyValuePair<Vector3, Quaternion>(position, rotation));
        }

        /// <summary>Destroys the object at the end of the frame (or t seconds later).</summary>
        public static void Destroy(Object obj, float t = 0f) { Engine.QueueDestroy(obj, t); }

        public static T FindObjectOfType<T>() where T : Object { return Engine.SceneObjects<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.SceneObjects<T>().ToArray(); }
        /// <summary>includeInactive: also those on inactive scene objects (never prefabs or destroyed ones).</summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object { return Engine.SceneObjects<T>(includeInactive).ToArray(); }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isTemplate;
        [NonSerialized] internal bool self = true;
        [NonSerialized] Transform tr;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform in this stub. In Unity a new GameObject gets a
            // plain Transform, and only UI objects carry a RectTransform.
            tr = new RectTransform();
            tr.go = this;
            components.Add(tr);
            Engine.rootTransforms.Add(tr);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return self; } }

        public bool activeInHierarchy { get { return SelfChainActive() && !Root().isTemplate; } }

        /// <summary>Active by its own flag and its parents' (a prefab counts as active here).</summary>
        internal bool SelfChainActive()
        {
            for (Transform t = tr; t != null; t = t.parentT)
                if (!t.go.self || t.go.destroyed) return false;
            return true;
        }

        internal GameObject Root()
        {
            Transform t = tr;
            while (t.parentT != null) t = t.parentT;
            return t.go;
        }

        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            Engine.ActivationChanged(this, was);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T && !c.destroyed) return (T)(object)c;
            return default(T);
        }

        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

        /// <summary>This object first, then the active children depth-first.</summary>
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        /// <summary>includeInactive: also those on inactive objects.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, list, true, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject g, List<T> list, bool top, bool includeInactive)
        {
            if (!includeInactive && !top && !g.self) return;
            if (!includeInactive && top && !g.SelfChainActive()) return;
            foreach (Component c in g.components) if (c is T && !c.destroyed) list.Add((T)(object)c);
            foreach (Transform child in g.tr.children.ToArray()) Collect(child.go, list, false, includeInactive);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1 })
                    if (req != null && !components.Any(c => req.IsInstanceOfType(c))) AddComponent(req);
            Component comp = (Component)Activator.CreateInstance(componentType, true);
            comp.go = this;
            components.Add(comp);
            Engine.Added(comp);
            return comp;
        }

        /// <summary>The first active object with this name in the scene.</summary>
        public static GameObject Find(string name)
        {
            return Engine.SceneObjects<GameObject>().FirstOrDefault(g => g.name == name);
        }

        /// <summary>Calls the method on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName)
        {
            bool any = false;
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed && Engine.Find(mb.GetType(), methodName, 0) != null)
                {
                    any = true;
                    Engine.Send(mb, methodName);
                }
            if (!any) Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    /// <summary>Position, rotation and scale. Positions only add the parents' offsets (no matrices).</summary>
    public class Transform : Component
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        Vector3 local;
        Quaternion rot = new Quaternion(0f, 0f, 0f, 1f);
        Vector3 scale = Vector3.one;

        public Vector3 localPosition { get { return local; } set { local = value; } }
        public Vector3 position
        {
            get { return parentT == null ? local : parentT.position + local; }
            set { local = parentT == null ? value : value - parentT.position; }
        }
        /// <summary>
        /// This is the object's own rotation, and the parents play no part in it. Unity's rotation
        /// is the world rotation, combined with those of the parents.
        /// </summary>
        public Quaternion rotation { get { return rot; } set { rot = value; } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentT) return;
            for (Transform t = newParent; t != null; t = t.parentT)
                if (t == this) { Debug.LogError("SetParent: a transform cannot be its own ancestor"); return; }
            bool was = go.activeInHierarchy;
            Vector3 world = position;
            Siblings().Remove(this);
            parentT = newParent;
            Siblings().Add(this);
            if (worldPositionStays) position = world;
            Engine.ActivationChanged(go, was);
        }

        internal List<Transform> Siblings()
        {
            if (parentT != null) return parentT.children;
            return go.isTemplate ? Engine.templateRoots : Engine.rootTransforms;
        }

        public int GetSiblingIndex() { return Siblings().IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            List<Transform> s = Siblings();
            s.Remove(this);
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
        }

        public void Rotate(Vector3 axis, float angle) { rot = rot * Quaternion.AngleAxis(angle, axis); }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rot = q * rot;
        }

        /// <summary>
        /// Only the world position is subtracted here; Unity also undoes the transform's rotation
        /// and scale.
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 p) { return p - position; }
    }

    /// <summary>
    /// Every GameObject here has one. anchoredPosition is the local x/y; the rect is sizeDelta around
    /// the centre.
    /// </summary>
    public class RectTransform : Transform
    {
        Vector2 sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// There are no anchors or pivot in this stub, so offsetMax is the centre plus half the
        /// size, and setting it moves the rect while keeping its size. Unity measures offsetMax
        /// from the upper-right anchor, and setting it can change sizeDelta.
        /// </summary>
        public Vector2 offsetMax
        {
            get { return new Vector2(localPosition.x + sizeDelta.x / 2f, localPosition.y + sizeDelta.y / 2f); }
            set { anchoredPosition = new Vector2(value.x - sizeDelta.x / 2f, value.y - sizeDelta.y / 2f); }
        }

        public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                // Turning a behaviour off sends no OnDisable here, whereas Unity sends it when an
                // active behaviour is disabled.
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && value && go != null) Engine.Wake(go, false);
                else if (mb != null) mb.enabledSent = false;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, enabledSent, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartNamed(methodName, false, null); }

        public Coroutine StartCoroutine(string methodName, object value) { return StartNamed(methodName, true, value); }

        Coroutine StartNamed(string methodName, bool withArg, object value)
        {
            var m = Engine.Find(GetType(), methodName, withArg ? 1 : 0) ?? Engine.Find(GetType(), methodName, withArg ? 0 : 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : new object[0];
            return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
        }

        /// <summary>Stops the coroutines started by this name.</summary>
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }

        public void Invoke(string methodName, float time) { Engine.QueueInvoke(this, methodName, time); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, waitEndOfFrame;
        internal float resumeAt = -1f;
        internal Coroutine waitFor;
        internal int yieldedFrame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// Only two required types are held here; Unity's RequireComponent also has a constructor
        /// that takes a third.
        /// </summary>
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
}
