// Stand-in for ToLua's LuaInterface over KeraLua: the C# function type the wraps register, the
// attribute they carry, and the exception a Lua error becomes on the C# side.
using System;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr L);

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type t)
        {
        }
    }

    public class LuaException : Exception
    {
        readonly string m_LuaTraceback;

        public LuaException(string message)
            : base(message)
        {
        }

        public LuaException(string message, string luaTraceback)
            : base(message)
        {
            m_LuaTraceback = luaTraceback;
        }

        // The Lua traceback goes with the C# one, so a logged exception shows where the script was.
        public override string StackTrace
        {
            get
            {
                if (string.IsNullOrEmpty(m_LuaTraceback))
                    return base.StackTrace;
                return m_LuaTraceback + Environment.NewLine + base.StackTrace;
            }
        }
    }
}
