using UnityEngine;

namespace BrilaRex
{
    public class NetworkManager : BaseManager
    {
        public void OnConnect(string name)
        {
        }

        public void OnException(string name)
        {
        }

        public void OnDisconnect(string name)
        {
        }

        public void Unload()
        {
        }
    }
}
