using LuaInterface;
using UnityEngine;
using UnityEngine.UI;

namespace EL_Helper
{
    public class EL_BlurScreen : MonoBehaviour
    {
        public void StartGradualBlur(string imageName, Image img, Color fadeTo, LuaFunction afterCapture, float blurTime, int intensity, int blurRadius, float samplerRate)
        {
        }

        public void StopBlur()
        {
        }
    }
}
