/*
 * Exposes DOW.MaskForEff to Lua, registered with UnityEngine.UI.Mask as its base type, together
 * with an equality metamethod and a bounds property. Each callback checks its stack arguments,
 * forwards them to the C# member and returns the number of values pushed. Exceptions are turned
 * into Lua errors by toluaL_exception.
 */
using System;
using LuaInterface;

public class DOW_MaskForEffWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(DOW.MaskForEff), typeof(UnityEngine.UI.Mask), null);
		L.RegFunction("SetClipBoundForMaterials", new LuaCSFunction(DOW_MaskForEffWrap.SetClipBoundForMaterials));
		L.RegFunction("SetClipBoundForMaterial", new LuaCSFunction(DOW_MaskForEffWrap.SetClipBoundForMaterial));
		L.RegFunction("AddEffectedMaterial", new LuaCSFunction(DOW_MaskForEffWrap.AddEffectedMaterial));
		L.RegFunction("AddEffectedMaterials", new LuaCSFunction(DOW_MaskForEffWrap.AddEffectedMaterials));
		L.RegFunction("__eq", new LuaCSFunction(DOW_MaskForEffWrap.op_Equality));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		L.RegVar("bounds", new LuaCSFunction(DOW_MaskForEffWrap.get_bounds), new LuaCSFunction(DOW_MaskForEffWrap.set_bounds));
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetClipBoundForMaterials(IntPtr L)
	{
		int result;
		try
		{
			// Takes exactly one argument, the mask itself. CheckObject also verifies the mask's
			// type, unlike the ToObject casts used by the bounds accessors.
			ToLua.CheckArgsCount(L, 1);
			DOW.MaskForEff maskForEff = (DOW.MaskForEff)ToLua.CheckObject(L, 1, typeof(DOW.MaskForEff));
			maskForEff.SetClipBoundForMaterials();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetClipBoundForMaterial(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			DOW.MaskForEff maskForEff = (DOW.MaskForEff)ToLua.CheckObject(L, 1, typeof(DOW.MaskForEff));
			// CheckUnityObject rejects a value that is not a Material before the mask is called.
			UnityEngine.Material mat = (UnityEngine.Material)ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.Material));
			maskForEff.SetClipBoundForMaterial(mat);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddEffectedMaterial(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			DOW.MaskForEff maskForEff = (DOW.MaskForEff)ToLua.CheckObject(L, 1, typeof(DOW.MaskForEff));
			UnityEngine.Material mat = (UnityEngine.Material)ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.Material));
			maskForEff.AddEffectedMaterial(mat);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddEffectedMaterials(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			DOW.MaskForEff maskForEff = (DOW.MaskForEff)ToLua.CheckObject(L, 1, typeof(DOW.MaskForEff));
			// Argument 2 must convert to a Material array. If the conversion fails, the exception
			// is raised before the mask is touched and reaches Lua through the catch.
			UnityEngine.Material[] mats = ToLua.CheckObjectArray<UnityEngine.Material>(L, 2);
			maskForEff.AddEffectedMaterials(mats);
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
			// Uses Unity's == operator, so a destroyed object compares equal to nil. A non-Unity
			// argument fails the cast and is reported as an error.
			UnityEngine.Object lhs = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object rhs = (UnityEngine.Object)ToLua.ToObject(L, 2);
			bool b = lhs == rhs;
			LuaDLL.lua_pushboolean(L, b);
			// One boolean was pushed, so one result is returned.
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_bounds(IntPtr L)
	{
		// Declared outside the try so the catch can report a nil receiver with an indexing message
		// instead of the raw exception text.
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			DOW.MaskForEff maskForEff = (DOW.MaskForEff)obj;
			UnityEngine.Vector4 bounds = maskForEff.bounds;
			ToLua.Push(L, bounds);
			// Pushes one Vector4 value, so the result count is 1.
			result = 1;
		}
		catch (Exception e)
		{
			string message = (obj != null) ? e.Message : "attempt to index bounds on a nil value";
			result = LuaDLL.toluaL_exception(L, e, message);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_bounds(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			DOW.MaskForEff maskForEff = (DOW.MaskForEff)obj;
			// ToVector4 reads argument 2 without the explicit type check the material methods use.
			// The value is stored only if the read succeeds, because an exception skips the
			// assignment.
			UnityEngine.Vector4 bounds = ToLua.ToVector4(L, 2);
			maskForEff.bounds = bounds;
			result = 0;
		}
		catch (Exception e)
		{
			string message = (obj != null) ? e.Message : "attempt to index bounds on a nil value";
			result = LuaDLL.toluaL_exception(L, e, message);
		}
		return result;
	}
}
