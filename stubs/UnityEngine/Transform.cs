// Stand-in for UnityEngine.Transform: the hierarchy (parent, children, siblings, Find) and local/world position, rotation and scale.
// World position is the parent's world position plus the parent's lossy scale times the local position (rotation is not applied to positions).
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> childList = new List<Transform>();
        internal Vector3 localPositionValue;
        internal Quaternion localRotationValue = new Quaternion(0f, 0f, 0f, 1f);
        internal Vector3 localScaleValue = new Vector3(1f, 1f, 1f);

        internal void ReplaceTransform(Transform old)
        {
            GameObject go = old.owner;
            parentTransform = old.parentTransform;
            childList = old.childList;
            localPositionValue = old.localPositionValue;
            localRotationValue = old.localRotationValue;
            localScaleValue = old.localScaleValue;
            foreach (Transform child in childList)
            {
                child.parentTransform = this;
            }
            if (parentTransform != null)
            {
                parentTransform.childList[parentTransform.childList.IndexOf(old)] = this;
            }
            owner = go;
            go.components[go.components.IndexOf(old)] = this;
            go.transformComponent = this;
            old.destroyed = true;
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        /// <summary>
        /// Public in Unity, internal in this stub.
        /// </summary>
        internal Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public int childCount
        {
            get { return childList.Count; }
        }

        public Transform GetChild(int index)
        {
            return childList[index];
        }

        // Like Unity's, walks the children by index, so it sees changes made while walking.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < childList.Count; i++)
            {
                yield return childList[i];
            }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        /// <summary>
        /// Unity refuses to make a transform the child of itself or of one of its own descendants;
        /// this stub makes no such check.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform)
            {
                return;
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            if (parentTransform != null)
            {
                parentTransform.childList.Remove(this);
            }
            parentTransform = p;
            if (p != null)
            {
                p.childList.Add(this);
                owner.SetSceneRecursive(p.root.owner.sceneHandle);
            }
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = p != null ? p.lossyScale : new Vector3(1f, 1f, 1f);
                localScaleValue = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            Engine.Refresh(owner);
        }

        public void DetachChildren()
        {
            foreach (Transform child in new List<Transform>(childList))
            {
                child.SetParent(null, true);
            }
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.childList)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public int GetSiblingIndex()
        {
            // A root gives 0 here, whereas Unity gives its index among the scene's root objects.
            return parentTransform == null ? 0 : parentTransform.childList.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // Roots are left as they are here, whereas Unity reorders them among the scene's root
            // objects.
            if (parentTransform == null)
            {
                return;
            }
            List<Transform> list = parentTransform.childList;
            list.Remove(this);
            list.Insert(index < 0 ? 0 : index > list.Count ? list.Count : index, this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue); }
            set { localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Vector3 lossyScale
        {
            get
            {
                if (parentTransform == null)
                {
                    return localScaleValue;
                }
                Vector3 ps = parentTransform.lossyScale;
                return new Vector3(ps.x * localScaleValue.x, ps.y * localScaleValue.y, ps.z * localScaleValue.z);
            }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotationValue : Multiply(parentTransform.rotation, localRotationValue); }
            set
            {
                if (parentTransform == null)
                {
                    localRotationValue = value;
                    return;
                }
                Quaternion p = parentTransform.rotation;
                localRotationValue = Multiply(new Quaternion(-p.x, -p.y, -p.z, p.w), value);
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotationValue = Multiply(localRotationValue, Quaternion.Euler(xAngle, yAngle, zAngle));
        }

        /// <summary>
        /// Unity also applies the rotation here; this stub uses only the world position and lossy
        /// scale, so position (1,0,0), scale (2,2,2) and point (1,1,1) give (3,2,2) whatever the
        /// rotation.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = position;
            Vector3 s = lossyScale;
            return new Vector3(p.x + s.x * point.x, p.y + s.y * point.y, p.z + s.z * point.z);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = position;
            Vector3 s = lossyScale;
            return new Vector3(Div(point.x - p.x, s.x), Div(point.y - p.y, s.y), Div(point.z - p.z, s.z));
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        private static Quaternion Multiply(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
    }
}
