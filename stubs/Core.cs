// Stand-in for the UnityEngine object model (Unity engine API): Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject, Transform, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Base of engine objects; a destroyed one equals null.</summary>
    public class Object
    {
        internal bool dead;
        public virtual string name { get; set; }

        internal static bool Alive(Object o) => (object)o != null && !o.dead;
        internal Object Shallow() => (Object)MemberwiseClone();
        public static bool operator ==(Object a, Object b) => Alive(a) ? (object)a == b : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static Object Instantiate(Object original) => Engine.Clone(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Engine.Clone(original, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (Alive(obj))
            {
                Engine.destroys.Add((obj, Time.time + t));
            }
        }
        public static void DontDestroyOnLoad(Object target)
        {
            if ((target as GameObject ?? (target as Component)?.gameObject) is GameObject g)
            {
                // Marks the root of a child object as kept, unlike Unity, which keeps only root
                // objects or components on them and only warns for a child.
                g.transform.root.gameObject.keep = true;
            }
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.Scene().SelectMany(g => g.comps).FirstOrDefault(type.IsInstanceOfType);
    }

    /// <summary>Scene entity holding components.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new();
        internal bool act = true, asset, keep;
        public Transform transform { get; }
        public bool activeSelf => act;
        public bool activeInHierarchy => act && (transform.p == null || transform.p.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            comps.Add(transform = new Transform { gameObject = this });
            Engine.objects.Add(this);
        }
        public void SetActive(bool value)
        {
            if (act == value)
            {
                return;
            }
            act = value;
            Engine.Refresh(this);
        }
        public T GetComponent<T>() => (T)(object)comps.FirstOrDefault(c => c is T);
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            comps.Add(c);
            if (!Engine.loading && !asset)
            {
                Engine.Wake(this);
            }
            return c;
        }
        public static GameObject Find(string name) => Engine.Scene().FirstOrDefault(g => g.name == name);
        public void SendMessage(string methodName) => Engine.Send(this, methodName, false, null);
        public void SendMessage(string methodName, object value) => Engine.Send(this, methodName, true, value);
    }

    /// <summary>Base of everything attached to a GameObject.</summary>
    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
    }

    /// <summary>Component that can be disabled.</summary>
    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>Base of game scripts.</summary>
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCo(this, routine);
        public void StopAllCoroutines()
        {
            foreach (var c in Engine.coroutines)
            {
                if (c.owner == this)
                {
                    c.done = true;
                }
            }
        }
        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Inv { o = this, m = methodName, due = Time.time + time, rate = repeatRate });
        public void CancelInvoke() => CancelInvoke(null);
        public void CancelInvoke(string methodName)
        {
            foreach (var i in Engine.invokes)
            {
                if (i.o == this && (methodName ?? i.m) == i.m)
                {
                    i.dead = true;
                }
            }
        }
    }

    /// <summary>Data asset outside any GameObject.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    /// <summary>Hierarchy node; world position = parent position + localPosition.</summary>
    public class Transform : Component
    {
        internal Transform p;
        internal readonly List<Transform> kids = new();
        public Vector3 localPosition { get; set; }
        /// <summary>
        /// In this stub rotation, localRotation and the two euler properties are separate stored
        /// values that never update one another, unlike Unity, where they are views of one
        /// rotation.
        /// </summary>
        public Quaternion rotation { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 eulerAngles { get; set; }
        public Vector3 localEulerAngles { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        Vector3 Origin => p == null ? Vector3.zero : p.position;
        /// <summary>
        /// World position only adds the parent's position, unlike Unity, which also applies the
        /// parent's rotation and scale.
        /// </summary>
        public Vector3 position { get => Origin + localPosition; set => localPosition = value - Origin; }
        public Transform parent => p;
        public Transform root => p == null ? this : p.root;
        public int childCount => kids.Count;
        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var w = position;
            p?.kids.Remove(this);
            (p = parent)?.kids.Add(this);
            if (worldPositionStays)
            {
                position = w;
            }
            Engine.Refresh(gameObject);
        }
        public Transform GetChild(int index) => kids[index];
        public void SetSiblingIndex(int index)
        {
            if (p?.kids.Remove(this) == true)
            {
                p.kids.Insert(Mathf.Clamp(index, 0, p.kids.Count), this);
            }
        }
    }

    public sealed class SerializeField : Attribute { }
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}
