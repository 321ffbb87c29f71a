using UnityEngine;
using LuaInterface;

namespace BrilaRex
{
    /// <summary>
    /// Owns the Lua state: it runs the game's Lua from the data folder and calls into it.
    /// </summary>
    public class LuaManager : BaseManager
    {
        private LuaState lua;

        /// <summary>
        /// Creates the state, binds the wraps, runs Main.lua from the downloaded Lua folder and
        /// calls its Main. A state started before is closed first.
        /// </summary>
        public void InitStart()
        {
            Close();
            lua = new LuaState();
            lua.AddSearchPath(Util.DataPath + ELTools.PackageConfig.LuaTempPath);
            lua.Start();
            LuaBinder.Bind(lua);
            lua.DoFile("Main.lua");
            CallFunction("Main");
        }

        /// <summary>
        /// Calls a Lua function by its dotted name and answers its results; null when Lua is not
        /// started or there is no such function.
        /// </summary>
        public object[] CallFunction(string funcName, params object[] args)
        {
            if (lua == null) return null;
            LuaFunction func = lua.GetFunction(funcName);
            if (func == null) return null;
            object[] result = func.Call(args);
            func.Dispose();
            return result;
        }

        /// <summary>
        /// Lua's tick, as ToLua's looper gives it: the global Update each frame when Lua defines
        /// one, so Lua can pump its connections' DispatcherMSGEvent.
        /// </summary>
        void Update()
        {
            CallFunction("Update");
        }

        public void LuaGC()
        {
            if (lua != null) lua.DoString("collectgarbage()");
        }

        public void Close()
        {
            if (lua != null)
            {
                lua.Dispose();
                lua = null;
            }
        }
    }
}
