/*
 * Binds the Umeng.GA.Gender enum into Lua like the other enum wrappers: three read-only fields, an
 * IntToEnum converter, and Check and Push hooks stored in TypeTraits and StackTraits.
 */
using System;
using LuaInterface;

public class Umeng_GA_GenderWrap
{
	public static void Register(LuaState L)
	{
		L.BeginEnum(typeof(Umeng.GA.Gender));
		L.RegVar("Unknown", get_Unknown, null);
		L.RegVar("Male", get_Male, null);
		L.RegVar("Female", get_Female, null);
		L.RegFunction("IntToEnum", IntToEnum);
		L.EndEnum();
		TypeTraits<Umeng.GA.Gender>.Check = CheckType;
		StackTraits<Umeng.GA.Gender>.Push = Push;
	}

	static void Push(IntPtr L, Umeng.GA.Gender arg)
	{
		ToLua.Push(L, arg);
	}

	static bool CheckType(IntPtr L, int pos)
	{
		return TypeChecker.CheckEnumType(typeof(Umeng.GA.Gender), L, pos);
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Unknown(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.Gender.Unknown);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Male(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.Gender.Male);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Female(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.Gender.Female);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int IntToEnum(IntPtr L)
	{
		// No argument count is checked, so a missing first argument reads as 0 and yields the
		// Gender value 0.
		int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
		Umeng.GA.Gender o = (Umeng.GA.Gender)arg0;
		ToLua.Push(L, o);
		return 1;
	}
}
