// Stand-in for the Unity engine (UnityEngine.SceneManagement): scene loading at the end of the frame.
// Objects not kept by DontDestroyOnLoad are destroyed, then sceneLoaded lets the host build the new scene.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        // The build's scenes: boot, lobby, ingame.
        public static string[] sceneNames = { "Boot", "Lobby", "Ingame" };
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        static Scene active = new Scene { name = "Boot", buildIndex = 0 };
        internal static int pendingLoad = -1;

        public static Scene GetActiveScene() => active;
        /// <summary>
        /// Only loading by build index is offered, while Unity also loads a scene by its name.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => pendingLoad = sceneBuildIndex;

        internal static void Reset()
        {
            pendingLoad = -1;
            active = new Scene { name = sceneNames[0], buildIndex = 0 };
            sceneLoaded = null;
        }

        internal static void FinishLoad()
        {
            int index = pendingLoad;
            pendingLoad = -1;
            if (index < 0 || index >= sceneNames.Length) { Debug.LogError("Scene " + index + " couldn't be loaded"); return; }
            Host.DestroySceneObjects();
            active = new Scene { name = sceneNames[index], buildIndex = index };
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
