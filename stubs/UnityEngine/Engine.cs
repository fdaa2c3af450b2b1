// Stand-in for the Unity engine's player loop: script life, coroutines, the frame step, object
// copies and scene loads. The host program drives it with Step. Not Unity itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {

    public static class Engine {
        internal static List<GameObject> sceneRoots = new List<GameObject>();
        internal static List<GameObject> keptRoots = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<Object> destroyQueue = new List<Object>();
        static int loading;
        public static int frameCount;

        /// <summary>The objects of the loaded scenes, the active scene's first.</summary>
        public static List<GameObject> AllRoots() {
            var all = new List<GameObject>(sceneRoots);
            all.AddRange(keptRoots);
            return all;
        }

        /// <summary>A blank object kept out of the scene, as a prefab is.</summary>
        public static GameObject NewPrefab(string name) { return new GameObject(name, false); }

        /// <summary>The live scripts of type T, in the order they were made.</summary>
        public static List<T> Find<T>() where T : class {
            var list = new List<T>();
            foreach (var mb in behaviours) if (mb is T t && mb.gameObject.activeInHierarchy) list.Add(t);
            return list;
        }

        internal static void Walk(GameObject go, Action<GameObject> f) {
            f(go);
            foreach (var c in go.transform.children.ToArray()) Walk(c.gameObject, f);
        }

        static void Run(MonoBehaviour mb, string method) {
            try { mb.Call(method); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Wake(GameObject go) {
            if (loading > 0) return;
            Walk(go, g => {
                if (!g.activeInHierarchy) return;
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed) { mb.awoken = true; Run(mb, "Awake"); }
            });
        }

        internal static void StopRoutines(GameObject go) {
            foreach (var co in routines) if (co.owner.gameObject.transform.IsChildOf(go.transform)) co.done = true;
        }

        internal static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object {
            GameObject src = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            loading++;
            GameObject copy;
            try {
                copy = CopyTree(src, map);
                foreach (var pair in map)
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                if (parent != null) copy.transform.SetParent(parent, false);
                if (position.HasValue) copy.transform.position = position.Value;
            } finally { loading--; }
            Wake(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map) {
            var go = new GameObject(src.name, true);
            go.name = src.name + (map.Count == 0 ? "(Clone)" : "");
            go.active = src.active;
            map[src] = go;
            var st = src.transform; var t = go.transform;
            ((RectTransform)t).sizeDelta = ((RectTransform)st).sizeDelta;
            t.localPosition = st.localPosition; t.localScale = st.localScale; t.eulerAngles = st.eulerAngles;
            map[st] = t;
            foreach (var c in src.components) {
                if (c is Transform || c.destroyed) continue;
                map[c] = go.AddComponent(c.GetType());
            }
            foreach (var child in st.children) {
                var cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(t, false);
            }
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
            bool engineType = from.GetType().Assembly == typeof(Engine).Assembly;
            for (var type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType) {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.IsNotSerialized) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map) {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : v;
            if (v is Array a) {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList l && v.GetType().IsGenericType) {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) nl.Add(CopyValue(e, map));
                return nl;
            }
            // Values that are not Unity objects, arrays or generic lists are shared with the
            // original here, not copied. Unity instead gives a clone its own copy of nested
            // [Serializable] class values, and fields it does not serialize get their initial
            // values.
            return v;
        }

        internal static void DestroyNow(Object obj) {
            if (obj.destroyed) return;
            if (obj is GameObject go) {
                StopRoutines(go);
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                sceneRoots.Remove(go); keptRoots.Remove(go);
                Walk(go, g => {
                    g.destroyed = true;
                    foreach (var c in g.components) {
                        c.destroyed = true;
                        if (c is MonoBehaviour mb && behaviours.Remove(mb) && mb.awoken) Run(mb, "OnDestroy");
                    }
                });
            } else if (obj is Component c && !(c is Transform)) {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                // A script removed on its own gets no OnDestroy call here, unlike Unity, which
                // calls OnDestroy on a removed script that had been awoken.
                if (c is MonoBehaviour mb) { behaviours.Remove(mb); mb.StopAllCoroutines(); }
            }
        }

        /// <summary>Runs a routine until it waits; drops it once it ends.</summary>
        internal static void Advance(Coroutine co) {
            while (!co.done) {
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; break; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; break; }
                if (!more) {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = cur;
                co.frame = frameCount;
                if (cur is WaitForSeconds w) co.until = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co) {
            if (co.wait is WaitForEndOfFrame) return false;
            if (co.wait is WaitForSeconds) return Time.time >= co.until;
            if (co.wait is Coroutine inner) return inner.done;
            return frameCount > co.frame;
        }

        /// <summary>One frame: time, pending Starts, Updates, coroutines, then the end of the frame.</summary>
        public static void Step(float dt) {
            frameCount++;
            Time.deltaTime = dt;
            Time.time += dt;
            StartPending();
            // Update is the only per-frame call. FixedUpdate, LateUpdate, OnEnable and OnDisable
            // are never called here, unlike Unity.
            foreach (var mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Run(mb, "Update");
            // Scripts made during the Updates start within the same frame, before it is drawn.
            StartPending();
            foreach (var co in routines.ToArray()) if (!co.done && Ready(co)) Advance(co);
            foreach (var co in routines.ToArray()) if (!co.done && co.wait is WaitForEndOfFrame) Advance(co);
            routines.RemoveAll(co => co.done);
            var queue = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var o in queue) DestroyNow(o);
            if (SceneManager.pending != null) LoadPending();
        }

        static void StartPending() {
            foreach (var mb in behaviours.ToArray())
                if (!mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) { mb.started = true; Run(mb, "Start"); }
        }

        static void LoadPending() {
            string name = SceneManager.pending;
            SceneManager.pending = null;
            if (!SceneManager.scenes.TryGetValue(name, out var build)) {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var go in sceneRoots.ToArray()) DestroyNow(go);
            SceneManager.active = new Scene(name);
            var made = new List<GameObject>();
            loading++;
            try { build(); made.AddRange(sceneRoots); } finally { loading--; }
            foreach (var go in made) Wake(go);
        }

        /// <summary>Clears every object, script, routine and the clock, for a fresh start in one process.</summary>
        public static void Reset() {
            foreach (var go in AllRoots()) DestroyNow(go);
            behaviours.Clear(); routines.Clear(); destroyQueue.Clear();
            SceneManager.pending = null;
            Time.time = 0; frameCount = 0;
            Input.touches = new Touch[0];
        }
    }
}
