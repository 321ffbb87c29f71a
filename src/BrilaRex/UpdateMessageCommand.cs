/*
 * Handles update state messages by casting the body to UpdateInfo and branching on its state. The
 * start state shows loading, reports 5 and begins the download. The choice state sets the
 * download-agreement flag, and the error state logs the message. The complete state sends a
 * one-time Adjust event, unregisters the update commands, initialises the Lua and config managers,
 * then sends StartLogin.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace BrilaRex {
    /// <summary>
    /// 更新消息命令
    /// </summary>
    public class UpdateMessageCommand : ICommand {
        public UpdateMessageCommand() { }

        public void Execute(IMessage message) {
            UpdateInfo updateInfo = (UpdateInfo)message.Body;
            switch (updateInfo.state) {
                case UpdateState.choice:
                    ELTools.ResourcesChecker.agreeDownLoad = true;
                    break;
                case UpdateState.complete:
                    // GetInt returns 0 when the key is absent, so the event fires until
                    // isFirstTime is stored as 1.
                    if (PlayerPrefs.GetInt("isFirstTime",0) == 0)  //相当于第一次下载更新
                    {
                        LuaHelper.SendAdjustEvent("ADJUST_EVENT_TOKEN", 0d); //第一次下载更新以后发送Adjust
                        PlayerPrefs.SetInt("isFirstTime", 1);
                    }
                    //欢迎界面管理器成功初始化完成
                    AppFacade.Instance.RemoveMultiCommand(new string[] { "UpdateMessage" });
                    AppFacade.Instance.RemoveMultiCommand(new string[] { "UpdateProgress" });

                    // These managers are initialised before StartLogin is sent, so its handler
                    // finds them ready.
                    AppFacade.Instance.GetManager<LuaManager>("LuaManager").InitStart();
                    AppFacade.Instance.GetManager<ConfigManager>("ConfigManager").InitStart();
                    AppFacade.Instance.SendMessageCommand("StartLogin", null, null);
                    LuaHelper.SendTimeInfoByHttp(6);  //发送给后台 排除主播前停止更新且中途退出渠道包
                    break;
                case UpdateState.error:
                    Debug.LogError(updateInfo.message);
                    break;
                case UpdateState.start:
                    FirstPage.Instance.ShowLoading();
                    LuaHelper.SendTimeInfoByHttp(5);
                    AppFacade.Instance.GetManager<UpdateManager>("UpdateManager").DownloadStart();
                    break;
            }
        }
    }
}
