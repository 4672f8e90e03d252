// Stand-in for UnityEngine.Object: names, instance ids, Unity's "destroyed equals null", Instantiate, Destroy, DontDestroyOnLoad.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId;
        internal int instanceId = ++nextInstanceId;
        internal string objectName;
        internal bool destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return objectName;
        }

        internal virtual void SetName(string value)
        {
            objectName = value;
        }

        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.instanceId = ++nextInstanceId;
            return copy;
        }

        public override string ToString()
        {
            return (IsNull(this) ? "null" : name) + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return (other == null || other is Object) && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        // As in Unity, a destroyed object equals null, but two destroyed objects are still told apart.
        public static bool operator ==(Object a, Object b)
        {
            bool aRef = ReferenceEquals(a, null);
            bool bRef = ReferenceEquals(b, null);
            if (aRef || bRef)
            {
                return aRef ? bRef || b.destroyed : a.destroyed;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Cloner.Clone(original, parent, instantiateInWorldSpace);
        }

        public static void Destroy(Object obj)
        {
            Engine.QueueDestroy(obj);
        }

        // Every component of that type on an active GameObject of the loaded scenes (assets and inactive GameObjects are left out).
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject root in Engine.Roots())
            {
                found.AddRange(root.GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A GameObject that has a parent is left unchanged with no message in this stub, while
            // Unity logs a warning that DontDestroyOnLoad only works for root GameObjects.
            if (go != null && go.transform.parent == null)
            {
                go.SetSceneRecursive(SceneManagement.SceneManager.DontDestroyOnLoadHandle);
            }
        }
    }
}
