/// <summary>
/// Exposes DefaultObjectWrapper to Lua through ToLua: Register binds a Lua class with a
/// constructor, Instantiate and Get methods, a tostring hook and a read-only Original property,
/// each backed by a static callback here. Each callback reads its arguments from the Lua stack at
/// L, calls the wrapper, pushes one result and returns 1. Exceptions are caught and handed to
/// toluaL_exception instead of escaping the callback.
/// </summary>
public class DefaultObjectWrapperWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Every RegFunction and RegVar call must fall between BeginClass and EndClass to land on
		// this class.
		L.BeginClass(typeof(DefaultObjectWrapper), typeof(object), null);
		L.RegFunction("Instantiate", Instantiate);
		L.RegFunction("Get", Get);
		L.RegFunction("New", _CreateDefaultObjectWrapper);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// Passing null as the setter makes Original read-only from Lua.
		L.RegVar("Original", get_Original, null);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateDefaultObjectWrapper(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			// Only the one-argument form is accepted; any other count raises a Lua error.
			if (count == 1)
			{
				UnityEngine.Object arg0 = (UnityEngine.Object)LuaInterface.ToLua.CheckObject<UnityEngine.Object>(L, 1);
				DefaultObjectWrapper obj = new DefaultObjectWrapper(arg0);
				LuaInterface.ToLua.PushSealed(L, obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: DefaultObjectWrapper.New");
			}
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int Instantiate(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			DefaultObjectWrapper obj = (DefaultObjectWrapper)LuaInterface.ToLua.CheckObject(L, 1, typeof(DefaultObjectWrapper));
			UnityEngine.GameObject o = obj.Instantiate();
			LuaInterface.ToLua.PushSealed(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int Get(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			DefaultObjectWrapper obj = (DefaultObjectWrapper)LuaInterface.ToLua.CheckObject(L, 1, typeof(DefaultObjectWrapper));
			// ToVarObject takes any Lua value, so checking the key's type is left to
			// DefaultObjectWrapper.Get.
			object arg0 = LuaInterface.ToLua.ToVarObject(L, 2);
			UnityEngine.Object o = obj.Get(arg0);
			LuaInterface.ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_Original(System.IntPtr L)
	{
		// Declared outside the try so the catch can pass whatever was read to toluaL_exception
		// with the nil-index message.
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			DefaultObjectWrapper obj = (DefaultObjectWrapper)o;
			UnityEngine.Object ret = obj.Original;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index Original on a nil value");
		}
	}

}
