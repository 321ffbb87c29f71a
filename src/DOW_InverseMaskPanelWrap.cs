/*
 * Exposes DOW.InverseMaskPanel to Lua: Register builds the class table, and each private callback
 * reads its arguments from the Lua stack, calls the matching C# member and returns how many values
 * it pushed back. Each callback catches exceptions and passes them to toluaL_exception, so a bad
 * call from a script becomes a Lua error.
 */
using System;
using LuaInterface;

public class DOW_InverseMaskPanelWrap
{
	public static void Register(LuaState L)
	{
		// Everything registered until EndClass belongs to this class table, so the Reg calls must
		// stay between BeginClass and EndClass.
		L.BeginClass(typeof(DOW.InverseMaskPanel), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("SetTouchRect", new LuaCSFunction(DOW_InverseMaskPanelWrap.SetTouchRect));
		L.RegFunction("__eq", new LuaCSFunction(DOW_InverseMaskPanelWrap.op_Equality));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		// Each RegVar pairs a getter with a setter, so Lua reads and writes touchAera and maskAera
		// like fields.
		L.RegVar("touchAera", new LuaCSFunction(DOW_InverseMaskPanelWrap.get_touchAera), new LuaCSFunction(DOW_InverseMaskPanelWrap.set_touchAera));
		L.RegVar("maskAera", new LuaCSFunction(DOW_InverseMaskPanelWrap.get_maskAera), new LuaCSFunction(DOW_InverseMaskPanelWrap.set_maskAera));
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetTouchRect(IntPtr L)
	{
		int result;
		try
		{
			// Picks an overload by argument count and types, with the panel itself as argument 1.
			// For example, panel:SetTouchRect(10, 20, 100, 50) gives a count of 5 and takes the
			// float branch, while panel:SetTouchRect(rect) gives a count of 2.
			int count = LuaDLL.lua_gettop(L);
			if (count == 2 && TypeChecker.CheckTypes(L, 1, typeof(DOW.InverseMaskPanel), typeof(UnityEngine.Rect)))
			{
				DOW.InverseMaskPanel inverseMaskPanel = (DOW.InverseMaskPanel)ToLua.ToObject(L, 1);
				UnityEngine.Rect rect = (UnityEngine.Rect)ToLua.ToObject(L, 2);
				inverseMaskPanel.SetTouchRect(rect);
				result = 0;
			}
			else if (count == 5 && TypeChecker.CheckTypes(L, 1, typeof(DOW.InverseMaskPanel), typeof(float), typeof(float), typeof(float), typeof(float)))
			{
				DOW.InverseMaskPanel inverseMaskPanel = (DOW.InverseMaskPanel)ToLua.ToObject(L, 1);
				float x = (float)LuaDLL.lua_tonumber(L, 2);
				float y = (float)LuaDLL.lua_tonumber(L, 3);
				float width = (float)LuaDLL.lua_tonumber(L, 4);
				float height = (float)LuaDLL.lua_tonumber(L, 5);
				inverseMaskPanel.SetTouchRect(x, y, width, height);
				result = 0;
			}
			else
			{
				// Any other shape, such as three arguments or a string in place of the Rect,
				// raises a Lua error naming the method.
				result = LuaDLL.luaL_throw(L, "invalid arguments to method: DOW.InverseMaskPanel.SetTouchRect");
			}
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
			// Compares as UnityEngine.Object so that Unity's overloaded == applies, which treats a
			// destroyed object as equal to nil. An argument that is not a Unity object fails the
			// cast and is reported through the catch.
			UnityEngine.Object lhs = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object rhs = (UnityEngine.Object)ToLua.ToObject(L, 2);
			bool b = lhs == rhs;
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
	private static int get_touchAera(IntPtr L)
	{
		// Declared before the try so the catch can tell a nil receiver apart from other failures.
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			DOW.InverseMaskPanel inverseMaskPanel = (DOW.InverseMaskPanel)obj;
			UnityEngine.RectTransform touchAera = inverseMaskPanel.touchAera;
			ToLua.Push(L, touchAera);
			result = 1;
		}
		catch (Exception e)
		{
			// A nil receiver casts to null and then throws on the field read. That case gets a
			// Lua-style nil-index message instead of the raw exception text.
			string message = (obj != null) ? e.Message : "attempt to index touchAera on a nil value";
			result = LuaDLL.toluaL_exception(L, e, message);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_maskAera(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			DOW.InverseMaskPanel inverseMaskPanel = (DOW.InverseMaskPanel)obj;
			UnityEngine.RectTransform maskAera = inverseMaskPanel.maskAera;
			ToLua.Push(L, maskAera);
			result = 1;
		}
		catch (Exception e)
		{
			string message = (obj != null) ? e.Message : "attempt to index maskAera on a nil value";
			result = LuaDLL.toluaL_exception(L, e, message);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_touchAera(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			DOW.InverseMaskPanel inverseMaskPanel = (DOW.InverseMaskPanel)obj;
			// Unlike the receiver, the new value is type-checked, so anything other than a
			// RectTransform raises an error before the field changes.
			UnityEngine.RectTransform touchAera = (UnityEngine.RectTransform)ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.RectTransform));
			inverseMaskPanel.touchAera = touchAera;
			result = 0;
		}
		catch (Exception e)
		{
			string message = (obj != null) ? e.Message : "attempt to index touchAera on a nil value";
			result = LuaDLL.toluaL_exception(L, e, message);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_maskAera(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			DOW.InverseMaskPanel inverseMaskPanel = (DOW.InverseMaskPanel)obj;
			UnityEngine.RectTransform maskAera = (UnityEngine.RectTransform)ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.RectTransform));
			inverseMaskPanel.maskAera = maskAera;
			result = 0;
		}
		catch (Exception e)
		{
			string message = (obj != null) ? e.Message : "attempt to index maskAera on a nil value";
			result = LuaDLL.toluaL_exception(L, e, message);
		}
		return result;
	}
}
