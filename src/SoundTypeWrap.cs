/*
 * Exposes the SoundType enum to Lua: Register builds an enum table of three read-only values plus
 * IntToEnum, then sets the check and push hooks used to marshal SoundType. Each callback pushes
 * one value and returns 1, the number of results Lua receives.
 */
using System;
using LuaInterface;

public class SoundTypeWrap
{
	public static void Register(LuaState L)
	{
		L.BeginEnum(typeof(SoundType));
		L.RegVar("BACKGROUND", get_BACKGROUND, null);
		L.RegVar("EFFECTCLIP", get_EFFECTCLIP, null);
		L.RegVar("UICLIP", get_UICLIP, null);
		L.RegFunction("IntToEnum", IntToEnum);
		L.EndEnum();
		TypeTraits<SoundType>.Check = CheckType;
		StackTraits<SoundType>.Push = Push;
	}

	static void Push(IntPtr L, SoundType arg)
	{
		ToLua.Push(L, arg);
	}

	static bool CheckType(IntPtr L, int pos)
	{
		return TypeChecker.CheckEnumType(typeof(SoundType), L, pos);
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_BACKGROUND(IntPtr L)
	{
		ToLua.Push(L, SoundType.BACKGROUND);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_EFFECTCLIP(IntPtr L)
	{
		ToLua.Push(L, SoundType.EFFECTCLIP);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_UICLIP(IntPtr L)
	{
		ToLua.Push(L, SoundType.UICLIP);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int IntToEnum(IntPtr L)
	{
		// The double read from argument 1 is truncated toward zero, so 2.7 gives 2; any int, a
		// defined member or not, becomes a SoundType below.
		int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
		SoundType o = (SoundType)arg0;
		ToLua.Push(L, o);
		return 1;
	}
}
