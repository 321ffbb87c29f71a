/*
 * Gives the managers shortcuts to the AppFacade singleton and to the other managers it holds, each
 * looked up again by its type name on every read.
 */
using UnityEngine;

namespace BrilaRex
{
    /// <summary>
    /// Base of the managers: the facade and the other managers it holds.
    /// </summary>
    public class BaseManager : MonoBehaviour
    {
        protected AppFacade facade
        {
            get { return AppFacade.Instance; }
        }

        protected LuaManager LuaManager
        {
            // Null until AddManager has registered a manager under this name; each property below
            // reads the same way.
            get { return facade.GetManager<LuaManager>("LuaManager"); }
        }

        protected ResourceManager ResManager
        {
            get { return facade.GetManager<ResourceManager>("ResourceManager"); }
        }

        protected NetworkManager NetManager
        {
            get { return facade.GetManager<NetworkManager>("NetworkManager"); }
        }

        protected ThreadManager ThreadManager
        {
            get { return facade.GetManager<ThreadManager>("ThreadManager"); }
        }

        protected UpdateManager UpdateManager
        {
            get { return facade.GetManager<UpdateManager>("UpdateManager"); }
        }
    }
}
