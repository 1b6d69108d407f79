// Stand-in for UnityEngine.SceneManagement: scenes are built from the host's scene table.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Hosting;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal int Handle;
        internal string SceneName;

        public string name => SceneName;

        public int handle => Handle;

        public bool isLoaded
        {
            get
            {
                var handle = Handle;
                return handle != 0 && SceneManager.Loaded.Any(s => s.Handle == handle);
            }
        }

        public bool IsValid() => Handle != 0;

        public GameObject[] GetRootGameObjects()
        {
            var handle = Handle;
            return PlayerLoop.LiveGameObjects().Where(g => g.transform.parent == null && g.OwnScene.Handle == handle).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.Handle == b.Handle;

        public static bool operator !=(Scene a, Scene b) => a.Handle != b.Handle;

        public override bool Equals(object obj) => obj is Scene s && s.Handle == Handle;

        public override int GetHashCode() => Handle;
    }

    public static class SceneManager
    {
        internal static readonly List<Scene> Loaded = new List<Scene>();
        private static readonly List<KeyValuePair<string, LoadSceneMode>> Pending = new List<KeyValuePair<string, LoadSceneMode>>();
        private static readonly List<AsyncOperation> PendingOperations = new List<AsyncOperation>();
        private static int _nextHandle = 2;
        private static Scene _active;

        /// <summary>Where DontDestroyOnLoad moves objects: kept across single loads.</summary>
        internal static readonly Scene DontDestroyOnLoadScene = new Scene { Handle = -1, SceneName = "DontDestroyOnLoad" };

        static SceneManager()
        {
            ResetScenes();
        }

        internal static void ResetScenes()
        {
            Loaded.Clear();
            Pending.Clear();
            PendingOperations.Clear();
            _active = new Scene { Handle = 1, SceneName = "Untitled" };
            Loaded.Add(_active);
        }

        public static int sceneCount => Loaded.Count;

        public static Scene GetActiveScene() => _active;

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            _active = scene;
            return true;
        }

        public static Scene GetSceneAt(int index) => Loaded[index];

        public static Scene GetSceneByName(string name) => Loaded.FirstOrDefault(s => s.SceneName == name);

        /// <summary>The scene is loaded at the start of the next frame, as in the engine.</summary>
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
            PendingOperations.Add(null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            Pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
            PendingOperations.Add(operation);
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded) return null;
            var operation = new AsyncOperation();
            Unload(scene);
            operation.Complete();
            return operation;
        }

        private static void Unload(Scene scene)
        {
            foreach (var root in scene.GetRootGameObjects()) PlayerLoop.DestroyNow(root);
            Loaded.RemoveAll(s => s.Handle == scene.Handle);
            if (_active.Handle == scene.Handle && Loaded.Count > 0) _active = Loaded[0];
        }

        internal static void ProcessPendingLoads()
        {
            while (Pending.Count > 0)
            {
                var load = Pending[0];
                var operation = PendingOperations[0];
                Pending.RemoveAt(0);
                PendingOperations.RemoveAt(0);
                LoadNow(load.Key, load.Value);
                operation?.Complete();
            }
        }

        /// <summary>Builds the scene's root objects from the table at once (the host's first scene).</summary>
        public static void LoadNow(string sceneName, LoadSceneMode mode)
        {
            if (!Prefabs.HasScene(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var scene in Loaded.ToList()) Unload(scene);
            }
            var previous = _active;
            var loaded = new Scene { Handle = _nextHandle++, SceneName = sceneName };
            Loaded.Add(loaded);
            _active = loaded;
            // every root object exists before the first Awake runs
            var roots = Prefabs.SceneRoots(sceneName).Select(root =>
            {
                var go = Prefabs.Build(root.Name, root.Components, false, false);
                if (root.Shared) Prefabs.Share(go);
                if (root.OnClick != null) Prefabs.AddPersistentCall(go, root.OnClick);
                return go;
            }).ToList();
            foreach (var root in roots) root.SetActive(true);
            if (mode == LoadSceneMode.Additive && previous.isLoaded) _active = previous;
        }
    }
}
