/*
 * Binds BrilaRex.AbstractConnect's address, connect, close, send, dispatch, receive and heartbeat
 * methods and three properties into a Lua class, so scripts can drive a connection object.
 * Register must run on the LuaState to build the class table. After that, each Lua call lands in
 * one static callback. The callback reads self from stack slot 1, converts the remaining slots to
 * C# values and forwards them to the instance. Method bindings push nothing and return 0, while
 * property getters push one value and return 1.
 */
using System;
using LuaInterface;

/// <summary>
/// Exposes BrilaRex.AbstractConnect to Lua; every binding returns the number of values it pushed,
/// and any C# exception is turned into a Lua error rather than escaping into native code.
/// </summary>
public class BrilaRex_AbstractConnectWrap
{
	public BrilaRex_AbstractConnectWrap()
	{
	}
	
	public static void Register(LuaState L)
	{
		// Opens the Lua class for AbstractConnect with object as its base; each RegFunction and
		// RegVar that follows attaches to this class until EndClass closes it, so new bindings
		// belong before EndClass.
		L.BeginClass(typeof(BrilaRex.AbstractConnect), typeof(object));
		L.RegFunction("SetAddress", new LuaCSFunction(BrilaRex_AbstractConnectWrap.SetAddress));
		L.RegFunction("SendConnect", new LuaCSFunction(BrilaRex_AbstractConnectWrap.SendConnect));
		L.RegFunction("Close", new LuaCSFunction(BrilaRex_AbstractConnectWrap.Close));
		L.RegFunction("SendMessage", new LuaCSFunction(BrilaRex_AbstractConnectWrap.SendMessage));
		L.RegFunction("DispatcherMSGEvent", new LuaCSFunction(BrilaRex_AbstractConnectWrap.DispatcherMSGEvent));
		L.RegFunction("OnReceivedMessage", new LuaCSFunction(BrilaRex_AbstractConnectWrap.OnReceivedMessage));
		L.RegFunction("OnSendHeart", new LuaCSFunction(BrilaRex_AbstractConnectWrap.OnSendHeart));
		// Gives wrapped connections a __tostring metamethod, so Lua's tostring() on one goes
		// through ToLua's generic conversion.
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		// Each RegVar pairs a getter with a setter so Lua reads and assigns these like fields,
		// e.g. conn.SessionId = 5 is routed to set_SessionId.
		L.RegVar("IsSendHeart", new LuaCSFunction(BrilaRex_AbstractConnectWrap.get_IsSendHeart), new LuaCSFunction(BrilaRex_AbstractConnectWrap.set_IsSendHeart));
		L.RegVar("SessionId", new LuaCSFunction(BrilaRex_AbstractConnectWrap.get_SessionId), new LuaCSFunction(BrilaRex_AbstractConnectWrap.set_SessionId));
		L.RegVar("Name", new LuaCSFunction(BrilaRex_AbstractConnectWrap.get_Name), new LuaCSFunction(BrilaRex_AbstractConnectWrap.set_Name));
		L.EndClass();
	}
	/// <summary>
	/// The attribute lets native Lua call this static method in AOT builds; every new callback
	/// needs it as well.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetAddress(IntPtr L)
	{
		int result;
		try
		{
			// Exactly three stack values are required (self, ip, port); a missing or extra
			// argument raises a Lua error before SetAddress runs.
			ToLua.CheckArgsCount(L, 3);
			BrilaRex.AbstractConnect abstractConnect = (BrilaRex.AbstractConnect)ToLua.CheckObject(L, 1, typeof(BrilaRex.AbstractConnect));
			string ip = ToLua.CheckString(L, 2);
			// luaL_checknumber yields a double and the cast truncates toward zero, so a port of
			// 8080.9 becomes 8080.
			int port = (int)LuaDLL.luaL_checknumber(L, 3);
			abstractConnect.SetAddress(ip, port);
			result = 0;
		}
		catch (Exception e)
		{
			// Turns the C# exception into a Lua error so it does not unwind across the native call
			// boundary.
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SendConnect(IntPtr L)
	{
		int result;
		try
		{
			// Only self is accepted; an extra argument is an error rather than being ignored.
			ToLua.CheckArgsCount(L, 1);
			BrilaRex.AbstractConnect abstractConnect = (BrilaRex.AbstractConnect)ToLua.CheckObject(L, 1, typeof(BrilaRex.AbstractConnect));
			abstractConnect.SendConnect();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Close(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			BrilaRex.AbstractConnect abstractConnect = (BrilaRex.AbstractConnect)ToLua.CheckObject(L, 1, typeof(BrilaRex.AbstractConnect));
			abstractConnect.Close();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SendMessage(IntPtr L)
	{
		int result;
		try
		{
			// SendMessage has two C# overloads, so the binding picks one by argument count and the
			// Lua types of every slot instead of using CheckArgsCount.
			int count = LuaDLL.lua_gettop(L);
			if (count == 3 && TypeChecker.CheckTypes(L, 1, typeof(BrilaRex.AbstractConnect), typeof(short), typeof(byte[])))
			{
				// ToObject without a type check is enough here because CheckTypes has already
				// matched slot 1 against AbstractConnect.
				BrilaRex.AbstractConnect abstractConnect = (BrilaRex.AbstractConnect)ToLua.ToObject(L, 1);
				// The number is truncated and narrowed to short, e.g. 12.7 becomes 12.
				short msgId = (short)LuaDLL.lua_tonumber(L, 2);
				byte[] data = ToLua.CheckByteBuffer(L, 3);
				abstractConnect.SendMessage(msgId, data);
				result = 0;
			}
			else if (count == 4 && TypeChecker.CheckTypes(L, 1, typeof(BrilaRex.AbstractConnect), typeof(short), typeof(byte[]), typeof(bool)))
			{
				BrilaRex.AbstractConnect abstractConnect = (BrilaRex.AbstractConnect)ToLua.ToObject(L, 1);
				short msgId = (short)LuaDLL.lua_tonumber(L, 2);
				byte[] data = ToLua.CheckByteBuffer(L, 3);
				// lua_toboolean treats every value except nil and false as true, so a number 0
				// still passes true for isWaitingBack.
				bool isWaitingBack = LuaDLL.lua_toboolean(L, 4);
				abstractConnect.SendMessage(msgId, data, isWaitingBack);
				result = 0;
			}
			else
			{
				// Any other count or type mix, such as a call without the data argument, ends here
				// with a Lua error naming the method.
				result = LuaDLL.luaL_throw(L, "invalid arguments to method: BrilaRex.AbstractConnect.SendMessage");
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int DispatcherMSGEvent(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			BrilaRex.AbstractConnect abstractConnect = (BrilaRex.AbstractConnect)ToLua.CheckObject(L, 1, typeof(BrilaRex.AbstractConnect));
			abstractConnect.DispatcherMSGEvent();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int OnReceivedMessage(IntPtr L)
	{
		int result;
		try
		{
			// The second value must already be a wrapped BrilaRex.IReader; a raw Lua string or
			// table is rejected by CheckObject.
			ToLua.CheckArgsCount(L, 2);
			BrilaRex.AbstractConnect abstractConnect = (BrilaRex.AbstractConnect)ToLua.CheckObject(L, 1, typeof(BrilaRex.AbstractConnect));
			BrilaRex.IReader bufferReader = (BrilaRex.IReader)ToLua.CheckObject(L, 2, typeof(BrilaRex.IReader));
			abstractConnect.OnReceivedMessage(bufferReader);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int OnSendHeart(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			BrilaRex.AbstractConnect abstractConnect = (BrilaRex.AbstractConnect)ToLua.CheckObject(L, 1, typeof(BrilaRex.AbstractConnect));
			abstractConnect.OnSendHeart();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_IsSendHeart(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			// Getters and setters take self with ToObject and no type check. A nil self yields
			// null, the property access then throws, and the catch reports an index-on-nil message
			// rather than the NullReferenceException text.
			obj = ToLua.ToObject(L, 1);
			// A non-null value of another type fails this cast; because obj is set by then, the
			// catch passes the cast exception's own message through.
			BrilaRex.AbstractConnect abstractConnect = (BrilaRex.AbstractConnect)obj;
			bool isSendHeart = abstractConnect.IsSendHeart;
			LuaDLL.lua_pushboolean(L, isSendHeart);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index IsSendHeart on a nil value");
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_SessionId(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			BrilaRex.AbstractConnect abstractConnect = (BrilaRex.AbstractConnect)obj;
			int sessionId = abstractConnect.SessionId;
			LuaDLL.lua_pushinteger(L, sessionId);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index SessionId on a nil value");
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_Name(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			BrilaRex.AbstractConnect abstractConnect = (BrilaRex.AbstractConnect)obj;
			string name = abstractConnect.Name;
			LuaDLL.lua_pushstring(L, name);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index Name on a nil value");
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_IsSendHeart(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			BrilaRex.AbstractConnect abstractConnect = (BrilaRex.AbstractConnect)obj;
			// luaL_checkboolean demands a real boolean, unlike the lua_toboolean used by
			// SendMessage, so conn.IsSendHeart = 1 raises an error.
			bool isSendHeart = LuaDLL.luaL_checkboolean(L, 2);
			abstractConnect.IsSendHeart = isSendHeart;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index IsSendHeart on a nil value");
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_SessionId(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			BrilaRex.AbstractConnect abstractConnect = (BrilaRex.AbstractConnect)obj;
			// The value is truncated to int, so assigning 3.9 stores 3.
			int sessionId = (int)LuaDLL.luaL_checknumber(L, 2);
			abstractConnect.SessionId = sessionId;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index SessionId on a nil value");
		}
		return result;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_Name(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			BrilaRex.AbstractConnect abstractConnect = (BrilaRex.AbstractConnect)obj;
			string name = ToLua.CheckString(L, 2);
			abstractConnect.Name = name;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index Name on a nil value");
		}
		return result;
	}
}
