// Stand-in for Unity's UnityEngine.SceneManagement: loading a scene runs the builder that the host registered for
// its index or name (Engine.RegisterScene); a single load destroys what was not marked DontDestroyOnLoad.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        private readonly Engine.SceneData data;

        internal Scene(Engine.SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data?.name; }
        }

        public int buildIndex
        {
            get { return data == null ? -1 : data.buildIndex; }
        }

        public bool isLoaded
        {
            get { return data != null && data.isLoaded; }
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene(Engine.ActiveScene);
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(Engine.FindScene(name));
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(Engine.SceneName(sceneBuildIndex), LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.QueueLoad(() => Engine.LoadSceneNow(sceneName, mode == LoadSceneMode.Additive));
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return LoadSceneAsync(Engine.SceneName(sceneBuildIndex), LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            Action step = null;
            step = () =>
            {
                if (op.allowSceneActivation)
                {
                    // The whole scene is built in this single queued step; in Unity an async load
                    // spreads over several frames while progress rises toward 0.9.
                    Engine.LoadSceneNow(sceneName, mode == LoadSceneMode.Additive);
                    op.Complete();
                }
                else
                {
                    op.progressValue = 0.9f;
                    Engine.QueueLoad(step);
                }
            };
            Engine.QueueLoad(step);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.QueueLoad(() =>
            {
                Engine.SceneData scene = Engine.FindScene(sceneName);
                if (scene != null)
                {
                    Engine.UnloadSceneNow(scene);
                }
                op.Complete();
            });
            return op;
        }
    }
}
