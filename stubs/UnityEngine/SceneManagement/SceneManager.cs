// Stand-in for UnityEngine.SceneManagement: scenes are built from the host's table (StandIn.Engine.Scenes);
// loading destroys the objects of the current scene (not those kept with DontDestroyOnLoad) at the start of the next frame.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly int handle;

        internal Scene(int handle)
        {
            this.handle = handle;
        }

        public string name
        {
            get { return SceneManager.names.TryGetValue(handle, out string n) ? n : null; }
        }
    }

    public static class SceneManager
    {
        internal const int DontDestroyOnLoadHandle = 1;
        internal static int activeHandle;
        internal static int nextHandle;
        internal static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        public static event UnityAction<Scene> sceneUnloaded;

        static SceneManager()
        {
            ResetScenes();
        }

        internal static void ResetScenes()
        {
            names.Clear();
            names[DontDestroyOnLoadHandle] = "DontDestroyOnLoad";
            names[2] = "";
            activeHandle = 2;
            nextHandle = 3;
            sceneUnloaded = null;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(activeHandle);
        }

        public static void LoadScene(string sceneName)
        {
            Engine.QueueSceneLoad(sceneName, null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.QueueSceneLoad(sceneName, op);
            return op;
        }

        internal static void BeginScene(string sceneName)
        {
            Scene old = GetActiveScene();
            activeHandle = nextHandle++;
            names[activeHandle] = sceneName;
            sceneUnloaded?.Invoke(old);
        }
    }
}
