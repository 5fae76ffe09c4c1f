// Stand-in for the engine's scene manager: scenes are built by builders that the host registers by
// name. A Single load unloads what DontDestroyOnLoad does not keep; loads asked for during a frame
// happen at its end, and sceneLoaded is raised once the scene's objects are awake.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public int handle => data?.handle ?? 0;
        public GameObject[] GetRootGameObjects() => EngineLoop.Roots(data).ToArray();
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object o) => o is Scene s && s.data == data;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(string name, LoadSceneMode mode)> pending = new List<(string, LoadSceneMode)>();
        static readonly List<SceneData> loaded = new List<SceneData>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void Register(string name, Action builder) => builders[name] = builder;

        public static Scene GetActiveScene() => new Scene(EngineLoop.activeScene);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Outside a frame the load runs at once, before this call returns, unlike the engine,
            // which always defers it to the next frame.
            if (EngineLoop.inFrame) pending.Add((sceneName, mode));
            else Load(sceneName, mode);
        }

        internal static void ProcessPending()
        {
            var due = pending.ToArray();
            pending.Clear();
            foreach (var (name, mode) in due) Load(name, mode);
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                EngineLoop.ClearScenes();
                foreach (SceneData old in loaded) old.isLoaded = false;
                loaded.Clear();
            }
            var scene = new SceneData { name = name };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single) { EngineLoop.activeScene = scene; Time.OnLevelLoaded(); }
            EngineLoop.loadingScene = scene;
            try { EngineLoop.Build(build); }
            finally { EngineLoop.loadingScene = null; }
            // What a handler throws is logged, as the engine does, and the load goes on.
            try { sceneLoaded?.Invoke(new Scene(scene), mode); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
