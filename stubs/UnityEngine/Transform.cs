// Stand-in for Unity's Transform (engine stand-in, not the real engine).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Local position, rotation and scale under a parent; position, rotation and eulerAngles are world values.
    /// Setting parent keeps the world values; a new child goes last among its siblings.</summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        internal Transform() { }

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.toWorld(localPosition);
            set => localPosition = parentTransform is null ? value : parentTransform.toLocal(value);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Scales multiply component by component and ignore parent rotations. Under a rotated
        /// parent with non-uniform scale this can differ from Unity, which reads lossyScale from
        /// the world matrix.
        /// </summary>
        public Vector3 lossyScale => parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        Vector3 toWorld(Vector3 p)
        {
            Vector3 q = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentTransform is null ? q : parentTransform.toWorld(q);
        }

        Vector3 toLocal(Vector3 w)
        {
            Vector3 q = Quaternion.Inverse(localRotation) * ((parentTransform is null ? w : parentTransform.toLocal(w)) - localPosition);
            return Vector3.Scale(q, inverse(localScale));
        }

        static Vector3 inverse(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public Transform root => parentTransform is null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTransform)) return;
            for (Transform t = p; !(t is null); t = t.parentTransform)
                if (t == this) { Debug.LogError("Cannot make a transform a child of itself or of its descendants."); return; }
            GameObject.changeHierarchy(gameObject, () => setParent(p, worldPositionStays));
        }

        internal void setParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            localScale = p is null ? scale : Vector3.Scale(scale, inverse(p.lossyScale));
        }

        internal void detach() { parentTransform?.children.Remove(this); parentTransform = null; }

        /// <summary>The children in order, inactive ones too (a snapshot, so the loop body may re-parent).</summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
