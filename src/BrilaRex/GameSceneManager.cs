/*
 * Loads one scene at a time asynchronously and keeps the name of the scene active at the time of
 * each request, so BackPreScene can return to it. While a load is in progress, LateUpdate passes
 * the AsyncOperation to the progress callbacks (C# or Lua) each frame. When the load is done it
 * calls the completion callbacks once, disposes the Lua functions and clears the operation. Every
 * request also tells the Lua SoundMgr.SceneChanged which scene is coming.
 */
using LuaInterface;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BrilaRex
{
    public class GameSceneManager : BaseManager
    {
        /// <summary>
        /// Scene that was active when the last load began; BackPreScene targets it.
        /// </summary>
        private string preSceneName;
        private string newSceneName;

        /// <summary>
        /// Non-null only while a load is in progress; LateUpdate clears it once isDone.
        /// </summary>
        private AsyncOperation loadSceneAsync;
        private Action<AsyncOperation> action = null;
        private LuaFunction luafunc = null;
        private Action<AsyncOperation> OnLoaded = null;
        private LuaFunction luaOnLoaded = null;
        /// <summary>
        /// 载入场景
        /// </summary>
        public void LoadScene(string newSceneName, Action<AsyncOperation> action)
        {
            LoadSceneBase(newSceneName, action);
        }

        public void LoadScene(string newSceneName, LuaFunction luafunc)
        {
            LoadSceneBase(newSceneName, null, luafunc);
        }

        /// <summary>
        /// luafunc gets progress each frame; luaOnLoaded is called once at the end and then
        /// disposed.
        /// </summary>
        public void LoadScene(string newSceneName, LuaFunction luafunc, LuaFunction luaOnLoaded)
        {
            Debug.Log(" --- LoadScene --- luafunc , luaOnLoaded ");
            LoadSceneBase(newSceneName, null, luafunc, null, luaOnLoaded);
        }


        /// <summary>
        ///  luaOnLoaded 加载完场景之后的回调
        /// </summary>
        /// <param name="newSceneName"></param>
        /// <param name="action"></param>
        /// <param name="luafunc"></param>
        /// <param name="OnLoaded"></param>
        /// <param name="luaOnLoaded"></param>
        public void LoadSceneBase(string newSceneName, Action<AsyncOperation> action = null, LuaFunction luafunc = null,
                                   Action<AsyncOperation> OnLoaded = null, LuaFunction luaOnLoaded = null)
        {
            // A request for the scene still loading is ignored; once it has loaded, the same
            // scene can be loaded again.
            if (this.newSceneName == newSceneName && loadSceneAsync != null)     //防止双击
            {
                return;
            }

            // A new request replaces all callbacks stored by any earlier one.
            this.newSceneName = newSceneName;
            // Captured before the load starts, so after A→B a BackPreScene loads A and records B
            // as the previous scene.
            preSceneName = Application.loadedLevelName;
            this.action = action;
            this.luafunc = luafunc;
            this.OnLoaded = OnLoaded;
            this.luaOnLoaded = luaOnLoaded;
            loadSceneAsync = SceneManager.LoadSceneAsync(newSceneName);
            AppFacade.Instance.GetManager<LuaManager>("LuaManager").CallFunction("SoundMgr.SceneChanged", newSceneName);
        }

        /// <summary>
        /// Returns 0 when no load is in progress, including after a load has finished and been
        /// cleared.
        /// </summary>
        public float GetProgress() 
        {
            if (loadSceneAsync == null)
            {
                return 0f;
            }

            return loadSceneAsync.progress;
        }

        /// <summary>
        /// 返回前一个场景
        /// </summary>
        public void BackPreScene(Action<AsyncOperation> action = null)
        {
            LoadSceneBase(preSceneName, action);
        }

        public void BackPreScene(LuaFunction luafunc = null)
        {
            LoadSceneBase(preSceneName, null, luafunc);
        }

        public void BackPreScene(Action<AsyncOperation> action = null ,LuaFunction luafunc = null)
        {
            LoadSceneBase(preSceneName, action, luafunc);
        }

        /// <summary>
        /// Progress callbacks also run on the frame the load completes, before the completion
        /// callbacks.
        /// </summary>
        void LateUpdate()
        {
            if (loadSceneAsync != null)
            {
                if (action != null)
                {
                    action(loadSceneAsync);
                } 
                if (luafunc != null)
                {
                    luafunc.Call(loadSceneAsync);
                }

                if (loadSceneAsync.isDone)
                {
                    if (OnLoaded != null)
                    {
                        OnLoaded(loadSceneAsync);
                    }

                    if (luaOnLoaded != null)
                    {
                        luaOnLoaded.Call(loadSceneAsync);
                        // Lua functions are disposed once they have been called for the finished
                        // load.
                        luaOnLoaded.Dispose();
                    }
                    if (luafunc != null)
                    {
                        luafunc.Dispose();
                    }
                    // Clearing the operation stops further callbacks and allows the same scene to
                    // be loaded again.
                    loadSceneAsync = null;
                }
            }
        }
    }
}
