// Stand-in for the Unity engine's object model: Object (with the engine's fake null), GameObject,
// Component, Behaviour and MonoBehaviour. The life cycle itself runs in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal string objName = "";
        internal bool destroyed;

        public string name
        {
            get => this is Component c && c.go is not null ? c.go.objName : objName;
            set { if (this is Component c && c.go is not null) c.go.objName = value; else objName = value; }
        }

        internal static bool IsNull(Object o) => o is null || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        /// <summary>A destroyed object equals null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && IsNull(this);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Engine.Clone(original, parent, position, rotation);

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj) && !Engine.pendingDestroy.Contains(obj)) Engine.pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // In this stub, a component or child object marks its root as kept. Unity keeps only
            // root objects (or components on them) this way and warns when given anything else.
            GameObject g = target as GameObject ?? (target as Component)?.go;
            if (g is not null) g.tr.root.go.persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            // Only components are searched, here and in FindObjectsOfType, so
            // FindObjectOfType<GameObject>() gives null in this stub, while Unity can return a
            // GameObject.
            foreach (GameObject g in Engine.objects)
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (Component c in g.components)
                        if (c is T t && !c.destroyed) return t;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject g in Engine.objects)
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (Component c in g.components)
                        if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool activeSelfField = true;
        internal bool asset;
        internal bool persistent;
        string tagField = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Array.Empty<Type>()) { }
        /// <summary>A RectTransform among the types takes the place of the Transform.</summary>
        public GameObject(string name, params Type[] types)
        {
            objName = name;
            bool rect = Array.IndexOf(types, typeof(RectTransform)) >= 0;
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            components.Add(tr);
            Engine.Register(this);
            foreach (Type t in types)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public Transform transform => destroyed ? throw new MissingReferenceException("The GameObject '" + objName + "' has been destroyed.") : tr;
        public GameObject gameObject => this;
        /// <summary>
        /// This stub takes any string as a tag, and CompareTag and FindGameObjectWithTag accept
        /// tags that are not defined; Unity reports a tag missing from its tag list as an error.
        /// </summary>
        public string tag { get => tagField; set => tagField = value; }
        public bool CompareTag(string t) => tagField == t;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy
        {
            get
            {
                if (asset || destroyed) return false;
                for (Transform t = tr; t is not null; t = t.par)
                    if (!t.go.activeSelfField) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            bool now = activeInHierarchy;
            if (was != now)
            {
                if (now) Engine.Activate(this); else Engine.Deactivate(this);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components) if (c is T t) list.Add(t);
            return list.ToArray();
        }
        /// <summary>
        /// This stub searches the object itself and its children whatever their active state;
        /// Unity's GetComponentInChildren&lt;T&gt;() returns a component only from an active
        /// GameObject.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform k in tr.kids)
            {
                T t = k.go.GetComponentInChildren<T>();
                if (t != null) return t;
            }
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null) AddComponent(req.type);
            var c = (Component)Activator.CreateInstance(type);
            c.go = this;
            components.Add(c);
            Engine.Register(c);
            if (c is MonoBehaviour mb) Engine.Wake(mb);
            return c;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in Engine.objects)
                if (!g.destroyed && g.tagField == tag && g.activeInHierarchy) return g;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => destroyed ? throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.") : go;
        public Transform transform => gameObject.tr;
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The coroutine starts even when the GameObject is inactive; Unity refuses to start it
            // in that case and logs an error.
            var c = new Coroutine { owner = this, routine = routine };
            try
            {
                if (routine.MoveNext()) Engine.coroutines.Add(c);
            }
            catch (Exception e) { Debug.LogException(e); }
            return c;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
    }

    public class MissingReferenceException : Exception { public MissingReferenceException(string m) : base(m) { } }
    public class UnassignedReferenceException : Exception { public UnassignedReferenceException(string m) : base(m) { } }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}
