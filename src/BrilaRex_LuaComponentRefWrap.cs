using System;
using LuaInterface;

/// <summary>
/// Binds LuaComponentRef to Lua: GetSize, equality, and the obj GameObject array as a read/write
/// field.
/// </summary>
public class BrilaRex_LuaComponentRefWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(BrilaRex.LuaComponentRef), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("GetSize", BrilaRex_LuaComponentRefWrap.GetSize);
		L.RegFunction("__eq", BrilaRex_LuaComponentRefWrap.op_Equality);
		L.RegFunction("__tostring", ToLua.op_ToString);
		// Lua reads of ref.obj go to get_obj, and assignments go to set_obj.
		L.RegVar("obj", BrilaRex_LuaComponentRefWrap.get_obj, BrilaRex_LuaComponentRefWrap.set_obj);
		L.EndClass();
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetSize(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			BrilaRex.LuaComponentRef luaComponentRef = (BrilaRex.LuaComponentRef)ToLua.CheckObject(L, 1, typeof(BrilaRex.LuaComponentRef));
			int size = luaComponentRef.GetSize();
			LuaDLL.lua_pushinteger(L, size);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int op_Equality(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object x = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object y = (UnityEngine.Object)ToLua.ToObject(L, 2);
			bool b = x == y;
			LuaDLL.lua_pushboolean(L, b);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_obj(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			// Accessors skip CheckArgsCount. A nil self casts to null and fails on member access.
			obj = ToLua.ToObject(L, 1);
			BrilaRex.LuaComponentRef luaComponentRef = (BrilaRex.LuaComponentRef)obj;
			UnityEngine.GameObject[] o = luaComponentRef.obj;
			ToLua.Push(L, o);
			result = 1;
		}
		catch (Exception e)
		{
			// A nil receiver gets a Lua-style "index nil" message. Any other failure keeps the
			// exception's own message.
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index obj on a nil value" : e.Message);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_obj(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			BrilaRex.LuaComponentRef luaComponentRef = (BrilaRex.LuaComponentRef)obj;
			// The Lua value must convert to GameObject[]. Otherwise the check throws and the catch
			// reports it.
			UnityEngine.GameObject[] value = ToLua.CheckObjectArray<UnityEngine.GameObject>(L, 2);
			luaComponentRef.obj = value;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj == null) ? "attempt to index obj on a nil value" : e.Message);
		}
		return result;
	}
}
