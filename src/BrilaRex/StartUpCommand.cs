/*
 * Starts the application. After an environment check, it registers two socket commands by type
 * name and adds the managers to the facade. It then sends StartFirst once and unregisters it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

//系统初始化
namespace BrilaRex
{
    public class StartUpCommand : ICommand
    {
        public StartUpCommand() { }

        public void Execute(IMessage message)
        {
            // If the environment check fails, nothing is registered and startup stops here.
            if (!Util.CheckEnvironment()) return;
            // Type.GetType with an unqualified name searches only the calling assembly and the
            // core library, and returns null when nothing matches.
            AppFacade.Instance.RegisterCommand("DispatchMessage", Type.GetType("EXPSocketCommand"));
            AppFacade.Instance.RegisterCommand("NetStateMessage", Type.GetType("EXPNetStateCommand"));
            // Every manager is added before StartFirst is sent, so its handler can fetch any of
            // them by name.
            AppFacade.Instance.AddManager<LuaManager>("LuaManager");
            AppFacade.Instance.AddManager<ResourceManager>("ResourceManager");
            AppFacade.Instance.AddManager<ThreadManager>("ThreadManager");
            AppFacade.Instance.AddManager<UpdateManager>("UpdateManager");
            AppFacade.Instance.AddManager<UIManager>("UIManager");
            AppFacade.Instance.AddManager<NetworkManager>("NetworkManager");
            AppFacade.Instance.AddManager<GameSceneManager>("GameSceneManager");
            AppFacade.Instance.AddManager<ConfigManager>("ConfigManager");
            AppFacade.Instance.AddManager<SoundManager>("SoundManager");

            AppFacade.Instance.SendMessageCommand("StartFirst", null, null);
            // Removing StartFirst right after sending it means startup runs that command only
            // once.
            AppFacade.Instance.RemoveMultiCommand(new string[] { "StartFirst" });
        }
    }
}
