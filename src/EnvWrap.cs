/// <summary>
/// Exposes Env to Lua through the LuaInterface binding. Register opens a class table for Env and
/// binds a zero-argument constructor, a platform-name function, a tostring metamethod and a set of
/// string properties read from Env's static members, then closes the table. Each callback follows
/// the Lua C-function convention: it reads arguments from the Lua stack, pushes its results and
/// returns how many it pushed. Any exception is caught and handed to toluaL_exception, so none
/// leaves a callback. Only APPDownloadUrl has a setter; every other property is registered with a
/// null setter.
/// </summary>
public class EnvWrap {
	public static void Register(LuaInterface.LuaState L) {
		// Everything registered between BeginClass and EndClass goes into Env's table, with
		// System.Object given as the base type, so EndClass must come after the last registration.
		L.BeginClass(typeof(Env), typeof(System.Object));
		L.RegFunction("GetPlatformName", GetPlatformName);
		L.RegFunction("New", _CreateEnv);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// A null setter means no setter is registered for the property, so only the getter is
		// bound.
		L.RegVar("RemoteAssetsUrl", Get_RemoteAssetsUrl, null);
		L.RegVar("APPDownloadUrl", Get_APPDownloadUrl, Set_APPDownloadUrl);
		L.RegVar("AppContentPath", Get_AppContentPath, null);
		L.RegVar("StorePath", Get_StorePath, null);
		L.RegVar("LocalAssetVersionPath", Get_LocalAssetVersionPath, null);
		L.RegVar("RemoteAssetVersionPath", Get_RemoteAssetVersionPath, null);
		L.RegVar("AppAssetVersionPath", Get_AppAssetVersionPath, null);
		L.RegVar("AppIconPath", Get_AppIconPath, null);
		L.RegVar("StoreIconPath", Get_StoreIconPath, null);
		L.RegVar("LocalAssetListPath", Get_LocalAssetListPath, null);
		L.RegVar("AppAssetListPath", Get_AppAssetListPath, null);
		L.RegVar("RemoteAssetListPath", Get_RemoteAssetListPath, null);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateEnv(System.IntPtr L) {
		try {
			// lua_gettop gives the number of values on the stack, which is the number of arguments
			// passed to the call.
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			// Only the zero-argument form builds an Env: Env.New() gives one new object, while
			// Env.New(1) gives a count of 1 and raises the ctor error.
			if (count == 0) {
				Env obj = new Env();
				// The new object is pushed as the single result, which is why the method returns
				// 1.
				LuaInterface.ToLua.PushSealed(L, obj);
				return 1;
			}
			else {
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Env.New");
			}
		}
		catch(System.Exception e) {
			// The exception becomes a Lua error, and its return value is passed back as the
			// callback's result count.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int GetPlatformName(System.IntPtr L) {
		try {
			// A call with any arguments is rejected before Env.GetPlatformName runs.
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			string o = Env.GetPlatformName();
			// The string from Env is pushed as the one value Lua receives.
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch(System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Get_RemoteAssetsUrl(System.IntPtr L) {
		try {
			// The getter ignores any arguments and reads the static member again on every access,
			// so Lua always sees the member's current value instead of a copy made at
			// registration.
			LuaInterface.LuaDLL.lua_pushstring(L, Env.RemoteAssetsUrl);
			return 1;
		}
		catch(System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Get_APPDownloadUrl(System.IntPtr L) {
		try {
			LuaInterface.LuaDLL.lua_pushstring(L, Env.APPDownloadUrl);
			return 1;
		}
		catch(System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Get_AppContentPath(System.IntPtr L) {
		try {
			LuaInterface.LuaDLL.lua_pushstring(L, Env.AppContentPath);
			return 1;
		}
		catch(System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Get_StorePath(System.IntPtr L) {
		try {
			LuaInterface.LuaDLL.lua_pushstring(L, Env.StorePath);
			return 1;
		}
		catch(System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Get_LocalAssetVersionPath(System.IntPtr L) {
		try {
			LuaInterface.LuaDLL.lua_pushstring(L, Env.LocalAssetVersionPath);
			return 1;
		}
		catch(System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Get_RemoteAssetVersionPath(System.IntPtr L) {
		try {
			LuaInterface.LuaDLL.lua_pushstring(L, Env.RemoteAssetVersionPath);
			return 1;
		}
		catch(System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Get_AppAssetVersionPath(System.IntPtr L) {
		try {
			LuaInterface.LuaDLL.lua_pushstring(L, Env.AppAssetVersionPath);
			return 1;
		}
		catch(System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Get_AppIconPath(System.IntPtr L) {
		try {
			LuaInterface.LuaDLL.lua_pushstring(L, Env.AppIconPath);
			return 1;
		}
		catch(System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Get_StoreIconPath(System.IntPtr L) {
		try {
			LuaInterface.LuaDLL.lua_pushstring(L, Env.StoreIconPath);
			return 1;
		}
		catch(System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Get_LocalAssetListPath(System.IntPtr L) {
		try {
			LuaInterface.LuaDLL.lua_pushstring(L, Env.LocalAssetListPath);
			return 1;
		}
		catch(System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Get_AppAssetListPath(System.IntPtr L) {
		try {
			LuaInterface.LuaDLL.lua_pushstring(L, Env.AppAssetListPath);
			return 1;
		}
		catch(System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Get_RemoteAssetListPath(System.IntPtr L) {
		try {
			LuaInterface.LuaDLL.lua_pushstring(L, Env.RemoteAssetListPath);
			return 1;
		}
		catch(System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Set_APPDownloadUrl(System.IntPtr L) {
		try {
			// The new value is read from stack slot 2, and CheckString raises a Lua error if that
			// slot does not hold a value it accepts.
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			Env.APPDownloadUrl = arg0;
			// An assignment returns no values to Lua, so nothing is pushed and the count is 0.
			return 0;
		}
		catch(System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
