/*
 * Bridges Unity and the current Android activity. Two static CallAndroid overloads call activity
 * methods by name, one returning a string and one passing an int, and both share one cached
 * activity object. Instance handlers store a received token and reply to a first-time query with a
 * 1 or 0 flag.
 */
using UnityEngine;



public class CallBackListener : MonoBehaviour {

    /// <summary>
    /// Fetched by whichever overload runs first, then reused by both.
    /// </summary>
    static AndroidJavaObject jo = null;

    public static string CallAndroid(string func)
    {
        if(jo==null){
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            jo = jc.GetStatic<AndroidJavaObject>("currentActivity");  
            }
        string result=jo.Call<string>(func);
        Debug.Log("CallAndroid    :" + result+ "    time :" + Time.time);
        return result;
    }


    public static void CallAndroid(string func,int isFirstTime)
    {
        if (jo == null)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }
        jo.Call(func, isFirstTime);
    }

    public void OnGetTokenCB(string msg)
    {
        Debug.Log("老子收到token啦      :" + msg + "    time :" + Time.time);
        // Stored before the Lua call so the token is already set when InitMsgToken runs.
        BrilaRex.AppConst.MsgToken = msg;
        BrilaRex.Util.CallMethod("InitAction", "InitMsgToken");
    }

    public void OnUpdateFirstTimeCB(string msg)
    {
        CallAndroid("SetIsFirstTime", BrilaRex.AppConst.isFirstStartTime ? 1 : 0);

    }

}
