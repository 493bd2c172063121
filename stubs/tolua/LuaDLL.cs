// Stand-in for tolua's LuaDLL (namespace LuaInterface): the lua_*/luaL_*/tolua_* entry points the
// generated wraps call, handed on to KeraLua's Lua 5.4. None of them raises a Lua error from C#
// (lua_error's longjmp across managed frames hangs .NET): the luaL_check* functions throw a
// LuaException (the wrap's catch hands it to toluaL_exception), and luaL_throw/toluaL_exception
// push an error marker and the message, which the Lua closure around every registered function
// (LuaState.RegFunction/RegVar) turns into error(message).
using System;
using System.Text;
using KeraLua;

namespace LuaInterface
{
    public static class LuaDLL
    {
        public static int lua_gettop(IntPtr luaState)
        {
            return Lua.FromIntPtr(luaState).GetTop();
        }

        public static double lua_tonumber(IntPtr luaState, int idx)
        {
            return Lua.FromIntPtr(luaState).ToNumber(idx);
        }

        public static void lua_pushnil(IntPtr luaState)
        {
            Lua.FromIntPtr(luaState).PushNil();
        }

        public static void lua_pushstring(IntPtr luaState, string str)
        {
            if (str == null) Lua.FromIntPtr(luaState).PushNil();
            else Lua.FromIntPtr(luaState).PushBuffer(Encoding.UTF8.GetBytes(str));
        }

        public static void lua_pushnumber(IntPtr luaState, double number)
        {
            Lua.FromIntPtr(luaState).PushNumber(number);
        }

        public static void lua_pushinteger(IntPtr luaState, long n)
        {
            Lua.FromIntPtr(luaState).PushInteger(n);
        }

        public static void lua_pushboolean(IntPtr luaState, bool value)
        {
            Lua.FromIntPtr(luaState).PushBoolean(value);
        }

        public static double luaL_checknumber(IntPtr luaState, int stackPos)
        {
            Lua l = Lua.FromIntPtr(luaState);
            if (!l.IsNumber(stackPos))
                throw new LuaException(string.Format("bad argument #{0} (number expected, got {1})", stackPos, l.TypeName(l.Type(stackPos))));
            return l.ToNumber(stackPos);
        }

        public static bool luaL_checkboolean(IntPtr luaState, int stackPos)
        {
            Lua l = Lua.FromIntPtr(luaState);
            if (l.Type(stackPos) != LuaType.Boolean)
                throw new LuaException(string.Format("bad argument #{0} (boolean expected, got {1})", stackPos, l.TypeName(l.Type(stackPos))));
            return l.ToBoolean(stackPos);
        }

        /// <summary>Makes the calling Lua code raise message; the wrap returns what this returns.</summary>
        public static int luaL_throw(IntPtr luaState, string message)
        {
            LuaState state = LuaState.Get(luaState);
            state.GetRef(luaState, state.errRef);
            lua_pushstring(luaState, message);
            return 2;
        }

        /// <summary>As luaL_throw, with the exception's message; msg instead when the receiver o is
        /// nil (the "attempt to index X on a nil value" of property accessors).</summary>
        public static int toluaL_exception(IntPtr L, Exception e, object o = null, string msg = null)
        {
            return luaL_throw(L, o == null && msg != null ? msg : e.Message);
        }

        public static long tolua_checkint64(IntPtr L, int stackPos)
        {
            Lua l = Lua.FromIntPtr(L);
            if (l.IsInteger(stackPos)) return l.ToInteger(stackPos);
            return (long)luaL_checknumber(L, stackPos);
        }

        public static ulong tolua_checkuint64(IntPtr L, int stackPos)
        {
            Lua l = Lua.FromIntPtr(L);
            if (l.IsInteger(stackPos)) return unchecked((ulong)l.ToInteger(stackPos));
            return (ulong)luaL_checknumber(L, stackPos);
        }

        public static void tolua_pushint64(IntPtr L, long n)
        {
            Lua.FromIntPtr(L).PushInteger(n);
        }

        /// <summary>Values above long.MaxValue keep their 64 bits (they read back through tolua_checkuint64).</summary>
        public static void tolua_pushuint64(IntPtr L, ulong n)
        {
            Lua.FromIntPtr(L).PushInteger(unchecked((long)n));
        }
    }
}
