/// <summary>
/// Exposes NetWorkStatusChecker.NetWorkStatusCheckerConfigs to Lua through the ToLua binding layer.
/// Register declares the class, a zero-argument New constructor, a tostring hook and ten fields,
/// each paired with a static getter and setter. Every field callback reads its receiver from Lua
/// stack slot 1, each setter reads the new value from slot 2, and the int each callback returns
/// tells Lua how many results it pushed. Exceptions raised inside a callback are caught there and
/// handed to toluaL_exception rather than left to cross the native call.
/// </summary>
public class NetWorkStatusChecker_NetWorkStatusCheckerConfigsWrap
{
	/// <summary>
	/// The attribute marks the method as a callback invoked from native Lua code, which
	/// ahead-of-time compiled platforms need to build a native entry point for it.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateNetWorkStatusChecker_NetWorkStatusCheckerConfigs(System.IntPtr L)
	{
		try
		{
			// lua_gettop gives the number of arguments Lua passed; a plain New() call yields 0.
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				NetWorkStatusChecker.NetWorkStatusCheckerConfigs obj = new NetWorkStatusChecker.NetWorkStatusCheckerConfigs();
				// The new object is pushed onto the Lua stack, and returning 1 tells Lua that one
				// result is waiting there.
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				// Any other argument count, for example New(5), ends here with a Lua error naming
				// the constructor.
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: NetWorkStatusChecker.NetWorkStatusCheckerConfigs.New");
			}
		}
		catch(System.Exception e)
		{
			// An exception thrown by the constructor is turned into a Lua error instead of
			// escaping through the native call.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	public static void Register(LuaInterface.LuaState L)
	{
		// BeginClass must come first: the RegFunction and RegVar calls that follow attach to this
		// class until EndClass closes it, with System.Object given as the base type.
		L.BeginClass(typeof(NetWorkStatusChecker.NetWorkStatusCheckerConfigs), typeof(System.Object), null);
		// Lua code creates instances with NetWorkStatusCheckerConfigs.New(), which is routed to
		// the constructor callback above.
		L.RegFunction("New", _CreateNetWorkStatusChecker_NetWorkStatusCheckerConfigs);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// Each RegVar binds a Lua field name to a getter and setter pair, so reading
		// cfg.m_heartBeatInterval calls the getter and assigning to it calls the setter; Lua code
		// must use these exact strings.
		L.RegVar("m_heartBeatInterval", get_m_heartBeatInterval, set_m_heartBeatInterval);
		    L.RegVar("m_heartBeatMissThreshold", get_m_heartBeatMissThreshold, set_m_heartBeatMissThreshold);
		L.RegVar("m_intervalTime", get_m_intervalTime, set_m_intervalTime);
		L.RegVar("m_reconnectInvervalMin", get_m_reconnectInvervalMin, set_m_reconnectInvervalMin);
		L.RegVar("m_reconnectIntervalMax", get_m_reconnectIntervalMax, set_m_reconnectIntervalMax);
		L.RegVar("m_reconnectIntervalAddPerTime", get_m_reconnectIntervalAddPerTime, set_m_reconnectIntervalAddPerTime);
		L.RegVar("m_silenceReconnectTime", get_m_silenceReconnectTime, set_m_silenceReconnectTime);
		L.RegVar("m_networkUnusableThreshold", get_m_networkUnusableThreshold, set_m_networkUnusableThreshold);
		L.RegVar("m_networkUnstableThreshold", get_m_networkUnstableThreshold, set_m_networkUnstableThreshold);
		L.RegVar("m_networkBackToNormalThreshold", get_m_networkBackToNormalThreshold, set_m_networkBackToNormalThreshold);
		// Closes the class opened by BeginClass, so it has to follow the last RegVar.
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_heartBeatInterval(System.IntPtr L)
	{
		// o is declared outside the try so the catch block can pass whatever was read from slot 1,
		// possibly null, to the error handler.
		object o = null;
		try
		{
			// Slot 1 holds the receiver, cfg in cfg.m_heartBeatInterval; if it is nil, o stays
			// null and reading the field through the cast reference throws NullReferenceException,
			// which is reported with the nil-index message.
			o = LuaInterface.ToLua.ToObject(L, 1);
			// A receiver of another type makes this cast throw InvalidCastException, which the
			// same catch reports.
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			float ret = self.m_heartBeatInterval;
			// The float is widened to a Lua number, a double, so the pushed value equals the
			// stored one exactly.
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			// The message names the field, so a Lua error shows which access failed.
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_heartBeatInterval on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_heartBeatMissThreshold(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			int ret = self.m_heartBeatMissThreshold;
			// This field is an int, so it is pushed as a Lua integer; the other getters push plain
			// numbers.
			LuaInterface.LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_heartBeatMissThreshold on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_intervalTime(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			float ret = self.m_intervalTime;
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			// Exactly one value, the field, was pushed, hence the return of 1.
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_intervalTime on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_reconnectInvervalMin(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			// The field is read at the moment of the call, so Lua sees a later C# change on the
			// next read rather than a cached copy.
			float ret = self.m_reconnectInvervalMin;
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_reconnectInvervalMin on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_reconnectIntervalMax(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			float ret = self.m_reconnectIntervalMax;
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_reconnectIntervalMax on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_reconnectIntervalAddPerTime(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			// Same flow as the other float getters: receiver from slot 1, field pushed as the
			// single result.
			float ret = self.m_reconnectIntervalAddPerTime;
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_reconnectIntervalAddPerTime on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_silenceReconnectTime(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			uint ret = self.m_silenceReconnectTime;
			// The uint is pushed as a double, which holds every uint value exactly, so 4294967295
			// reads back unchanged.
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_silenceReconnectTime on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_networkUnusableThreshold(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			float ret = self.m_networkUnusableThreshold;
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_networkUnusableThreshold on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_networkUnstableThreshold(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			// A failure here, as in every getter, returns through toluaL_exception instead of
			// pushing a value.
			float ret = self.m_networkUnstableThreshold;
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_networkUnstableThreshold on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_networkBackToNormalThreshold(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			float ret = self.m_networkBackToNormalThreshold;
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_networkBackToNormalThreshold on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_heartBeatInterval(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			// luaL_checknumber raises a Lua error if slot 2 is neither a number nor a numeric
			// string, e.g. "fast"; the double is then narrowed to float, so assigning 0.1 stores
			// about 0.100000001490116, and that is what the getter returns.
			float arg0 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			self.m_heartBeatInterval = arg0;
			// Returning 0 tells Lua the setter pushed no results.
			return 0;
		}
		catch (System.Exception e)
		{
			// Setter errors carry the same nil-index message as the getter for this field, whether
			// the receiver was nil or the value check failed.
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_heartBeatInterval on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_heartBeatMissThreshold(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			// The cast to int truncates toward zero, so assigning 2.9 stores 2 and -1.5 stores -1.
			int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			self.m_heartBeatMissThreshold = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_heartBeatMissThreshold on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_intervalTime(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			// Slot 2 is the right-hand side of the Lua assignment; slot 1 is still the receiver.
			float arg0 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			self.m_intervalTime = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_intervalTime on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_reconnectInvervalMin(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			float arg0 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			self.m_reconnectInvervalMin = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_reconnectInvervalMin on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_reconnectIntervalMax(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			// No range check is made against the other reconnect fields; whatever number passes
			// luaL_checknumber is stored as given after narrowing to float.
			float arg0 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			self.m_reconnectIntervalMax = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_reconnectIntervalMax on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_reconnectIntervalAddPerTime(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			float arg0 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			self.m_reconnectIntervalAddPerTime = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_reconnectIntervalAddPerTime on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_silenceReconnectTime(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			// The cast to uint drops fractions, so assigning 3.7 stores 3.
			uint arg0 = (uint)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			self.m_silenceReconnectTime = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_silenceReconnectTime on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_networkUnusableThreshold(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			// The value is checked as a number and narrowed to float before the field is written,
			// as in the other float setters.
			float arg0 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			self.m_networkUnusableThreshold = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_networkUnusableThreshold on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_networkUnstableThreshold(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			// The field keeps its old value if luaL_checknumber fails, because the assignment is
			// never reached.
			float arg0 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			self.m_networkUnstableThreshold = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_networkUnstableThreshold on a nil value");
		}
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_networkBackToNormalThreshold(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			NetWorkStatusChecker.NetWorkStatusCheckerConfigs self = (NetWorkStatusChecker.NetWorkStatusCheckerConfigs)o;
			// The narrowing cast to float applies here too, so a value such as 0.3 reads back as
			// the nearest float rather than the exact double.
			float arg0 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			self.m_networkBackToNormalThreshold = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			// This catch is the last of the error paths and mirrors the getter's message for
			// m_networkBackToNormalThreshold.
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_networkBackToNormalThreshold on a nil value");
		}
	}
}
