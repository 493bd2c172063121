// Stand-in for the tolua runtime (namespace LuaInterface): the attributes and small types the
// generated wraps and the project name. Written from the callers.
using System;
using System.Runtime.InteropServices;

namespace LuaInterface
{
    /// <summary>Marks a static method handed to native Lua as a callback (AOT builds read it).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }

    /// <summary>Marks a member the binding generator leaves out.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class)]
    public sealed class NoToLuaAttribute : Attribute
    {
    }

    /// <summary>Lua's debug record (lua_Debug), as handed to a LuaHook.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Lua_Debug
    {
        public int eventcode;
        public IntPtr name;
        public IntPtr namewhat;
        public IntPtr what;
        public IntPtr source;
        public int currentline;
        public int linedefined;
        public int lastlinedefined;
    }

    /// <summary>The lua_gc options (same numbers as Lua's LUA_GC*).</summary>
    public enum LuaGCOptions
    {
        LUA_GCCOLLECT = 2,
    }

    /// <summary>An error raised by Lua code run from C# (DoString, DoFile, a LuaFunction call) or
    /// by a failed argument check inside a wrap.</summary>
    public class LuaException : Exception
    {
        public LuaException(string message) : base(message) { }
    }
}
