/*
 * Exposes UniWebViewHelper to Lua as a class deriving from object, with its two static URL
 * helpers, a zero-argument New constructor and __tostring. Each callback wraps its work in
 * try/catch and turns a .NET exception into a Lua error through toluaL_exception.
 */
using System;
using LuaInterface;

public class UniWebViewHelperWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(UniWebViewHelper), typeof(object), null);
		L.RegFunction("StreamingAssetURLForPath", StreamingAssetURLForPath);
		L.RegFunction("PersistentDataURLForPath", PersistentDataURLForPath);
		L.RegFunction("New", _CreateUniWebViewHelper);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.EndClass();
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int _CreateUniWebViewHelper(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			// Any argument to New, even an explicit nil, makes the count nonzero and raises the
			// constructor error.
			if (count == 0)
			{
				UniWebViewHelper obj = new UniWebViewHelper();
				ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: UniWebViewHelper.New");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int StreamingAssetURLForPath(IntPtr L)
	{
		try
		{
			// Exactly one argument is required, and CheckString raises when it is not a string.
			// The helper's result is pushed back as the single Lua return value.
			ToLua.CheckArgsCount(L, 1);
			string arg0 = ToLua.CheckString(L, 1);
			string o = UniWebViewHelper.StreamingAssetURLForPath(arg0);
			LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int PersistentDataURLForPath(IntPtr L)
	{
		try
		{
			// This has the same contract as StreamingAssetURLForPath: one string in, one string
			// out, and errors surface in Lua.
			ToLua.CheckArgsCount(L, 1);
			string arg0 = ToLua.CheckString(L, 1);
			string o = UniWebViewHelper.PersistentDataURLForPath(arg0);
			LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
