// Stand-in of the Unity engine (the engine can't be had here): Transform, a hierarchy of
// position, rotation and scale; world values are composed through the parents.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        private Transform parentTrans;
        internal readonly List<Transform> children = new List<Transform>();
        internal Quaternion localRotation = Quaternion.identity;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>
        /// Setting the parent keeps the world position, rotation and scale.
        /// </summary>
        public Transform parent
        {
            get { return parentTrans; }
            set
            {
                Vector3 worldPosition = position, worldScale = lossyScale;
                Quaternion worldRotation = rotation;
                Attach(value);
                position = worldPosition;
                rotation = worldRotation;
                localScale = Divide(worldScale, (value is null) ? Vector3.one : value.lossyScale);
            }
        }

        internal void Attach(Transform newParent)
        {
            parentTrans?.children.Remove(this);
            parentTrans = newParent;
            newParent?.children.Add(this);
        }

        public Vector3 position
        {
            get { return (parentTrans is null) ? localPosition : parentTrans.TransformPoint(localPosition); }
            set { localPosition = (parentTrans is null) ? value : parentTrans.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (parentTrans is null) ? localRotation : parentTrans.rotation * localRotation; }
            set { localRotation = (parentTrans is null) ? value : Quaternion.Inverse(parentTrans.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return (parentTrans is null) ? localScale : Multiply(parentTrans.lossyScale, localScale); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            // The setter here keeps only the x and y of the value and turns about z alone, unlike
            // Unity, which turns right onto any 3D direction.
            set { rotation = Quaternion.AngleAxis(System.MathF.Atan2(value.y, value.x) * 180.0f / System.MathF.PI, Vector3.forward); }
        }

        /// <summary>
        /// Turns about the local axes; a 2D game turns about z only.
        /// </summary>
        public void Rotate(Vector3 eulers)
        {
            // Unity's Rotate also applies the x and y angles; this stub drops them.
            localRotation = localRotation * Quaternion.AngleAxis(eulers.z, Vector3.forward);
        }

        private Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPosition + localRotation * Multiply(localScale, point);
            return (parentTrans is null) ? inParent : parentTrans.TransformPoint(inParent);
        }

        private Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = (parentTrans is null) ? point : parentTrans.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(localRotation) * (inParent - localPosition), localScale);
        }

        private static Vector3 Multiply(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
        }
    }
}
