using UnityEngine;

namespace ixmedor
{
    /// <summary>
    /// Entry point for device features; forwards most calls to IxmeDorImplement and caches the
    /// channel configuration text.
    /// </summary>
    public class IxmeDorManager
    {

        private static IxmeDorManager _instance;
        /// <summary>
        /// Created lazily, so the constructor, and with it the config load, runs on first access to
        /// Instance.
        /// </summary>
        public static IxmeDorManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new IxmeDorManager();
                }
                return _instance;
            }
        }


        private string channelConfigStr;

        /// <summary>
        /// Loads the channel config at construction so later reads return the cached text.
        /// </summary>
        public IxmeDorManager()
        {
            // 初始化GetChannelConfig
            GetChannelConfig();
        }

        public void Bind()
        {
            IxmeDorImplement.Instance.Bind();
        }

        /// <summary>
        /// Reads Resources/channelConfig once. If the asset is absent, the cache holds "{}", so
        /// callers always get a JSON object string and never null. After the first call the result
        /// never changes, even if the asset does.
        /// </summary>
        public string GetChannelConfig()
        {
            if (channelConfigStr == null)
            {
                TextAsset configAsset = Resources.Load<TextAsset>("channelConfig");
                if (configAsset != null)
                {
                    channelConfigStr = configAsset.text;
                }
                else
                {
                    channelConfigStr = "{}";
                }
            }
            return channelConfigStr;
        }

        /// <summary>
        /// 拍照
        /// </summary>
        public void TakePhoto(string saveImagePath)
        {
            // The callback name "OnTakePhoto" is fixed here; it must match the method on
            // IxmeDorListener that receives the result.
            IxmeDorImplement.Instance.TakePhoto("OnTakePhoto", saveImagePath);
        }

        /// <summary>
        /// 用户当前电量
        /// </summary>
        /// <returns></returns>
        public float GetpercentageOfBattery()
        {
            return SystemInfo.batteryLevel;
        }

        /// <summary>
        /// 打开一个Web页面。
        /// </summary>
        /// <param name="urlpath">web url</param>
        public void StartWebViewAct(string urlpath)
        {
            IxmeDorImplement.Instance.StartWebViewAct(urlpath);
        }

        /// <summary>
        /// 判断手机是否获取到了root权限
        /// </summary>
        public string GetRoot()
        {
            return IxmeDorImplement.Instance.GetRoot();
        }

        /// <summary>
        /// 获取手机卡序列号
        /// </summary>
        /// <returns></returns>
        public string GetImsi()
        {
            return IxmeDorImplement.Instance.GetImsi();
        }

        /// <summary>
        /// 获取手机设备编号IMEI
        /// </summary>
        /// <returns>The imei.</returns>
        public string GetImei()
        {
            return IxmeDorImplement.Instance.GetImei();
        }

        /// <summary>
        /// 获取手机设备的型号
        /// </summary>
        /// <returns></returns>
        public string GetDeviceModel()
        {
            return IxmeDorImplement.Instance.GetDeviceModel();
        }

        /// <summary>
        /// 获取设备的MacAddress
        /// </summary>
        /// <returns>The macAddress.</returns>
        public string GetMacAddress()
        {
            return IxmeDorImplement.Instance.GetMacAddress();
        }

        /// <summary>
        /// 获取Android版本号
        /// </summary>
        /// <returns></returns>
        public string GetSDK_INT()
        {
            return IxmeDorImplement.Instance.GetSDK_INT();
        }

        /// <summary>
        /// 获取设备ID
        /// </summary>
        /// <returns>App的设备ID。</returns>
        public string GetDid()
        {
            return IxmeDorImplement.Instance.GetDid();
        }

        /// <summary>
        /// 保存设备ID
        /// </summary>
        public void SaveDid(string did)
        {
            IxmeDorImplement.Instance.SaveDid(did);
        }

        /// <summary>
        /// 获取网络连接类型
        /// </summary>
        /// <returns>网络连接类型</returns>
        public byte GetNetWorkType()
        {
            return IxmeDorImplement.Instance.GetNetWorkType();
        }

        /// <summary>
        /// 网络是否可用
        /// </summary>
        /// <returns>The network available.</returns>
        public bool IsNetworkAvailable()
        {
            return IxmeDorImplement.Instance.IsNetworkAvailable();
        }

        /// <summary>
        /// 是否安装微信
        /// </summary>
        /// <returns></returns>
        public bool IsInstallWechat()
        {
            return IxmeDorImplement.Instance.IsInstallWechat();
        }

        /// <summary>
        /// 拨出指定的电话号码
        /// </summary>
        /// <param name="phone"></param>
        public void CallPhone(string phone)
        {
            IxmeDorImplement.Instance.CallPhone(phone);
        }

        /// <summary>
        /// 判断是否安装了指定的Apk
        /// </summary>
        /// <param name="pkgName">Apk包名</param>
        /// <returns></returns>
        public bool IsInstallApk(string pkgName)
        {
            return IxmeDorImplement.Instance.IsInstallApk(pkgName);
        }

        /// <summary>
        /// 启动指定Apk
        /// </summary>
        /// <param name="pkgName">Apk包名</param>
        public void LaunchApk(string pkgName)
        {
            IxmeDorImplement.Instance.LaunchApk(pkgName);
        }

        /// <summary>
        /// 设置剪切板文本
        /// </summary>
        /// <param name="str"></param>
        public void SetClipboardText(string str)
        {
            IxmeDorImplement.Instance.SetClipboardText(str);
        }

        /// <summary>
        /// 获取剪切板上的文本
        /// </summary>
        /// <returns></returns>
        public string GetClipboardText(string str)
        {
            return IxmeDorImplement.Instance.GetClipboardText();
        }

        /// <summary>
        /// 调用系统界面分享url（网页地址)
        /// </summary>
        public void SharSystemUrl(string title, string description, string urlpath, string iconpath, string appPackage)
        {
            IxmeDorImplement.Instance.SharSystemUrl(title, description, urlpath, iconpath, appPackage);
        }

        /// <summary>
        /// 重启app
        /// </summary>
        public void restartApp()
        {
            IxmeDorImplement.Instance.restartApp();
        }


        /// <summary>
        /// 开始位置监听
        /// </summary>
        public void StartLocation()
        {
            Debug.LogError("StartLocation");
            IxmeDorImplement.Instance.StartLocation();
        }

        /// <summary>
        /// 停止监听位置
        /// </summary>
        public void StopLocation()
        {
            Debug.LogError("StopLocation");
            IxmeDorImplement.Instance.StopLocation();
        }
    }
}
