// Stand-in for UnityEngine.SceneManagement: loads the scenes that the start registers with Engine.RegisterScene.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode {
        Single,
        Additive
    }

    public struct Scene {
        internal Scene(string name, int buildIndex) {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; private set; }
        public int buildIndex { get; private set; }

        public bool isLoaded {
            get { return name != null; }
        }
    }

    public static class SceneManager {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() {
            return Engine.ActiveScene;
        }

        public static void LoadScene(string sceneName) {
            Engine.RequestScene(sceneName);
        }

        public static void LoadScene(int sceneBuildIndex) {
            Engine.RequestScene(Engine.SceneNames[sceneBuildIndex]);
        }

        internal static void RaiseSceneLoaded(Scene scene) {
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }
    }
}
