// Stand-in for UnityEngine.SceneManagement: loads the scenes that the start registers with Engine.RegisterScene.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode {
        Single,
        Additive
    }

    public struct Scene {
        internal Scene(string name) {
            this.name = name;
        }

        public string name { get; private set; }
    }

    public static class SceneManager {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() {
            return Engine.ActiveScene;
        }

        public static void LoadScene(string sceneName) {
            Engine.RequestScene(sceneName);
        }

        internal static void RaiseSceneLoaded(Scene scene) {
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }
    }
}
