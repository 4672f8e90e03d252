// Stand-in for Unity's prefabs: Resources.Load<GameObject>(path) and Resources.Load<SomeComponent>(path) read a layout file
// "<path>.prefab" under Engine.ResourcesRoot (path matched without case) and build a template: an asset that is in no scene and
// gets no messages; Object.Instantiate of it gives the live copy. Templates are cached per path.
//
// Layout format (JSON; comments and trailing commas allowed):
//   {"name": "...", "active": true, "components": [ "TypeName" or {"type": "TypeName", "fields": {"fieldName": value}} ],
//    "children": [ same shape, recursive ]}
// Type names: the game's classes by plain name (assembly "Assembly-CSharp"), the stand-in's by full name ("UnityEngine.UI.Button",
// "TMPro.TextMeshProUGUI") or by their plain name ("Button"). Every object of a view has a RectTransform.
// A field (or settable property) value is:
//   a JSON number, string or bool for plain fields (enums by name);
//   null for a reference left unassigned (no placeholder is made for it);
//   {"ref": "Child/Path"} for a GameObject or component inside the view ("" = the root; the component of the field's type is taken from that object);
//   {"res": "Resources/path"} for an asset or another view (Resources.Load of the field's type);
//   a JSON array for arrays and lists of those;
//   a JSON object of fields for a [Serializable] plain class;
//   for UnityEvent fields (Button.onClick, Toggle.onValueChanged ...) an array of inspector-wired calls
//   {"call": "Child/Path:ComponentType.Method", "arg": optional value} (ComponentType "GameObject" calls the GameObject itself, e.g. SetActive).
// Serialized references that the layout leaves unset are filled with blank placeholders (Placeholders.FillView) when the template is built.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine.StandIn
{
    public static class Views
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        // Fields that a layout sets to null: left unset, as an unassigned reference in Unity, and not given a placeholder.
        internal static readonly ConditionalWeakTable<object, HashSet<string>> KeptNull = new ConditionalWeakTable<object, HashSet<string>>();

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void RegisterLoader()
        {
            var next = Engine.LoadAsset;
            Engine.LoadAsset = (path, type) =>
            {
                if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
                {
                    GameObject view = Load(path);
                    if (view != null)
                    {
                        return type == typeof(GameObject) || type == typeof(Object) ? view : view.GetComponent(type);
                    }
                }
                return next?.Invoke(path, type);
            };
        }

        // The template of the view at that Resources path, or null when there is no layout file.
        public static GameObject Load(string path)
        {
            string key = path.Replace('\\', '/').Trim('/').ToLowerInvariant();
            if (cache.TryGetValue(key, out GameObject cached) && cached != null)
            {
                return cached;
            }
            string file = Resources.FindEntry(path, ".prefab");
            if (file == null)
            {
                return null;
            }
            GameObject root;
            try
            {
                root = Build(File.ReadAllText(file), file);
            }
            catch (Exception e)
            {
                Debug.LogError("View '" + path + "' could not be read: " + e.Message);
                return null;
            }
            cache[key] = root;
            return root;
        }

        // Builds a template from layout text (live: builds live objects of the active scene instead, unfilled: the scene fills them).
        public static GameObject Build(string json, string source)
        {
            return Build(json, source, false);
        }

        public static GameObject Build(string json, string source, bool live)
        {
            JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            using (JsonDocument doc = JsonDocument.Parse(json, options))
            {
                List<KeyValuePair<Component, JsonElement>> wiring = new List<KeyValuePair<Component, JsonElement>>();
                GameObject root = BuildObject(doc.RootElement, null, wiring, live);
                foreach (KeyValuePair<Component, JsonElement> w in wiring)
                {
                    foreach (JsonProperty p in w.Value.EnumerateObject())
                    {
                        try
                        {
                            SetMember(w.Key, p.Name, p.Value, root);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("View '" + source + "': " + w.Key.GetType().Name + "." + p.Name + ": " + e.Message);
                        }
                    }
                }
                if (!live)
                {
                    Placeholders.FillView(root);
                }
                return root;
            }
        }

        private static GameObject BuildObject(JsonElement e, Transform parent, List<KeyValuePair<Component, JsonElement>> wiring, bool live)
        {
            string name = e.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject";
            GameObject go = live ? new GameObject(name) : Engine.NewAsset(name, parent);
            if (live && parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            go.AddComponent(typeof(RectTransform));
            if (e.TryGetProperty("active", out JsonElement active) && active.ValueKind == JsonValueKind.False)
            {
                go.activeState = false;
            }
            if (e.TryGetProperty("components", out JsonElement components))
            {
                foreach (JsonElement c in components.EnumerateArray())
                {
                    string typeName = c.ValueKind == JsonValueKind.String ? c.GetString() : c.GetProperty("type").GetString();
                    Type type = ResolveType(typeName);
                    if (type == null)
                    {
                        Debug.LogError("View component type '" + typeName + "' not found");
                        continue;
                    }
                    Component component = go.AddComponent(type);
                    if (c.ValueKind == JsonValueKind.Object && c.TryGetProperty("fields", out JsonElement fields))
                    {
                        wiring.Add(new KeyValuePair<Component, JsonElement>(component, fields));
                    }
                }
            }
            if (e.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement child in children.EnumerateArray())
                {
                    BuildObject(child, go.transform, wiring, live);
                }
            }
            return go;
        }

        // A game class by plain name (global namespace of Assembly-CSharp), or a stand-in type by full or plain name.
        public static Type ResolveType(string name)
        {
            if (types.TryGetValue(name, out Type cached))
            {
                return cached;
            }
            Type found = null;
            try
            {
                found = Assembly.Load("Assembly-CSharp").GetType(name);
            }
            catch (Exception)
            {
            }
            Assembly standIn = typeof(Views).Assembly;
            found = found ?? standIn.GetType(name);
            if (found == null)
            {
                found = standIn.GetTypes().Where(t => t.IsPublic && t.Name == name).OrderBy(t => typeof(Component).IsAssignableFrom(t) ? 0 : 1).FirstOrDefault();
            }
            if (found != null)
            {
                types[name] = found;
            }
            return found;
        }

        private static void SetMember(object target, string name, JsonElement value, GameObject root)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(target, Convert(value, f.FieldType, f.GetValue(target), root));
                    if (value.ValueKind == JsonValueKind.Null)
                    {
                        KeptNull.GetOrCreateValue(target).Add(name);
                    }
                    return;
                }
                PropertyInfo p = t.GetProperty(name, Members | BindingFlags.DeclaredOnly);
                if (p != null)
                {
                    object current = p.CanRead ? p.GetValue(target) : null;
                    object converted = Convert(value, p.PropertyType, current, root);
                    if (p.CanWrite && (p.PropertyType.IsValueType || !ReferenceEquals(converted, current)))
                    {
                        p.SetValue(target, converted);
                    }
                    return;
                }
            }
            throw new MissingMemberException(target.GetType().Name, name);
        }

        private static bool IsUnityEvent(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t == typeof(UnityEvent) || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(UnityEvent<>)))
                {
                    return true;
                }
            }
            return false;
        }

        private static object Convert(JsonElement value, Type type, object current, GameObject root)
        {
            if (IsUnityEvent(type))
            {
                object ev = current ?? Activator.CreateInstance(type, true);
                foreach (JsonElement call in value.EnumerateArray())
                {
                    AddCall(ev, call, root);
                }
                return ev;
            }
            if (value.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (value.ValueKind == JsonValueKind.Object && value.TryGetProperty("ref", out JsonElement r))
            {
                Transform t = Find(root, r.GetString());
                if (t == null)
                {
                    throw new ArgumentException("no object at '" + r.GetString() + "'");
                }
                if (type == typeof(GameObject))
                {
                    return t.gameObject;
                }
                Component c = t.gameObject.GetComponent(type == typeof(Object) ? typeof(Transform) : type);
                if (c == null)
                {
                    throw new ArgumentException("no " + type.Name + " at '" + r.GetString() + "'");
                }
                return c;
            }
            if (value.ValueKind == JsonValueKind.Object && value.TryGetProperty("res", out JsonElement res))
            {
                return Resources.Load(res.GetString(), type);
            }
            if (value.ValueKind == JsonValueKind.Array)
            {
                bool list = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
                Type element = type.IsArray ? type.GetElementType() : list ? type.GetGenericArguments()[0] : typeof(object);
                List<object> items = value.EnumerateArray().Select(v => Convert(v, element, null, root)).ToList();
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        array.SetValue(items[i], i);
                    }
                    return array;
                }
                IList result = (IList)Activator.CreateInstance(type);
                foreach (object item in items)
                {
                    result.Add(item);
                }
                return result;
            }
            if (value.ValueKind == JsonValueKind.Object)
            {
                object obj = current ?? Activator.CreateInstance(type, true);
                foreach (JsonProperty p in value.EnumerateObject())
                {
                    SetMember(obj, p.Name, p.Value, root);
                }
                return obj;
            }
            return Plain(value, type);
        }

        private static object Plain(JsonElement value, Type type)
        {
            if (type.IsEnum)
            {
                return value.ValueKind == JsonValueKind.Number ? Enum.ToObject(type, value.GetInt32()) : Enum.Parse(type, value.GetString());
            }
            switch (value.ValueKind)
            {
                case JsonValueKind.String:
                    return type == typeof(object) || type == typeof(string) ? value.GetString() : System.Convert.ChangeType(value.GetString(), type);
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return value.GetBoolean();
                case JsonValueKind.Number:
                    return type == typeof(object) ? value.GetDouble() : System.Convert.ChangeType(value.GetDouble(), type);
            }
            throw new ArgumentException("cannot read " + value.ValueKind + " as " + type.Name);
        }

        // Finds "A/B" below the root ("" is the root itself).
        public static Transform Find(GameObject root, string path)
        {
            return string.IsNullOrEmpty(path) ? root.transform : root.transform.Find(path);
        }

        private static void AddCall(object ev, JsonElement call, GameObject root)
        {
            string spec = call.GetProperty("call").GetString();
            int colon = spec.LastIndexOf(':');
            int dot = spec.LastIndexOf('.');
            string path = spec.Substring(0, colon);
            string typeName = spec.Substring(colon + 1, dot - colon - 1);
            string methodName = spec.Substring(dot + 1);
            Transform t = Find(root, path);
            if (t == null)
            {
                throw new ArgumentException("no object at '" + path + "'");
            }
            Object target = typeName == "GameObject" ? t.gameObject : t.gameObject.GetComponent(ResolveType(typeName) ?? throw new ArgumentException("no type " + typeName));
            if (target == null)
            {
                throw new ArgumentException("no " + typeName + " at '" + path + "'");
            }
            Type eventArg = null;
            for (Type et = ev.GetType(); et != null; et = et.BaseType)
            {
                if (et.IsGenericType && et.GetGenericTypeDefinition() == typeof(UnityEvent<>))
                {
                    eventArg = et.GetGenericArguments()[0];
                }
            }
            bool hasArg = call.TryGetProperty("arg", out JsonElement arg);
            MethodInfo method = null;
            foreach (MethodInfo m in target.GetType().GetMethods(Members).Where(m => m.Name == methodName))
            {
                int count = m.GetParameters().Length;
                if ((hasArg || eventArg != null) && count == 1 && (hasArg || m.GetParameters()[0].ParameterType.IsAssignableFrom(eventArg)))
                {
                    method = m;
                    break;
                }
                if (count == 0 && method == null)
                {
                    method = m;
                }
            }
            if (method == null)
            {
                throw new MissingMethodException(target.GetType().Name, methodName);
            }
            object[] args = method.GetParameters().Length == 0 ? new object[0] : hasArg ? new[] { Plain(arg, method.GetParameters()[0].ParameterType) } : null;
            Type callType = typeof(PersistentCall<>).MakeGenericType(eventArg ?? typeof(object));
            object pc = Activator.CreateInstance(callType, true);
            callType.GetField("target", Members).SetValue(pc, target);
            callType.GetField("method", Members).SetValue(pc, method);
            callType.GetField("args", Members).SetValue(pc, args);
            Type actionType = eventArg == null ? typeof(UnityAction) : typeof(UnityAction<>).MakeGenericType(eventArg);
            Delegate action = Delegate.CreateDelegate(actionType, pc, callType.GetMethod(eventArg == null ? "Call" : "CallWith", Members));
            ev.GetType().GetMethod("AddListener", new[] { actionType }).Invoke(ev, new object[] { action });
        }
    }

    // An inspector-wired listener: a method of an object of the view, with a fixed argument, none, or the event's own.
    // Instantiate clones it with its target pointed at the clone (see Cloner).
    internal sealed class PersistentCall<T>
    {
        internal Object target;
        internal MethodInfo method;
        internal object[] args;

        private void Call()
        {
            Invoke(args ?? new object[] { null });
        }

        private void CallWith(T value)
        {
            Invoke(args ?? new object[] { value });
        }

        private void Invoke(object[] values)
        {
            if (Object.IsNull(target))
            {
                return;
            }
            try
            {
                method.Invoke(target, values);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
