// Stand-in for the Unity engine (not Unity's code): objects, components and scripts, written from
// what the game's scripts and the console host call.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        [System.NonSerialized] internal bool destroyed;
        public virtual string name { get; set; }

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        // A destroyed object compares equal to null and reads as false, as in Unity.
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Engine.Instantiate(original, position, rotation);
        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

        /// <summary>
        /// Only the objects' components are searched, so with T set to GameObject this gives null,
        /// where Unity would return an active GameObject.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var g in Engine.Objects)
                if (g.activeInHierarchy && g.GetComponent<T>() is T found) return found;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        /// <summary>A new object enters the running scene, unless Engine.Prefab keeps it out.</summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = Attach(new Transform());
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes; Unity would also run OnEnable or OnDisable on the object's
        /// scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component, new()
        {
            var c = Attach(new T());
            Engine.AwakeAdded(c);
            return c;
        }

        internal T Attach<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default;
        }

        /// <summary>
        /// Only a whole name matches here; Unity's Find also takes a path such as "Parent/Child".
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.Find(g => g.activeInHierarchy && g.name == name);
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.Find(g => g.activeInHierarchy && g.tag == tag);

        /// <summary>Calls the named method on every script of this object; value, when given, is its argument.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb) received |= Engine.Call(mb, methodName, value);
            if (!received) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
    }

    public class Component : Object
    {
        [field: System.NonSerialized] public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    /// <summary>Rotations stay the identity here, so a child keeps its offset from its parent.</summary>
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 right => Vector3.right;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform parent
        {
            get => parentTransform;
            // The local position is kept, so the world position moves with the new parent; Unity's
            // parent setter keeps the world position instead.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting it only stores the flag; Unity also calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [System.NonSerialized] internal bool awoken, started;
        [System.NonSerialized] readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in coroutines) c.done = true;
            coroutines.Clear();
        }

        internal void StepCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || !c.Ready()) continue;
                try { c.Step(); }
                catch (System.Exception e) { c.done = true; Debug.LogError(e); }
            }
            coroutines.RemoveAll(c => c.done);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public sealed class Coroutine
    {
        readonly IEnumerator routine;
        internal bool done;
        object waitingOn;
        int frame;
        float until;

        internal Coroutine(IEnumerator routine) => this.routine = routine;

        internal bool Ready() => waitingOn switch
        {
            WaitForSeconds _ => Time.time >= until - 0.0001f,
            Coroutine c => c.done,
            _ => Engine.frameCount > frame,
        };

        internal void Step()
        {
            if (!routine.MoveNext()) { done = true; return; }
            waitingOn = routine.Current;
            frame = Engine.frameCount;
            if (waitingOn is WaitForSeconds w) until = Time.time + w.seconds;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}
