/*
 * Binds a per-instance Lua table to this GameObject and forwards calls into it. Until AwakeLua has
 * created the table, HasLuaFunction returns false and CallLuaFunction does nothing, and both
 * behave that way again after OnDestroy disposes and clears the table. Every lookup takes a
 * LuaFunction handle and disposes it after use.
 */
using UnityEngine;
using LuaInterface;

namespace SYNEVAN.Lua
{
    /// <summary>
    /// 把一个 Lua 表绑定到所在的 GameObject 上。luaPath 是 Lua 模块名，模块返回一个创建表的函数
    /// （LuaManager.GetTableByFunction），每个实例得到自己的表；表里的 gameObject、transform 指向这个物体。
    /// Lua 函数都以表自己作为第一个参数（self）调用。
    /// </summary>
    public class LuaBehaviourWrapper : MonoBehaviour
    {
        public string luaPath;

        private LuaTable m_luaTable;

        /// <summary>
        /// 创建并绑定 Lua 表，有 Awake 函数时调用它；已经绑定过的不再创建
        /// </summary>
        public void AwakeLua()
        {
            // Stops a second call from creating a second table, and skips an empty module name.
            if (m_luaTable != null || string.IsNullOrEmpty(luaPath))
            {
                return;
            }
            m_luaTable = LuaManager.Instance.GetTableByFunction(luaPath);
            if (m_luaTable == null)
            {
                Debug.LogError("LuaBehaviourWrapper: 没有创建出 Lua 表 " + luaPath);
                return;
            }
            // Set before Lua's Awake runs, so that function can already use self.gameObject and
            // self.transform.
            m_luaTable["gameObject"] = gameObject;
            m_luaTable["transform"] = transform;
            if (HasLuaFunction("Awake"))
            {
                CallLuaFunction("Awake");
            }
        }

        public bool HasLuaFunction(string name)
        {
            if (m_luaTable == null)
            {
                return false;
            }
            LuaFunction func = m_luaTable.GetLuaFunction(name);
            if (func == null)
            {
                return false;
            }
            // Only the result of the lookup matters here, so the handle is disposed at once.
            func.Dispose();
            return true;
        }

        public void CallLuaFunction(string name, params object[] args)
        {
            if (m_luaTable == null)
            {
                return;
            }
            LuaFunction func = m_luaTable.GetLuaFunction(name);
            if (func == null)
            {
                return;
            }
            int count = args != null ? args.Length : 0;
            object[] callArgs = new object[count + 1];
            // The table goes first as self: CallLuaFunction("OnClick", go) calls OnClick(table,
            // go), and null args gives just (table).
            callArgs[0] = m_luaTable;
            for (int i = 0; i < count; i++)
            {
                callArgs[i + 1] = args[i];
            }
            func.LazyCall(callArgs);
            func.Dispose();
        }

        /// <summary>
        /// 点击（如模态遮罩的 UIButton）转给 Lua 的 OnClick，参数是被点的物体
        /// </summary>
        public void OnLuaClick(GameObject go)
        {
            if (HasLuaFunction("OnClick"))
            {
                CallLuaFunction("OnClick", go);
            }
        }

        void OnDestroy()
        {
            if (m_luaTable != null)
            {
                m_luaTable.Dispose();
                // Cleared so that later calls find no table.
                m_luaTable = null;
            }
        }
    }
}
