/*
 * Exposes the static card methods of DDZNetCardUtils, its two swipe-operation properties and a
 * parameterless constructor to Lua through ToLua. Register builds the class table and binds each
 * Lua name to a static callback. Each callback reads its arguments from the Lua stack by position,
 * converts them to the C# types the target method expects, calls it, pushes one result and returns
 * how many values it pushed. Exceptions thrown during conversion or inside the called method are
 * caught and passed to toluaL_exception, which reports them to the Lua caller. Register has to run
 * against a LuaState before any script can use these names.
 */
using LuaInterface;

public class DDZNetCardUtilsWrap
{
	/// <summary>
	/// Every RegFunction and RegVar call sits between BeginClass and EndClass, which makes each
	/// name a member of the DDZNetCardUtils table whose base is System.Object; a registration moved
	/// outside that pair would not land on this class.
	/// </summary>
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(DDZNetCardUtils), typeof(System.Object), null);
		L.RegFunction("ToCardValueList", ToCardValueList);
		L.RegFunction("ReSwipeUp", ReSwipeUp);
		L.RegFunction("ClickUp", ClickUp);
		L.RegFunction("FillLaiZi", FillLaiZi);
		L.RegFunction("Reset", Reset);
		L.RegFunction("SwipeUpDown", SwipeUpDown);
		L.RegFunction("Swipe", Swipe);
		L.RegFunction("Hints", Hints);
		L.RegFunction("GetMaxCardsVal", GetMaxCardsVal);
		L.RegFunction("Forsee", Forsee);
		L.RegFunction("CheckCardOut", CheckCardOut);
		L.RegFunction("IsValidStyle", IsValidStyle);
		L.RegFunction("OperationCards", OperationCards);
		// Lua code builds instances with DDZNetCardUtils.New(), and __tostring lets Lua print an
		// instance through ToLua's generic string conversion.
		L.RegFunction("New", _CreateDDZNetCardUtils);
		L.RegFunction("__tostring", ToLua.op_ToString);
		// RegVar pairs a getter with a setter, so Lua reads and assignments of LastSwipeOp and
		// CurrentSwipeOp go through the static property on DDZNetCardUtils.
		L.RegVar("LastSwipeOp", get_LastSwipeOp, set_LastSwipeOp);
		L.RegVar("CurrentSwipeOp", get_CurrentSwipeOp, set_CurrentSwipeOp);
		L.EndClass();
	}

	/// <summary>
	/// The attribute marks this static method as a target that native Lua code can call, which
	/// ahead-of-time compiled builds require for callbacks of the LuaCSFunction type.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateDDZNetCardUtils(System.IntPtr L)
	{
		try
		{
			// lua_gettop gives the number of arguments the Lua call passed; only zero is accepted,
			// so New(x) raises an error instead of ignoring the extra argument.
			int count = LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				DDZNetCardUtils obj = new DDZNetCardUtils();
				ToLua.PushObject(L, obj);
				return 1;
			}

			// luaL_throw raises a Lua error carrying this message, and its result is what the
			// callback returns.
			return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: DDZNetCardUtils.New");
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ToCardValueList(System.IntPtr L)
	{
		try
		{
			// Any argument count other than one is rejected before a conversion runs; CheckObject
			// then checks the value in slot 1 against the requested list type.
			ToLua.CheckArgsCount(L, 1);
			System.Collections.Generic.List<DDZNetCardUtils.CardPos> arg0 = (System.Collections.Generic.List<DDZNetCardUtils.CardPos>)ToLua.CheckObject(L, 1, typeof(System.Collections.Generic.List<DDZNetCardUtils.CardPos>));
			System.Collections.Generic.List<int> o = DDZNetCardUtils.ToCardValueList(arg0);
			// The list goes back to Lua as a C# object rather than a Lua table, and the return
			// value of 1 tells Lua that one result is on the stack.
			ToLua.PushSealed(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ReSwipeUp(System.IntPtr L)
	{
		try
		{
			// Slots are 1-based and map in order to the C# parameters: card style in slot 1, hand
			// cards in slot 2, the int list in slot 3 and a boolean flag in slot 4, so a Lua
			// caller must keep that order.
			ToLua.CheckArgsCount(L, 4);
			DDZCSharpTips.CardStyle arg0 = (DDZCSharpTips.CardStyle)ToLua.CheckObject<DDZCSharpTips.CardStyle>(L, 1);
			DDZCSharpTips.HandCards arg1 = (DDZCSharpTips.HandCards)ToLua.CheckObject(L, 2, typeof(DDZCSharpTips.HandCards));
			System.Collections.Generic.List<int> arg2 = (System.Collections.Generic.List<int>)ToLua.CheckObject(L, 3, typeof(System.Collections.Generic.List<int>));
			bool arg3 = LuaDLL.luaL_checkboolean(L, 4);
			System.Collections.Generic.List<int> o = DDZNetCardUtils.ReSwipeUp(arg0, arg1, arg2, arg3);
			ToLua.PushSealed(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ClickUp(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 4);
			DDZCSharpTips.CardStyle arg0 = (DDZCSharpTips.CardStyle)ToLua.CheckObject<DDZCSharpTips.CardStyle>(L, 1);
			DDZCSharpTips.HandCards arg1 = (DDZCSharpTips.HandCards)ToLua.CheckObject(L, 2, typeof(DDZCSharpTips.HandCards));
			System.Collections.Generic.List<int> arg2 = (System.Collections.Generic.List<int>)ToLua.CheckObject(L, 3, typeof(System.Collections.Generic.List<int>));
			bool arg3 = LuaDLL.luaL_checkboolean(L, 4);
			System.Collections.Generic.List<int> o = DDZNetCardUtils.ClickUp(arg0, arg1, arg2, arg3);
			ToLua.PushSealed(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int FillLaiZi(System.IntPtr L)
	{
		try
		{
			// FillLaiZi takes three arguments, the style, an int list and a flag, and not the hand
			// object the two methods above take.
			ToLua.CheckArgsCount(L, 3);
			DDZCSharpTips.CardStyle arg0 = (DDZCSharpTips.CardStyle)ToLua.CheckObject<DDZCSharpTips.CardStyle>(L, 1);
			System.Collections.Generic.List<int> arg1 = (System.Collections.Generic.List<int>)ToLua.CheckObject(L, 2, typeof(System.Collections.Generic.List<int>));
			bool arg2 = LuaDLL.luaL_checkboolean(L, 3);
			System.Collections.Generic.List<int> o = DDZNetCardUtils.FillLaiZi(arg0, arg1, arg2);
			ToLua.PushSealed(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Reset(System.IntPtr L)
	{
		try
		{
			// Reset and SwipeUpDown have the same shape, two CardPos lists in and an int list out.
			ToLua.CheckArgsCount(L, 2);
			System.Collections.Generic.List<DDZNetCardUtils.CardPos> arg0 = (System.Collections.Generic.List<DDZNetCardUtils.CardPos>)ToLua.CheckObject(L, 1, typeof(System.Collections.Generic.List<DDZNetCardUtils.CardPos>));
			System.Collections.Generic.List<DDZNetCardUtils.CardPos> arg1 = (System.Collections.Generic.List<DDZNetCardUtils.CardPos>)ToLua.CheckObject(L, 2, typeof(System.Collections.Generic.List<DDZNetCardUtils.CardPos>));
			System.Collections.Generic.List<int> o = DDZNetCardUtils.Reset(arg0, arg1);
			ToLua.PushSealed(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SwipeUpDown(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			System.Collections.Generic.List<DDZNetCardUtils.CardPos> arg0 = (System.Collections.Generic.List<DDZNetCardUtils.CardPos>)ToLua.CheckObject(L, 1, typeof(System.Collections.Generic.List<DDZNetCardUtils.CardPos>));
			System.Collections.Generic.List<DDZNetCardUtils.CardPos> arg1 = (System.Collections.Generic.List<DDZNetCardUtils.CardPos>)ToLua.CheckObject(L, 2, typeof(System.Collections.Generic.List<DDZNetCardUtils.CardPos>));
			System.Collections.Generic.List<int> o = DDZNetCardUtils.SwipeUpDown(arg0, arg1);
			ToLua.PushSealed(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Swipe(System.IntPtr L)
	{
		try
		{
			// Swipe takes exactly five arguments: two int lists, then two CardPos lists, then the
			// flag, in that order.
			ToLua.CheckArgsCount(L, 5);
			System.Collections.Generic.List<int> arg0 = (System.Collections.Generic.List<int>)ToLua.CheckObject(L, 1, typeof(System.Collections.Generic.List<int>));
			System.Collections.Generic.List<int> arg1 = (System.Collections.Generic.List<int>)ToLua.CheckObject(L, 2, typeof(System.Collections.Generic.List<int>));
			System.Collections.Generic.List<DDZNetCardUtils.CardPos> arg2 = (System.Collections.Generic.List<DDZNetCardUtils.CardPos>)ToLua.CheckObject(L, 3, typeof(System.Collections.Generic.List<DDZNetCardUtils.CardPos>));
			System.Collections.Generic.List<DDZNetCardUtils.CardPos> arg3 = (System.Collections.Generic.List<DDZNetCardUtils.CardPos>)ToLua.CheckObject(L, 4, typeof(System.Collections.Generic.List<DDZNetCardUtils.CardPos>));
			bool arg4 = LuaDLL.luaL_checkboolean(L, 5);
			System.Collections.Generic.List<int> o = DDZNetCardUtils.Swipe(arg0, arg1, arg2, arg3, arg4);
			ToLua.PushSealed(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Hints(System.IntPtr L)
	{
		try
		{
			// Hints is overloaded, so the argument count alone picks the overload. One argument
			// calls Hints(a), two call Hints(a, b) and three call Hints(a, b, flag); any other
			// count falls through to the error below.
			int count = LuaDLL.lua_gettop(L);

			if (count == 1)
			{
				// CheckNumberArray turns the Lua value in slot 1 into an int[] before the call.
				int[] arg0 = ToLua.CheckNumberArray<int>(L, 1);
				int[][] o = DDZNetCardUtils.Hints(arg0);
				// The jagged int[][] result is pushed as one value, so Lua receives a single
				// return holding every hint.
				ToLua.Push(L, o);
				return 1;
			}
			else if (count == 2)
			{
				int[] arg0 = ToLua.CheckNumberArray<int>(L, 1);
				int[] arg1 = ToLua.CheckNumberArray<int>(L, 2);
				int[][] o = DDZNetCardUtils.Hints(arg0, arg1);
				ToLua.Push(L, o);
				return 1;
			}
			else if (count == 3)
			{
				int[] arg0 = ToLua.CheckNumberArray<int>(L, 1);
				int[] arg1 = ToLua.CheckNumberArray<int>(L, 2);
				bool arg2 = LuaDLL.luaL_checkboolean(L, 3);
				int[][] o = DDZNetCardUtils.Hints(arg0, arg1, arg2);
				ToLua.Push(L, o);
				return 1;
			}

			return LuaDLL.luaL_throw(L, "invalid arguments to method: DDZNetCardUtils.Hints");
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetMaxCardsVal(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			// GetMaxCardsVal takes one number array and returns an int array to Lua.
			int[] arg0 = ToLua.CheckNumberArray<int>(L, 1);
			int[] o = DDZNetCardUtils.GetMaxCardsVal(arg0);
			ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Forsee(System.IntPtr L)
	{
		try
		{
			// Forsee requires all three number arrays; unlike Hints it has no shorter form.
			ToLua.CheckArgsCount(L, 3);
			int[] arg0 = ToLua.CheckNumberArray<int>(L, 1);
			int[] arg1 = ToLua.CheckNumberArray<int>(L, 2);
			int[] arg2 = ToLua.CheckNumberArray<int>(L, 3);
			int[] o = DDZNetCardUtils.Forsee(arg0, arg1, arg2);
			ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CheckCardOut(System.IntPtr L)
	{
		try
		{
			// CheckCardOut also dispatches by count: one array calls the single-argument overload
			// and two arrays call the two-argument overload.
			int count = LuaDLL.lua_gettop(L);

			if (count == 1)
			{
				int[] arg0 = ToLua.CheckNumberArray<int>(L, 1);
				int[] o = DDZNetCardUtils.CheckCardOut(arg0);
				ToLua.Push(L, o);
				return 1;
			}
			else if (count == 2)
			{
				int[] arg0 = ToLua.CheckNumberArray<int>(L, 1);
				int[] arg1 = ToLua.CheckNumberArray<int>(L, 2);
				int[] o = DDZNetCardUtils.CheckCardOut(arg0, arg1);
				ToLua.Push(L, o);
				return 1;
			}

			return LuaDLL.luaL_throw(L, "invalid arguments to method: DDZNetCardUtils.CheckCardOut");
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsValidStyle(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			System.Collections.Generic.List<int> arg0 = (System.Collections.Generic.List<int>)ToLua.CheckObject(L, 1, typeof(System.Collections.Generic.List<int>));
			// The bool result is pushed as a native Lua boolean and not as a C# object.
			bool o = DDZNetCardUtils.IsValidStyle(arg0);
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OperationCards(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 4);
			int[] arg0 = ToLua.CheckNumberArray<int>(L, 1);
			// The two middle arguments are arrays of int arrays and are read with
			// CheckObjectArray, while the first and last are plain number arrays.
			int[][] arg1 = ToLua.CheckObjectArray<int[]>(L, 2);
			int[][] arg2 = ToLua.CheckObjectArray<int[]>(L, 3);
			int[] arg3 = ToLua.CheckNumberArray<int>(L, 4);
			int[] o = DDZNetCardUtils.OperationCards(arg0, arg1, arg2, arg3);
			ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_LastSwipeOp(System.IntPtr L)
	{
		try
		{
			// The getter reads no arguments and pushes the current value of the static property.
			ToLua.Push(L, DDZNetCardUtils.LastSwipeOp);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_CurrentSwipeOp(System.IntPtr L)
	{
		try
		{
			ToLua.Push(L, DDZNetCardUtils.CurrentSwipeOp);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_LastSwipeOp(System.IntPtr L)
	{
		try
		{
			// The new value is read from slot 2 because the assignment passes the indexed target
			// first and the assigned value second.
			DDZNetCardUtils.SwipeOp arg0 = (DDZNetCardUtils.SwipeOp)ToLua.CheckObject(L, 2, typeof(DDZNetCardUtils.SwipeOp));
			DDZNetCardUtils.LastSwipeOp = arg0;
			// Nothing is pushed back, so the setter returns 0 results to Lua.
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_CurrentSwipeOp(System.IntPtr L)
	{
		try
		{
			// Same layout as the LastSwipeOp setter: a SwipeOp value taken from slot 2 replaces
			// the static CurrentSwipeOp.
			DDZNetCardUtils.SwipeOp arg0 = (DDZNetCardUtils.SwipeOp)ToLua.CheckObject(L, 2, typeof(DDZNetCardUtils.SwipeOp));
			DDZNetCardUtils.CurrentSwipeOp = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
