using System.Collections.Generic;
using UnityEngine;

namespace BrilaRex
{
    /// <summary>
    /// Receives the states of the connections that are not sockets (EXPNetStateCommand sends the
    /// socket ones to Lua's Network): it logs them and keeps the names connected.
    /// </summary>
    public class NetworkManager : BaseManager
    {
        private List<string> m_connected = new List<string>();

        public void OnConnect(string name)
        {
            Debug.Log("Connect:>" + name);
            if (!m_connected.Contains(name))
            {
                m_connected.Add(name);
            }
        }

        public void OnException(string name)
        {
            Debug.LogWarning("Exception:>" + name);
            m_connected.Remove(name);
        }

        public void OnDisconnect(string name)
        {
            Debug.Log("Disconnect:>" + name);
            m_connected.Remove(name);
        }

        public void Unload()
        {
            Debug.Log("Unload connections:>" + string.Join(",", m_connected.ToArray()));
            m_connected.Clear();
        }
    }
}
