namespace jalveren
{
    /// <summary>
    /// 渠道功能类型. JALVERENAndroidSupport maps each value to the native code (101–106) the Java
    /// side takes, so these values themselves never leave C#.
    /// </summary>
    public enum FuncType
    {
        QUICK_SDK_FUNC_TYPE_UNDEFINED = 0,           // 未定义
        QUICK_SDK_FUNC_TYPE_ENTER_BBS,               // 进入论坛 (101)
        QUICK_SDK_FUNC_TYPE_ENTER_USER_CENTER,       // 进入用户中心 (102)
        QUICK_SDK_FUNC_TYPE_SHOW_TOOLBAR,            // 显示工具条 (103)
        QUICK_SDK_FUNC_TYPE_HIDE_TOOLBAR,            // 隐藏工具条 (104)
        QUICK_SDK_FUNC_TYPE_REAL_NAME_REGISTER,      // 实名认证 (105)
        QUICK_SDK_FUNC_TYPE_ANTI_ADDICTION_QUERY,    // 防沉迷查询 (106)
    }
}
