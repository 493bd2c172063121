/// <summary>
/// Exposes LoadWebImage to Lua as a class that inherits MonoBehaviour's bindings. Register has to
/// run on the Lua state before scripts can use the class. Each callback reads its arguments from
/// the Lua stack, checks their count and types, and calls the matching C# member. It then returns
/// how many values it pushed back. Any exception is turned into a Lua error instead of escaping
/// into native code.
/// </summary>
public class LoadWebImageWrap
{
	public LoadWebImageWrap()
	{
	}
	public static void Register(LuaInterface.LuaState L){
		// Every RegFunction and RegVar call between BeginClass and EndClass attaches to this class
		// table, so new members must stay inside that pair.
		L.BeginClass(typeof(LoadWebImage), typeof(UnityEngine.MonoBehaviour),null);
		L.RegFunction("SetHttpServer", SetHttpServer);
		L.RegFunction("SetTexture", SetTexture);
		L.RegFunction("SetUrl", SetUrl);
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.RegVar("m_url", get_m_url, set_m_url);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int SetHttpServer(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			LoadWebImage.SetHttpServer(arg0);
			// The return value is the number of results left on the Lua stack; zero means the Lua
			// call yields nothing.
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int SetTexture(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			LoadWebImage obj = (LoadWebImage)LuaInterface.ToLua.CheckObject<LoadWebImage>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.SetTexture(arg0);
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int SetUrl(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			// The overload is chosen by argument count. Two arguments mean a URL only; three add a
			// number. Any other count raises a Lua error.
			if (count == 2)
			{
				LoadWebImage obj = (LoadWebImage)LuaInterface.ToLua.CheckObject<LoadWebImage>(L, 1);
				string arg0 = LuaInterface.ToLua.CheckString(L, 2);
				obj.SetUrl(arg0);
				return 0;
			}
			else if (count == 3)
			{
				LoadWebImage obj = (LoadWebImage)LuaInterface.ToLua.CheckObject<LoadWebImage>(L, 1);
				string arg0 = LuaInterface.ToLua.CheckString(L, 2);
				// The cast truncates toward zero, so 2.7 from Lua arrives as 2.
				int arg1 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
				obj.SetUrl(arg0, arg1);
				return 0;
			}
			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: LoadWebImage.SetUrl");
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int op_Equality(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object arg0 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			// This is UnityEngine.Object's overloaded ==, so a destroyed object compares equal to
			// nil.
			bool o = arg0 == arg1;
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_url(System.IntPtr L)
	{
		// The value is declared outside the try so the catch can pass it along when building the
		// nil-index error.
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			// ToObject does not reject nil. A nil receiver casts to null and fails on the field
			// access, which the catch reports as indexing m_url on nil.
			LoadWebImage obj = (LoadWebImage)o;
			string ret = obj.m_url;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_url on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_url(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			LoadWebImage obj = (LoadWebImage)o;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.m_url = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index m_url on a nil value");
		}
	}
}
