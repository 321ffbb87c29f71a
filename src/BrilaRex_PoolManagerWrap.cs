/*
 * Exposes BrilaRex.PoolManager to Lua scripts through ToLua. Register declares the class, its
 * methods, its equality and string metamethods, and two read-only properties. Each private static
 * callback reads its arguments from the Lua stack, calls the matching PoolManager member and
 * pushes any result. Every callback returns how many values it left for Lua: 1 after a push, 0 for
 * void calls. Exceptions are turned into Lua errors by toluaL_exception in each catch. Instance
 * methods and getters expect the PoolManager in stack slot 1, which Lua colon syntax supplies.
 */
using System;
using UnityEngine;
using LuaInterface;

public class BrilaRex_PoolManagerWrap
{
	/// <summary>
	/// The registrations must sit between BeginClass and EndClass. MonoBehaviour is named as the
	/// base type. The null setters passed to RegVar make ObjectPool and GameObjectPool readable but
	/// not assignable from Lua.
	/// </summary>
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(BrilaRex.PoolManager), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("GetInstance", new LuaCSFunction(BrilaRex_PoolManagerWrap.GetInstance));
		L.RegFunction("GetGameObject", new LuaCSFunction(BrilaRex_PoolManagerWrap.GetGameObject));
		L.RegFunction("GetObject", new LuaCSFunction(BrilaRex_PoolManagerWrap.GetObject));
		L.RegFunction("ClearAll", new LuaCSFunction(BrilaRex_PoolManagerWrap.ClearAll));
		L.RegFunction("RemovePool", new LuaCSFunction(BrilaRex_PoolManagerWrap.RemovePool));
		L.RegFunction("CreateGameObjectPool", new LuaCSFunction(BrilaRex_PoolManagerWrap.CreateGameObjectPool));
		L.RegFunction("GetGameObjectPool", new LuaCSFunction(BrilaRex_PoolManagerWrap.GetGameObjectPool));
		L.RegFunction("__eq", new LuaCSFunction(BrilaRex_PoolManagerWrap.op_Equality));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		L.RegVar("ObjectPool", new LuaCSFunction(BrilaRex_PoolManagerWrap.get_ObjectPool), null);
		L.RegVar("GameObjectPool", new LuaCSFunction(BrilaRex_PoolManagerWrap.get_GameObjectPool), null);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetInstance(IntPtr L)
	{
		int result;
		try
		{
			// Exactly zero arguments are allowed, so Lua calls this with a dot, as
			// PoolManager.GetInstance(). A colon call passes one argument and fails this check.
			ToLua.CheckArgsCount(L, 0);
			BrilaRex.IPoolManager o = BrilaRex.PoolManager.GetInstance();
			ToLua.PushObject(L, o);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetGameObject(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			// CheckObject rejects slot 1 unless it holds a PoolManager, and CheckString does the
			// same for a non-string key. The same pattern guards the other instance wrappers.
			BrilaRex.PoolManager poolManager = (BrilaRex.PoolManager)ToLua.CheckObject(L, 1, typeof(BrilaRex.PoolManager));
			string prefabName = ToLua.CheckString(L, 2);
			GameObject gameObject = poolManager.GetGameObject(prefabName);
			ToLua.Push(L, gameObject);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetObject(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			BrilaRex.PoolManager poolManager = (BrilaRex.PoolManager)ToLua.CheckObject(L, 1, typeof(BrilaRex.PoolManager));
			string key = ToLua.CheckString(L, 2);
			object o = poolManager.GetObject(key);
			ToLua.Push(L, o);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ClearAll(IntPtr L)
	{
		int result;
		try
		{
			// ClearAll has two C# overloads, so the wrapper picks one by argument count and type.
			// obj:ClearAll() reaches the parameterless form, and obj:ClearAll("name") reaches the
			// string form.
			int count = LuaDLL.lua_gettop(L);
			if (count == 1 && TypeChecker.CheckTypes(L, 1, typeof(BrilaRex.PoolManager)))
			{
				BrilaRex.PoolManager poolManager = (BrilaRex.PoolManager)ToLua.ToObject(L, 1);
				poolManager.ClearAll();
				// Void call, so nothing is returned to Lua.
				result = 0;
			}
			else if (count == 2 && TypeChecker.CheckTypes(L, 1, typeof(BrilaRex.PoolManager), typeof(string)))
			{
				BrilaRex.PoolManager poolManager = (BrilaRex.PoolManager)ToLua.ToObject(L, 1);
				string exceptPoolName = ToLua.ToString(L, 2);
				poolManager.ClearAll(exceptPoolName);
				result = 0;
			}
			else
			{
				// Any other shape, such as three arguments, raises a Lua error naming the method.
				result = LuaDLL.luaL_throw(L, "invalid arguments to method: BrilaRex.PoolManager.ClearAll");
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int RemovePool(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			BrilaRex.PoolManager poolManager = (BrilaRex.PoolManager)ToLua.CheckObject(L, 1, typeof(BrilaRex.PoolManager));
			string poolName = ToLua.CheckString(L, 2);
			poolManager.RemovePool(poolName);
			// RemovePool returns nothing, so the count is 0.
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int CreateGameObjectPool(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 5);
			BrilaRex.PoolManager poolManager = (BrilaRex.PoolManager)ToLua.CheckObject(L, 1, typeof(BrilaRex.PoolManager));
			string poolName = ToLua.CheckString(L, 2);
			GameObject prefab = (GameObject)ToLua.CheckUnityObject(L, 3, typeof(GameObject));
			// luaL_checknumber yields a double and the int cast truncates toward zero, so 3.9
			// becomes 3 and -1.5 becomes -1. The same holds for maxSize.
			int initSize = (int)LuaDLL.luaL_checknumber(L, 4);
			int maxSize = (int)LuaDLL.luaL_checknumber(L, 5);
			BrilaRex.IGameObjectPool gameObjectPool = poolManager.CreateGameObjectPool(poolName, prefab, initSize, maxSize);
			ToLua.PushObject(L, gameObjectPool);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetGameObjectPool(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			BrilaRex.PoolManager poolManager = (BrilaRex.PoolManager)ToLua.CheckObject(L, 1, typeof(BrilaRex.PoolManager));
			string poolName = ToLua.CheckString(L, 2);
			BrilaRex.IGameObjectPool gameObjectPool = poolManager.GetGameObjectPool(poolName);
			ToLua.PushObject(L, gameObjectPool);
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
			// Both sides are cast to UnityEngine.Object so that Unity's overloaded == applies,
			// under which a destroyed object compares equal to null. ToObject does no type check,
			// unlike CheckObject.
			UnityEngine.Object left = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object right = (UnityEngine.Object)ToLua.ToObject(L, 2);
			bool value = left == right;
			LuaDLL.lua_pushboolean(L, value);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_ObjectPool(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			// obj stays null when slot 1 gives no object. The catch then uses that to pick a
			// nil-index message over the exception's own text.
			obj = ToLua.ToObject(L, 1);
			BrilaRex.PoolManager poolManager = (BrilaRex.PoolManager)obj;
			BrilaRex.IObjectPoolManager objectPool = poolManager.ObjectPool;
			ToLua.PushObject(L, objectPool);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index ObjectPool on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_GameObjectPool(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			// Same pattern as get_ObjectPool. A null obj in the catch means the value indexed from
			// Lua was nil.
			obj = ToLua.ToObject(L, 1);
			BrilaRex.PoolManager poolManager = (BrilaRex.PoolManager)obj;
			BrilaRex.IGameObjectPoolManager gameObjectPool = poolManager.GameObjectPool;
			ToLua.PushObject(L, gameObjectPool);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index GameObjectPool on a nil value");
		}
		return result;
	}
}
