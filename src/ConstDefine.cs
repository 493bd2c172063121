/// <summary>
/// Hold string constants for two uses: DescDefine has the Chinese prompt texts shown during
/// resource unpacking, version checking and hot update, and EventDefine has event name keys.
/// Several DescDefine texts carry composite-format slots for string.Format: hotUnpackContent takes
/// a percentage in {0}, hotTipUpdateSize a download size in {0}, and hotUpdateSize a current and a
/// total in {0} and {1}, so 3 and 10 give 正在更新(3/10).
/// </summary>
public class DescDefine
{
    //==========资源更新=============
    /// <summary>
    /// 开始解包资源
    /// </summary>
    public const string hotUnpackStart = "开始解包资源";

    /// <summary>
    /// 解包资源{0}
    /// </summary>
    public const string hotUnpackContent = "已解包资源{0}%,此过程无需耗费流量";

    /// <summary>
    /// 重新下载客户端提示
    /// </summary>
    public const string hotupdateReDown = "有新版本了，是否新下载新的客户端？";

    /// <summary>
    /// 资源更新连接不上资源服务器提示
    /// </summary>
    public const string hotupdateFail = "暂时连接不上资源服务器，请稍后重试";


    /// <summary>
    /// 开始更新资源
    /// </summary>
    public const string hotUpdateStart = "开始资源更新";

    /// <summary>
    /// 资源更新之前提示
    /// </summary>
    public const string hotTipUpdateSize = "游戏需下载资源更新包({0}),立即下载,体验全新游戏？";

    /// <summary>
    ///  网络连接不稳定==下载资源提示(含网络切换)
    /// </summary>
    public const string hotNetUnReach = "加载资源失败,请确定您的网络是否正常,手机是否有足够空间?";


    /// <summary>
    /// 如果是非WIFI环境则需要提示玩家
    /// </summary>
    public const string hotNotWifi = "您已切换到非WIFI环境,还差一点就可以进入游戏了,继续下载剩余资源开启全新体验！";


    /// <summary>
    /// 检查服务器资源更新
    /// </summary>
    public const string hotCheckServer = "开始检测资源更新";

    /// <summary>
    /// 检查服务器连接不上
    /// </summary>
    public const string hotServerFail = "暂时连接不上版本服务器，请稍后重试";

    /// <summary>
    /// 资源更新{0}/{1}
    /// </summary>
    public const string hotUpdateSize = "正在更新({0}/{1})";
}


/// <summary>
/// Each value is the key that senders and listeners must share; since ordinary string comparison is
/// case-sensitive, a listener must use the exact value, not a look-alike.
/// </summary>
public class EventDefine
{
    public const string START_LOADSCENE = "START_LOADSCENE";
    public const string END_LOADSCENE = "END_LOADSCENE";
    public const string PROGRESS_LOADSCENE = "PROGRESS_LOADSCENE";

    public const string START_UNLOADSCENE = "START_UNLOADSCENE";
    public const string END_UNLOADSCENE = "END_UNLOADSCENE";

    public const string GAME_RUNDEPENDVERSION = "GAME_RUNDEPENDVERSION";

    public const string GAME_TWEEN_TIP = "GAME_TWEEN_TIP";

    public const string SET_POWER = "SET_POWER";      //设置体力
    /// <summary>
    /// Unlike the other keys, this value differs from its constant name by being mixed case, so
    /// code that types the literal must write UpdateAnchors rather than UPDATEANCHORS.
    /// </summary>
    public const string UPDATEANCHORS = "UpdateAnchors";

    public const string SHOW_MAINHALL = "SHOW_MAINHALL";

    //SDK
    public const string SDK_OnInitSuccess = "SDK_OnInitSuccess";
    /// <summary>
    /// These keys name SDK callback outcomes; init, login and pay each have separate success and
    /// failure keys, and pay also has a cancel key.
    /// </summary>
    public const string SDK_OnInitFailed = "SDK_OnInitFailed";
    public const string SDK_OnLoginSuccess = "SDK_OnLoginSuccess";
    public const string SDK_OnSwitchAccountSuccess = "SDK_OnSwitchAccountSuccess";
    public const string SDK_OnLoginFailed = "SDK_OnLoginFailed";
    public const string SDK_OnLogoutSuccess = "SDK_OnLogoutSuccess";
    public const string SDK_OnPaySuccess = "SDK_OnPaySuccess";
    public const string SDK_OnPayFailed = "SDK_OnPayFailed";
    public const string SDK_OnPayCancel = "SDK_OnPayCancel";
    public const string SDK_OnExitSuccess = "SDK_OnExitSuccess";
    public const string SDK_OnTakePhoto = "SDK_OnTakePhoto";
    public const string OnShareResultHandler = "OnShareResultHandler";
    public const string SDK_OnGetLocation = "SDK_OnGetLocation";
    public const string NetWorkInfor = "NetWorkInfor";

}
