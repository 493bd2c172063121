// Stand-in for tolua's LuaBaseRef / LuaFunction / LuaTable (namespace LuaInterface): C# handles on
// a Lua function or table, kept in the Lua registry until Dispose.
using System;
using System.Collections.Generic;
using KeraLua;

namespace LuaInterface
{
    /// <summary>
    /// Unlike tolua's LuaBaseRef, which counts references, releases the registry entry only when
    /// that count falls to zero and also releases it from a finalizer, this stub has neither: the
    /// first Dispose frees the entry and later calls do nothing, and a handle that is never
    /// disposed keeps its entry until the state is closed.
    /// </summary>
    public abstract class LuaBaseRef : IDisposable
    {
        protected LuaState luaState;
        protected int reference;

        internal LuaBaseRef(LuaState state, IntPtr L, int stackPos)
        {
            luaState = state;
            Lua l = Lua.FromIntPtr(L);
            l.PushCopy(stackPos);
            reference = l.Ref(LuaRegistry.Index);
        }

        public bool IsAlive { get { return reference != 0 && luaState != null && luaState.lua != null; } }

        internal void Push(IntPtr L)
        {
            if (!IsAlive) throw new LuaException("the Lua reference was disposed");
            luaState.GetRef(L, reference);
        }

        public virtual void Dispose()
        {
            if (IsAlive) luaState.Unref(reference);
            reference = 0;
        }
    }

    public class LuaFunction : LuaBaseRef
    {
        internal LuaFunction(LuaState state, IntPtr L, int stackPos) : base(state, L, stackPos) { }

        // Calls the function with args; a Lua error is thrown as LuaException. nresults -1 keeps all.
        object[] PCall(object[] args, int nresults)
        {
            Lua l = luaState.lua;
            IntPtr L = l.Handle;
            int top = l.GetTop();
            try
            {
                int n = args == null ? 0 : args.Length;
                l.CheckStack(n + 3);
                Push(L);
                for (int i = 0; i < n; i++) ToLua.PushVar(L, args[i]);
                luaState.PCall(n, nresults);
                int count = l.GetTop() - top;
                object[] results = new object[count];
                for (int i = 0; i < count; i++) results[i] = ToLua.ToVarObject(L, top + 1 + i);
                return results;
            }
            finally { l.SetTop(top); }
        }

        public void Call() { PCall(null, 0); }

        public void Call<T1>(T1 arg1) { PCall(new object[] { arg1 }, 0); }

        public void Call<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3) { PCall(new object[] { arg1, arg2, arg3 }, 0); }

        public R1 Invoke<R1>()
        {
            return (R1)ToLua.ChangeType(PCall(null, 1)[0], typeof(R1));
        }

        /// <summary>Calls with the given arguments and hands back every result.</summary>
        public object[] LazyCall(params object[] args)
        {
            return PCall(args, -1);
        }
    }

    public class LuaTable : LuaBaseRef
    {
        internal LuaTable(LuaState state, IntPtr L, int stackPos) : base(state, L, stackPos) { }

        object Get(object key)
        {
            Lua l = luaState.lua;
            int top = l.GetTop();
            try
            {
                Push(l.Handle);
                ToLua.PushVar(l.Handle, key);
                l.RawGet(-2);
                return ToLua.ToVarObject(l.Handle, -1);
            }
            finally { l.SetTop(top); }
        }

        void Set(object key, object value)
        {
            Lua l = luaState.lua;
            int top = l.GetTop();
            try
            {
                Push(l.Handle);
                ToLua.PushVar(l.Handle, key);
                ToLua.PushVar(l.Handle, value);
                l.RawSet(-3);
            }
            finally { l.SetTop(top); }
        }

        /// <summary>Raw field access (no metamethods).</summary>
        public object this[string key] { get { return Get(key); } set { Set(key, value); } }

        public object this[int index] { get { return Get(index); } set { Set(index, value); } }

        /// <summary>The function stored under name, found through __index as well; null if it is no function.</summary>
        public LuaFunction GetLuaFunction(string name)
        {
            Lua l = luaState.lua;
            int top = l.GetTop();
            try
            {
                if (!IsAlive) throw new LuaException("the Lua reference was disposed");
                luaState.GetField(reference, name);
                return l.Type(-1) == LuaType.Function ? new LuaFunction(luaState, l.Handle, -1) : null;
            }
            finally { l.SetTop(top); }
        }
    }
}
