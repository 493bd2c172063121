// Stand-in for tolua's LuaState (namespace LuaInterface), handing on to KeraLua's Lua 5.4 VM.
// C# objects reach Lua as 4-byte userdata holding a handle into this state's object table; their
// metatable is the class table BeginClass made (methods and statics raw in it, getters/setters
// found by __index/__newindex, base classes searched in turn). A C# callback never raises a Lua
// error itself (lua_error's longjmp across managed frames hangs .NET): each registered function is
// wrapped in a Lua closure that turns the error marker the callback returns into error().
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;

namespace LuaInterface
{
    public class LuaState : IDisposable
    {
        const string Boot = @"
local rt = ...
local error, rawget, rawset, rawequal, type, setmetatable = error, rawget, rawset, rawequal, type, setmetatable
local ERR = {}
rt.ERR = ERR
rt.traceback = debug.traceback
local function chk(a, ...)
  if rawequal(a, ERR) then error((...), 2) end
  return a, ...
end
function rt.wrap(f) return function(...) return chk(f(...)) end end
rt.tostr, rt.aget, rt.alen, rt.atotable = rt.wrap(rt.tostr), rt.wrap(rt.aget), rt.wrap(rt.alen), rt.wrap(rt.atotable)
local info = {}
function rt.newclass(parent, name, base)
  local cls = rawget(parent, name)
  if type(cls) ~= 'table' then cls = {} rawset(parent, name, cls) end
  info[cls] = { get = {}, set = {}, base = base }
  return cls
end
function rt.module(parent, name)
  local m = rawget(parent, name)
  if m == nil then m = {} rawset(parent, name, m) end
  return m
end
function rt.regvar(cls, name, g, s) info[cls].get[name] = g info[cls].set[name] = s end
function rt.endclass(cls)
  local function index(self, k)
    local c = cls
    repeat
      local v = rawget(c, k)
      if v ~= nil then return v end
      local g = info[c].get[k]
      if g ~= nil then return g(self) end
      c = info[c].base
    until c == nil
    return nil
  end
  local function newindex(self, k, v)
    local c = cls
    repeat
      local s = info[c].set[k]
      if s ~= nil then s(self, v) return end
      if info[c].get[k] ~= nil then error('property ' .. tostring(k) .. ' is read-only', 2) end
      c = info[c].base
    until c == nil
    if type(self) == 'table' then rawset(self, k, v) return end
    error('field or property ' .. tostring(k) .. ' does not exist', 2)
  end
  rawset(cls, '__index', index)
  rawset(cls, '__newindex', newindex)
  rawset(cls, '__gc', rt.gc)
  rawset(cls, '__tolua', true)
  if rawget(cls, '__tostring') == nil then rawset(cls, '__tostring', rt.tostr) end
  setmetatable(cls, { __index = index, __newindex = newindex })
end
local arr = { __gc = rt.gc, __tolua = true, __tostring = rt.tostr, __len = rt.alen }
function arr.__index(a, k)
  if type(k) == 'number' then return rt.aget(a, k) end
  if k == 'Length' then return rt.alen(a) end
  if k == 'ToTable' then return rt.atotable end
  return nil
end
rt.arraymeta = arr
rt.objmeta = { __gc = rt.gc, __tolua = true, __tostring = rt.tostr }
rt.ubox = setmetatable({}, { __mode = 'v' })
function rt.getpath(path)
  local v = _G
  for part in string.gmatch(path, '[^%.]+') do
    if type(v) ~= 'table' and type(v) ~= 'userdata' then return nil end
    v = v[part]
  end
  return v
end
function rt.get(t, k) return t[k] end
local log, tostring, select, concat = rt.wrap(rt.log), tostring, select, table.concat
function print(...)
  local parts = {}
  for i = 1, select('#', ...) do parts[i] = tostring((select(i, ...))) end
  log(concat(parts, '\t'))
end
table.insert(package.searchers, 2, rt.wrap(rt.searcher))
";

        static readonly Dictionary<IntPtr, LuaState> s_states = new Dictionary<IntPtr, LuaState>();
        // Every delegate handed to native Lua stays referenced here for the life of the process.
        static readonly List<Delegate> s_keep = new List<Delegate>();
        static readonly KeraLua.LuaFunction s_gc = Gc, s_tostr = ToLua.op_ToString, s_aget = ToLua.ArrayGet,
            s_alen = ToLua.ArrayLen, s_atotable = ToLua.ArrayToTable, s_searcher = Searcher, s_log = Log;

        internal Lua lua;
        internal readonly Dictionary<Type, int> classRefs = new Dictionary<Type, int>();
        readonly Dictionary<int, object> objects = new Dictionary<int, object>();
        readonly Dictionary<object, int> ids = new Dictionary<object, int>(new BoxComparer());
        int nextId = 1;
        internal int rtRef, errRef, uboxRef, arrayMetaRef, objMetaRef, wrapRef, tracebackRef;
        int beginDepth;

        public LuaState()
        {
            lua = new Lua(true);
            lua.Encoding = Encoding.UTF8;
            s_states[lua.Handle] = this;
            lua.NewTable();
            PushRaw(s_gc); lua.SetField(-2, "gc");
            PushRaw(s_tostr); lua.SetField(-2, "tostr");
            PushRaw(s_aget); lua.SetField(-2, "aget");
            PushRaw(s_alen); lua.SetField(-2, "alen");
            PushRaw(s_atotable); lua.SetField(-2, "atotable");
            PushRaw(s_searcher); lua.SetField(-2, "searcher");
            PushRaw(s_log); lua.SetField(-2, "log");
            lua.PushCopy(-1);
            rtRef = lua.Ref(LuaRegistry.Index);
            Load(lua, Encoding.UTF8.GetBytes(Boot), "tolua");
            lua.Insert(-2);
            PCall(1, 0);
            errRef = RefField("ERR");
            uboxRef = RefField("ubox");
            arrayMetaRef = RefField("arraymeta");
            objMetaRef = RefField("objmeta");
            wrapRef = RefField("wrap");
            tracebackRef = RefField("traceback");
        }

        int RefField(string name)
        {
            GetRef(rtRef);
            lua.GetField(-1, name);
            int r = lua.Ref(LuaRegistry.Index);
            lua.Pop(1);
            return r;
        }

        internal static LuaState Get(IntPtr L)
        {
            LuaState s;
            if (s_states.TryGetValue(L, out s)) return s;
            s_states.TryGetValue(Lua.FromIntPtr(L).MainThread.Handle, out s);
            return s;
        }

        internal void GetRef(int r) { lua.RawGetInteger(LuaRegistry.Index, r); }

        internal void GetRef(IntPtr L, int r) { Lua.FromIntPtr(L).RawGetInteger(LuaRegistry.Index, r); }

        internal void Unref(int r) { if (lua != null) lua.Unref(LuaRegistry.Index, r); }

        void PushRaw(KeraLua.LuaFunction f) { lua.PushCFunction(f); }

        // Replaces the C function on top of the stack by the error-checking Lua closure around it.
        void WrapTop()
        {
            GetRef(wrapRef);
            lua.Insert(-2);
            lua.Call(1, 1);
        }

        void PushFunction(LuaCSFunction func)
        {
            KeraLua.LuaFunction f = new KeraLua.LuaFunction(func);
            lock (s_keep) { s_keep.Add(func); s_keep.Add(f); }
            lua.PushCFunction(f);
            WrapTop();
        }

        static void Load(Lua lua, byte[] chunk, string chunkName)
        {
            int start = chunk.Length >= 3 && chunk[0] == 0xEF && chunk[1] == 0xBB && chunk[2] == 0xBF ? 3 : 0;
            if (start > 0) chunk = chunk.AsSpan(start).ToArray();
            if (lua.LoadBuffer(chunk, chunkName) != LuaStatus.OK)
            {
                string msg = ToLua.ToStr(lua.Handle, -1);
                lua.Pop(1);
                throw new LuaException(msg);
            }
        }

        // pcall with a traceback; a Lua error becomes a LuaException. The function and its args are on the stack.
        internal void PCall(int nargs, int nresults)
        {
            int fn = lua.GetTop() - nargs;
            GetRef(tracebackRef);
            lua.Insert(fn);
            LuaStatus st = lua.PCall(nargs, nresults, fn);
            lua.Remove(fn);
            if (st != LuaStatus.OK)
            {
                string msg = ToLua.ToStr(lua.Handle, -1) ?? "(error object is a " + lua.TypeName(lua.Type(-1)) + " value)";
                lua.Pop(1);
                throw new LuaException(msg);
            }
        }

        // ---- registration (used by the generated *Wrap.Register and LuaBinder) ----

        void PushParent()
        {
            if (beginDepth == 0) lua.PushGlobalTable();
            else lua.PushCopy(-1);
        }

        public void BeginModule(string name)
        {
            if (name == null)
            {
                lua.PushGlobalTable();
            }
            else
            {
                PushParent();
                GetRef(rtRef); lua.GetField(-1, "module"); lua.Remove(-2);
                lua.Insert(-2);
                lua.PushString(name);
                PCall(2, 1);
            }
            beginDepth++;
        }

        public void EndModule()
        {
            lua.Pop(1);
            beginDepth--;
        }

        public void BeginClass(Type t, Type baseType, string name = null)
        {
            PushParent();
            GetRef(rtRef); lua.GetField(-1, "newclass"); lua.Remove(-2);
            lua.Insert(-2);
            lua.PushString(name ?? t.Name);
            int baseRef;
            if (baseType != null && classRefs.TryGetValue(baseType, out baseRef)) GetRef(baseRef);
            else lua.PushNil();
            PCall(3, 1);
            lua.PushCopy(-1);
            classRefs[t] = lua.Ref(LuaRegistry.Index);
            beginDepth++;
        }

        public void EndClass()
        {
            GetRef(rtRef); lua.GetField(-1, "endclass"); lua.Remove(-2);
            lua.Insert(-2);
            PCall(1, 0);
            beginDepth--;
        }

        public void BeginEnum(Type t) { BeginClass(t, null, null); }

        public void EndEnum() { EndClass(); }

        public void RegFunction(string name, LuaCSFunction func)
        {
            lua.PushString(name);
            PushFunction(func);
            lua.RawSet(-3);
        }

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            GetRef(rtRef); lua.GetField(-1, "regvar"); lua.Remove(-2);
            lua.PushCopy(-2);
            lua.PushString(name);
            if (get != null) PushFunction(get); else lua.PushNil();
            if (set != null) PushFunction(set); else lua.PushNil();
            PCall(4, 0);
        }

        // ---- running code ----

        public void DoString(string chunk, string chunkName = "LuaState.cs")
        {
            DoBuffer(Encoding.UTF8.GetBytes(chunk), chunkName);
        }

        public void DoFile(string fileName)
        {
            byte[] buffer = LuaFileUtils.Instance.ReadFile(fileName);
            if (buffer == null) throw new LuaException(string.Format("cannot open {0}: not found in the Lua search paths", fileName));
            DoBuffer(buffer, "@" + fileName);
        }

        void DoBuffer(byte[] buffer, string chunkName)
        {
            int top = lua.GetTop();
            try
            {
                Load(lua, buffer, chunkName);
                PCall(0, 0);
            }
            finally { lua.SetTop(top); }
        }

        public T Require<T>(string fileName)
        {
            int top = lua.GetTop();
            try
            {
                lua.GetGlobal("require");
                lua.PushString(fileName);
                PCall(1, 1);
                return (T)ToLua.ChangeType(ToLua.ToVarObject(lua.Handle, -1), typeof(T));
            }
            finally { lua.SetTop(top); }
        }

        object GetPath(string path)
        {
            int top = lua.GetTop();
            try
            {
                GetRef(rtRef); lua.GetField(-1, "getpath"); lua.Remove(-2);
                lua.PushString(path);
                PCall(1, 1);
                return ToLua.ToVarObject(lua.Handle, -1);
            }
            finally { lua.SetTop(top); }
        }

        /// <summary>
        /// tolua's GetFunction keeps the functions it has handed out by name and returns the same
        /// LuaFunction, with its count raised, while that one is alive; this stub looks the path up
        /// again on each call and returns a new handle, so every result needs its own Dispose.
        /// </summary>
        public LuaFunction GetFunction(string name, bool beLogMiss = true)
        {
            LuaFunction func = GetPath(name) as LuaFunction;
            if (func == null && beLogMiss) UnityEngine.Debug.LogError("Lua function " + name + " does not exist");
            return func;
        }

        public LuaTable GetTable(string fullPath, bool beLogMiss = true)
        {
            LuaTable table = GetPath(fullPath) as LuaTable;
            if (table == null && beLogMiss) UnityEngine.Debug.LogError("Lua table " + fullPath + " does not exist");
            return table;
        }

        public int LuaGC(LuaGCOptions what, int data = 0)
        {
            return lua.GarbageCollector((LuaGC)(int)what, data);
        }

        public void Dispose()
        {
            if (lua == null) return;
            IntPtr handle = lua.Handle;
            lua.Close();
            s_states.Remove(handle);
            lua = null;
            objects.Clear();
            ids.Clear();
        }

        // ---- the object table ----

        internal void PushUserData(IntPtr L, object o, int metaRef)
        {
            Lua l = Lua.FromIntPtr(L);
            Type t = o.GetType();
            bool cache = !t.IsValueType || t.IsEnum;
            int id;
            if (cache && ids.TryGetValue(o, out id))
            {
                l.RawGetInteger(LuaRegistry.Index, uboxRef);
                if (l.RawGetInteger(-1, id) == LuaType.UserData)
                {
                    l.Remove(-2);
                    return;
                }
                l.Pop(2);
            }
            id = nextId++;
            objects[id] = o;
            if (cache) ids[o] = id;
            IntPtr block = l.NewUserData(4);
            Marshal.WriteInt32(block, id);
            l.RawGetInteger(LuaRegistry.Index, metaRef);
            l.SetMetaTable(-2);
            l.RawGetInteger(LuaRegistry.Index, uboxRef);
            l.PushCopy(-2);
            l.RawSetInteger(-2, id);
            l.Pop(1);
        }

        internal int MetaRefFor(object o)
        {
            int r;
            for (Type t = o.GetType(); t != null; t = t.BaseType)
                if (classRefs.TryGetValue(t, out r)) return r;
            return o is Array ? arrayMetaRef : objMetaRef;
        }

        // The object behind a userdata of ours at idx; false for other values.
        internal bool TryGetObject(IntPtr L, int idx, out object o)
        {
            o = null;
            Lua l = Lua.FromIntPtr(L);
            if (l.Type(idx) != LuaType.UserData || !l.GetMetaTable(idx)) return false;
            l.PushString("__tolua");
            bool ours = l.RawGet(-2) == LuaType.Boolean;
            l.Pop(2);
            if (!ours) return false;
            return objects.TryGetValue(Marshal.ReadInt32(l.ToUserData(idx)), out o);
        }

        static int Gc(IntPtr L)
        {
            LuaState state = Get(L);
            Lua l = Lua.FromIntPtr(L);
            if (state == null || l.Type(1) != LuaType.UserData) return 0;
            int id = Marshal.ReadInt32(l.ToUserData(1));
            object o;
            if (state.objects.TryGetValue(id, out o))
            {
                state.objects.Remove(id);
                int cur;
                if (o != null && state.ids.TryGetValue(o, out cur) && cur == id) state.ids.Remove(o);
            }
            return 0;
        }

        // The package.searchers entry: finds a module through LuaFileUtils.Instance.ReadFile.
        static int Searcher(IntPtr L)
        {
            try
            {
                string name = ToLua.CheckString(L, 1);
                byte[] buffer = LuaFileUtils.Instance.ReadFile(name);
                if (buffer == null)
                {
                    LuaDLL.lua_pushstring(L, "no file '" + name + "' in the LuaFileUtils search paths");
                    return 1;
                }
                Load(Lua.FromIntPtr(L), buffer, "@" + name);
                LuaDLL.lua_pushstring(L, name);
                return 2;
            }
            catch (Exception e)
            {
                return LuaDLL.toluaL_exception(L, e);
            }
        }

        // Lua's print goes to the Unity log (in order with the C# log lines).
        static int Log(IntPtr L)
        {
            try
            {
                UnityEngine.Debug.Log(ToLua.ToStr(L, 1));
                return 0;
            }
            catch (Exception e)
            {
                return LuaDLL.toluaL_exception(L, e);
            }
        }

        /// <summary>t[key] with metamethods (__index), run protected; the value is left on the stack.</summary>
        internal void GetField(int tableRef, string key)
        {
            GetRef(rtRef); lua.GetField(-1, "get"); lua.Remove(-2);
            GetRef(tableRef);
            lua.PushString(key);
            PCall(2, 1);
        }

        sealed class BoxComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return a.GetType().IsValueType ? a.Equals(b) : ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return o.GetType().IsValueType ? o.GetHashCode() : RuntimeHelpers.GetHashCode(o); }
        }
    }
}
