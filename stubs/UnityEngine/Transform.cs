// Plain stand-in for the game engine (not available here): the transform tree.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        /// <summary>
        /// Stored apart from localPosition, unlike Unity, where each is derived from the other and
        /// the parent.
        /// </summary>
        public Vector3 position { get; set; }

        public int childCount => children.Count;
        public Transform root => parent == null ? this : parent.root;

        public Transform GetChild(int index) => children[index];

        public Transform Find(string childName) => children.Find(c => c.gameObject.name == childName);

        public int GetSiblingIndex() => parent == null ? Engine.Roots.IndexOf(gameObject) : parent.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (parent == null)
                return;
            parent.children.Remove(this);
            parent.children.Insert(System.Math.Clamp(index, 0, parent.children.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        /// <summary>
        /// worldPositionStays is ignored here and no position changes, whereas Unity, when it is
        /// true, adjusts the local values to keep the world ones.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            bool wasActive = gameObject.activeInHierarchy;
            if (parent != null)
                parent.children.Remove(this);
            else
                Engine.Roots.Remove(gameObject);
            parent = newParent;
            if (parent != null)
                parent.children.Add(this);
            else if (!gameObject.destroyed)
                Engine.Roots.Add(gameObject);
            if (!wasActive && gameObject.activeInHierarchy)
                gameObject.RunAwakeIfActive();
        }

        internal void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
            position = other.position;
        }
    }

    public class RectTransform : Transform
    {
    }
}
