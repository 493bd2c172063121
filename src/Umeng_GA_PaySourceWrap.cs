/*
 * Exposes the Umeng.GA.PaySource enum to Lua through ToLua. Register opens an enum table and adds
 * a read-only field for each listed member plus an IntToEnum converter. It then closes the table
 * and installs CheckType and Push as the traits hooks for this enum type. Each getter pushes one
 * fixed member. IntToEnum turns a Lua number into a PaySource by plain casting.
 */
using System;
using LuaInterface;

public class Umeng_GA_PaySourceWrap
{
	public static void Register(LuaState L)
	{
		// The RegVar and RegFunction calls between BeginEnum and EndEnum attach to the enum table
		// being built, so new members belong inside that pair.
		L.BeginEnum(typeof(Umeng.GA.PaySource));
		L.RegVar("AppStore", get_AppStore, null);
		// The Lua key is the same text as the C# member name, so Lua code indexes with the
		// identical identifier. Nothing here checks that a key and its getter agree, so they must
		// be kept in step by hand.
		L.RegVar("支付宝", get_支付宝, null);
		L.RegVar("网银", get_网银, null);
		L.RegVar("财付通", get_财付通, null);
		L.RegVar("移动", get_移动, null);
		L.RegVar("联通", get_联通, null);
		L.RegVar("电信", get_电信, null);
		L.RegVar("Paypal", get_Paypal, null);
		// Source9 through Source30 follow the same pattern. Exposing a new enum member needs both
		// a RegVar line here and a matching getter below.
		L.RegVar("Source9", get_Source9, null);
		L.RegVar("Source10", get_Source10, null);
		L.RegVar("Source11", get_Source11, null);
		L.RegVar("Source12", get_Source12, null);
		L.RegVar("Source13", get_Source13, null);
		L.RegVar("Source14", get_Source14, null);
		L.RegVar("Source15", get_Source15, null);
		L.RegVar("Source16", get_Source16, null);
		L.RegVar("Source17", get_Source17, null);
		L.RegVar("Source18", get_Source18, null);
		L.RegVar("Source19", get_Source19, null);
		L.RegVar("Source20", get_Source20, null);
		L.RegVar("Source21", get_Source21, null);
		L.RegVar("Source22", get_Source22, null);
		L.RegVar("Source23", get_Source23, null);
		L.RegVar("Source24", get_Source24, null);
		L.RegVar("Source25", get_Source25, null);
		L.RegVar("Source26", get_Source26, null);
		L.RegVar("Source27", get_Source27, null);
		L.RegVar("Source28", get_Source28, null);
		L.RegVar("Source29", get_Source29, null);
		L.RegVar("Source30", get_Source30, null);
		// IntToEnum sits on the same enum table as the fields, so Lua reaches the converter and
		// the members through one name.
		L.RegFunction("IntToEnum", IntToEnum);
		L.EndEnum();
		// These slots are static for each enum type, so the last Register to run sets the only
		// Check and Push hooks for PaySource.
		TypeTraits<Umeng.GA.PaySource>.Check = CheckType;
		StackTraits<Umeng.GA.PaySource>.Push = Push;
	}

	/// <summary>
	/// Push and CheckType adapt ToLua's general enum helpers to the delegate shapes the traits
	/// slots expect.
	/// </summary>
	static void Push(IntPtr L, Umeng.GA.PaySource arg)
	{
		ToLua.Push(L, arg);
	}

	static bool CheckType(IntPtr L, int pos)
	{
		// pos is the Lua stack index being tested. The actual test is left to TypeChecker, which
		// gets this enum's Type.
		return TypeChecker.CheckEnumType(typeof(Umeng.GA.PaySource), L, pos);
	}

	/// <summary>
	/// The attribute lets AOT builds create a native entry point so Lua can call this static method
	/// as a C function. Every getter below needs it for the same reason.
	/// </summary>
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_AppStore(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.AppStore);
		// Returning 1 tells Lua that one result was pushed. The same holds for every getter in
		// this class.
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_支付宝(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.支付宝);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_网银(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.网银);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_财付通(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.财付通);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_移动(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.移动);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_联通(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.联通);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_电信(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.电信);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Paypal(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Paypal);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source9(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source9);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source10(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source10);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source11(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source11);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source12(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source12);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source13(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source13);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source14(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source14);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source15(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source15);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source16(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source16);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source17(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source17);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source18(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source18);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source19(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source19);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source20(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source20);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source21(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source21);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source22(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source22);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source23(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source23);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source24(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source24);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source25(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source25);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source26(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source26);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source27(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source27);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source28(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source28);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source29(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source29);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Source30(IntPtr L)
	{
		ToLua.Push(L, Umeng.GA.PaySource.Source30);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int IntToEnum(IntPtr L)
	{
		// For example, Lua passing 8.6 gives 8 and then the PaySource value 8. Any int is
		// accepted, because a C# enum cast does not reject values that name no member.
		int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
		Umeng.GA.PaySource o = (Umeng.GA.PaySource)arg0;
		ToLua.Push(L, o);
		return 1;
	}
}
