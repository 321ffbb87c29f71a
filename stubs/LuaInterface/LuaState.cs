// Stand-in for ToLua's LuaInterface over KeraLua: a real Lua 5.4 state, the class tables the wraps
// register into, and the bookkeeping for C# objects living in Lua as userdata.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;
using NativeFunction = KeraLua.LuaFunction;

namespace LuaInterface
{
    public class LuaState : IDisposable
    {
        // Run once per state. C# never raises a Lua error itself (under Mono a longjmp over managed
        // frames is undefined): a failing C# function returns `marker, message` instead, and the Lua
        // wrapper around every C# function turns that into error(message, 2).
        const string HelperChunk = @"
local marker, classes, gc, writeline = ...
local rawget, rawset, rawequal, error, select, setmetatable, tostring, type =
    rawget, rawset, rawequal, error, select, setmetatable, tostring, type
local traceback, concat = debug.traceback, table.concat
local infos = {}

local function check(...)
    if rawequal((...), marker) then
        error(select(2, ...), 2)
    end
    return ...
end

local function wrap(f)
    return function(...)
        return check(f(...))
    end
end

local function index(self, c, key)
    repeat
        local v = rawget(c, key)
        if v ~= nil then return v end
        local info = infos[c]
        local get = info.get[key]
        if get then return check(get(self)) end
        c = info.base
    until c == nil
end

local function newindex(self, c, key, value, static)
    repeat
        local info = infos[c]
        local set = info.set[key]
        if set then return check(set(self, value)) end
        if info.get[key] then
            error(""field or property '"" .. tostring(key) .. ""' is read-only"", 2)
        end
        c = info.base
    until c == nil
    if static then
        rawset(self, key, value)
    else
        error(""field or property '"" .. tostring(key) .. ""' does not exist"", 2)
    end
end

local function newclass(T, name)
    if infos[T] == nil then
        infos[T] = {get = {}, set = {}}
    end
    classes[T] = true
    rawset(T, ""__name"", name)
    rawset(T, ""__gc"", gc)
    rawset(T, ""__index"", function(self, key) return index(self, T, key) end)
    rawset(T, ""__newindex"", function(self, key, value) return newindex(self, T, key, value, false) end)
    setmetatable(T, {
        __index = function(t, key) return index(t, T, key) end,
        __newindex = function(t, key, value) return newindex(t, T, key, value, true) end,
    })
end

writeline = wrap(writeline)
print = function(...)
    local n = select(""#"", ...)
    local parts = {}
    for i = 1, n do
        parts[i] = tostring((select(i, ...)))
    end
    writeline(concat(parts, ""\t""))
end

return {
    newclass = newclass,
    setbase = function(T, B) infos[T].base = B end,
    regfunc = function(T, name, f) rawset(T, name, wrap(f)) end,
    regvar = function(T, name, get, set)
        infos[T].get[name] = get
        infos[T].set[name] = set
    end,
    get = function(t, k) return t[k] end,
    set = function(t, k, v) t[k] = v end,
    find = function(name)
        local v = _G
        for part in name:gmatch(""[^%.]+"") do
            if type(v) ~= ""table"" then return nil end
            v = v[part]
        end
        return v
    end,
    msgh = function(m)
        return {tostring(m), traceback(nil, 2)}
    end,
}
";

        sealed class FunctionEntry
        {
            public LuaCSFunction Function;
            public string Name;
        }

        // Identity for reference types (UnityEngine.Object overrides Equals), value for enums and
        // other boxed values, so that pushing the same value twice gives the same userdata.
        sealed class IdentityComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y)
            {
                return x is ValueType ? x.Equals(y) : ReferenceEquals(x, y);
            }

            public int GetHashCode(object o)
            {
                return o is ValueType ? o.GetHashCode() : RuntimeHelpers.GetHashCode(o);
            }
        }

        const int MultipleResults = -1;

        static readonly Dictionary<IntPtr, LuaState> s_States = new Dictionary<IntPtr, LuaState>();

        // The only delegates native code sees. Every C# function reaches Lua as a closure over
        // s_Trampoline with its index in s_Functions as upvalue; all of them stay referenced here.
        static readonly NativeFunction s_Trampoline = Trampoline;
        static readonly NativeFunction s_Collect = Collect;
        static readonly List<FunctionEntry> s_Functions = new List<FunctionEntry>();
        static readonly Dictionary<Tuple<LuaCSFunction, string>, int> s_FunctionIds = new Dictionary<Tuple<LuaCSFunction, string>, int>();

        Lua m_Lua;
        Lua m_CurrentLua;
        string m_CurrentName;
        string m_PendingError;

        int m_MarkerRef;
        int m_ClassSetRef;
        int m_CacheRef;
        int m_NewClassRef;
        int m_SetBaseRef;
        int m_RegFuncRef;
        int m_RegVarRef;
        int m_GetRef;
        int m_SetRef;
        int m_FindRef;
        int m_MsghRef;
        int m_ObjectClassRef;
        int m_ArrayClassRef;

        readonly Dictionary<Type, int> m_ClassRefs = new Dictionary<Type, int>();
        readonly Dictionary<Type, Type> m_DeclaredBases = new Dictionary<Type, Type>();
        readonly Dictionary<Type, int> m_MetaRefs = new Dictionary<Type, int>();
        Type m_CurrentType;
        int m_CurrentClassRef;
        string m_CurrentClassName;

        readonly Dictionary<int, object> m_Objects = new Dictionary<int, object>();
        readonly Dictionary<object, int> m_ObjectIds = new Dictionary<object, int>(new IdentityComparer());
        int m_LastObjectId;

        readonly List<string> m_SearchPaths = new List<string>();
        string m_DefaultPackagePath;
        readonly List<int> m_DeferredUnrefs = new List<int>();

        public LuaState()
        {
            // A Lua 5.4 state with its standard libraries opened. ToLua runs on LuaJIT (Lua 5.1),
            // so the integer/float split and the 5.4-only library functions exist in this stub but
            // not there.
            m_Lua = new Lua(true);
            m_Lua.Encoding = Encoding.UTF8;
            lock (s_States)
                s_States[m_Lua.Handle] = this;

            Lua lua = m_Lua;
            lua.NewTable();
            m_MarkerRef = lua.Ref(LuaRegistry.Index);
            lua.NewTable();
            m_ClassSetRef = lua.Ref(LuaRegistry.Index);
            lua.NewTable();
            lua.NewTable();
            lua.PushString("v");
            lua.SetField(-2, "__mode");
            lua.SetMetaTable(-2);
            m_CacheRef = lua.Ref(LuaRegistry.Index);

            if (lua.LoadString(HelperChunk, "=tolua") != LuaStatus.OK)
                throw PopError(lua);
            lua.RawGetInteger(LuaRegistry.Index, m_MarkerRef);
            lua.RawGetInteger(LuaRegistry.Index, m_ClassSetRef);
            lua.PushCFunction(s_Collect);
            PushFunction(lua, WriteLine, "print");
            if (lua.PCall(4, 1, 0) != LuaStatus.OK)
                throw PopError(lua);
            m_NewClassRef = RefField(lua, "newclass");
            m_SetBaseRef = RefField(lua, "setbase");
            m_RegFuncRef = RefField(lua, "regfunc");
            m_RegVarRef = RefField(lua, "regvar");
            m_GetRef = RefField(lua, "get");
            m_SetRef = RefField(lua, "set");
            m_FindRef = RefField(lua, "find");
            m_MsghRef = RefField(lua, "msgh");
            lua.Pop(1);

            lua.PushGlobalTable();
            lua.PushString("package");
            lua.RawGet(-2);
            lua.PushString("path");
            lua.RawGet(-2);
            m_DefaultPackagePath = lua.ToString(-1, false);
            lua.Pop(3);

            // Objects of types no wrap registers (iterators, arrays, ...) still live in Lua as
            // userdata; arrays can be read with a 0-based index and Length, as in ToLua.
            lua.NewTable();
            NewClass(lua, "System.Object");
            m_ObjectClassRef = lua.Ref(LuaRegistry.Index);
            RegisterFunction(m_ObjectClassRef, "__tostring", ToLua.op_ToString, "System.Object.__tostring");
            lua.NewTable();
            NewClass(lua, "System.Array");
            m_ArrayClassRef = lua.Ref(LuaRegistry.Index);
            SetBase(lua, m_ArrayClassRef, m_ObjectClassRef);
            RegisterFunction(m_ArrayClassRef, "__index", ArrayIndex, "System.Array.__index");
            RegisterFunction(m_ArrayClassRef, "__len", ArrayLength, "System.Array.__len");
        }

        // Everything is set up by the constructor; kept for the callers' ToLua start-up sequence.
        public void Start()
        {
        }

        public void AddSearchPath(string fullPath)
        {
            string path = fullPath.Replace('\\', '/');
            if (!path.EndsWith("?.lua"))
                path = Path.GetFullPath(path).Replace('\\', '/').TrimEnd('/') + "/?.lua";
            if (m_SearchPaths.Contains(path))
                return;
            m_SearchPaths.Add(path);

            // require looks in the same places as DoFile.
            Lua lua = Enter();
            lua.PushGlobalTable();
            lua.PushString("package");
            lua.RawGet(-2);
            lua.PushString("path");
            lua.PushString(string.Join(";", m_SearchPaths.ToArray()) + ";" + m_DefaultPackagePath);
            lua.RawSet(-3);
            lua.Pop(2);
        }

        /// <summary>
        /// Runs a script found through the search paths: "Main" and "Main.lua" both name Main.lua.
        /// </summary>
        public void DoFile(string fileName)
        {
            string path = FindFile(fileName);
            if (path == null)
                throw new LuaException(string.Format("cannot open {0}: not found in the search paths", fileName));
            Lua lua = Enter();
            int top = lua.GetTop();
            try
            {
                if (lua.LoadFile(path) != LuaStatus.OK)
                    throw PopError(lua);
                ProtectedCall(lua, 0, 0);
            }
            finally
            {
                RestoreTop(lua, top);
            }
        }

        public void DoString(string chunk, string chunkName = "LuaState.DoString")
        {
            Lua lua = Enter();
            int top = lua.GetTop();
            try
            {
                if (lua.LoadString(chunk, chunkName) != LuaStatus.OK)
                    throw PopError(lua);
                ProtectedCall(lua, 0, 0);
            }
            finally
            {
                RestoreTop(lua, top);
            }
        }

        /// <summary>
        /// Looks up a dotted name from the globals ("Network.OnSocket", "_G.ShowWaiting"); null when
        /// it is missing or not a function.
        /// </summary>
        public LuaFunction GetFunction(string name)
        {
            Lua lua = Enter();
            int top = lua.GetTop();
            try
            {
                Find(lua, name);
                // Each call makes a new LuaFunction with its own registry reference. ToLua caches
                // functions by name and hands back the same object with its count raised.
                return lua.Type(-1) == LuaType.Function ? new LuaFunction(this, lua.Ref(LuaRegistry.Index)) : null;
            }
            finally
            {
                RestoreTop(lua, top);
            }
        }

        public void Dispose()
        {
            if (m_Lua == null)
                return;
            lock (s_States)
                s_States.Remove(m_Lua.Handle);
            Lua lua = m_Lua;
            m_Lua = null;
            m_CurrentLua = null;
            lua.Close();
            m_Objects.Clear();
            m_ObjectIds.Clear();
        }

        /// <summary>
        /// Starts the class table of `t` under its namespace (BrilaRex.SocketClient); functions and
        /// vars registered until EndClass go into it. Lookups missing in it go on to the nearest
        /// registered class up the base chain.
        /// </summary>
        public void BeginClass(Type t, Type baseType, string name = null)
        {
            m_CurrentType = t;
            m_CurrentClassName = string.IsNullOrEmpty(t.Namespace) ? (name ?? t.Name) : t.Namespace + "." + (name ?? t.Name);
            m_DeclaredBases[t] = baseType;

            int classRef;
            if (!m_ClassRefs.TryGetValue(t, out classRef))
            {
                Lua lua = Enter();
                lua.PushGlobalTable();
                if (!string.IsNullOrEmpty(t.Namespace))
                {
                    foreach (string part in t.Namespace.Split('.'))
                        SubTable(lua, part);
                }
                SubTable(lua, name ?? t.Name);
                NewClass(lua, m_CurrentClassName);
                classRef = lua.Ref(LuaRegistry.Index);
                m_ClassRefs[t] = classRef;
            }
            m_CurrentClassRef = classRef;
        }

        public void EndClass()
        {
            m_CurrentType = null;
            m_CurrentClassRef = 0;

            // Registration order is free, so base links are worked out again once each class is in.
            Lua lua = Enter();
            foreach (KeyValuePair<Type, int> pair in m_ClassRefs)
            {
                Type declared;
                m_DeclaredBases.TryGetValue(pair.Key, out declared);
                SetBase(lua, pair.Value, FindClassRef(declared));
            }
            m_MetaRefs.Clear();
        }

        public void BeginEnum(Type t)
        {
            BeginClass(t, null);
            RegFunction("__tostring", ToLua.op_ToString);
        }

        public void EndEnum()
        {
            EndClass();
        }

        public void RegFunction(string name, LuaCSFunction func)
        {
            if (m_CurrentType == null)
                throw new InvalidOperationException("RegFunction outside BeginClass/EndClass: " + name);
            if (func == null)
                throw new ArgumentNullException("func", name);
            RegisterFunction(m_CurrentClassRef, name, func, m_CurrentClassName + "." + name);
        }

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            if (m_CurrentType == null)
                throw new InvalidOperationException("RegVar outside BeginClass/EndClass: " + name);
            Lua lua = Enter();
            lua.RawGetInteger(LuaRegistry.Index, m_RegVarRef);
            lua.RawGetInteger(LuaRegistry.Index, m_CurrentClassRef);
            lua.PushString(name);
            if (get != null)
                PushFunction(lua, get, m_CurrentClassName + "." + name);
            else
                lua.PushNil();
            if (set != null)
                PushFunction(lua, set, m_CurrentClassName + "." + name);
            else
                lua.PushNil();
            ProtectedCall(lua, 4, 0);
        }

        internal static LuaState Get(IntPtr L, out Lua lua)
        {
            lua = Lua.FromIntPtr(L);
            LuaState state = lua != null ? Find(lua) : null;
            if (state == null)
                throw new LuaException("no LuaState owns this lua_State");
            return state;
        }

        static LuaState Find(Lua lua)
        {
            LuaState state;
            lock (s_States)
                s_States.TryGetValue(lua.MainThread.Handle, out state);
            return state;
        }

        // C# calls into Lua run on the thread of the C# function Lua is running, if any, else on the
        // main thread.
        internal Lua Enter()
        {
            if (m_Lua == null)
                throw new ObjectDisposedException("LuaState");
            DrainUnrefs();
            return m_CurrentLua ?? m_Lua;
        }

        internal bool IsDisposed
        {
            get { return m_Lua == null; }
        }

        static void RestoreTop(Lua lua, int top)
        {
            if (lua.Handle != IntPtr.Zero)
                lua.SetTop(top);
        }

        static int Trampoline(IntPtr L)
        {
            Lua lua = null;
            LuaState state = null;
            string error;
            int results = 0;
            try
            {
                lua = Lua.FromIntPtr(L);
                state = Find(lua);
                FunctionEntry entry;
                lock (s_Functions)
                    entry = s_Functions[(int)lua.ToInteger(Lua.UpValueIndex(1))];
                if (state == null)
                    return 0;

                string savedName = state.m_CurrentName;
                Lua savedLua = state.m_CurrentLua;
                state.m_CurrentName = entry.Name;
                state.m_CurrentLua = lua;
                state.m_PendingError = null;
                try
                {
                    results = entry.Function(L);
                }
                catch (Exception e)
                {
                    state.m_PendingError = e.Message;
                }
                finally
                {
                    state.m_CurrentName = savedName;
                    state.m_CurrentLua = savedLua;
                }
                error = state.m_PendingError;
                state.m_PendingError = null;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            if (error == null)
                return results;
            if (lua == null || state == null || state.m_Lua == null)
                return 0;
            lua.CheckStack(2);
            lua.RawGetInteger(LuaRegistry.Index, state.m_MarkerRef);
            lua.PushString(error);
            return 2;
        }

        static int Collect(IntPtr L)
        {
            try
            {
                Lua lua = Lua.FromIntPtr(L);
                LuaState state = Find(lua);
                IntPtr block = lua.ToUserData(1);
                if (state != null && block != IntPtr.Zero)
                    state.Release(Marshal.ReadInt32(block));
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Output of print goes to Console.WriteLine in this stub, unlike ToLua, whose print writes
        /// to Unity's log.
        /// </summary>
        static int WriteLine(IntPtr L)
        {
            Lua lua = Lua.FromIntPtr(L);
            Console.WriteLine(lua.ToString(1, false));
            return 0;
        }

        static int ArrayIndex(IntPtr L)
        {
            Lua lua;
            LuaState state = Get(L, out lua);
            Array array = (Array)state.ToUserObject(lua, 1);
            if (lua.Type(2) == LuaType.Number)
            {
                double index = lua.ToNumber(2);
                if (index < 0 || index >= array.Length || index != Math.Floor(index))
                    throw new LuaException(string.Format("array index {0} out of bounds (Length {1})", index, array.Length));
                state.PushAny(lua, array.GetValue((int)index));
            }
            else if (lua.Type(2) == LuaType.String && lua.ToString(2, false) == "Length")
                lua.PushInteger(array.Length);
            else
                lua.PushNil();
            return 1;
        }

        static int ArrayLength(IntPtr L)
        {
            Lua lua;
            LuaState state = Get(L, out lua);
            lua.PushInteger(((Array)state.ToUserObject(lua, 1)).Length);
            return 1;
        }

        static int FunctionId(LuaCSFunction func, string name)
        {
            var key = Tuple.Create(func, name);
            lock (s_Functions)
            {
                int id;
                if (!s_FunctionIds.TryGetValue(key, out id))
                {
                    id = s_Functions.Count;
                    s_Functions.Add(new FunctionEntry { Function = func, Name = name });
                    s_FunctionIds[key] = id;
                }
                return id;
            }
        }

        static void PushFunction(Lua lua, LuaCSFunction func, string name)
        {
            lua.PushInteger(FunctionId(func, name));
            lua.PushCClosure(s_Trampoline, 1);
        }

        void RegisterFunction(int classRef, string name, LuaCSFunction func, string fullName)
        {
            Lua lua = Enter();
            lua.RawGetInteger(LuaRegistry.Index, m_RegFuncRef);
            lua.RawGetInteger(LuaRegistry.Index, classRef);
            lua.PushString(name);
            PushFunction(lua, func, fullName);
            ProtectedCall(lua, 3, 0);
        }

        // Makes the table on top of the stack a class table (it stays on the stack).
        void NewClass(Lua lua, string name)
        {
            lua.RawGetInteger(LuaRegistry.Index, m_NewClassRef);
            lua.PushCopy(-2);
            lua.PushString(name);
            ProtectedCall(lua, 2, 0);
        }

        void SetBase(Lua lua, int classRef, int baseRef)
        {
            lua.RawGetInteger(LuaRegistry.Index, m_SetBaseRef);
            lua.RawGetInteger(LuaRegistry.Index, classRef);
            if (baseRef != 0)
                lua.RawGetInteger(LuaRegistry.Index, baseRef);
            else
                lua.PushNil();
            ProtectedCall(lua, 2, 0);
        }

        int FindClassRef(Type t)
        {
            int classRef;
            for (; t != null; t = t.BaseType)
            {
                if (m_ClassRefs.TryGetValue(t, out classRef))
                    return classRef;
            }
            return 0;
        }

        // The metatable of an object is the class of the nearest registered type up its chain.
        int MetaRef(Type t)
        {
            int metaRef;
            if (!m_MetaRefs.TryGetValue(t, out metaRef))
            {
                metaRef = FindClassRef(t);
                if (metaRef == 0)
                    metaRef = t.IsArray ? m_ArrayClassRef : m_ObjectClassRef;
                m_MetaRefs[t] = metaRef;
            }
            return metaRef;
        }

        // Replaces the table on top of the stack with its field `key`, made a table if it is not one.
        static void SubTable(Lua lua, string key)
        {
            lua.PushString(key);
            if (lua.RawGet(-2) != LuaType.Table)
            {
                lua.Pop(1);
                lua.NewTable();
                lua.PushString(key);
                lua.PushCopy(-2);
                lua.RawSet(-4);
            }
            lua.Remove(-2);
        }

        static int RefField(Lua lua, string key)
        {
            lua.PushString(key);
            lua.RawGet(-2);
            return lua.Ref(LuaRegistry.Index);
        }

        void Find(Lua lua, string name)
        {
            lua.RawGetInteger(LuaRegistry.Index, m_FindRef);
            lua.PushString(name);
            ProtectedCall(lua, 1, 1);
        }

        /// <summary>
        /// Calls the function under its `nargs` arguments in protected mode; a Lua error comes back
        /// as a LuaException. The results replace the function and arguments.
        /// </summary>
        internal void ProtectedCall(Lua lua, int nargs, int nresults)
        {
            int handler = lua.GetTop() - nargs;
            lua.RawGetInteger(LuaRegistry.Index, m_MsghRef);
            lua.Insert(handler);
            LuaStatus status = lua.PCall(nargs, nresults, handler);
            if (status != LuaStatus.OK)
            {
                LuaException e = PopError(lua);
                lua.Remove(handler);
                throw e;
            }
            lua.Remove(handler);
        }

        static LuaException PopError(Lua lua)
        {
            string message;
            string traceback = null;
            if (lua.Type(-1) == LuaType.Table)
            {
                lua.RawGetInteger(-1, 1);
                message = lua.ToString(-1, false);
                lua.RawGetInteger(-2, 2);
                traceback = lua.ToString(-1, false);
                lua.Pop(2);
            }
            else if (lua.Type(-1) == LuaType.String || lua.Type(-1) == LuaType.Number)
                message = lua.ToString(-1, false);
            else
                message = "error object is a " + lua.TypeName(lua.Type(-1)) + " value";
            lua.Pop(1);
            return new LuaException(message ?? "unknown Lua error", traceback);
        }

        string FindFile(string fileName)
        {
            if (Path.IsPathRooted(fileName) && File.Exists(fileName))
                return fileName;
            string name = fileName.Replace('\\', '/');
            if (name.EndsWith(".lua", StringComparison.OrdinalIgnoreCase))
                name = name.Substring(0, name.Length - 4);
            foreach (string pattern in m_SearchPaths)
            {
                string path = pattern.Replace("?", name);
                if (File.Exists(path))
                    return path;
            }
            return null;
        }

        internal void TableGet(Lua lua, int tableRef)
        {
            lua.RawGetInteger(LuaRegistry.Index, m_GetRef);
            lua.Insert(-2);
            lua.RawGetInteger(LuaRegistry.Index, tableRef);
            lua.Insert(-2);
            ProtectedCall(lua, 2, 1);
        }

        internal void TableSet(Lua lua, int tableRef)
        {
            lua.RawGetInteger(LuaRegistry.Index, m_SetRef);
            lua.Insert(-3);
            lua.RawGetInteger(LuaRegistry.Index, tableRef);
            lua.Insert(-3);
            ProtectedCall(lua, 3, 0);
        }

        internal void Unref(int reference)
        {
            if (m_Lua != null)
                m_Lua.Unref(LuaRegistry.Index, reference);
        }

        // Finalizers run on their own thread; the refs they drop are released on the next call in.
        internal void DeferUnref(int reference)
        {
            lock (m_DeferredUnrefs)
                m_DeferredUnrefs.Add(reference);
        }

        void DrainUnrefs()
        {
            int[] refs;
            lock (m_DeferredUnrefs)
            {
                if (m_DeferredUnrefs.Count == 0)
                    return;
                refs = m_DeferredUnrefs.ToArray();
                m_DeferredUnrefs.Clear();
            }
            foreach (int reference in refs)
                m_Lua.Unref(LuaRegistry.Index, reference);
        }

        internal void PushAny(Lua lua, object o)
        {
            if (o == null)
            {
                lua.PushNil();
                return;
            }
            if (o is string)
            {
                lua.PushString((string)o);
                return;
            }
            if (o is bool)
            {
                lua.PushBoolean((bool)o);
                return;
            }
            if (o is Enum)
            {
                PushUserObject(lua, o);
                return;
            }
            switch (Type.GetTypeCode(o.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                // Int64 values become plain Lua 5.4 integers here. UInt64 values also become
                // integers, or a float above long.MaxValue. ToLua pushes them as its own
                // int64/uint64 userdata instead.
                case TypeCode.Int64:
                case TypeCode.Char:
                    lua.PushInteger(Convert.ToInt64(o));
                    return;
                case TypeCode.UInt64:
                    ulong u = (ulong)o;
                    if (u <= long.MaxValue)
                        lua.PushInteger((long)u);
                    else
                        lua.PushNumber(u);
                    return;
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    lua.PushNumber(Convert.ToDouble(o));
                    return;
            }
            if (o is byte[])
            {
                lua.PushBuffer((byte[])o);
                return;
            }
            if (o is LuaByteBuffer)
            {
                lua.PushBuffer(((LuaByteBuffer)o).buffer);
                return;
            }
            LuaBaseRef lbr = o as LuaBaseRef;
            if (lbr != null)
            {
                lbr.PushValue(lua);
                return;
            }
            if (o is UnityEngine.Vector4)
            {
                PushVector4(lua, (UnityEngine.Vector4)o);
                return;
            }
            PushUserObject(lua, o);
        }

        internal void PushVector4(Lua lua, UnityEngine.Vector4 v)
        {
            // A plain table with x, y, z and w and no metatable. ToLua gives a pushed Vector4 the
            // metatable of its Lua-side Vector4 class, so that class's methods and operators are
            // not there on values from this stub.
            lua.CreateTable(0, 4);
            SetNumber(lua, "x", v.x);
            SetNumber(lua, "y", v.y);
            SetNumber(lua, "z", v.z);
            SetNumber(lua, "w", v.w);
        }

        static void SetNumber(Lua lua, string key, double value)
        {
            lua.PushString(key);
            lua.PushNumber(value);
            lua.RawSet(-3);
        }

        /// <summary>
        /// Pushes an object as userdata: the same object always gives the same userdata while Lua
        /// holds it, and Lua holding it keeps it alive. A destroyed UnityEngine.Object is nil.
        /// </summary>
        internal void PushUserObject(Lua lua, object o)
        {
            UnityEngine.Object unityObject = o as UnityEngine.Object;
            if (o == null || (!ReferenceEquals(unityObject, null) && unityObject == null))
            {
                lua.PushNil();
                return;
            }
            lua.RawGetInteger(LuaRegistry.Index, m_CacheRef);
            int id;
            if (m_ObjectIds.TryGetValue(o, out id))
            {
                if (lua.RawGetInteger(-1, id) == LuaType.UserData)
                {
                    lua.Remove(-2);
                    return;
                }
                lua.Pop(1);
            }

            // A fresh id even for a known object whose old userdata awaits __gc: that __gc then
            // releases only its own id.
            id = ++m_LastObjectId;
            IntPtr block = lua.NewUserData(sizeof(int));
            Marshal.WriteInt32(block, id);
            lua.RawGetInteger(LuaRegistry.Index, MetaRef(o.GetType()));
            lua.SetMetaTable(-2);
            lua.PushCopy(-1);
            lua.RawSetInteger(-3, id);
            lua.Remove(-2);
            m_Objects[id] = o;
            m_ObjectIds[o] = id;
        }

        void Release(int id)
        {
            object o;
            if (!m_Objects.TryGetValue(id, out o))
                return;
            m_Objects.Remove(id);
            int current;
            if (m_ObjectIds.TryGetValue(o, out current) && current == id)
                m_ObjectIds.Remove(o);
        }

        /// <summary>
        /// The C# object of a userdata this state made; null for anything else.
        /// </summary>
        internal object ToUserObject(Lua lua, int index)
        {
            if (lua.Type(index) != LuaType.UserData)
                return null;
            index = lua.AbsIndex(index);
            if (!lua.GetMetaTable(index))
                return null;
            lua.RawGetInteger(LuaRegistry.Index, m_ClassSetRef);
            lua.PushCopy(-2);
            lua.RawGet(-2);
            bool ours = lua.ToBoolean(-1);
            lua.Pop(3);
            if (!ours)
                return null;
            object o;
            m_Objects.TryGetValue(Marshal.ReadInt32(lua.ToUserData(index)), out o);
            return o;
        }

        internal object ToAny(Lua lua, int index)
        {
            switch (lua.Type(index))
            {
                case LuaType.Boolean:
                    return lua.ToBoolean(index);
                case LuaType.Number:
                    return lua.ToNumber(index);
                case LuaType.String:
                    return lua.ToString(index, false);
                case LuaType.Table:
                    lua.PushCopy(index);
                    return new LuaTable(this, lua.Ref(LuaRegistry.Index));
                case LuaType.Function:
                    lua.PushCopy(index);
                    return new LuaFunction(this, lua.Ref(LuaRegistry.Index));
                case LuaType.UserData:
                    return ToUserObject(lua, index);
                default:
                    return null;
            }
        }

        // Text of a string or number without converting the value on the stack in place.
        internal static string ToText(Lua lua, int index)
        {
            LuaType type = lua.Type(index);
            if (type == LuaType.String)
                return lua.ToString(index, false);
            if (type != LuaType.Number)
                return null;
            lua.PushCopy(index);
            string s = lua.ToString(-1, false);
            lua.Pop(1);
            return s;
        }

        internal string TypeNameAt(Lua lua, int index)
        {
            object o = ToUserObject(lua, index);
            if (o != null)
                return o.GetType().FullName;
            return lua.TypeName(lua.Type(index));
        }

        internal LuaException ArgError(Lua lua, int arg, string expected)
        {
            return new LuaException(string.Format("bad argument #{0} to '{1}' ({2} expected, got {3})",
                arg, ShortName(m_CurrentName), expected, TypeNameAt(lua, arg)));
        }

        internal LuaException CountError(int count)
        {
            return new LuaException(string.Format("no overload for method '{0}' takes '{1}' arguments", m_CurrentName ?? "?", count));
        }

        static string ShortName(string fullName)
        {
            if (fullName == null)
                return "?";
            int dot = fullName.LastIndexOf('.');
            return dot < 0 ? fullName : fullName.Substring(dot + 1);
        }

        internal void SetPendingError(string message)
        {
            m_PendingError = message;
        }
    }
}
