// Stand-in for UnityEngine.GameObject: components, active state, scene membership and component lookup.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool activeState = true;
        internal int sceneHandle;

        public GameObject(string name) : this(name, null, true)
        {
        }

        internal GameObject(string name, Type[] componentTypes, bool live)
        {
            objectName = name;
            sceneHandle = live ? SceneManager.activeHandle : 0;
            bool rect = componentTypes != null && Array.IndexOf(componentTypes, typeof(RectTransform)) >= 0;
            transformComponent = rect ? new RectTransform() : new Transform();
            transformComponent.Attach(this);
            if (live)
            {
                Engine.Register(this);
            }
            if (componentTypes != null)
            {
                foreach (Type t in componentTypes)
                {
                    if (t != typeof(RectTransform) && t != typeof(Transform))
                    {
                        AddComponent(t);
                    }
                }
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any integer is kept here; Unity accepts only layers 0 to 31 and reports an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public bool activeSelf
        {
            get { return activeState; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = transformComponent.parentTransform;
                return activeState && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        internal bool isLive
        {
            get { return !destroyed && transformComponent.root.gameObject.sceneHandle != 0; }
        }

        internal void SetSceneRecursive(int handle)
        {
            sceneHandle = handle;
            foreach (Transform child in transformComponent.childList)
            {
                child.gameObject.SetSceneRecursive(handle);
            }
        }

        // Finds an active GameObject by name, or by path ("Root/Child") when the name holds a '/'.
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject root in Engine.Roots())
            {
                Transform found = parts.Length == 1 ? FindByName(root.transformComponent, name) : root.name == parts[0] ? root.transformComponent.Find(parts[1]) : null;
                if (found != null && found.owner.activeInHierarchy)
                {
                    return found.owner;
                }
            }
            return null;
        }

        private static Transform FindByName(Transform t, string name)
        {
            if (!t.owner.activeInHierarchy)
            {
                return null;
            }
            if (t.owner.objectName == name)
            {
                return t;
            }
            foreach (Transform child in t.childList)
            {
                Transform found = FindByName(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public void SetActive(bool value)
        {
            if (activeState == value)
            {
                return;
            }
            activeState = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (Attribute a in componentType.GetCustomAttributes(true))
            {
                if (a.GetType().Name != "RequireComponent")
                {
                    continue;
                }
                foreach (FieldInfo f in a.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.FieldType == typeof(Type) && f.GetValue(a) is Type required && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            if (componentType == typeof(RectTransform))
            {
                if (!(transformComponent is RectTransform))
                {
                    new RectTransform().ReplaceTransform(transformComponent);
                }
                return transformComponent;
            }
            if (componentType == typeof(Transform))
            {
                return transformComponent;
            }
            // A second instance of a type marked DisallowMultipleComponent is still created here;
            // Unity refuses to add it.
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.Attach(this);
            Engine.Refresh(this);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            CollectComponents(list, false, true);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            List<T> list = new List<T>();
            CollectComponents(list, true, false);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectComponents(list, true, includeInactive);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transformComponent; t != null; t = t.parentTransform)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    object c = t.gameObject.GetComponent(typeof(T));
                    if (c != null)
                    {
                        return (T)c;
                    }
                }
            }
            return default(T);
        }

        private void CollectComponents<T>(List<T> list, bool recursive, bool includeInactive)
        {
            if (recursive && !includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            if (recursive)
            {
                foreach (Transform child in transformComponent.childList)
                {
                    child.gameObject.CollectComponents(list, true, includeInactive);
                }
            }
        }
    }
}
