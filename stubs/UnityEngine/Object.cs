// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour): only the members that the game's scripts call. Not Unity itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object {
        public string name;
        internal bool destroyed;

        public static bool operator ==(Object a, Object b) {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && destroyed); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original, Transform parent) where T : Object {
            return Engine.Clone(original, parent, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            // The rotation argument is ignored, unlike Unity, which gives the clone that rotation.
            return Engine.Clone(original, null, position);
        }
        public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }
        public static void DestroyImmediate(Object obj) { if (obj) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj) {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go == null) return;
            go = go.transform.root.gameObject;
            Engine.sceneRoots.Remove(go);
            if (!Engine.keptRoots.Contains(go)) Engine.keptRoots.Add(go);
        }
    }

    public class GameObject : Object {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        /// <summary>Roots that are in no scene (prefabs) are never active in the hierarchy.</summary>
        internal bool inScene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool inScene) {
            this.name = name;
            var t = new RectTransform();
            t.gameObject = this;
            components.Add(t);
            this.inScene = inScene;
            if (inScene) Engine.sceneRoots.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy {
            get {
                if (destroyed || !active) return false;
                var p = transform.parent;
                return p == null ? inScene : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value) {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Engine.Wake(this);
            if (was && !activeInHierarchy) Engine.StopRoutines(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) {
                Engine.behaviours.Add(mb);
                if (activeInHierarchy) Engine.Wake(this);
            }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) {
            // A destroyed object gives null here, where Unity throws a MissingReferenceException.
            if (destroyed) return null;
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        /// <summary>
        /// Components on inactive objects are included, unlike Unity's GetComponentsInChildren
        /// without an argument, which leaves them out.
        /// </summary>
        public T[] GetComponentsInChildren<T>() {
            var list = new List<T>();
            Engine.Walk(this, g => { foreach (var c in g.components) if (c is T t && !c.destroyed) list.Add(t); });
            return list.ToArray();
        }

        /// <summary>
        /// Only whole names are matched, while Unity also reads a name containing '/' as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) {
            foreach (var root in Engine.AllRoots()) {
                GameObject found = null;
                Engine.Walk(root, g => { if (found == null && g.name == name && g.activeInHierarchy) found = g; });
                if (found != null) return found;
            }
            return null;
        }
    }

    public class Component : Object {
        internal GameObject go;
        public GameObject gameObject { get { return go; } internal set { go = value; name = value.name; } }
        public Transform transform { get { return go.transform; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class Coroutine {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal float until;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) {
            var co = new Coroutine { owner = this };
            // If the owner is inactive, the routine ends at once with nothing logged, where Unity
            // logs an error and does not start it.
            co.stack.Push(routine);
            Engine.routines.Add(co);
            Engine.Advance(co);
            return co;
        }
        public void StopAllCoroutines() {
            foreach (var co in Engine.routines) if (co.owner == this) co.done = true;
        }

        internal void Call(string method) {
            for (var t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                var m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) {
                    var r = m.Invoke(this, null);
                    if (r is IEnumerator e) StartCoroutine(e);
                    return;
                }
            }
        }
    }
}
