// Stand-in for what a Unity scene or prefab file would hold: every serialized reference of a game component that the layout or the
// host's scene table leaves unset is filled with a blank placeholder of its type when the scene or view is built, so that it holds together.
// Serialized fields follow Unity's rules (public or [SerializeField], not [NonSerialized], static, const or readonly, of a serializable type).
// Component field -> the scene's (or view's) one instance of that game MonoBehaviour where it has one, else a new child GameObject named after
// the field carrying that component (TMP_Text -> TextMeshProUGUI, Graphic -> Image); GameObject -> a new empty child; Sprite, Texture,
// AudioClip, Material, fonts ... -> a blank instance; UnityEvent, AnimationCurve -> new; string -> ""; [Serializable] class -> a new instance
// filled the same way; arrays -> empty; List<T> -> empty. Placeholders' own components are filled too, a few levels deep.
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static class Placeholders
    {
        private const int MaxDepth = 3;
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private sealed class Context
        {
            public readonly List<Component> known = new List<Component>();
        }

        // Fills a view template (before it is cached, so every clone is complete); shared game components are looked up in the view.
        public static void FillView(GameObject root)
        {
            Context ctx = new Context();
            ctx.known.AddRange(root.GetComponentsInChildren<Component>(true));
            FillAll(root, ctx);
        }

        // Fills the root objects of a scene being built (call it inside the scene's builder, before Awake); shared game components are
        // looked up in every loaded scene (DontDestroyOnLoad objects included).
        public static void FillScene(IEnumerable<GameObject> sceneRoots)
        {
            Context ctx = new Context();
            foreach (GameObject root in Engine.Roots())
            {
                ctx.known.AddRange(root.GetComponentsInChildren<Component>(true));
            }
            foreach (GameObject root in sceneRoots)
            {
                if (!ctx.known.Contains(root.transform))
                {
                    ctx.known.AddRange(root.GetComponentsInChildren<Component>(true));
                }
            }
            foreach (GameObject root in sceneRoots)
            {
                FillAll(root, ctx);
            }
        }

        private static void FillAll(GameObject root, Context ctx)
        {
            foreach (Component c in root.GetComponentsInChildren<Component>(true))
            {
                FillComponent(c, ctx, 0);
            }
        }

        private static bool IsGame(Type t)
        {
            return t.Assembly != typeof(Placeholders).Assembly && !t.Assembly.GetName().Name.StartsWith("System");
        }

        private static void FillComponent(Component c, Context ctx, int depth)
        {
            if (!IsGame(c.GetType()))
            {
                return;
            }
            FillObject(c, c.gameObject, ctx, depth);
        }

        private static void FillObject(object target, GameObject owner, Context ctx, int depth)
        {
            for (Type t = target.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                if (!IsGame(t))
                {
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || !Cloner.IsSerialized(f)
                        || (Views.KeptNull.TryGetValue(target, out HashSet<string> kept) && kept.Contains(f.Name)))
                    {
                        continue;
                    }
                    object value = f.GetValue(target);
                    if (value is Object o ? !Object.IsNull(o) : value != null)
                    {
                        continue;
                    }
                    object blank = Blank(f.FieldType, f.Name, owner, ctx, depth);
                    if (blank != null)
                    {
                        f.SetValue(target, blank);
                    }
                }
            }
        }

        private static object Blank(Type type, string name, GameObject owner, Context ctx, int depth)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (type == typeof(GameObject))
            {
                return depth < MaxDepth ? NewChild(owner, name).gameObject : null;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return BlankComponent(type, name, owner, ctx, depth);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return BlankAsset(type, name);
            }
            if (type.IsValueType || type.IsInterface || type.IsAbstract || typeof(Delegate).IsAssignableFrom(type))
            {
                return null;
            }
            if (type.GetConstructor(Fields & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            object obj = Activator.CreateInstance(type, true);
            if (IsGame(type) && depth < MaxDepth)
            {
                FillObject(obj, owner, ctx, depth + 1);
            }
            return obj;
        }

        private static object BlankComponent(Type type, string name, GameObject owner, Context ctx, int depth)
        {
            if (IsGame(type) && typeof(MonoBehaviour).IsAssignableFrom(type))
            {
                foreach (Component known in ctx.known)
                {
                    if (type.IsInstanceOfType(known) && !Object.IsNull(known))
                    {
                        return known;
                    }
                }
            }
            if (depth >= MaxDepth)
            {
                return null;
            }
            Type concrete = type;
            if (type.IsAbstract)
            {
                concrete = typeof(TMP_Text).IsAssignableFrom(type) ? typeof(TextMeshProUGUI) : typeof(Graphic).IsAssignableFrom(type) ? typeof(Image) : null;
                if (concrete == null || !type.IsAssignableFrom(concrete))
                {
                    return null;
                }
            }
            Transform child = NewChild(owner, name);
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                return child;
            }
            Component c = child.gameObject.AddComponent(concrete);
            foreach (Component added in child.gameObject.components)
            {
                ctx.known.Add(added);
            }
            foreach (Component added in child.gameObject.components.ToArray())
            {
                FillComponent(added, ctx, depth + 1);
            }
            return c;
        }

        private static Transform NewChild(GameObject owner, string name)
        {
            GameObject go = owner.isLive ? new GameObject(name) : Engine.NewAsset(name, null);
            go.AddComponent(typeof(RectTransform));
            go.transform.SetParent(owner.transform, false);
            return go.transform;
        }

        private static object BlankAsset(Type type, string name)
        {
            if (type == typeof(Sprite))
            {
                Sprite s = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f), 100f);
                s.name = name;
                return s;
            }
            if (type == typeof(Texture) || type == typeof(Texture2D))
            {
                return new Texture2D(1, 1) { name = name };
            }
            if (type == typeof(AudioClip))
            {
                return AudioClip.Create(name, 1, 1, 44100, false);
            }
            if (type.IsAbstract || type.GetConstructor(Fields & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
    }
}
