// Stand-in for the Unity engine's Transform: hierarchy (parent keeps the world position, Find by name
// or "a/b" path), local and world position, rotation and scale. localEulerAngles are kept as set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps only local values and derives world ones by walking up parentT. Points go through
    /// TransformPoint and InverseTransformPoint, which apply scale, then rotation, then offset at
    /// each level. Rotation multiplies parent rotations, and lossyScale is the per-axis product of
    /// scales, with rotation ignored. The parent setter reads the world values before it relinks
    /// the children lists, then writes them back.
    /// </summary>
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Quaternion localRotationValue = Quaternion.identity;
        Vector3 localEulerValue;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localEulerAngles
        {
            get { return localEulerValue; }
            set
            {
                localEulerValue = value;
                localRotationValue = Quaternion.Euler(value);
            }
        }

        internal Quaternion localRotation
        {
            get { return localRotationValue; }
            set
            {
                localRotationValue = value.Normalized();
                localEulerValue = localRotationValue.eulerAngles;
            }
        }

        public Quaternion rotation
        {
            get { return (object)parentT == null ? localRotationValue : parentT.rotation * localRotationValue; }
            set { localRotation = (object)parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            // With no parent this returns the angles as last set, as localEulerAngles does. Unity
            // recomputes them from the rotation, so a set (0, 0, -90) reads back there as (0, 0,
            // 270).
            get { return (object)parentT == null ? localEulerValue : rotation.eulerAngles; }
            set
            {
                if ((object)parentT == null)
                {
                    localEulerAngles = value;
                }
                else
                {
                    rotation = Quaternion.Euler(value);
                }
            }
        }

        public Vector3 position
        {
            get { return (object)parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = (object)parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Vector3 lossyScale => (object)parentT == null ? localScale : Mul(parentT.lossyScale, localScale);

        // Setting the parent keeps the world position, rotation and scale.
        public Transform parent
        {
            get { return parentT; }
            set
            {
                if (!value)
                {
                    value = null;
                }
                if (ReferenceEquals(value, parentT))
                {
                    return;
                }
                bool wasActive = gameObject.activeInHierarchy;
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                Vector3 worldScale = lossyScale;
                if ((object)parentT != null)
                {
                    parentT.children.Remove(this);
                }
                parentT = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
                position = worldPosition;
                Quaternion newRotation = value == null ? worldRotation : Quaternion.Inverse(value.rotation) * worldRotation;
                if (Math.Abs(Quaternion.Dot(newRotation, localRotationValue)) < 0.99999f)
                {
                    localRotation = newRotation;
                }
                Vector3 newScale = value == null ? worldScale : Div(worldScale, value.lossyScale);
                if ((newScale - localScale).sqrMagnitude > 1e-8f)
                {
                    localScale = newScale;
                }
                if (wasActive != gameObject.activeInHierarchy)
                {
                    List<Behaviour> list = new List<Behaviour>();
                    gameObject.Behaviours(list);
                    Engine.Activate(list);
                }
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        // A direct child by name, or a path of names separated by '/'; no child for a null name.
        public Transform Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t.children)
                {
                    if (child.gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name) => Find(name);

        internal void CopyLocal(Transform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
            localRotationValue = other.localRotationValue;
            localEulerValue = other.localEulerValue;
        }

        Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = localPosition + localRotationValue * Mul(localScale, p);
            return (object)parentT == null ? q : parentT.TransformPoint(q);
        }

        Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = (object)parentT == null ? p : parentT.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(localRotationValue) * (q - localPosition), localScale);
        }

        internal static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
    }
}
