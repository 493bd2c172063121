/*
 * Exposes channel SDK operations to game code as one lazily created instance. String overloads of
 * Pay and enterGame parse JSON with JsonUtility into OrderInfo and GameRoleInfo, then pass the
 * objects to the typed overloads, so both kinds of caller reach the same implementation method.
 * WebPay and AliPay log their arguments before forwarding. Method names here are lower-case or
 * differ slightly from the implementation's, for example userId to UserId.
 */
using UnityEngine;

namespace jalveren
{
    /// <summary>
    /// Facade over JALVERENImplement; every member forwards to JALVERENImplement.Instance, so behaviour
    /// depends on that object.
    /// </summary>
    public class JALVERENManager
    {
        private static JALVERENManager _instance;
        public static JALVERENManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new JALVERENManager();
                }
                return _instance;
            }
        }

        public void Bind()
        {
            JALVERENImplement.Instance.Bind();
        }

        public void Init()
        {
            JALVERENImplement.Instance.Init();
        }

        /// <summary>
        /// Forwards to Exit; exitGame below forwards to a separate ExitGame.
        /// </summary>
        public void exit()
        {
            JALVERENImplement.Instance.Exit();
        }

        public void Login()
        {
            JALVERENImplement.Instance.Login();
        }

        public void ArgLogin(string arg)
        {
            JALVERENImplement.Instance.ArgLogin(arg);
        }

        public void Logout()
        {
            JALVERENImplement.Instance.Logout();
        }

        public void Pay(string orderInfoStr, string gameRoleInfoStr)
        {
            // JsonUtility fills only fields whose names match JSON keys; keys missing from the
            // string leave those fields at their default values.
            OrderInfo orderInfo = JsonUtility.FromJson<OrderInfo>(orderInfoStr);
            GameRoleInfo gameRoleInfo = JsonUtility.FromJson<GameRoleInfo>(gameRoleInfoStr);
            // Delegates to the typed overload, so logic added there covers both entry points.
            Pay(orderInfo, gameRoleInfo);
        }

        public void Pay(OrderInfo orderInfo, GameRoleInfo gameRoleInfo)
        {
            JALVERENImplement.Instance.Pay(orderInfo, gameRoleInfo);
        }

        public void WXPay(string jsonStr)
        {
            JALVERENImplement.Instance.WXPay(jsonStr);
        }

        public void PayCheckCallback(string jsonStr) {
            JALVERENImplement.Instance.PayCheckCallback(jsonStr);
        }

        public void WebPay(string url)
        {
            // Logs the URL at info level before forwarding.
            Debug.Log(url);
            JALVERENImplement.Instance.WebPay(url);
        }

        public void AliPay(int price, string title, string orderId) {
            // Logged as a warning; AliPay(600, "Gems", "A1") writes "AliPay price:600 title:Gems,
            // orderID:A1".
            Debug.LogWarning(string.Format("AliPay price:{0} title:{1}, orderID:{2}", price, title, orderId));
            JALVERENImplement.Instance.AliPay(price, title, orderId);
        }

        public void SetApplePayInfo(string info)
        {
            JALVERENImplement.Instance.SetApplePayInfo(info);
        }

        public void ApplePay(string json)
        {
            JALVERENImplement.Instance.ApplePay(json);
        }

        public string userId()
        {
            return JALVERENImplement.Instance.UserId();
        }

        /// <summary>
        /// Only a typed overload exists here, unlike enterGame, which also accepts JSON.
        /// </summary>
        public void createRole(GameRoleInfo gameRoleInfo)
        {
            JALVERENImplement.Instance.CreateRole(gameRoleInfo);
        }

        public void enterGame(string gameRoleInfoStr)
        {
            GameRoleInfo gameRoleInfo = JsonUtility.FromJson<GameRoleInfo>(gameRoleInfoStr);
            enterGame(gameRoleInfo);
        }

        public void enterGame(GameRoleInfo gameRoleInfo)
        {
            JALVERENImplement.Instance.EnterGame(gameRoleInfo);
        }

        public void updateRole(GameRoleInfo gameRoleInfo)
        {
            JALVERENImplement.Instance.UpdateRole(gameRoleInfo);
        }

        /// <summary>
        /// The int returned comes straight from the implementation and is not interpreted here.
        /// </summary>
        public int showToolBar(ToolbarPlace place)
        {
            // 显示工具条
            return JALVERENImplement.Instance.ShowToolBar(place);
        }

        public int hideToolBar()
        {
            //隐藏工具条
            return JALVERENImplement.Instance.HideToolBar();
        }

        /// <summary>
        /// 渠道是否支持某功能
        /// </summary>
        public bool isFunctionSupported(FuncType type)
        {
            return JALVERENImplement.Instance.IsFunctionSupported(type);
        }

        /// <summary>
        /// 调用渠道某功能
        /// </summary>
        public void callFunction(FuncType type)
        {
            JALVERENImplement.Instance.CallFunction(type);
        }

        /// <summary>
        /// 渠道名称
        /// </summary>
        public string channelName()
        {
            return JALVERENImplement.Instance.ChannelName();
        }

        /// <summary>
        /// 渠道类型
        /// </summary>
        public int channelType()
        {
            return JALVERENImplement.Instance.ChannelType();
        }

        /// <summary>
        /// 退出游戏
        /// </summary>
        public void exitGame()
        {
            JALVERENImplement.Instance.ExitGame();
        }

        /// <summary>
        /// 渠道是否有退出游戏弹框
        /// </summary>
        public bool isChannelHasExitDialog()
        {
            return JALVERENImplement.Instance.IsChannelHasExitDialog();
        }

        /// <summary>
        /// Scene is a plain int; WXShareScene defines 0 for a friend and 1 for the timeline.
        /// </summary>
        public void ShareUrl(string title, string description, string urlpath, string iconpath, int scene)
        {
            JALVERENImplement.Instance.ShareUrl(title, description, urlpath, iconpath, scene);
        }

        /// <summary>
        /// Takes the same int scene values as ShareUrl.
        /// </summary>
        public void ShareImage(string iconpath, int scene)
        {
            JALVERENImplement.Instance.ShareImage(iconpath, scene);
        }
    }
}
