/*
 * Base for UI views: ShowView zeroes the RectTransform offsets so the view fills its anchor area,
 * and subclasses extend ShowView and Reset.
 */
using UnityEngine;

namespace EL_Helper
{
    public class EL_View : MonoBehaviour
    {
        protected RectTransform m_mainRectTransform;

        /// <summary>
        /// Looks up the RectTransform on first use and caches it.
        /// </summary>
        protected RectTransform RectTran
        {
            get
            {
                if (m_mainRectTransform == null)
                {
                    m_mainRectTransform = GetComponent<RectTransform>();
                }
                return m_mainRectTransform;
            }
        }
        
        public virtual void ShowView()
        {
            RectTran.offsetMin = Vector2.zero;
            RectTran.offsetMax = Vector2.zero;
        }

        public virtual void Reset()
        {
           
        }
    }
}
