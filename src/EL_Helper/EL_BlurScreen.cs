using System.Collections;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;

namespace EL_Helper
{
    /// <summary>
    /// The gradual screen blur behind popups, on the UI camera. There is no renderer here, so
    /// nothing is captured or blurred and the image name and blur settings go unused: the image
    /// fades toward fadeTo over blurTime, then afterCapture is called.
    /// </summary>
    public class EL_BlurScreen : MonoBehaviour
    {
        private LuaFunction m_afterCapture;

        /// <summary>
        /// A blur still running is stopped first; only one runs at a time.
        /// </summary>
        public void StartGradualBlur(string imageName, Image img, Color fadeTo, LuaFunction afterCapture, float blurTime, int intensity, int blurRadius, float samplerRate)
        {
            StopBlur();
            m_afterCapture = afterCapture;
            StartCoroutine(GradualBlur(img, fadeTo, blurTime));
        }

        /// <summary>
        /// Ends the blur where it is; its afterCapture is never called.
        /// </summary>
        public void StopBlur()
        {
            StopAllCoroutines();
            if (m_afterCapture != null)
            {
                m_afterCapture.Dispose();
                m_afterCapture = null;
            }
        }

        private IEnumerator GradualBlur(Image img, Color fadeTo, float blurTime)
        {
            Color from = img.color;
            for (float t = 0f; t < blurTime; t += Time.deltaTime)
            {
                img.color = Color.Lerp(from, fadeTo, t / blurTime);
                yield return null;
            }
            img.color = fadeTo;
            LuaFunction afterCapture = m_afterCapture;
            m_afterCapture = null;
            if (afterCapture != null)
            {
                afterCapture.Call();
                afterCapture.Dispose();
            }
        }
    }
}
