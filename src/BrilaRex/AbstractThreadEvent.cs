/*
 * Base for events run on a worker thread: a subclass reads its inputs from evParams and does its
 * work in UpdateEvent, reaching the application facade through the property below.
 */
using System.Collections.Generic;
using System.Net.Sockets;

/// <summary>
/// 线程事件
/// </summary>
namespace BrilaRex
{
    public abstract class AbstractThreadEvent
    {
        
        private AppFacade m_Facade;

        protected AppFacade facade
        {
            get
            {
                // Fetched on first use and cached, so each later read returns the same facade.
                if (m_Facade == null)
                {
                    m_Facade = AppFacade.Instance;
                }
                return m_Facade;
            }
        }

        /// <summary>
        /// 事件名
        /// </summary>
        public string Key;
        /// <summary>
        /// 事件参数
        /// </summary>
        public List<object> evParams = new List<object>();

        /// <summary>
        /// 开始线程事件
        /// </summary>
        public abstract void UpdateEvent();
    }
}
