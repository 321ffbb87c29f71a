using UnityEngine;
using LuaInterface;

namespace BrilaRex
{
    /// <summary>
    /// Owns the Lua state.
    /// </summary>
    public class LuaManager : BaseManager
    {
        public void InitStart()
        {
        }

        public object[] CallFunction(string funcName, params object[] args)
        {
            return null;
        }

        public void LuaGC()
        {
        }

        public void Close()
        {
        }
    }
}
