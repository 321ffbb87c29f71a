/*
 * Startup component that caps the frame rate at 30 and reads country and language from the Android
 * side into AppConst. It also reports first launch, sends time info, enables the crash-reporting
 * exception handler, and then starts AppFacade.
 */
using LuaInterface;
using UnityEngine;

namespace BrilaRex
{
    public class Main : MonoBehaviour
    {
        private void Awake()
        {
            Application.targetFrameRate = 30;
        }

        void Start()
        {
            AppConst.Contry = CallBackListener.CallAndroid("GetCountry");
            AppConst.Language = CallBackListener.CallAndroid("GetLanguage");
            CallBackListener.CallAndroid("SetIsFirstTime", AppConst.isFirstStartTime ? 1 : 0);
            LuaHelper.SendTimeInfoByHttp(1);

            BuglyAgent.EnableExceptionHandler();

            AppFacade.Instance.StartUp();
        }
    }
}
