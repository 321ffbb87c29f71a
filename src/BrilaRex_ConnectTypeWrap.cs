/*
 * Exposes the ConnectType enum to Lua as a read-only table. Register opens an enum scope, binds
 * each member name to a getter that pushes that value, adds an IntToEnum converter, and closes the
 * scope.
 */
using System;
using LuaInterface;
using BrilaRex;


public class BrilaRex_ConnectTypeWrap
{
	public static void Register(LuaState L)
	{
		L.BeginEnum(typeof(BrilaRex.ConnectType));
		// Passing null as the setter leaves each member readable but not assignable from Lua.
		L.RegVar("UDT", get_UDT, null);
		L.RegVar("SOCKET", get_SOCKET, null);
		L.RegVar("HTTP", get_HTTP, null);
		L.RegVar("WEBSOCKET", get_WEBSOCKET, null);
		L.RegVar("UDTLH", get_UDTLH, null);
		L.RegVar("RAKNET", get_RAKNET, null);
		L.RegFunction("IntToEnum", IntToEnum);
		L.EndEnum();
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_UDT(IntPtr L)
	{
		ToLua.Push(L, BrilaRex.ConnectType.UDT);
		// The return value tells Lua how many results were pushed, here the one enum value.
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_SOCKET(IntPtr L)
	{
		ToLua.Push(L, BrilaRex.ConnectType.SOCKET);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_HTTP(IntPtr L)
	{
		ToLua.Push(L, BrilaRex.ConnectType.HTTP);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_WEBSOCKET(IntPtr L)
	{
		ToLua.Push(L, BrilaRex.ConnectType.WEBSOCKET);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_UDTLH(IntPtr L)
	{
		ToLua.Push(L, BrilaRex.ConnectType.UDTLH);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_RAKNET(IntPtr L)
	{
		ToLua.Push(L, BrilaRex.ConnectType.RAKNET);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int IntToEnum(IntPtr L)
	{
		// The Lua number is a double, so the cast truncates toward zero: 2.7 becomes 2.
		int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
		BrilaRex.ConnectType o = (BrilaRex.ConnectType)arg0;
		ToLua.Push(L, o);
		return 1;
	}
}
