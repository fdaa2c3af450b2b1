// Stand-in for the Unity engine (Transform, RectTransform): the hierarchy and plain positions,
// no layout. Not Unity itself.
using System.Collections.Generic;

namespace UnityEngine {

    public class Transform : Component {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;

        public Transform parent { get { return parentT; } set { SetParent(value); } }
        public Transform root { get { return parentT == null ? this : parentT.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Vector3 position {
            // A child's position only adds its parent's position, and parent rotation and scale
            // are ignored, unlike Unity.
            get { return parentT == null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT == null ? value : value - parentT.position; }
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays) {
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position;
            if (parentT != null) parentT.children.Remove(this);
            else { Engine.sceneRoots.Remove(gameObject); Engine.keptRoots.Remove(gameObject); }
            parentT = p;
            if (p != null) p.children.Add(this);
            else if (gameObject.inScene) Engine.sceneRoots.Add(gameObject);
            if (worldPositionStays) position = pos;
            bool now = gameObject.activeInHierarchy;
            if (!was && now) Engine.Wake(gameObject);
            if (was && !now) Engine.StopRoutines(gameObject);
        }

        public Transform Find(string path) {
            Transform cur = this;
            foreach (var part in path.Split('/')) {
                Transform next = null;
                foreach (var c in cur.children) if (c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public int GetSiblingIndex() { return parentT == null ? 0 : parentT.children.IndexOf(this); }
        public void SetSiblingIndex(int index) {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(Mathf.Clamp(index, 0, parentT.children.Count), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public bool IsChildOf(Transform p) {
            for (var t = this; t != null; t = t.parentT) if (t == p) return true;
            return false;
        }
        public void Rotate(Vector3 euler) { eulerAngles += euler; }
        /// <summary>
        /// This also ignores rotation and scale, where Unity applies the whole transform.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + p; }
    }

    public class RectTransform : Transform {
        public Vector2 sizeDelta;
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }
    }
}
