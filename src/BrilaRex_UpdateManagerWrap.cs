/// <summary>
/// Exposes BrilaRex.UpdateManager to Lua through ToLua. Register builds the Lua class table, and
/// each private static callback serves one Lua call. A callback reads the manager instance from
/// stack slot 1 and any argument from slot 2, calls the method or reads or writes the field, and
/// pushes any result. It returns how many values it pushed. Any managed exception is caught and
/// handed to toluaL_exception, so a failure surfaces as a Lua error and does not escape the native
/// callback.
/// </summary>
public class BrilaRex_UpdateManagerWrap
{
    /// <summary>
    /// Has no state; Register and every callback are static, so an instance is never needed.
    /// </summary>
    public BrilaRex_UpdateManagerWrap()
    {
    }
    public static void Register(LuaInterface.LuaState L)
    {
        // Every RegFunction and RegVar below must sit between BeginClass and EndClass. BaseManager
        // is passed as the base type so this class table is linked to that base's registration.
        L.BeginClass(typeof(BrilaRex.UpdateManager), typeof(BrilaRex.BaseManager), null);
        L.RegFunction("OnUpdateResourceHaveStat", OnUpdateResourceHaveStat);
        L.RegFunction("DownloadStart", DownloadStart);
        L.RegFunction("OnDownloadResource", OnDownloadResource);
        L.RegFunction("OnUpdateResource", OnUpdateResource);
        L.RegFunction("OnDownloadFile", OnDownloadFile);
        // Lua's == on two of these objects comes here instead of comparing userdata identity;
        // __tostring reuses ToLua's shared helper.
        L.RegFunction("__eq", op_Equality);
        L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
        // Each RegVar pairs a getter and a setter, so Lua can both read and assign the field with
        // plain dot syntax.
        L.RegVar("DLS", get_DLS, set_DLS);
        L.RegVar("downloadSign", get_downloadSign, set_downloadSign);
        L.RegVar("url", get_url, set_url);
        L.EndClass();
    }
    [LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
    static private int OnUpdateResourceHaveStat(System.IntPtr L)
    {
        try
        {
            // Exactly one argument is allowed, the instance, as passed by a colon call such as
            // mgr:OnUpdateResourceHaveStat(). Any other count raises a Lua error.
            LuaInterface.ToLua.CheckArgsCount(L, 1);
            // CheckObject raises a Lua error when slot 1 is not an UpdateManager, before the
            // method is touched.
            BrilaRex.UpdateManager obj = (BrilaRex.UpdateManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(BrilaRex.UpdateManager));
            System.Collections.IEnumerator o = obj.OnUpdateResourceHaveStat();
            LuaInterface.ToLua.Push(L, o);
            // Returns 1 because exactly one value, the enumerator, was pushed.
            return 1;
        }
        catch (System.Exception e)
        {
            // Returns whatever toluaL_exception returns, so Lua receives the error rather than a
            // normal result.
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }
    [LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
    static private int DownloadStart(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 1);
            BrilaRex.UpdateManager obj = (BrilaRex.UpdateManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(BrilaRex.UpdateManager));
            obj.DownloadStart();
            // Returns 0 because DownloadStart yields nothing to push.
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }
    [LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
    static private int OnDownloadResource(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 1);
            BrilaRex.UpdateManager obj = (BrilaRex.UpdateManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(BrilaRex.UpdateManager));
            System.Collections.IEnumerator o = obj.OnDownloadResource();
            LuaInterface.ToLua.Push(L, o);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }
    [LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
    static private int OnUpdateResource(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 1);
            BrilaRex.UpdateManager obj = (BrilaRex.UpdateManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(BrilaRex.UpdateManager));
            System.Collections.IEnumerator o = obj.OnUpdateResource();
            LuaInterface.ToLua.Push(L, o);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }
    [LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
    static private int OnDownloadFile(System.IntPtr L)
    {
        try
        {
            // Takes two arguments: the instance, then the list.
            LuaInterface.ToLua.CheckArgsCount(L, 2);
            BrilaRex.UpdateManager obj = (BrilaRex.UpdateManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(BrilaRex.UpdateManager));
            // The second argument must already be a List<object> object. CheckObject raises a Lua
            // error for anything else, including a plain Lua table.
            System.Collections.Generic.List<object> arg0 = (System.Collections.Generic.List<object>)LuaInterface.ToLua.CheckObject(L, 2, typeof(System.Collections.Generic.List<object>));
            obj.OnDownloadFile(arg0);
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }
    [LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
    static private int op_Equality(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 2);
            // ToObject does no type check here. If either operand is not a UnityEngine.Object, the
            // cast throws and the catch reports it.
            UnityEngine.Object arg0 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
            UnityEngine.Object arg1 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
            // Uses Unity's overloaded ==, so a destroyed object compares equal to nil.
            bool o = arg0 == arg1;
            LuaInterface.LuaDLL.lua_pushboolean(L, o);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }
    [LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
    static private int get_DLS(System.IntPtr L)
    {
        // o is declared outside the try so the catch can see whether slot 1 held nil.
        object o = null;
        try
        {
            // Unlike the methods above, field access reads slot 1 without a type check. A wrong
            // type fails at the cast, and that exception's own message is reported.
            o = LuaInterface.ToLua.ToObject(L, 1);
            BrilaRex.UpdateManager obj = (BrilaRex.UpdateManager)o;
            // If slot 1 was nil, the cast of null succeeds and this access throws. The catch then
            // sees o == null and reports "attempt to index DLS on a nil value" in place of the raw
            // exception text.
            string ret = obj.DLS;
            LuaInterface.LuaDLL.lua_pushstring(L, ret);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index DLS on a nil value" : e.Message);
        }
    }
    [LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
    static private int get_downloadSign(System.IntPtr L)
    {
        object o = null;
        try
        {
            o = LuaInterface.ToLua.ToObject(L, 1);
            BrilaRex.UpdateManager obj = (BrilaRex.UpdateManager)o;
            int ret = obj.downloadSign;
            // The int field is pushed as a Lua integer.
            LuaInterface.LuaDLL.lua_pushinteger(L, ret);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index downloadSign on a nil value" : e.Message);
        }
    }
    [LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
    static private int get_url(System.IntPtr L)
    {
        object o = null;
        try
        {
            o = LuaInterface.ToLua.ToObject(L, 1);
            BrilaRex.UpdateManager obj = (BrilaRex.UpdateManager)o;
            string ret = obj.url;
            LuaInterface.LuaDLL.lua_pushstring(L, ret);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index url on a nil value" : e.Message);
        }
    }
    [LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
    static private int set_DLS(System.IntPtr L)
    {
        object o = null;
        try
        {
            o = LuaInterface.ToLua.ToObject(L, 1);
            BrilaRex.UpdateManager obj = (BrilaRex.UpdateManager)o;
            // CheckString raises a Lua error when the value being assigned is not a string, and
            // DLS keeps its old value.
            string arg0 = LuaInterface.ToLua.CheckString(L, 2);
            obj.DLS = arg0;
            return 0;
        }
        catch (System.Exception e)
        {
            // As in the getter, an assignment through a nil object gets the index-on-nil message.
            return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index DLS on a nil value" : e.Message);
        }
    }
    [LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
    static private int set_downloadSign(System.IntPtr L)
    {
        object o = null;
        try
        {
            o = LuaInterface.ToLua.ToObject(L, 1);
            BrilaRex.UpdateManager obj = (BrilaRex.UpdateManager)o;
            // luaL_checknumber returns a double, and the cast truncates toward zero. For example,
            // 3.9 is stored as 3 and -2.5 as -2.
            int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
            obj.downloadSign = arg0;
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index downloadSign on a nil value" : e.Message);
        }
    }
    [LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
    static private int set_url(System.IntPtr L)
    {
        object o = null;
        try
        {
            o = LuaInterface.ToLua.ToObject(L, 1);
            BrilaRex.UpdateManager obj = (BrilaRex.UpdateManager)o;
            // The new url must be a string; otherwise a Lua error is raised before the field is
            // written.
            string arg0 = LuaInterface.ToLua.CheckString(L, 2);
            obj.url = arg0;
            return 0;
        }
        catch (System.Exception e)
        {
            // A nil receiver yields "attempt to index url on a nil value"; other failures keep the
            // exception's message.
            return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index url on a nil value" : e.Message);
        }
    }
}
