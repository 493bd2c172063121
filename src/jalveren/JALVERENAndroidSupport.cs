using System;
using UnityEngine;

namespace jalveren
{
	/// <summary>
	/// Thin bridge to the current Android activity: each method calls a Java method by name, so
	/// names, argument count, argument types and order must match the Java side exactly. Only
	/// usable on Android, where AndroidJavaClass is available.
	/// </summary>
	public class JALVERENAndroidSupport
	{
		private AndroidJavaObject ao = null;

		private static JALVERENAndroidSupport instance = null;

		public static JALVERENAndroidSupport Instance
		{
			get
			{
				// Created on first access, and the activity is looked up once at that point, so
				// every later call goes to the activity that was current then.
				if (JALVERENAndroidSupport.instance == null)
				{
					JALVERENAndroidSupport.instance = new JALVERENAndroidSupport();
				}
				return JALVERENAndroidSupport.instance;
			}
		}

		private JALVERENAndroidSupport()
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			this.ao = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
		}

		public void init()
		{
			this.ao.Call("requestInit", new object[0]);
		}

		public void exit()
		{
			this.ao.Call("requestExit", new object[0]);
		}

		public void login()
		{
			Debug.LogError("Login called!");
			this.ao.Call("requestLogin", new object[0]);
		}

		public void logout()
		{
			this.ao.Call("requestLogout", new object[0]);
		}

		/// <summary>
		/// A null orderInfo is logged and the call stops before anything reaches Java.
		/// </summary>
		public void pay(OrderInfo orderInfo, GameRoleInfo gameRoleInfo)
		{
			if (orderInfo == null)
			{
				Debug.LogError("call pay error, orderInfo is null");
				return;
			}
			// The Java side reads these 19 arguments by position. Numbers are sent as strings, so
			// a price of 6 arrives as "6".
			this.ao.Call("requestPay", new object[]
			{
				orderInfo.goodsID,
				orderInfo.goodsName,
				orderInfo.goodsDesc,
				orderInfo.quantifier,
				orderInfo.cpOrderID,
				orderInfo.callbackUrl,
				orderInfo.extrasParams,
				string.Concat(orderInfo.price, string.Empty),
				string.Concat(orderInfo.amount, string.Empty),
				string.Concat(orderInfo.count, string.Empty),
				gameRoleInfo.serverName,
				gameRoleInfo.serverID,
				gameRoleInfo.gameRoleName,
				gameRoleInfo.gameRoleID,
				gameRoleInfo.gameRoleBalance,
				gameRoleInfo.vipLevel,
				gameRoleInfo.gameRoleLevel,
				gameRoleInfo.partyName,
				gameRoleInfo.roleCreateTime
			});
		}

		public void wxPay(string jsonStr)
		{
			this.ao.Call("WXPay", new object[]
			{
				jsonStr
			});
		}

		/// <summary>
		/// Unlike pay, the price here is passed as an int, so the Java method must take an int in
		/// this position.
		/// </summary>
		public void aliPay(int price, string title, string orderId)
		{
			this.ao.Call("AliPay", new object[]
			{
				price,
				title,
				orderId
			});
		}

		public string getUserId()
		{
			return this.ao.Call<string>("getUserId", new object[0]);
		}

		public void updateRoleInfo(GameRoleInfo gameRoleInfo, bool isCreate)
		{
			if (gameRoleInfo == null)
			{
				Debug.LogError("updateRoleInfo is error, gameRoleInfo is null");
				return;
			}
			// Null fields are turned into empty strings, so Java never receives null; an empty
			// value stays empty.
			string text = string.IsNullOrEmpty(gameRoleInfo.serverName) ? string.Empty : gameRoleInfo.serverName;
			string text2 = string.IsNullOrEmpty(gameRoleInfo.serverID) ? string.Empty : gameRoleInfo.serverID;
			string text3 = string.IsNullOrEmpty(gameRoleInfo.gameRoleName) ? string.Empty : gameRoleInfo.gameRoleName;
			string text4 = string.IsNullOrEmpty(gameRoleInfo.gameRoleID) ? string.Empty : gameRoleInfo.gameRoleID;
			string text5 = string.IsNullOrEmpty(gameRoleInfo.gameRoleBalance) ? string.Empty : gameRoleInfo.gameRoleBalance;
			string text6 = string.IsNullOrEmpty(gameRoleInfo.vipLevel) ? string.Empty : gameRoleInfo.vipLevel;
			string text7 = string.IsNullOrEmpty(gameRoleInfo.gameRoleLevel) ? string.Empty : gameRoleInfo.gameRoleLevel;
			string text8 = string.IsNullOrEmpty(gameRoleInfo.partyName) ? string.Empty : gameRoleInfo.partyName;
			string text9 = string.IsNullOrEmpty(gameRoleInfo.roleCreateTime) ? string.Empty : gameRoleInfo.roleCreateTime;
			string text10 = string.IsNullOrEmpty(gameRoleInfo.gameRoleGender) ? string.Empty : gameRoleInfo.gameRoleGender;
			string text11 = string.IsNullOrEmpty(gameRoleInfo.gameRolePower) ? string.Empty : gameRoleInfo.gameRolePower;
			string text12 = string.IsNullOrEmpty(gameRoleInfo.partyId) ? string.Empty : gameRoleInfo.partyId;
			string text13 = string.IsNullOrEmpty(gameRoleInfo.professionId) ? string.Empty : gameRoleInfo.professionId;
			string text14 = string.IsNullOrEmpty(gameRoleInfo.profession) ? string.Empty : gameRoleInfo.profession;
			string text15 = string.IsNullOrEmpty(gameRoleInfo.partyRoleId) ? string.Empty : gameRoleInfo.partyRoleId;
			string text16 = string.IsNullOrEmpty(gameRoleInfo.partyRoleName) ? string.Empty : gameRoleInfo.partyRoleName;
			string text17 = string.IsNullOrEmpty(gameRoleInfo.friendlist) ? string.Empty : gameRoleInfo.friendlist;
			// Positional order: serverID goes before serverName. The last argument is the bool as
			// text, "True" or "False".
			this.ao.Call("requestUpdateRole", new object[]
			{
				text2,
				text,
				text3,
				text4,
				text5,
				text6,
				text7,
				text8,
				text9,
				text10,
				text11,
				text12,
				text13,
				text14,
				text15,
				text16,
				text17,
				isCreate + string.Empty
			});
			Debug.LogWarning("updateRoleInfo executed");
		}

		internal void Bind()
		{
		}

		/// <summary>
		/// Maps FuncType to native codes 101–106. UNDEFINED and any unlisted value send 0. This
		/// table must match the one in isFuncSupport.
		/// </summary>
		public int callFunc(FuncType funcType)
		{
			int funcType2 = 0;
			switch (funcType)
			{
			case FuncType.QUICK_SDK_FUNC_TYPE_UNDEFINED:
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_ENTER_BBS:
				funcType2 = 101;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_ENTER_USER_CENTER:
				funcType2 = 102;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_SHOW_TOOLBAR:
				funcType2 = 103;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_HIDE_TOOLBAR:
				funcType2 = 104;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_REAL_NAME_REGISTER:
				funcType2 = 105;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_ANTI_ADDICTION_QUERY:
				funcType2 = 106;
				break;
			}
			return this.ao.Call<int>("callFunc", new object[]
			{
				funcType2
			});
		}

		public bool isFuncSupport(FuncType funcType)
		{
			int funcType2 = 0;
			switch (funcType)
			{
			case FuncType.QUICK_SDK_FUNC_TYPE_UNDEFINED:
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_ENTER_BBS:
				funcType2 = 101;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_ENTER_USER_CENTER:
				funcType2 = 102;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_SHOW_TOOLBAR:
				funcType2 = 103;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_HIDE_TOOLBAR:
				funcType2 = 104;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_REAL_NAME_REGISTER:
				funcType2 = 105;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_ANTI_ADDICTION_QUERY:
				funcType2 = 106;
				break;
			}
			return this.ao.Call<bool>("isFuncSupport", new object[]
			{
				funcType2
			});
		}

		public string getChannelName()
		{
			return this.ao.Call<string>("getChannelName", new object[0]);
		}

		public string getChannelVersion()
		{
			return this.ao.Call<string>("getChannelVersion", new object[0]);
		}

		public int getChannelType()
		{
			return this.ao.Call<int>("getChannelType", new object[0]);
		}

		public string getSDKVersion()
		{
			return this.ao.Call<string>("getSDKVersion", new object[0]);
		}

		/// <summary>
		/// A null or empty key returns null without calling Java.
		/// </summary>
		public string getConfigValue(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return null;
			}
			return this.ao.Call<string>("getConfigValue", new object[]
			{
				key
			});
		}

		public bool isChannelHasExitDialog()
		{
			return this.ao.Call<bool>("isChannelHasExitDialog", new object[0]);
		}

		public void exitGame()
		{
			this.ao.Call("exitGame", new object[0]);
		}

		public void shareUrl(string title, string description, string urlpath, string iconpath, int scene)
		{
			this.ao.Call("requestShareUrl", new object[]
			{
				title,
				description,
				urlpath,
				iconpath,
				scene
			});
		}

		public void ShareImage(string iconpath, int scene)
		{
			// The Java method name is "requestShareIma", spelled exactly this way.
			this.ao.Call("requestShareIma", new object[]
			{
				iconpath,
				scene
			});
		}

		/// <summary>
		/// Only the exact, case-sensitive strings "QQ" and "WX" trigger a login; any other value,
		/// including null, does nothing.
		/// </summary>
		public void ArgLogin(string arg)
		{
			if ("QQ".Equals(arg))
			{
				this.ao.Call("QQLogin", new object[0]);
				return;
			}
			if ("WX".Equals(arg))
			{
				this.ao.Call("WXLogin", new object[0]);
			}
		}
	}
}
