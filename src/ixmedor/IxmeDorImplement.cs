using System.Net.NetworkInformation;
using UnityEngine;

namespace ixmedor
{
    /// <summary>
    /// Middle layer between the managers and IxmeDorAndroidSupport. It adds the MAC address lookup
    /// order and otherwise forwards each call.
    /// </summary>
    public class IxmeDorImplement
    {
        private static IxmeDorImplement _instance;

        public static IxmeDorImplement Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new IxmeDorImplement();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The callback name is the first argument here; IxmeDorAndroidSupport passes it to Java
        /// after the path.
        /// </summary>
        public void TakePhoto(string callback, string saveImagePath)
        {
            IxmeDorAndroidSupport.Instance.getPhoto(callback, saveImagePath);
        }

        internal void Bind()
        {
            IxmeDorAndroidSupport.Instance.Bind();
        }

        public float GetpercentageOfBattery()
        {
            return SystemInfo.batteryLevel;
        }

        public void StartWebViewAct(string urlpath)
        {
            IxmeDorAndroidSupport.Instance.startWebViewAct(urlpath);
        }

        public string GetRoot()
        {
            return IxmeDorAndroidSupport.Instance.getRoot();
        }

        public string GetImsi()
        {
            return IxmeDorAndroidSupport.Instance.getImsi();
        }

        public string GetImei()
        {
            return IxmeDorAndroidSupport.Instance.getImei();
        }

        public string GetDeviceModel()
        {
            return IxmeDorAndroidSupport.Instance.getDeviceModel();
        }

        /// <summary>
        /// First tries .NET's interface list and returns the address of the first interface
        /// enumerated that is not the loopback. If that list holds no other or throws, it asks the
        /// Java side. If both fail, it returns an empty string, so callers never receive an exception.
        /// </summary>
        public string GetMacAddress()
        {
            try
            {
                NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface adapter in networkInterfaces)
                {
                    if (adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        return adapter.GetPhysicalAddress().ToString();
                }
            }
            catch (System.Exception)
            {
            }

            try
            {
                return IxmeDorAndroidSupport.Instance.getMacAddress();
            }
            catch (System.Exception)
            {

            }

            return string.Empty;
        }

        public string GetSDK_INT()
        {
            return IxmeDorAndroidSupport.Instance.getSDK_INT();
        }

        public string GetDid()
        {
            return IxmeDorAndroidSupport.Instance.getDid();
        }

        public void SaveDid(string did)
        {
            IxmeDorAndroidSupport.Instance.saveDid(did);
        }

        public byte GetNetWorkType()
        {
            return IxmeDorAndroidSupport.Instance.getNetWorkType();
        }

        public bool IsNetworkAvailable()
        {
            return IxmeDorAndroidSupport.Instance.isNetworkAvailable();
        }

        public bool IsInstallWechat()
        {
            return IxmeDorAndroidSupport.Instance.isWXInstall();
        }

        public void CallPhone(string phone)
        {
            IxmeDorAndroidSupport.Instance.callPhone(phone);
        }

        public bool IsInstallApk(string pkgName)
        {
            return IxmeDorAndroidSupport.Instance.isInstallApk(pkgName);
        }

        public void LaunchApk(string pkgName)
        {
            IxmeDorAndroidSupport.Instance.launchApk(pkgName);
        }

        public string GetClipboardText()
        {
            return IxmeDorAndroidSupport.Instance.getClipboardText();
        }

        public void SetClipboardText(string str)
        {
            IxmeDorAndroidSupport.Instance.setClipboardText(str);
        }

        /// <summary>
        /// 调用系统界面分享url（网页地址)
        /// </summary>
        public void SharSystemUrl(string title, string description, string urlpath, string iconpath, string appPackage)
        {
            IxmeDorAndroidSupport.Instance.SharSystemUrl(title, description, urlpath, iconpath, appPackage);
        }

        public void restartApp()
        {
            IxmeDorAndroidSupport.Instance.restartApp();
        }

        public void StartLocation()
        {
            IxmeDorAndroidSupport.Instance.StartLocation();
        }

        public void StopLocation()
        {
            IxmeDorAndroidSupport.Instance.StopLocation();
        }

    }
}
