// Stand-in for the Unity engine's UnityEngine.SceneManagement: the scenes that the host registers,
// loaded additively or alone, unloaded, and one of them active. Unity is not on this machine.
using System.Collections.Generic;

namespace UnityEngine
{
    internal class SceneData
    {
        public string name;
        public int buildIndex;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data == null ? null : data.name; }
        }

        public int buildIndex
        {
            get { return data == null ? -1 : data.buildIndex; }
        }

        public bool isLoaded
        {
            get { return data != null && Engine.loadedScenes.Contains(data); }
        }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Engine.allObjects)
                if (go.transform.parent == null && go.sceneData == data)
                    roots.Add(go);
            return roots.ToArray();
        }
    }

    public static class SceneManager
    {
        public static int sceneCount
        {
            get { return Engine.loadedScenes.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(Engine.activeScene);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
                return false;
            Engine.activeScene = scene.data;
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(Engine.loadedScenes[index]);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // Loads the scene at once and returns an operation that is already done, unlike Unity,
            // where the load finishes on a later frame.
            Engine.LoadScene(sceneName, mode);
            return new AsyncOperation { isDone = true };
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            // Unloads at once and returns a done operation, while Unity finishes unloading on
            // later frames.
            foreach (SceneData scene in Engine.loadedScenes.ToArray())
                if (scene.buildIndex == sceneBuildIndex)
                    Engine.UnloadScene(scene);
            return new AsyncOperation { isDone = true };
        }
    }
}
