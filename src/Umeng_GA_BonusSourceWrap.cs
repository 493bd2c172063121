/*
 * Exposes the Umeng.GA.BonusSource enum to Lua through the ToLua API. Register builds an enum
 * table of read-only fields, one per member, plus an IntToEnum converter. Each getter pushes its
 * fixed member. Register also stores CheckType and Push in the generic traits so other wrappers
 * can test and push this enum.
 */
using System;
using LuaInterface;

public class Umeng_GA_BonusSourceWrap
{
	public static void Register(LuaState L)
	{
		L.BeginEnum(typeof(Umeng.GA.BonusSource));
		// A null setter makes the field read-only from Lua, and the getter runs on every read.
		L.RegVar("玩家赠送", get_玩家赠送, null);
		L.RegVar("Source2", get_Source2, null);
		L.RegVar("Source3", get_Source3, null);
		L.RegVar("Source4", get_Source4, null);
		L.RegVar("Source5", get_Source5, null);
		L.RegVar("Source6", get_Source6, null);
		L.RegVar("Source7", get_Source7, null);
		L.RegVar("Source8", get_Source8, null);
		L.RegVar("Source9", get_Source9, null);
		L.RegVar("Source10", get_Source10, null);
		L.RegFunction("IntToEnum", IntToEnum);
		L.EndEnum();
		// The traits slots are static for each enum type, so the last Register to run decides
		// which Check and Push hooks generic code uses.
		TypeTraits<Umeng.GA.BonusSource>.Check = CheckType;
		StackTraits<Umeng.GA.BonusSource>.Push = Push;
	}

	static void Push(IntPtr L, Umeng.GA.BonusSource arg)
	{
		ToLua.Push(L, arg);
	}

	static bool CheckType(IntPtr L, int pos)
	{
		return TypeChecker.CheckEnumType(typeof(Umeng.GA.BonusSource), L, pos);
	}

	/// <summary>
	/// The attribute gives AOT builds a native entry point so Lua can call this static method as a
	/// C function.
	/// </summary>
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_玩家赠送(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.BonusSource.玩家赠送);
		// Returning 1 tells Lua that one result was left on the stack.
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source2(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.BonusSource.Source2);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source3(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.BonusSource.Source3);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source4(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.BonusSource.Source4);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source5(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.BonusSource.Source5);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source6(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.BonusSource.Source6);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source7(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.BonusSource.Source7);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source8(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.BonusSource.Source8);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source9(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.BonusSource.Source9);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source10(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.BonusSource.Source10);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int IntToEnum(IntPtr L)
	{
		// lua_tonumber gives 0 for a non-number, and the int cast truncates toward zero, so 2.9
		// becomes 2 and -1.5 becomes -1. The enum cast accepts any int, even one that names no
		// member.
		int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
		Umeng.GA.BonusSource o = (Umeng.GA.BonusSource)arg0;
		ToLua.Push(L, o);
		return 1;
	}
}
