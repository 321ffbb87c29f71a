/*
 * Exposes SocketClient to Lua through tolua#, registering it as a subclass of AbstractConnect. The
 * binding covers a constructor, instance methods, two static methods and the static loggedIn flag.
 * Each callback validates the Lua stack, forwards the call to the C# member and converts
 * exceptions into Lua errors. SendMessage is the only entry that picks among C# overloads, and it
 * chooses by argument count and slot types.
 */
using System;
using LuaInterface;

public class BrilaRex_SocketClientWrap
{
    public static void Register(LuaState L)
    {
        L.BeginClass(typeof(BrilaRex.SocketClient), typeof(BrilaRex.AbstractConnect), null);
        L.RegFunction("SendMessage", SendMessage);
        L.RegFunction("OnReceivedMessage", OnReceivedMessage);
        L.RegFunction("Close", Close);
        L.RegFunction("SendConnect", SendConnect);
        L.RegFunction("AddMessage", AddMessage);
        L.RegFunction("DispatcherMSGEvent", DispatcherMSGEvent);
        L.RegFunction("OnSendHeart", OnSendHeart);
        L.RegFunction("AddMsgSn", AddMsgSn);
        // "New" is bound to the constructor wrapper, so scripts create instances with
        // SocketClient.New().
        L.RegFunction("New", _CreateBrilaRex_SocketClient);
        L.RegFunction("__tostring", ToLua.op_ToString);
        L.RegVar("loggedIn", get_loggedIn, set_loggedIn);
        L.EndClass();
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _CreateBrilaRex_SocketClient(IntPtr L)
    {
        try
        {
            int count = LuaDLL.lua_gettop(L);

            // Only the parameterless constructor is exposed. Passing any argument makes New raise
            // a Lua error instead of ignoring the extra values.
            if (count == 0)
            {
                BrilaRex.SocketClient obj = new BrilaRex.SocketClient();
                ToLua.PushObject(L, obj);
                return 1;
            }
            else
            {
                return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: BrilaRex.SocketClient.New");
            }
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int SendMessage(IntPtr L)
    {
        try
        {
            int count = LuaDLL.lua_gettop(L);

            // The overload is chosen by slot count first, and CheckTypes then vets each slot from
            // index 1. Three matching slots go to the two-argument overload; four slots ending in
            // a boolean go to the three-argument one.
            if (count == 3 && TypeChecker.CheckTypes(L, 1, typeof(BrilaRex.SocketClient), typeof(short), typeof(byte[])))
            {
                BrilaRex.SocketClient obj = (BrilaRex.SocketClient)ToLua.ToObject(L, 1);
                // Slot 2 has already passed CheckTypes, so the unchecked lua_tonumber read is
                // used. The cast to short then drops any fraction.
                short arg0 = (short)LuaDLL.lua_tonumber(L, 2);
                byte[] arg1 = ToLua.CheckByteBuffer(L, 3);
                obj.SendMessage(arg0, arg1);
                return 0;
            }
            else if (count == 4 && TypeChecker.CheckTypes(L, 1, typeof(BrilaRex.SocketClient), typeof(short), typeof(byte[]), typeof(bool)))
            {
                BrilaRex.SocketClient obj = (BrilaRex.SocketClient)ToLua.ToObject(L, 1);
                short arg0 = (short)LuaDLL.lua_tonumber(L, 2);
                byte[] arg1 = ToLua.CheckByteBuffer(L, 3);
                // CheckTypes already required a boolean in slot 4, so lua_toboolean simply reads
                // its value.
                bool arg2 = LuaDLL.lua_toboolean(L, 4);
                obj.SendMessage(arg0, arg1, arg2);
                return 0;
            }
            else
            {
                // Any other combination ends here with a Lua error naming the method, for example
                // two slots or a non-numeric second slot.
                return LuaDLL.luaL_throw(L, "invalid arguments to method: BrilaRex.SocketClient.SendMessage");
            }
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int OnReceivedMessage(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 2);
            BrilaRex.SocketClient obj = (BrilaRex.SocketClient)ToLua.CheckObject(L, 1, typeof(BrilaRex.SocketClient));
            // The second slot must hold an object assignable to IReader, or CheckObject raises a
            // Lua error.
            BrilaRex.IReader arg0 = (BrilaRex.IReader)ToLua.CheckObject(L, 2, typeof(BrilaRex.IReader));
            obj.OnReceivedMessage(arg0);
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int Close(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 1);
            BrilaRex.SocketClient obj = (BrilaRex.SocketClient)ToLua.CheckObject(L, 1, typeof(BrilaRex.SocketClient));
            obj.Close();
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int SendConnect(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 1);
            BrilaRex.SocketClient obj = (BrilaRex.SocketClient)ToLua.CheckObject(L, 1, typeof(BrilaRex.SocketClient));
            obj.SendConnect();
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int AddMessage(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 2);
            // AddMessage is static, so there is no receiver. Slot 1 is the int key and slot 2 the
            // ByteBuffer, and Lua calls it with a dot rather than a colon.
            int arg0 = (int)LuaDLL.luaL_checknumber(L, 1);
            BrilaRex.ByteBuffer arg1 = (BrilaRex.ByteBuffer)ToLua.CheckObject(L, 2, typeof(BrilaRex.ByteBuffer));
            BrilaRex.SocketClient.AddMessage(arg0, arg1);
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int DispatcherMSGEvent(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 1);
            BrilaRex.SocketClient obj = (BrilaRex.SocketClient)ToLua.CheckObject(L, 1, typeof(BrilaRex.SocketClient));
            obj.DispatcherMSGEvent();
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int OnSendHeart(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 1);
            BrilaRex.SocketClient obj = (BrilaRex.SocketClient)ToLua.CheckObject(L, 1, typeof(BrilaRex.SocketClient));
            obj.OnSendHeart();
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int AddMsgSn(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 1);
            // AddMsgSn is also static. Its single slot is the number itself, truncated to int.
            int arg0 = (int)LuaDLL.luaL_checknumber(L, 1);
            BrilaRex.SocketClient.AddMsgSn(arg0);
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_loggedIn(IntPtr L)
    {
        try
        {
            // loggedIn is a static field, so no receiver is read from the stack and one value is
            // shared by every SocketClient.
            LuaDLL.lua_pushboolean(L, BrilaRex.SocketClient.loggedIn);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_loggedIn(IntPtr L)
    {
        try
        {
            // The new value is read from index 2; this setter does not read index 1.
            bool arg0 = LuaDLL.luaL_checkboolean(L, 2);            
            BrilaRex.SocketClient.loggedIn = arg0;
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
}
