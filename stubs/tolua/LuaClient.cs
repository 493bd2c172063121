// Stand-in for tolua's LuaClient (namespace LuaInterface): the component that owns the main Lua
// state. It makes the state when it wakes and closes it when destroyed; binding the wraps and
// running scripts is left to the project (LuaManager).
using UnityEngine;

namespace LuaInterface
{
    public class LuaClient : MonoBehaviour
    {
        public static LuaClient Instance { get; protected set; }

        protected LuaState luaState;

        protected virtual void Awake()
        {
            Instance = this;
            luaState = new LuaState();
        }

        protected virtual void OnDestroy()
        {
            if (luaState != null) luaState.Dispose();
            luaState = null;
            if (Instance == this) Instance = null;
        }

        /// <summary>The main state, or null while no LuaClient is alive.</summary>
        public static LuaState GetMainState()
        {
            return Instance != null ? Instance.luaState : null;
        }
    }
}
