using UnityEngine;

namespace BrilaRex
{
    /// <summary>
    /// Base of the managers: the facade and the other managers, looked up on first use.
    /// </summary>
    public class BaseManager : MonoBehaviour
    {
        private AppFacade m_Facade;
        private LuaManager m_LuaMgr;
        private ResourceManager m_ResMgr;
        private NetworkManager m_NetMgr;
        private ThreadManager m_ThreadMgr;
        private UpdateManager m_UpdateMgr;

        protected AppFacade facade
        {
            get
            {
                if (m_Facade == null)
                {
                    m_Facade = AppFacade.Instance;
                }
                return m_Facade;
            }
        }

        protected LuaManager LuaManager
        {
            get
            {
                if (m_LuaMgr == null)
                {
                    m_LuaMgr = facade.GetManager<LuaManager>("LuaManager");
                }
                return m_LuaMgr;
            }
        }

        protected ResourceManager ResManager
        {
            get
            {
                if (m_ResMgr == null)
                {
                    m_ResMgr = facade.GetManager<ResourceManager>("ResourceManager");
                }
                return m_ResMgr;
            }
        }

        protected NetworkManager NetManager
        {
            get
            {
                if (m_NetMgr == null)
                {
                    m_NetMgr = facade.GetManager<NetworkManager>("NetworkManager");
                }
                return m_NetMgr;
            }
        }

        protected ThreadManager ThreadManager
        {
            get
            {
                if (m_ThreadMgr == null)
                {
                    m_ThreadMgr = facade.GetManager<ThreadManager>("ThreadManager");
                }
                return m_ThreadMgr;
            }
        }

        protected UpdateManager UpdateManager
        {
            get
            {
                if (m_UpdateMgr == null)
                {
                    m_UpdateMgr = facade.GetManager<UpdateManager>("UpdateManager");
                }
                return m_UpdateMgr;
            }
        }
    }
}
