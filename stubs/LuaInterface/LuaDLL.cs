// Stand-in for ToLua's LuaInterface over KeraLua: the few raw stack calls the wraps make. The
// checks throw and the errors are recorded, never raised here: see LuaState's trampoline.
using System;
using KeraLua;

namespace LuaInterface
{
    public static class LuaDLL
    {
        public static int lua_gettop(IntPtr luaState)
        {
            return Lua.FromIntPtr(luaState).GetTop();
        }

        public static double lua_tonumber(IntPtr luaState, int idx)
        {
            return Lua.FromIntPtr(luaState).ToNumber(idx);
        }

        public static bool lua_toboolean(IntPtr luaState, int idx)
        {
            return Lua.FromIntPtr(luaState).ToBoolean(idx);
        }

        public static void lua_pushboolean(IntPtr luaState, bool value)
        {
            Lua.FromIntPtr(luaState).PushBoolean(value);
        }

        public static void lua_pushinteger(IntPtr luaState, int n)
        {
            Lua.FromIntPtr(luaState).PushInteger(n);
        }

        public static void lua_pushnumber(IntPtr luaState, double number)
        {
            Lua.FromIntPtr(luaState).PushNumber(number);
        }

        public static void lua_pushstring(IntPtr luaState, string str)
        {
            Lua.FromIntPtr(luaState).PushString(str);
        }

        // Like Lua's own: a number or a string convertible to one.
        public static double luaL_checknumber(IntPtr luaState, int stackPos)
        {
            Lua lua;
            LuaState state = LuaState.Get(luaState, out lua);
            double? d = lua.ToNumberX(stackPos);
            if (!d.HasValue)
                throw state.ArgError(lua, stackPos, "number");
            return d.Value;
        }

        public static bool luaL_checkboolean(IntPtr luaState, int stackPos)
        {
            Lua lua;
            LuaState state = LuaState.Get(luaState, out lua);
            if (lua.Type(stackPos) != LuaType.Boolean)
                throw state.ArgError(lua, stackPos, "boolean");
            return lua.ToBoolean(stackPos);
        }

        // Records the error for the Lua side to raise when the C# function returns.
        public static int luaL_throw(IntPtr luaState, string message)
        {
            Lua lua;
            LuaState.Get(luaState, out lua).SetPendingError(message);
            return 0;
        }

        public static int toluaL_exception(IntPtr L, Exception e, string msg = null)
        {
            Lua lua;
            LuaState.Get(L, out lua).SetPendingError(msg ?? (e != null ? e.Message : "C# exception"));
            return 0;
        }
    }
}
