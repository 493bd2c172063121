using UnityEngine;

namespace jalveren
{
    /// <summary>
    /// The numeric values, 1 to 6, are what reaches the channel implementation, so they must not be
    /// renumbered.
    /// </summary>
    public enum ToolbarPlace
    {
        QUICK_SDK_TOOLBAR_TOP_LEFT = 1,   // 显示在左侧顶部
        QUICK_SDK_TOOLBAR_TOP_RIGHT = 2,   // 显示在右侧顶部
        QUICK_SDK_TOOLBAR_MID_LEFT = 3,   // 左侧垂直居中
        QUICK_SDK_TOOLBAR_MID_RIGHT = 4,   // 右侧垂直居中
        QUICK_SDK_TOOLBAR_BOT_LEFT = 5,   // 左侧底部
        QUICK_SDK_TOOLBAR_BOT_RIGHT = 6,   // 右侧底部
    };

    /// <summary>
    /// Values 0 and 1 are passed as the int scene in the share calls; keep them as they are.
    /// </summary>
    public enum WXShareScene
    {
        WXSceneTimeline = 1,   //分享到朋友圈
        WXSceneSession = 0     //分享给朋友
    };

    /// <summary>
    /// Contract each channel implementation fulfils. JALVERENManager also calls members not listed
    /// here, such as Bind, ArgLogin and ShareUrl.
    /// </summary>
    public interface SDKImplementInterface
    {
        void Init();
        void Exit();
        void Login();
        void Logout();
        void Pay(OrderInfo orderInfo, GameRoleInfo gameRoleInfo);
        void WXPay(string jsonStr);
        void AliPay(int price, string title, string orderId);
        string UserId();
        void CreateRole(GameRoleInfo gameRoleInfo);
        void EnterGame(GameRoleInfo gameRoleInfo);
        void UpdateRole(GameRoleInfo gameRoleInfo);

        int ShowToolBar(ToolbarPlace place);
        int HideToolBar();

        bool IsFunctionSupported(FuncType type);
        void CallFunction(FuncType type);
        string ChannelName();
        int ChannelType();
        bool IsChannelHasExitDialog();
        void ExitGame();

    }
}
