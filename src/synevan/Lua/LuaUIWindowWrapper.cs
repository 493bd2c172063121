/*
 * Bridges UIWindow's lifecycle to a Lua script held by LuaBehaviourWrapper. Awake starts the Lua
 * side and then runs OnInitWindow, so the script is awake before its init function is called. Most
 * hooks run the base UIWindow behaviour and then the Lua function of the same name, if the script
 * defines it. OnInitData, OnReOpenWindow and OnDestroyWindow call only Lua, and OnCloseWindow runs
 * either the Lua function or the base one, never both. UIManager reaches other Lua functions
 * through SendLuaMessage.
 */
using UnityEngine;

namespace SYNEVAN.Lua
{
    public class LuaUIWindowWrapper : UIWindow
    {
        /// <summary>
        /// Must be set before Awake runs, since Awake and every hook call into it directly.
        /// </summary>
        public LuaBehaviourWrapper LuaBehaviourWrapper;

        public LuaUIWindowWrapper()
        {

        }

        void Awake()
        {
            LuaBehaviourWrapper.AwakeLua();
            OnInitWindow();
        }

        public void SendLuaMessage(string name, object value)
        {
            // A message whose function the script lacks is dropped.
            if (LuaBehaviourWrapper.HasLuaFunction(name))
            {
                LuaBehaviourWrapper.CallLuaFunction(name ,value);
            }
        }

        public override void OnBeginPlayOpenWindowAni()
        {
            base.OnBeginPlayOpenWindowAni();
            if (LuaBehaviourWrapper.HasLuaFunction("OnBeginPlayOpenWindowAni"))
            {
                LuaBehaviourWrapper.CallLuaFunction("OnBeginPlayOpenWindowAni");
            }
        }

        public override void OnPlayOpenWindowAniComplete()
        {
            base.OnPlayOpenWindowAniComplete();
            if (LuaBehaviourWrapper.HasLuaFunction("OnPlayOpenWindowAniComplete"))
            {
                LuaBehaviourWrapper.CallLuaFunction("OnPlayOpenWindowAniComplete");
            }
        }

        public override void OnBeginPlayCloseAnim()
        {
            base.OnBeginPlayCloseAnim();
            if (LuaBehaviourWrapper.HasLuaFunction("OnBeginPlayCloseAnim"))
            {
                LuaBehaviourWrapper.CallLuaFunction("OnBeginPlayCloseAnim");
            }
        }

        public override void OnPlayCloseWindowAniComplete()
        {
            base.OnPlayCloseWindowAniComplete();
            if (LuaBehaviourWrapper.HasLuaFunction("OnPlayCloseWindowAniComplete"))
            {
                LuaBehaviourWrapper.CallLuaFunction("OnPlayCloseWindowAniComplete");
            }
        }

        public override void OnInitWindow()
        {
            OnInitWindow_Base();
            if (LuaBehaviourWrapper.HasLuaFunction("OnInitWindow"))
            {
                LuaBehaviourWrapper.CallLuaFunction("OnInitWindow");
            }
        }

        /// <summary>
        /// A separate virtual step, so a subclass can replace the base initialization while
        /// OnInitWindow still calls Lua afterwards.
        /// </summary>
        public virtual void OnInitWindow_Base()
        {
            base.OnInitWindow();
        }

        public override void OnOpenWindow()
        {
            base.OnOpenWindow();
            if (LuaBehaviourWrapper.HasLuaFunction("OnOpenWindow"))
            {
                LuaBehaviourWrapper.CallLuaFunction("OnOpenWindow");
            }
        }

        public override void OnReOpenWindow(object _data)
        {
            if (LuaBehaviourWrapper.HasLuaFunction("OnReOpenWindow"))
            {
                LuaBehaviourWrapper.CallLuaFunction("OnReOpenWindow",_data);
            }
        }

        public override void OnInitData(object _data)
        {
            // The data goes only to Lua; the base UIWindow.OnInitData is not called.
            if (LuaBehaviourWrapper.HasLuaFunction("OnInitData"))
            {
                LuaBehaviourWrapper.CallLuaFunction("OnInitData", _data);
            }
        }

        public override void OnCloseWindow()
        {
            // A Lua OnCloseWindow replaces the base close handling entirely; the base runs only
            // when Lua has no such function.
            if (LuaBehaviourWrapper.HasLuaFunction("OnCloseWindow"))
            {
                LuaBehaviourWrapper.CallLuaFunction("OnCloseWindow");
            }
            else
            {
                OnCloseWindow_Base();
            }
        }

        public virtual void OnCloseWindow_Base()
        {
            base.OnCloseWindow();
        }

        public override void OnDestroyWindow()
        {
            if (LuaBehaviourWrapper.HasLuaFunction("OnDestroyWindow"))
            {
                LuaBehaviourWrapper.CallLuaFunction("OnDestroyWindow");
            }
        }
    }

}
