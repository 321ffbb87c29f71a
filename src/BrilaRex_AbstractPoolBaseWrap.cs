/*
 * Binds a BrilaRex.AbstractPoolBase's clearing and resizing operations and two counters into a Lua
 * class. Register must be called on the LuaState to create that class. Each method callback checks
 * the argument count, takes self from slot 1, converts its numeric and boolean arguments and
 * forwards them to the pool. The counter getters each push one integer and have no setter, so Lua
 * can read the active and inactive counts but cannot assign them.
 */
using System;
using LuaInterface;

/// <summary>
/// Exposes BrilaRex.AbstractPoolBase to Lua with the same calling convention as the connection
/// wrapper: self first, errors raised in Lua, return value equals the count of pushed results.
/// </summary>
public class BrilaRex_AbstractPoolBaseWrap
{
	public BrilaRex_AbstractPoolBaseWrap()
	{
	}
	
	public static void Register(LuaState L)
	{
		// Everything registered from here until EndClass belongs to the AbstractPoolBase class
		// table.
		L.BeginClass(typeof(BrilaRex.AbstractPoolBase), typeof(object));
		L.RegFunction("ClearAll", new LuaCSFunction(BrilaRex_AbstractPoolBaseWrap.ClearAll));
		L.RegFunction("ClearKeepActive", new LuaCSFunction(BrilaRex_AbstractPoolBaseWrap.ClearKeepActive));
		L.RegFunction("ClearKeepInit", new LuaCSFunction(BrilaRex_AbstractPoolBaseWrap.ClearKeepInit));
		L.RegFunction("ClearKeepOvertime", new LuaCSFunction(BrilaRex_AbstractPoolBaseWrap.ClearKeepOvertime));
		L.RegFunction("Resize", new LuaCSFunction(BrilaRex_AbstractPoolBaseWrap.Resize));
		L.RegFunction("ResizeImmediate", new LuaCSFunction(BrilaRex_AbstractPoolBaseWrap.ResizeImmediate));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		// Passing null as the setter makes ActivatedCount and NotActiveCount read-only from Lua.
		L.RegVar("ActivatedCount", new LuaCSFunction(BrilaRex_AbstractPoolBaseWrap.get_ActivatedCount), null);
		L.RegVar("NotActiveCount", new LuaCSFunction(BrilaRex_AbstractPoolBaseWrap.get_NotActiveCount), null);
		L.EndClass();
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ClearAll(IntPtr L)
	{
		int result;
		try
		{
			// ClearAll and ClearKeepActive take only self, while the other clear and resize calls
			// need extra arguments and check for more values.
			ToLua.CheckArgsCount(L, 1);
			BrilaRex.AbstractPoolBase abstractPoolBase = (BrilaRex.AbstractPoolBase)ToLua.CheckObject(L, 1, typeof(BrilaRex.AbstractPoolBase));
			abstractPoolBase.ClearAll();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ClearKeepActive(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			BrilaRex.AbstractPoolBase abstractPoolBase = (BrilaRex.AbstractPoolBase)ToLua.CheckObject(L, 1, typeof(BrilaRex.AbstractPoolBase));
			abstractPoolBase.ClearKeepActive();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ClearKeepInit(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			BrilaRex.AbstractPoolBase abstractPoolBase = (BrilaRex.AbstractPoolBase)ToLua.CheckObject(L, 1, typeof(BrilaRex.AbstractPoolBase));
			// A real boolean is required, so nil or a number in this slot raises a Lua error
			// instead of defaulting to false.
			bool keepActive = LuaDLL.luaL_checkboolean(L, 2);
			abstractPoolBase.ClearKeepInit(keepActive);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ClearKeepOvertime(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 3);
			BrilaRex.AbstractPoolBase abstractPoolBase = (BrilaRex.AbstractPoolBase)ToLua.CheckObject(L, 1, typeof(BrilaRex.AbstractPoolBase));
			// Seconds are truncated to int, e.g. 2.5 becomes 2; keepInit cannot be omitted because
			// exactly three values are demanded.
			int second = (int)LuaDLL.luaL_checknumber(L, 2);
			bool keepInit = LuaDLL.luaL_checkboolean(L, 3);
			abstractPoolBase.ClearKeepOvertime(second, keepInit);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Resize(IntPtr L)
	{
		int result;
		try
		{
			// Both sizes are required; neither has a default on the Lua side.
			ToLua.CheckArgsCount(L, 3);
			BrilaRex.AbstractPoolBase abstractPoolBase = (BrilaRex.AbstractPoolBase)ToLua.CheckObject(L, 1, typeof(BrilaRex.AbstractPoolBase));
			// The two sizes go to Resize in this order, and the binding makes no range or ordering
			// check, so initSize 10 with maxSize 5 reaches Resize unchanged.
			int initSize = (int)LuaDLL.luaL_checknumber(L, 2);
			int maxSize = (int)LuaDLL.luaL_checknumber(L, 3);
			abstractPoolBase.Resize(initSize, maxSize);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ResizeImmediate(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 3);
			BrilaRex.AbstractPoolBase abstractPoolBase = (BrilaRex.AbstractPoolBase)ToLua.CheckObject(L, 1, typeof(BrilaRex.AbstractPoolBase));
			// Same argument layout and truncation as Resize; only the target method on the pool
			// differs.
			int initSize = (int)LuaDLL.luaL_checknumber(L, 2);
			int maxSize = (int)LuaDLL.luaL_checknumber(L, 3);
			abstractPoolBase.ResizeImmediate(initSize, maxSize);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_ActivatedCount(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			// A nil self makes ToObject return null and the property read throw, which the catch
			// reports as an index-on-nil error. A wrong-typed object instead fails the cast and
			// reports that exception's message.
			obj = ToLua.ToObject(L, 1);
			BrilaRex.AbstractPoolBase abstractPoolBase = (BrilaRex.AbstractPoolBase)obj;
			int activatedCount = abstractPoolBase.ActivatedCount;
			LuaDLL.lua_pushinteger(L, activatedCount);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index ActivatedCount on a nil value");
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_NotActiveCount(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			BrilaRex.AbstractPoolBase abstractPoolBase = (BrilaRex.AbstractPoolBase)obj;
			int notActiveCount = abstractPoolBase.NotActiveCount;
			// The count is pushed as a Lua integer, and returning 1 tells Lua that one result is
			// on the stack.
			LuaDLL.lua_pushinteger(L, notActiveCount);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index NotActiveCount on a nil value");
		}
		return result;
	}
}
