// Stand-in for UnityEngine.Component and Behaviour: the parts attached to a GameObject, and the enabled switch.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner?.transformComponent; }
        }

        internal override string GetName()
        {
            return owner != null ? owner.objectName : objectName;
        }

        internal override void SetName(string value)
        {
            if (owner != null)
            {
                owner.objectName = value;
            }
            else
            {
                objectName = value;
            }
        }

        internal void Attach(GameObject go)
        {
            owner = go;
            go.components.Add(this);
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledState = true;
        internal bool awoken;
        internal bool enableCalled;
        internal bool started;

        public bool enabled
        {
            get { return enabledState; }
            set
            {
                if (enabledState != value)
                {
                    enabledState = value;
                    Engine.RefreshBehaviour(this);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enableCalled; }
        }
    }
}
