/*
 * Implements the SDK interface on Android by handing calls to the JALVERENAndroidSupport
 * singleton, adding only a little logic of its own. The role methods choose the isCreate flag, the
 * toolbar methods map to fixed FuncType values, and the two share methods pick between the Android
 * bridge and the ShareSDK Unity plugin based on the scene number. Instance is created the first
 * time it is read, and it holds no state of its own beyond that reference.
 */
using UnityEngine;

namespace jalveren
{
	/// <summary>
	/// Forwards each call to the JALVERENAndroidSupport singleton; members with empty bodies do
	/// nothing on this platform.
	/// </summary>
	public class JALVERENImplement : SDKImplementInterface
	{
		public enum YZPlatformType
		{
			WeChat,
			WeChatMoments,
			ShareSDK
		}

		/// <summary>
		/// Backing field for Instance, set on first read.
		/// </summary>
		private static JALVERENImplement _instance = null;

		public static JALVERENImplement Instance
		{
			get
			{
				if (JALVERENImplement._instance == null)
				{
					JALVERENImplement._instance = new JALVERENImplement();
				}
				return JALVERENImplement._instance;
			}
		}

		public JALVERENImplement()
		{
		}

		public void Init()
		{
			JALVERENAndroidSupport.Instance.init();
		}

		public void Exit()
		{
			JALVERENAndroidSupport.Instance.exit();
		}

		public void Login()
		{
			JALVERENAndroidSupport.Instance.login();
		}

		public void Logout()
		{
			JALVERENAndroidSupport.Instance.logout();
		}

		public void Pay(OrderInfo orderInfo, GameRoleInfo gameRoleInfo)
		{
			JALVERENAndroidSupport.Instance.pay(orderInfo, gameRoleInfo);
		}

		public void WebPay(string jsonStr)
		{
		}

		public void WXPay(string jsonStr)
		{
			JALVERENAndroidSupport.Instance.wxPay(jsonStr);
		}

		public void AliPay(int price, string title, string orderId)
		{
			JALVERENAndroidSupport.Instance.aliPay(price, title, orderId);
		}

		public void PayCheckCallback(string json)
		{
		}

		public void SetApplePayInfo(string json)
		{
		}

		public void ApplePay(string json)
		{
		}

		public string UserId()
		{
			return JALVERENAndroidSupport.Instance.getUserId();
		}

		/// <summary>
		/// CreateRole passes true; EnterGame and UpdateRole pass false, so Java receives "True"
		/// only when a role is created.
		/// </summary>
		public void CreateRole(GameRoleInfo gameRoleInfo)
		{
			JALVERENAndroidSupport.Instance.updateRoleInfo(gameRoleInfo, true);
		}

		public void EnterGame(GameRoleInfo gameRoleInfo)
		{
			JALVERENAndroidSupport.Instance.updateRoleInfo(gameRoleInfo, false);
		}

		public void UpdateRole(GameRoleInfo gameRoleInfo)
		{
			JALVERENAndroidSupport.Instance.updateRoleInfo(gameRoleInfo, false);
		}

		/// <summary>
		/// Returns the int from the Java callFunc for the SHOW_TOOLBAR code.
		/// </summary>
		public int ShowToolBar(ToolbarPlace place)
		{
			return JALVERENAndroidSupport.Instance.callFunc(FuncType.QUICK_SDK_FUNC_TYPE_SHOW_TOOLBAR);
		}

		public int HideToolBar()
		{
			return JALVERENAndroidSupport.Instance.callFunc(FuncType.QUICK_SDK_FUNC_TYPE_HIDE_TOOLBAR);
		}

		public bool IsFunctionSupported(FuncType type)
		{
			return JALVERENAndroidSupport.Instance.isFuncSupport(type);
		}

		/// <summary>
		/// The int result of callFunc is discarded here.
		/// </summary>
		public void CallFunction(FuncType type)
		{
			JALVERENAndroidSupport.Instance.callFunc(type);
		}

		public string ChannelName()
		{
			return JALVERENAndroidSupport.Instance.getChannelName();
		}

		internal void Bind()
		{
			JALVERENAndroidSupport.Instance.Bind();
		}

		public int ChannelType()
		{
			return JALVERENAndroidSupport.Instance.getChannelType();
		}

		public bool IsChannelHasExitDialog()
		{
			return JALVERENAndroidSupport.Instance.isChannelHasExitDialog();
		}

		public void ExitGame()
		{
			JALVERENAndroidSupport.Instance.exitGame();
		}

		/// <summary>
		/// Scenes 0 and 1 go to the Android bridge. Any other scene builds ShareSDK content with
		/// image, title, text and URL. Scene 2 then shows the plugin's platform list, and values
		/// above 100 share straight to one platform. Scenes 3 to 100, and negative scenes, build
		/// the content but share nothing.
		/// </summary>
		public void ShareUrl(string title, string description, string urlpath, string iconpath, int scene)
		{
			if (scene == 0 || scene == 1)
			{
				JALVERENAndroidSupport.Instance.shareUrl(title, description, urlpath, iconpath, scene);
				return;
			}
			cn.sharesdk.unity3d.ShareSDK ssdk = SharePlugin.Instance.ssdk;
			cn.sharesdk.unity3d.ShareContent shareContent = new cn.sharesdk.unity3d.ShareContent();
			shareContent.SetImagePath(iconpath);
			shareContent.SetTitle(title);
			shareContent.SetText(description);
			shareContent.SetUrl(urlpath);
			shareContent.SetShareType(4);
			shareContent.SetTitleUrl(urlpath);
			if (scene == 2)
			{
				ssdk.ShowPlatformList(null, shareContent, 100, 100);
				return;
			}
			// The platform is the scene minus 100, cast to PlatformType; for example, scene 122
			// shares to PlatformType value 22.
			if (scene > 100)
			{
				scene -= 100;
				ssdk.ShareContent((cn.sharesdk.unity3d.PlatformType)scene, shareContent);
			}
		}

		/// <summary>
		/// Uses the same scene routing as ShareUrl, but the content carries only the image path and
		/// a different share type.
		/// </summary>
		public void ShareImage(string iconpath, int scene)
		{
			if (scene == 0 || scene == 1)
			{
				JALVERENAndroidSupport.Instance.ShareImage(iconpath, scene);
				return;
			}
			cn.sharesdk.unity3d.ShareSDK ssdk = SharePlugin.Instance.ssdk;
			cn.sharesdk.unity3d.ShareContent shareContent = new cn.sharesdk.unity3d.ShareContent();
			shareContent.SetImagePath(iconpath);
			shareContent.SetShareType(2);
			if (scene == 2)
			{
				ssdk.ShowPlatformList(null, shareContent, 100, 100);
				return;
			}
			if (scene > 100)
			{
				scene -= 100;
				ssdk.ShareContent((cn.sharesdk.unity3d.PlatformType)scene, shareContent);
			}
		}

		/// <summary>
		/// Only "QQ" and "WX" lead to a login; every other string is ignored by the bridge.
		/// </summary>
		public void ArgLogin(string arg)
		{
			JALVERENAndroidSupport.Instance.ArgLogin(arg);
		}
	}
}
