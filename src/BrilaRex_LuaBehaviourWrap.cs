using System;
using System.Collections;
using System.Collections.Generic;
using LuaInterface;

/// <summary>
/// Binds LuaBehaviour to Lua. Each wrapper reads its arguments from the Lua stack, calls the
/// LuaBehaviour method of the same name, and returns how many values it pushed back.
/// </summary>
public class BrilaRex_LuaBehaviourWrap
{
	public static void Register(LuaState L)
	{
		// Naming BaseBehaviour as the base makes members registered for it reachable from
		// LuaBehaviour objects in Lua.
		L.BeginClass(typeof(BrilaRex.LuaBehaviour), typeof(BrilaRex.BaseBehaviour), null);
		L.RegFunction("GetLuaClass", BrilaRex_LuaBehaviourWrap.GetLuaClass);
		L.RegFunction("GetLuaClassName", BrilaRex_LuaBehaviourWrap.GetLuaClassName);
		L.RegFunction("BindLuaClass", BrilaRex_LuaBehaviourWrap.BindLuaClass);
		L.RegFunction("AddTouchEventScrollRect", BrilaRex_LuaBehaviourWrap.AddTouchEventScrollRect);
		L.RegFunction("AddTouchEvent", BrilaRex_LuaBehaviourWrap.AddTouchEvent);
		L.RegFunction("RemoveTouchEvent", BrilaRex_LuaBehaviourWrap.RemoveTouchEvent);
		L.RegFunction("ClearTouchEvent", BrilaRex_LuaBehaviourWrap.ClearTouchEvent);
		L.RegFunction("ReturnAllAssetsAndClones", BrilaRex_LuaBehaviourWrap.ReturnAllAssetsAndClones);
		L.RegFunction("LuaFunctionDelay", BrilaRex_LuaBehaviourWrap.LuaFunctionDelay);
		L.RegFunction("StartCSCoroutine", BrilaRex_LuaBehaviourWrap.StartCSCoroutine);
		L.RegFunction("ResetLuaInstance", BrilaRex_LuaBehaviourWrap.ResetLuaInstance);
		// Maps Lua == to Unity object equality instead of userdata identity.
		L.RegFunction("__eq", BrilaRex_LuaBehaviourWrap.op_Equality);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.EndClass();
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetLuaClass(IntPtr L)
	{
		int result;
		try
		{
			// Counts include self because Lua calls these with colon syntax, so b:GetLuaClass()
			// passes 1 argument.
			ToLua.CheckArgsCount(L, 1);
			BrilaRex.LuaBehaviour luaBehaviour = (BrilaRex.LuaBehaviour)ToLua.CheckObject(L, 1, typeof(BrilaRex.LuaBehaviour));
			LuaTable luaClass = luaBehaviour.GetLuaClass();
			ToLua.Push(L, luaClass);
			result = 1;
		}
		catch (Exception e)
		{
			// An exception must not unwind through the native Lua frames. toluaL_exception turns
			// it into a Lua error in the calling script instead.
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetLuaClassName(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			BrilaRex.LuaBehaviour luaBehaviour = (BrilaRex.LuaBehaviour)ToLua.CheckObject(L, 1, typeof(BrilaRex.LuaBehaviour));
			string luaClassName = luaBehaviour.GetLuaClassName();
			LuaDLL.lua_pushstring(L, luaClassName);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int BindLuaClass(IntPtr L)
	{
		int result;
		try
		{
			// Three arguments: self, the data table and the class name, as in b:BindLuaClass(t,
			// "Name").
			ToLua.CheckArgsCount(L, 3);
			BrilaRex.LuaBehaviour luaBehaviour = (BrilaRex.LuaBehaviour)ToLua.CheckObject(L, 1, typeof(BrilaRex.LuaBehaviour));
			LuaTable data = ToLua.CheckLuaTable(L, 2);
			string className = ToLua.CheckString(L, 3);
			luaBehaviour.BindLuaClass(data, className);
			// Returning 0 means the Lua call yields no values.
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddTouchEventScrollRect(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 3);
			BrilaRex.LuaBehaviour luaBehaviour = (BrilaRex.LuaBehaviour)ToLua.CheckObject(L, 1, typeof(BrilaRex.LuaBehaviour));
			UnityEngine.GameObject target = (UnityEngine.GameObject)ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.GameObject));
			UnityEngine.UI.ScrollRect scrollRect = (UnityEngine.UI.ScrollRect)ToLua.CheckUnityObject(L, 3, typeof(UnityEngine.UI.ScrollRect));
			luaBehaviour.AddTouchEventScrollRect(target, scrollRect);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddTouchEvent(IntPtr L)
	{
		int result;
		try
		{
			// Four arguments: self, listener type, target GameObject and callback, as in
			// b:AddTouchEvent(kind, go, fn).
			ToLua.CheckArgsCount(L, 4);
			BrilaRex.LuaBehaviour luaBehaviour = (BrilaRex.LuaBehaviour)ToLua.CheckObject(L, 1, typeof(BrilaRex.LuaBehaviour));
			BrilaRex.EventTriggerListenerType eventTriggerListenerType = (BrilaRex.EventTriggerListenerType)ToLua.CheckObject(L, 2, typeof(BrilaRex.EventTriggerListenerType));
			UnityEngine.GameObject target = (UnityEngine.GameObject)ToLua.CheckUnityObject(L, 3, typeof(UnityEngine.GameObject));
			LuaFunction luafunc = ToLua.CheckLuaFunction(L, 4);
			luaBehaviour.AddTouchEvent(eventTriggerListenerType, target, luafunc);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int RemoveTouchEvent(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			BrilaRex.LuaBehaviour luaBehaviour = (BrilaRex.LuaBehaviour)ToLua.CheckObject(L, 1, typeof(BrilaRex.LuaBehaviour));
			UnityEngine.GameObject target = (UnityEngine.GameObject)ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.GameObject));
			luaBehaviour.RemoveTouchEvent(target);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ClearTouchEvent(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			BrilaRex.LuaBehaviour luaBehaviour = (BrilaRex.LuaBehaviour)ToLua.CheckObject(L, 1, typeof(BrilaRex.LuaBehaviour));
			luaBehaviour.ClearTouchEvent();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ReturnAllAssetsAndClones(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			BrilaRex.LuaBehaviour luaBehaviour = (BrilaRex.LuaBehaviour)ToLua.CheckObject(L, 1, typeof(BrilaRex.LuaBehaviour));
			luaBehaviour.ReturnAllAssetsAndClones();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LuaFunctionDelay(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 3);
			BrilaRex.LuaBehaviour luaBehaviour = (BrilaRex.LuaBehaviour)ToLua.CheckObject(L, 1, typeof(BrilaRex.LuaBehaviour));
			LuaFunction function = ToLua.CheckLuaFunction(L, 2);
			// luaL_checknumber returns a double. Narrowing to float keeps only about 7 significant
			// digits.
			float delay = (float)LuaDLL.luaL_checknumber(L, 3);
			luaBehaviour.LuaFunctionDelay(function, delay);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int StartCSCoroutine(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			BrilaRex.LuaBehaviour luaBehaviour = (BrilaRex.LuaBehaviour)ToLua.CheckObject(L, 1, typeof(BrilaRex.LuaBehaviour));
			// The routine must be a C# IEnumerator already passed into Lua. A Lua function or Lua
			// coroutine fails this type check.
			IEnumerator routine = (IEnumerator)ToLua.CheckObject(L, 2, typeof(IEnumerator));
			luaBehaviour.StartCSCoroutine(routine);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ResetLuaInstance(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			BrilaRex.LuaBehaviour luaBehaviour = (BrilaRex.LuaBehaviour)ToLua.CheckObject(L, 1, typeof(BrilaRex.LuaBehaviour));
			luaBehaviour.ResetLuaInstance();
			result = 0;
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
			// ToObject is used rather than CheckObject, so nil operands are accepted. A non-Unity
			// operand makes the cast throw, and that is reported as a Lua error.
			UnityEngine.Object x = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object y = (UnityEngine.Object)ToLua.ToObject(L, 2);
			// Unity's overloaded == treats a destroyed object as equal to null, so a destroyed
			// object compares equal to nil.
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
}
