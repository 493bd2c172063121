/*
 * Interop types for native Lua: Cdecl callback delegates, an event add or remove kind, and numeric
 * thread status codes.
 */
using System;
using System.Runtime.InteropServices;

#region lua interface (need flags)

namespace LuaInterface
{
    /// <summary>
    /// Cdecl marshalling lets native code call this delegate through a plain function pointer.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int LuaCSFunction(IntPtr luaState);

    public enum EventOp
    {
        None,
        Add,   // +=
        Sub,   // -=
    }

    public enum LuaThreadStatus
    {
        LUA_YIELD = 1,
        LUA_ERRRUN = 2,
        LUA_ERRSYNTAX = 3,
        LUA_ERRMEM = 4,
        LUA_ERRERR = 5,
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void LuaHook(IntPtr L, ref Lua_Debug ar);
}
#endregion
