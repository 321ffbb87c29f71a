// Stand-in for ToLua's LuaInterface over KeraLua: moving values between the Lua stack and C#, and
// the argument checks the wraps make. A failed check throws a LuaException, which reaches Lua as
// an error (see LuaState's trampoline).
using System;
using System.Collections;
using KeraLua;
using UnityEngine;

namespace LuaInterface
{
    public static class ToLua
    {
        public static int op_ToString(IntPtr L)
        {
            Lua lua;
            LuaState state = LuaState.Get(L, out lua);
            object o = state.ToAny(lua, 1);
            lua.PushString(o != null ? o.ToString() ?? string.Empty : "null");
            return 1;
        }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            Lua lua;
            LuaState state = LuaState.Get(L, out lua);
            int top = lua.GetTop();
            if (top != count)
                throw state.CountError(top);
        }

        /// <summary>
        /// nil gives null; otherwise a userdata whose object is a `type` (a number for an enum).
        /// </summary>
        public static object CheckObject(IntPtr L, int stackPos, Type type)
        {
            Lua lua;
            LuaState state = LuaState.Get(L, out lua);
            LuaType luaType = lua.Type(stackPos);
            if (luaType == LuaType.Nil)
                return null;
            if (luaType == LuaType.Number && type.IsEnum)
                return Enum.ToObject(type, (long)lua.ToNumber(stackPos));
            object o = state.ToUserObject(lua, stackPos);
            if (o != null && type.IsInstanceOfType(o))
                return o;
            throw state.ArgError(lua, stackPos, type.FullName);
        }

        /// <summary>
        /// Only CheckObject's type test is made here; ToLua's CheckUnityObject also raises an error
        /// for a UnityEngine.Object that has been destroyed, which this stub returns like any live
        /// object.
        /// </summary>
        public static object CheckUnityObject(IntPtr L, int stackPos, Type type)
        {
            return CheckObject(L, stackPos, type);
        }

        public static string CheckString(IntPtr L, int stackPos)
        {
            Lua lua;
            LuaState state = LuaState.Get(L, out lua);
            LuaType luaType = lua.Type(stackPos);
            if (luaType == LuaType.Nil)
                return null;
            if (luaType == LuaType.String || luaType == LuaType.Number)
                return LuaState.ToText(lua, stackPos);
            throw state.ArgError(lua, stackPos, "string");
        }

        public static byte[] CheckByteBuffer(IntPtr L, int stackPos)
        {
            Lua lua;
            LuaState state = LuaState.Get(L, out lua);
            LuaType luaType = lua.Type(stackPos);
            if (luaType == LuaType.Nil)
                return null;
            if (luaType == LuaType.String)
                return lua.ToBuffer(stackPos, false);
            byte[] bytes = state.ToUserObject(lua, stackPos) as byte[];
            if (bytes != null)
                return bytes;
            throw state.ArgError(lua, stackPos, "string");
        }

        public static LuaFunction CheckLuaFunction(IntPtr L, int stackPos)
        {
            Lua lua;
            LuaState state = LuaState.Get(L, out lua);
            LuaType luaType = lua.Type(stackPos);
            if (luaType == LuaType.Nil)
                return null;
            if (luaType == LuaType.Function)
                return (LuaFunction)state.ToAny(lua, stackPos);
            throw state.ArgError(lua, stackPos, "function");
        }

        public static LuaTable CheckLuaTable(IntPtr L, int stackPos)
        {
            Lua lua;
            LuaState state = LuaState.Get(L, out lua);
            LuaType luaType = lua.Type(stackPos);
            if (luaType == LuaType.Nil)
                return null;
            if (luaType == LuaType.Table)
                return (LuaTable)state.ToAny(lua, stackPos);
            throw state.ArgError(lua, stackPos, "table");
        }

        /// <summary>
        /// nil, a userdata holding a T[], or a Lua table (1..n) of T elements.
        /// </summary>
        public static T[] CheckObjectArray<T>(IntPtr L, int stackPos)
        {
            Lua lua;
            LuaState state = LuaState.Get(L, out lua);
            LuaType luaType = lua.Type(stackPos);
            if (luaType == LuaType.Nil)
                return null;
            if (luaType == LuaType.UserData)
            {
                T[] array = state.ToUserObject(lua, stackPos) as T[];
                if (array != null)
                    return array;
            }
            else if (luaType == LuaType.Table)
            {
                int index = lua.AbsIndex(stackPos);
                T[] array = new T[lua.RawLen(index)];
                for (int i = 0; i < array.Length; i++)
                {
                    lua.RawGetInteger(index, i + 1);
                    object element = state.ToAny(lua, -1);
                    lua.Pop(1);
                    if (element == null || element is T)
                        array[i] = (T)element;
                    else if (element is double && typeof(T).IsPrimitive)
                        array[i] = (T)Convert.ChangeType(element, typeof(T));
                    else
                        throw state.ArgError(lua, stackPos, typeof(T[]).FullName);
                }
                return array;
            }
            throw state.ArgError(lua, stackPos, typeof(T[]).FullName);
        }

        /// <summary>
        /// nil → null, boolean → bool, number → double, string → string, table → LuaTable,
        /// function → LuaFunction, userdata → its C# object.
        /// </summary>
        public static object ToObject(IntPtr L, int stackPos)
        {
            Lua lua;
            return LuaState.Get(L, out lua).ToAny(lua, stackPos);
        }

        public static string ToString(IntPtr L, int stackPos)
        {
            return LuaState.ToText(Lua.FromIntPtr(L), stackPos);
        }

        // A table with x, y, z, w (or 1..4), as Push(Vector4) makes.
        public static Vector4 ToVector4(IntPtr L, int stackPos)
        {
            Lua lua;
            LuaState state = LuaState.Get(L, out lua);
            LuaType luaType = lua.Type(stackPos);
            if (luaType == LuaType.Table)
            {
                int index = lua.AbsIndex(stackPos);
                lua.PushString("x");
                bool named = lua.RawGet(index) != LuaType.Nil;
                lua.Pop(1);
                return named
                    ? new Vector4(Field(lua, index, "x"), Field(lua, index, "y"), Field(lua, index, "z"), Field(lua, index, "w"))
                    : new Vector4(Item(lua, index, 1), Item(lua, index, 2), Item(lua, index, 3), Item(lua, index, 4));
            }
            object o = state.ToUserObject(lua, stackPos);
            if (o is Vector4)
                return (Vector4)o;
            throw state.ArgError(lua, stackPos, "UnityEngine.Vector4");
        }

        static float Field(Lua lua, int index, string key)
        {
            lua.PushString(key);
            lua.RawGet(index);
            float value = (float)lua.ToNumber(-1);
            lua.Pop(1);
            return value;
        }

        static float Item(Lua lua, int index, int n)
        {
            lua.RawGetInteger(index, n);
            float value = (float)lua.ToNumber(-1);
            lua.Pop(1);
            return value;
        }

        /// <summary>
        /// Strings, numbers, booleans, null, byte[] and LuaByteBuffer (as strings) and Lua
        /// references go as Lua values; anything else as userdata.
        /// </summary>
        public static void Push(IntPtr L, object obj)
        {
            Lua lua;
            LuaState.Get(L, out lua).PushAny(lua, obj);
        }

        public static void Push(IntPtr L, UnityEngine.Object obj)
        {
            Lua lua;
            LuaState.Get(L, out lua).PushUserObject(lua, obj);
        }

        public static void Push(IntPtr L, LuaBaseRef lbr)
        {
            Lua lua = Lua.FromIntPtr(L);
            if (lbr != null)
                lbr.PushValue(lua);
            else
                lua.PushNil();
        }

        public static void Push(IntPtr L, Array array)
        {
            Lua lua;
            LuaState.Get(L, out lua).PushUserObject(lua, array);
        }

        public static void Push(IntPtr L, Enum e)
        {
            Lua lua;
            LuaState.Get(L, out lua).PushUserObject(lua, e);
        }

        public static void Push(IntPtr L, IEnumerator iter)
        {
            Lua lua;
            LuaState.Get(L, out lua).PushUserObject(lua, iter);
        }

        public static void Push(IntPtr L, Vector4 v4)
        {
            Lua lua;
            LuaState.Get(L, out lua).PushVector4(lua, v4);
        }

        public static void PushObject(IntPtr L, object o)
        {
            Lua lua;
            LuaState.Get(L, out lua).PushUserObject(lua, o);
        }
    }

    public static class TypeChecker
    {
        /// <summary>
        /// Whether the values from `begin` on could be passed as `types`, to pick an overload.
        /// </summary>
        public static bool CheckTypes(IntPtr L, int begin, params Type[] types)
        {
            Lua lua;
            LuaState state = LuaState.Get(L, out lua);
            for (int i = 0; i < types.Length; i++)
            {
                if (!CheckType(state, lua, begin + i, types[i]))
                    return false;
            }
            return true;
        }

        static bool CheckType(LuaState state, Lua lua, int index, Type t)
        {
            LuaType luaType = lua.Type(index);
            if (luaType == LuaType.None)
                return false;
            if (t == typeof(object))
                return true;
            if (t == typeof(string))
                return luaType == LuaType.String || luaType == LuaType.Nil;
            if (t == typeof(byte[]))
                return luaType == LuaType.String || state.ToUserObject(lua, index) is byte[];
            if (t == typeof(bool))
                return luaType == LuaType.Boolean;
            if (t.IsEnum)
                return luaType == LuaType.Number || t.IsInstanceOfType(state.ToUserObject(lua, index));
            if (IsNumeric(t))
                return luaType == LuaType.Number;
            if (t == typeof(LuaFunction))
                return luaType == LuaType.Function || luaType == LuaType.Nil;
            if (t == typeof(LuaTable))
                return luaType == LuaType.Table || luaType == LuaType.Nil;
            if (luaType == LuaType.Nil)
                return !t.IsValueType;
            return t.IsInstanceOfType(state.ToUserObject(lua, index));
        }

        static bool IsNumeric(Type t)
        {
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
