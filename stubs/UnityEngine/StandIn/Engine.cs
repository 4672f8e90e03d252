// Stand-in for Unity's player loop, driven by the host: frames, messages (Awake, OnEnable, Start, Update, LateUpdate,
// OnDisable, OnDestroy), coroutines, Invoke, end-of-frame destroys, scene loading from the host's table, input and asset hooks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static Func<string, Type, Object> LoadAsset;
        public static event Action FrameUpdate;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<string, AsyncOperation>> sceneLoads = new List<KeyValuePair<string, AsyncOperation>>();
        private static readonly List<KeyValuePair<KeyCode, bool>> inputQueue = new List<KeyValuePair<KeyCode, bool>>();
        private static readonly List<GameObject> deferred = new List<GameObject>();
        private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        private static int suspended;
        private static float pendingScroll;

        private sealed class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public double time;
            public int frame;
        }

        // ---- host interface ----

        public static void Step()
        {
            Time.frameCountValue++;
            Time.unscaledDeltaTimeValue = FrameTime;
            Time.deltaTimeValue = FrameTime * Time.timeScale;
            Time.unscaledTimeValue += Time.unscaledDeltaTimeValue;
            Time.timeValue += Time.deltaTimeValue;
            ApplyInput();
            ProcessSceneLoads();
            RunStarts();
            // No FixedUpdate message or physics step runs in this stub, while Unity calls
            // FixedUpdate on enabled behaviours before Update.
            SendToStarted("Update");
            RunCoroutines(false);
            RunInvokes();
            FrameUpdate?.Invoke();
            SendToStarted("LateUpdate");
            RunCoroutines(true);
            ProcessDestroys();
        }

        public static void Reset()
        {
            foreach (GameObject go in Roots())
            {
                DestroyNow(go);
            }
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            sceneLoads.Clear();
            inputQueue.Clear();
            deferred.Clear();
            suspended = 0;
            Input.held.Clear();
            Input.down.Clear();
            Input.up.Clear();
            Input.scrollWheel = 0f;
            Input.horizontal = 0f;
            Input.vertical = 0f;
            pendingScroll = 0f;
            DG.Tweening.TweenManager.Reset();
            Input.mousePositionValue = new Vector3(0f, 0f, 0f);
            Resources.cache.Clear();
            Views.cache.Clear();
            SceneManager.ResetScenes();
            Time.timeValue = 0;
            Time.unscaledTimeValue = 0;
            Time.deltaTimeValue = 0f;
            Time.unscaledDeltaTimeValue = 0f;
            Time.frameCountValue = 0;
            Time.timeScale = 1f;
        }

        public static void Press(KeyCode key)
        {
            inputQueue.Add(new KeyValuePair<KeyCode, bool>(key, true));
        }

        public static void Release(KeyCode key)
        {
            inputQueue.Add(new KeyValuePair<KeyCode, bool>(key, false));
        }

        // Turns the mouse wheel in the next frame (Unity reports 0.1 per notch on "Mouse ScrollWheel"; positive is away from the user).
        public static void Scroll(float notches)
        {
            pendingScroll += notches * 0.1f;
        }

        public static Vector3 MousePosition
        {
            get { return Input.mousePositionValue; }
            set { Input.mousePositionValue = value; }
        }

        // A GameObject that is an asset (a prefab): in no scene, its components never get messages until it is instantiated.
        public static GameObject NewAsset(string name, Transform parent)
        {
            GameObject go = new GameObject(name, null, false);
            if (parent != null)
            {
                go.transformComponent.SetParent(parent, false);
            }
            return go;
        }

        // The root GameObjects of every loaded scene (DontDestroyOnLoad ones included), in creation order.
        public static List<GameObject> Roots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in objects)
            {
                if (!go.destroyed && go.transformComponent.parentTransform == null)
                {
                    roots.Add(go);
                }
            }
            return roots;
        }

        // ---- objects and messages ----

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void Suspend()
        {
            suspended++;
        }

        internal static void Resume()
        {
            if (--suspended > 0)
            {
                return;
            }
            GameObject[] list = deferred.ToArray();
            deferred.Clear();
            foreach (GameObject go in list)
            {
                Refresh(go);
            }
        }

        // Brings the messages of a GameObject's hierarchy in line with its active state (Awake, OnEnable, OnDisable).
        internal static void Refresh(GameObject go)
        {
            if (!go.isLive)
            {
                return;
            }
            if (suspended > 0)
            {
                deferred.Add(go);
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    RefreshBehaviour(b);
                }
            }
            if (!go.activeInHierarchy)
            {
                foreach (Coroutine co in coroutines.ToArray())
                {
                    if (co.owner.owner == go)
                    {
                        Finish(co);
                    }
                }
            }
            foreach (Transform child in go.transformComponent.childList.ToArray())
            {
                Refresh(child.owner);
            }
        }

        internal static void RefreshBehaviour(Behaviour b)
        {
            if (b.destroyed || b.owner == null || !b.owner.isLive)
            {
                return;
            }
            if (suspended > 0)
            {
                deferred.Add(b.owner);
                return;
            }
            if (!b.awoken && b.owner.activeInHierarchy)
            {
                b.awoken = true;
                behaviours.Add(b);
                Send(b, "Awake");
            }
            bool run = !b.destroyed && b.awoken && b.enabledState && b.owner.activeInHierarchy;
            if (run && !b.enableCalled)
            {
                b.enableCalled = true;
                if (!b.started)
                {
                    pendingStart.Add(b);
                }
                Send(b, "OnEnable");
            }
            else if (!run && b.enableCalled)
            {
                b.enableCalled = false;
                Send(b, "OnDisable");
            }
        }

        private static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                Behaviour[] list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (Behaviour b in list)
                {
                    if (b.destroyed || b.started)
                    {
                        continue;
                    }
                    if (!b.enableCalled)
                    {
                        continue;
                    }
                    b.started = true;
                    Send(b, "Start");
                }
            }
        }

        // Sends a frame message (Update, LateUpdate) to every started behaviour that is enabled.
        private static void SendToStarted(string message)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.started && b.enableCalled && !b.destroyed)
                {
                    Send(b, message);
                }
            }
        }

        private static object Send(Behaviour b, string message)
        {
            MethodInfo m = FindMethod(b.GetType(), message, true);
            if (m == null)
            {
                return null;
            }
            try
            {
                object result = m.Invoke(b, null);
                if (result is IEnumerator routine && b is MonoBehaviour mb)
                {
                    StartCoroutine(mb, routine, null);
                }
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            return FindMethod(type, name, false);
        }

        private static MethodInfo FindMethod(Type type, string name, bool parameterless)
        {
            string key = type.FullName + "." + name + (parameterless ? "()" : "");
            if (methodCache.TryGetValue(key, out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && found == null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && (!parameterless || m.GetParameters().Length == 0))
                    {
                        found = m;
                        break;
                    }
                }
            }
            methodCache[key] = found;
            return found;
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj)
        {
            // A Transform is dropped here without a message, while Unity logs an error that
            // destroying the transform component is not permitted.
            if (!Object.IsNull(obj) && !(obj is Transform) && !destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        private static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in list)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                Transform parent = go.transformComponent.parentTransform;
                DestroyTree(go);
                if (parent != null)
                {
                    parent.childList.Remove(go.transformComponent);
                }
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.owner.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                DestroyComponent(c);
            }
            foreach (Transform child in go.transformComponent.childList.ToArray())
            {
                DestroyTree(child.owner);
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is Behaviour b)
            {
                if (b.enableCalled)
                {
                    b.enableCalled = false;
                    Send(b, "OnDisable");
                }
                if (b is MonoBehaviour mb)
                {
                    StopCoroutines(mb, co => true);
                    invokes.RemoveAll(e => e.target == mb);
                }
                if (b.awoken)
                {
                    Send(b, "OnDestroy");
                }
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.owner.isLive || !owner.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == owner && match(co))
                {
                    Finish(co);
                }
            }
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        // Runs a coroutine until it yields something that waits, and records what it waits for.
        private static void Advance(Coroutine co)
        {
            co.resumeWhen = null;
            co.atEndOfFrame = false;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Finish(co);
                    Debug.LogException(e);
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                    }
                    continue;
                }
                object yielded = top.Current;
                int frame = Time.frameCountValue;
                switch (yielded)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        double until = Time.timeValue + wait.seconds - 1e-6;
                        co.resumeWhen = () => Time.frameCountValue > frame && Time.timeValue >= until;
                        return;
                    case WaitForEndOfFrame _:
                        co.atEndOfFrame = true;
                        return;
                    case Coroutine other:
                        co.resumeWhen = () => other.done;
                        return;
                    case AsyncOperation op:
                        co.resumeWhen = () => op.isDone;
                        return;
                    default:
                        co.resumeWhen = () => Time.frameCountValue > frame;
                        return;
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.atEndOfFrame != endOfFrame)
                {
                    continue;
                }
                if (endOfFrame || co.resumeWhen == null || co.resumeWhen())
                {
                    Advance(co);
                }
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour target, string method, float delay)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, time = Time.timeValue + delay - 1e-6, frame = Time.frameCountValue });
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(e => e.target == target && e.method == method);
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e) || Time.frameCountValue <= e.frame || Time.timeValue < e.time)
                {
                    continue;
                }
                invokes.Remove(e);
                try
                {
                    // A method name the target's type lacks is skipped with no message in this
                    // stub, while Unity logs an error that the method couldn't be called.
                    FindMethod(e.target.GetType(), e.method, true)?.Invoke(e.target, null);
                }
                catch (TargetInvocationException ex)
                {
                    Debug.LogException(ex.InnerException);
                }
            }
        }

        // ---- input ----

        private static void ApplyInput()
        {
            Input.down.Clear();
            Input.up.Clear();
            Input.scrollWheel = pendingScroll;
            pendingScroll = 0f;
            HashSet<KeyCode> pressedNow = new HashSet<KeyCode>();
            int used = 0;
            for (; used < inputQueue.Count; used++)
            {
                KeyCode key = inputQueue[used].Key;
                if (inputQueue[used].Value)
                {
                    if (Input.held.Add(key))
                    {
                        Input.down.Add(key);
                        pressedNow.Add(key);
                    }
                }
                else
                {
                    if (pressedNow.Contains(key))
                    {
                        break;
                    }
                    if (Input.held.Remove(key))
                    {
                        Input.up.Add(key);
                    }
                }
            }
            inputQueue.RemoveRange(0, used);
            Input.UpdateAxes(Time.unscaledDeltaTimeValue);
        }

        // ---- scenes ----

        internal static void QueueSceneLoad(string name, AsyncOperation op)
        {
            if (!Scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            sceneLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
        }

        private static void ProcessSceneLoads()
        {
            while (sceneLoads.Count > 0)
            {
                KeyValuePair<string, AsyncOperation> load = sceneLoads[0];
                if (load.Value != null && !load.Value.allowSceneActivation)
                {
                    return;
                }
                sceneLoads.RemoveAt(0);
                LoadSceneNow(load.Key);
                if (load.Value != null)
                {
                    load.Value.doneValue = true;
                }
            }
        }

        private static void LoadSceneNow(string name)
        {
            foreach (GameObject go in Roots())
            {
                if (go.sceneHandle != SceneManager.DontDestroyOnLoadHandle)
                {
                    DestroyNow(go);
                }
            }
            SceneManager.BeginScene(name);
            Suspend();
            try
            {
                Scenes[name]();
            }
            finally
            {
                Resume();
            }
        }
    }
}
