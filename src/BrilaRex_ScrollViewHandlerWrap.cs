/*
 * Exposes the ScrollViewHandler component to Lua through tolua#. Register declares the Lua class
 * and binds each Lua name to a static callback. Each callback reads its arguments from the Lua
 * stack, calls the matching C# member and pushes any result back. The return value is the number
 * of results left on the stack: 0 for void calls and setters, 1 for getters, GetItemByIndex and
 * equality. Exceptions never pass into native code, because each one is caught and turned into a
 * Lua error by toluaL_exception. Register must run against a LuaState before scripts use these
 * names.
 */
using System;
using LuaInterface;

public class BrilaRex_ScrollViewHandlerWrap
{
    public static void Register(LuaState L)
    {
        // MonoBehaviour is given as the base type, so the Lua class is declared as deriving from
        // it rather than standing alone.
        L.BeginClass(typeof(BrilaRex.ScrollViewHandler), typeof(UnityEngine.MonoBehaviour), null);
        // Each RegFunction pairs a Lua-visible name with a callback below. Scripts call the
        // string, not the C# method name, so renaming either side alone breaks the link.
        L.RegFunction("Init", Init);
        L.RegFunction("LinkToResMgr", LinkToResMgr);
        L.RegFunction("SetCellCount", SetCellCount);
        L.RegFunction("ScrollTo", ScrollTo);
        L.RegFunction("GetItemByIndex", GetItemByIndex);
        // Binding the __eq metamethod makes Lua's == on two of these userdata values run
        // op_Equality instead of a raw userdata comparison.
        L.RegFunction("__eq", op_Equality);
        L.RegFunction("__tostring", ToLua.op_ToString);
        // RegVar takes a getter and a setter, so reading obj.cellWidth in Lua runs get_cellWidth
        // and assigning to it runs set_cellWidth.
        L.RegVar("cellWidth", get_cellWidth, set_cellWidth);
        L.RegVar("cellHeight", get_cellHeight, set_cellHeight);
        L.RegVar("cellWidthSpace", get_cellWidthSpace, set_cellWidthSpace);
        L.RegVar("cellHeightSpace", get_cellHeightSpace, set_cellHeightSpace);
        L.RegVar("maskAdjustX", get_maskAdjustX, set_maskAdjustX);
        L.RegVar("maskAdjustY", get_maskAdjustY, set_maskAdjustY);
        L.RegVar("perLineMaxCount", get_perLineMaxCount, set_perLineMaxCount);
        // EndClass closes the block opened by BeginClass. Every registration between the two
        // belongs to this class.
        L.EndClass();
    }

    /// <summary>
    /// The attribute lets this static method be handed to native Lua as a callback on ahead-of-time
    /// compiled platforms such as IL2CPP.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int Init(IntPtr L)
    {
        try
        {
            // Exactly four stack slots are required: the handler at index 1 and three arguments.
            // Any other count raises a Lua error before the object is touched.
            ToLua.CheckArgsCount(L, 4);
            BrilaRex.ScrollViewHandler obj = (BrilaRex.ScrollViewHandler)ToLua.CheckObject(L, 1, typeof(BrilaRex.ScrollViewHandler));
            // Slots 2 and 3 must both hold Lua functions. They are passed to Init as LuaFunction
            // references, not invoked here.
            LuaFunction arg0 = ToLua.CheckLuaFunction(L, 2);
            LuaFunction arg1 = ToLua.CheckLuaFunction(L, 3);
            // The Lua number is truncated toward zero by the int cast, so 3.9 arrives as 3 and
            // -1.5 arrives as -1.
            int arg2 = (int)LuaDLL.luaL_checknumber(L, 4);
            obj.Init(arg0, arg1, arg2);
            // Returning 0 tells Lua that the call produced no results.
            return 0;
        }
        catch (Exception e)
        {
            // Converts the C# exception into a Lua error, so the script sees a failure instead of
            // the exception unwinding through native frames.
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int LinkToResMgr(IntPtr L)
    {
        try
        {
            // Uses the same shape as Init: the handler at index 1, then two strings and one
            // number, four slots in all.
            ToLua.CheckArgsCount(L, 4);
            BrilaRex.ScrollViewHandler obj = (BrilaRex.ScrollViewHandler)ToLua.CheckObject(L, 1, typeof(BrilaRex.ScrollViewHandler));
            string arg0 = ToLua.CheckString(L, 2);
            string arg1 = ToLua.CheckString(L, 3);
            // The fraction is dropped by the int cast, as in Init.
            int arg2 = (int)LuaDLL.luaL_checknumber(L, 4);
            obj.LinkToResMgr(arg0, arg1, arg2);
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int SetCellCount(IntPtr L)
    {
        try
        {
            // Two slots are required: the handler and the count, which is truncated to int.
            ToLua.CheckArgsCount(L, 2);
            BrilaRex.ScrollViewHandler obj = (BrilaRex.ScrollViewHandler)ToLua.CheckObject(L, 1, typeof(BrilaRex.ScrollViewHandler));
            int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
            obj.SetCellCount(arg0);
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int ScrollTo(IntPtr L)
    {
        try
        {
            // Three slots are required: the handler, a target index (truncated to int) and a
            // boolean flag.
            ToLua.CheckArgsCount(L, 3);
            BrilaRex.ScrollViewHandler obj = (BrilaRex.ScrollViewHandler)ToLua.CheckObject(L, 1, typeof(BrilaRex.ScrollViewHandler));
            int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
            bool arg1 = LuaDLL.luaL_checkboolean(L, 3);
            obj.ScrollTo(arg0, arg1);
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int GetItemByIndex(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 2);
            BrilaRex.ScrollViewHandler obj = (BrilaRex.ScrollViewHandler)ToLua.CheckObject(L, 1, typeof(BrilaRex.ScrollViewHandler));
            int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
            // The result is pushed whatever it is, so the Lua caller always gets exactly one value
            // back, matching the return of 1.
            UnityEngine.GameObject o = obj.GetItemByIndex(arg0);
            ToLua.Push(L, o);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int op_Equality(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 2);
            // ToObject is used instead of CheckObject, so either side may be nil or any Unity
            // object. A value that is not a UnityEngine.Object fails the cast and ends in the
            // catch.
            UnityEngine.Object obj = (UnityEngine.Object)ToLua.ToObject(L, 1);
            UnityEngine.Object arg0 = (UnityEngine.Object)ToLua.ToObject(L, 2);
            // This uses UnityEngine.Object's overloaded ==. Unlike a plain reference comparison,
            // it makes a destroyed object compare equal to nil.
            bool o = obj == arg0;
            LuaDLL.lua_pushboolean(L, o);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_cellWidth(IntPtr L)
    {
        // obj is declared outside the try block so the catch can tell a nil receiver apart from
        // other failures.
        object obj = null;

        try
        {
            // ToObject does not check the type. A nil receiver yields null, and the cast below
            // then succeeds, so the failure surfaces as a NullReferenceException on the field
            // read.
            obj = ToLua.ToObject(L, 1);
            BrilaRex.ScrollViewHandler arg0 = (BrilaRex.ScrollViewHandler)obj;
            float ret = arg0.cellWidth;
            LuaDLL.lua_pushnumber(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            // For a nil receiver, the generic exception text is replaced by a Lua-style index
            // message. Otherwise the original message, for example from a failed cast, is kept.
            return LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index cellWidth on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_cellHeight(IntPtr L)
    {
        object obj = null;

        try
        {
            // This getter follows the same pattern as get_cellWidth; only the field read differs.
            obj = ToLua.ToObject(L, 1);
            BrilaRex.ScrollViewHandler arg0 = (BrilaRex.ScrollViewHandler)obj;
            float ret = arg0.cellHeight;
            LuaDLL.lua_pushnumber(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index cellHeight on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_cellWidthSpace(IntPtr L)
    {
        object obj = null;

        try
        {
            // A receiver of the wrong type fails the cast below, and the catch reports the cast's
            // own message.
            obj = ToLua.ToObject(L, 1);
            BrilaRex.ScrollViewHandler arg0 = (BrilaRex.ScrollViewHandler)obj;
            float ret = arg0.cellWidthSpace;
            LuaDLL.lua_pushnumber(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index cellWidthSpace on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_cellHeightSpace(IntPtr L)
    {
        object obj = null;

        try
        {
            obj = ToLua.ToObject(L, 1);
            BrilaRex.ScrollViewHandler arg0 = (BrilaRex.ScrollViewHandler)obj;
            float ret = arg0.cellHeightSpace;
            LuaDLL.lua_pushnumber(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index cellHeightSpace on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_maskAdjustX(IntPtr L)
    {
        object obj = null;

        try
        {
            // Follows the get_cellWidth pattern, so a nil receiver is reported as an index error
            // on maskAdjustX.
            obj = ToLua.ToObject(L, 1);
            BrilaRex.ScrollViewHandler arg0 = (BrilaRex.ScrollViewHandler)obj;
            float ret = arg0.maskAdjustX;
            LuaDLL.lua_pushnumber(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index maskAdjustX on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_maskAdjustY(IntPtr L)
    {
        object obj = null;

        try
        {
            obj = ToLua.ToObject(L, 1);
            BrilaRex.ScrollViewHandler arg0 = (BrilaRex.ScrollViewHandler)obj;
            float ret = arg0.maskAdjustY;
            LuaDLL.lua_pushnumber(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index maskAdjustY on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_perLineMaxCount(IntPtr L)
    {
        object obj = null;

        try
        {
            obj = ToLua.ToObject(L, 1);
            BrilaRex.ScrollViewHandler arg0 = (BrilaRex.ScrollViewHandler)obj;
            int ret = arg0.perLineMaxCount;
            // perLineMaxCount is an int, so it goes through lua_pushinteger instead of the
            // lua_pushnumber used for the float fields.
            LuaDLL.lua_pushinteger(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index perLineMaxCount on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_cellWidth(IntPtr L)
    {
        object obj = null;

        try
        {
            // The receiver is at index 1 and the new value at index 2. A non-numeric value at
            // index 2 raises a Lua error through luaL_checknumber.
            obj = ToLua.ToObject(L, 1);
            BrilaRex.ScrollViewHandler arg0 = (BrilaRex.ScrollViewHandler)obj;
            // luaL_checknumber returns a double, and the cast narrows it to float, so digits
            // beyond float precision are lost.
            float arg1 = (float)LuaDLL.luaL_checknumber(L, 2);
            arg0.cellWidth = arg1;
            return 0;
        }
        catch (Exception e)
        {
            // A nil receiver fails at the field assignment, and the catch reports it with the same
            // index message as the getter.
            return LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index cellWidth on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_cellHeight(IntPtr L)
    {
        object obj = null;

        try
        {
            obj = ToLua.ToObject(L, 1);
            BrilaRex.ScrollViewHandler arg0 = (BrilaRex.ScrollViewHandler)obj;
            // Follows the set_cellWidth pattern: value from index 2, narrowed to float.
            float arg1 = (float)LuaDLL.luaL_checknumber(L, 2);
            arg0.cellHeight = arg1;
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index cellHeight on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_cellWidthSpace(IntPtr L)
    {
        object obj = null;

        try
        {
            obj = ToLua.ToObject(L, 1);
            BrilaRex.ScrollViewHandler arg0 = (BrilaRex.ScrollViewHandler)obj;
            float arg1 = (float)LuaDLL.luaL_checknumber(L, 2);
            arg0.cellWidthSpace = arg1;
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index cellWidthSpace on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_cellHeightSpace(IntPtr L)
    {
        object obj = null;

        try
        {
            obj = ToLua.ToObject(L, 1);
            BrilaRex.ScrollViewHandler arg0 = (BrilaRex.ScrollViewHandler)obj;
            // Same narrowing as the other float setters.
            float arg1 = (float)LuaDLL.luaL_checknumber(L, 2);
            arg0.cellHeightSpace = arg1;
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index cellHeightSpace on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_maskAdjustX(IntPtr L)
    {
        object obj = null;

        try
        {
            obj = ToLua.ToObject(L, 1);
            BrilaRex.ScrollViewHandler arg0 = (BrilaRex.ScrollViewHandler)obj;
            // Follows the set_cellWidth pattern; only the assigned field differs.
            float arg1 = (float)LuaDLL.luaL_checknumber(L, 2);
            arg0.maskAdjustX = arg1;
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index maskAdjustX on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_maskAdjustY(IntPtr L)
    {
        object obj = null;

        try
        {
            obj = ToLua.ToObject(L, 1);
            BrilaRex.ScrollViewHandler arg0 = (BrilaRex.ScrollViewHandler)obj;
            float arg1 = (float)LuaDLL.luaL_checknumber(L, 2);
            arg0.maskAdjustY = arg1;
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index maskAdjustY on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_perLineMaxCount(IntPtr L)
    {
        object obj = null;

        try
        {
            obj = ToLua.ToObject(L, 1);
            BrilaRex.ScrollViewHandler arg0 = (BrilaRex.ScrollViewHandler)obj;
            // Unlike the float setters, this one truncates: 2.9 is stored as 2, and -0.5 is stored
            // as 0.
            int arg1 = (int)LuaDLL.luaL_checknumber(L, 2);
            arg0.perLineMaxCount = arg1;
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index perLineMaxCount on a nil value" : e.Message);
        }
    }
}
