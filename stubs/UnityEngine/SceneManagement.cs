// Stand-in for the Unity engine (scene management): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    public partial class AsyncOperation : YieldInstruction
    {
        internal string scene;
        internal SceneManagement.LoadSceneMode mode;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public partial struct Scene
    {
        public Scene(string name) => this.name = name;
        public string name { get; }
    }

    public static partial class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => new(Engine.activeScene);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Engine.HasScene(name)) { Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings."); return null; }
            var op = new AsyncOperation { scene = name, mode = mode };
            Engine.loads.Add(op);
            return op;
        }
        internal static void Loaded(Scene s, LoadSceneMode m) { if (sceneLoaded != null) Engine.Guard(() => sceneLoaded(s, m)); }
        internal static void Reset() => sceneLoaded = null;
    }
}
