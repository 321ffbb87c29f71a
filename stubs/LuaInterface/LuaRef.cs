// Stand-in for ToLua's LuaInterface over KeraLua: C# handles on Lua values (functions, tables),
// held through the Lua registry, and the byte buffer that crosses into Lua as a string.
using System;
using System.Collections;
using System.Collections.Generic;
using KeraLua;

namespace LuaInterface
{
    public abstract class LuaBaseRef : IDisposable
    {
        readonly LuaState m_State;
        int m_Reference;

        protected LuaBaseRef(LuaState state, int reference)
        {
            m_State = state;
            m_Reference = reference;
        }

        ~LuaBaseRef()
        {
            if (m_Reference > 0)
                m_State.DeferUnref(m_Reference);
        }

        internal LuaState State
        {
            get { return m_State; }
        }

        internal int Reference
        {
            get { return m_Reference; }
        }

        /// <summary>
        /// False once disposed (or its state closed).
        /// </summary>
        public bool IsAlive
        {
            get { return m_Reference > 0 && !m_State.IsDisposed; }
        }

        /// <summary>
        /// Dispose releases the registry reference at once. ToLua's LuaBaseRef keeps a count
        /// (AddRef) and lets go only when that count falls to zero; this stub has no count, so one
        /// Dispose ends the handle for every holder.
        /// </summary>
        public virtual void Dispose()
        {
            if (m_Reference > 0)
                m_State.Unref(m_Reference);
            m_Reference = -1;
            GC.SuppressFinalize(this);
        }

        // A disposed reference pushes nil.
        internal void PushValue(Lua lua)
        {
            if (m_Reference > 0 && !m_State.IsDisposed)
                lua.RawGetInteger(LuaRegistry.Index, m_Reference);
            else
                lua.PushNil();
        }

        internal Lua Enter()
        {
            Lua lua = m_State.Enter();
            if (m_Reference <= 0)
                throw new LuaException("attempt to use a disposed " + GetType().Name);
            return lua;
        }
    }

    public class LuaFunction : LuaBaseRef
    {
        internal LuaFunction(LuaState state, int reference)
            : base(state, reference)
        {
        }

        /// <summary>
        /// Calls the function with the arguments pushed as ToLua.Push does, and answers its results
        /// (converted as ToLua.ToObject does). A Lua error becomes a LuaException.
        /// </summary>
        public object[] Call(params object[] args)
        {
            Lua lua = Enter();
            int count = args != null ? args.Length : 0;
            int top = lua.GetTop();
            try
            {
                if (!lua.CheckStack(count + 3))
                    throw new LuaException("stack overflow calling a LuaFunction");
                PushValue(lua);
                for (int i = 0; i < count; i++)
                    State.PushAny(lua, args[i]);
                State.ProtectedCall(lua, count, -1);
                object[] results = new object[lua.GetTop() - top];
                for (int i = 0; i < results.Length; i++)
                    results[i] = State.ToAny(lua, top + 1 + i);
                return results;
            }
            finally
            {
                if (!State.IsDisposed)
                    lua.SetTop(top);
            }
        }
    }

    public class LuaTable : LuaBaseRef
    {
        internal LuaTable(LuaState state, int reference)
            : base(state, reference)
        {
        }

        // Reads and writes go through the table's metamethods, as t[k] in Lua does.
        public object this[string key]
        {
            get
            {
                Lua lua = Enter();
                lua.PushString(key);
                return Get(lua);
            }
            set
            {
                Lua lua = Enter();
                lua.PushString(key);
                Set(lua, value);
            }
        }

        public object this[int key]
        {
            get
            {
                Lua lua = Enter();
                lua.PushInteger(key);
                return Get(lua);
            }
            set
            {
                Lua lua = Enter();
                lua.PushInteger(key);
                Set(lua, value);
            }
        }

        public int Length
        {
            get
            {
                Lua lua = Enter();
                PushValue(lua);
                int length = lua.RawLen(-1);
                lua.Pop(1);
                return length;
            }
        }

        public LuaDictTable ToDictTable()
        {
            Lua lua = Enter();
            var entries = new List<DictionaryEntry>();
            int top = lua.GetTop();
            try
            {
                PushValue(lua);
                lua.PushNil();
                while (lua.Next(top + 1))
                {
                    entries.Add(new DictionaryEntry(State.ToAny(lua, -2), State.ToAny(lua, -1)));
                    lua.Pop(1);
                }
            }
            finally
            {
                lua.SetTop(top);
            }
            return new LuaDictTable(entries);
        }

        object Get(Lua lua)
        {
            int top = lua.GetTop() - 1;
            try
            {
                State.TableGet(lua, Reference);
                return State.ToAny(lua, -1);
            }
            finally
            {
                lua.SetTop(top);
            }
        }

        void Set(Lua lua, object value)
        {
            int top = lua.GetTop() - 1;
            try
            {
                State.PushAny(lua, value);
                State.TableSet(lua, Reference);
            }
            finally
            {
                lua.SetTop(top);
            }
        }
    }

    /// <summary>
    /// The key/value pairs of a table when ToDictTable was called, as DictionaryEntry items.
    /// </summary>
    public class LuaDictTable : IEnumerable
    {
        readonly List<DictionaryEntry> m_Entries;

        internal LuaDictTable(List<DictionaryEntry> entries)
        {
            m_Entries = entries;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Entries.GetEnumerator();
        }
    }

    public struct LuaByteBuffer
    {
        public byte[] buffer;

        public LuaByteBuffer(byte[] buf)
        {
            buffer = buf;
        }
    }
}
