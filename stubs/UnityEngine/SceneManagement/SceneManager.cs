// Stand-in for UnityEngine.SceneManagement: a scene is only a name. Loading one progresses over a
// few frames, then destroys what was not kept with DontDestroyOnLoad.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_Name;

        public string name { get { return m_Name; } }
    }

    public class SceneManager
    {
        /// <summary>
        /// Frames a load takes, so that its progress can be seen.
        /// </summary>
        const int LoadFrames = 3;
        static string s_ActiveScene = "Main";
        static AsyncOperation s_Loading;
        static string s_LoadingName;
        static int s_LoadingFrame;

        public static Scene GetActiveScene()
        {
            return new Scene { m_Name = s_ActiveScene };
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            s_Loading = new AsyncOperation();
            s_LoadingName = sceneName;
            s_LoadingFrame = 0;
            return s_Loading;
        }

        internal static void Step()
        {
            if (s_Loading == null) return;
            s_LoadingFrame++;
            if (s_LoadingFrame < LoadFrames)
            {
                s_Loading.m_Progress = 0.9f * s_LoadingFrame / LoadFrames;
                return;
            }
            EngineLoop.UnloadScene();
            s_ActiveScene = s_LoadingName;
            s_Loading.m_Progress = 1f;
            s_Loading.m_IsDone = true;
            s_Loading = null;
        }

        internal static void Reset()
        {
            s_ActiveScene = "Main";
            s_Loading = null;
        }
    }
}
