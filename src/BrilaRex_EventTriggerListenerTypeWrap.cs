/*
 * Makes EventTriggerListenerType visible to Lua as an enum table of ten named values plus an
 * IntToEnum converter. Registration is bracketed by BeginEnum and EndEnum, and each getter pushes
 * its fixed value when Lua reads the field.
 */
using System;
using LuaInterface;
using BrilaRex;


public class BrilaRex_EventTriggerListenerTypeWrap
{
	/// <summary>
	/// Must be called with the LuaState that will run the scripts. Every RegVar and RegFunction
	/// call must sit between BeginEnum and EndEnum so they attach to this enum's table.
	/// </summary>
	public static void Register(LuaState L)
	{
		L.BeginEnum(typeof(BrilaRex.EventTriggerListenerType));
		// The Lua field name is the same as the C# member name, so scripts read it as the field
		// onClick on the enum table.
		L.RegVar("onClick", get_onClick, null);
		L.RegVar("onDown", get_onDown, null);
		L.RegVar("onEnter", get_onEnter, null);
		L.RegVar("onExit", get_onExit, null);
		L.RegVar("onUp", get_onUp, null);
		L.RegVar("onSelect", get_onSelect, null);
		L.RegVar("onUpdateSelect", get_onUpdateSelect, null);
		L.RegVar("onBeginDrag", get_onBeginDrag, null);
		L.RegVar("onEndDrag", get_onEndDrag, null);
		L.RegVar("onDrag", get_onDrag, null);
		// Lets Lua turn a plain integer, such as one stored or sent as a number, back into the
		// enum type.
		L.RegFunction("IntToEnum", IntToEnum);
		L.EndEnum();
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_onClick(IntPtr L)
	{
		ToLua.Push(L, BrilaRex.EventTriggerListenerType.onClick);
		// Pushes a boxed enum value rather than a raw integer, so Lua holds the typed value.
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_onDown(IntPtr L)
	{
		ToLua.Push(L, BrilaRex.EventTriggerListenerType.onDown);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_onEnter(IntPtr L)
	{
		ToLua.Push(L, BrilaRex.EventTriggerListenerType.onEnter);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_onExit(IntPtr L)
	{
		ToLua.Push(L, BrilaRex.EventTriggerListenerType.onExit);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_onUp(IntPtr L)
	{
		ToLua.Push(L, BrilaRex.EventTriggerListenerType.onUp);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_onSelect(IntPtr L)
	{
		ToLua.Push(L, BrilaRex.EventTriggerListenerType.onSelect);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_onUpdateSelect(IntPtr L)
	{
		ToLua.Push(L, BrilaRex.EventTriggerListenerType.onUpdateSelect);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_onBeginDrag(IntPtr L)
	{
		ToLua.Push(L, BrilaRex.EventTriggerListenerType.onBeginDrag);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_onEndDrag(IntPtr L)
	{
		ToLua.Push(L, BrilaRex.EventTriggerListenerType.onEndDrag);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_onDrag(IntPtr L)
	{
		ToLua.Push(L, BrilaRex.EventTriggerListenerType.onDrag);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int IntToEnum(IntPtr L)
	{
		// Reads the first Lua argument, and a fractional value such as 3.9 is cut to 3.
		int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
		// The C# enum cast does not check the number against the declared members, so an integer
		// outside them still yields a value of this type.
		BrilaRex.EventTriggerListenerType o = (BrilaRex.EventTriggerListenerType)arg0;
		ToLua.Push(L, o);
		return 1;
	}
}
