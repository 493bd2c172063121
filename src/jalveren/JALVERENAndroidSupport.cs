/*
 * Bridges game calls to Java methods on the current Android activity through Unity's JNI wrappers.
 * A singleton, created on first access, looks up the activity once in its constructor and keeps it
 * in a field that every method uses. Each public method then becomes one Call on that object by
 * Java method name, with C# values packed in the order the Java side expects. A few methods check
 * or normalise input first: pay and updateRoleInfo log and return on a null argument,
 * updateRoleInfo turns null strings into empty ones, and getConfigValue skips the call for an
 * empty key.
 */
using System;
using UnityEngine;

namespace jalveren
{
	public class JALVERENAndroidSupport
	{
		/// <summary>
		/// Activity object read once in the constructor; every bridge method below calls Java
		/// through it.
		/// </summary>
		private AndroidJavaObject ao = null;

		private static JALVERENAndroidSupport instance = null;

		/// <summary>
		/// The constructor, and so the activity lookup, runs only on the first read; later reads
		/// return the same object.
		/// </summary>
		public static JALVERENAndroidSupport Instance
		{
			get
			{
				if (JALVERENAndroidSupport.instance == null)
				{
					JALVERENAndroidSupport.instance = new JALVERENAndroidSupport();
				}
				return JALVERENAndroidSupport.instance;
			}
		}

		private JALVERENAndroidSupport()
		{
			// UnityPlayer's static currentActivity field holds the running activity. The Java
			// methods named in each Call below are looked up on it by name when called, so a
			// renamed or missing Java method fails only at run time.
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			this.ao = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
		}

		public void init()
		{
			this.ao.Call("requestInit");
		}

		/// <summary>
		/// Calls requestExit, which is a different Java method from the one exitGame calls.
		/// </summary>
		public void exit()
		{
			this.ao.Call("requestExit");
		}

		public void login()
		{
			Debug.LogError("Login called!");
			this.ao.Call("requestLogin");
		}

		public void logout()
		{
			this.ao.Call("requestLogout");
		}

		/// <summary>
		/// Sends 19 arguments: ten order fields, then nine role fields. price, amount and count are
		/// turned into strings by concatenating string.Empty, so a price of 6 arrives as "6".
		/// </summary>
		public void pay(OrderInfo orderInfo, GameRoleInfo gameRoleInfo)
		{
			if (orderInfo == null)
			{
				Debug.LogError("call pay error, orderInfo is null");
				return;
			}
			this.ao.Call("requestPay", new object[]
			{
				orderInfo.goodsID,
				orderInfo.goodsName,
				orderInfo.goodsDesc,
				orderInfo.quantifier,
				orderInfo.cpOrderID,
				orderInfo.callbackUrl,
				orderInfo.extrasParams,
				orderInfo.price + string.Empty,
				orderInfo.amount + string.Empty,
				orderInfo.count + string.Empty,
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
			this.ao.Call("WXPay", jsonStr);
		}

		/// <summary>
		/// Unlike pay, price is passed as an int rather than converted to a string.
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

		/// <summary>
		/// Not cached: each call crosses into Java and returns whatever string getUserId gives
		/// back.
		/// </summary>
		public string getUserId()
		{
			return this.ao.Call<string>("getUserId");
		}

		/// <summary>
		/// Each field becomes an empty string when it is null or empty, so Java never receives a
		/// null string. The 18 arguments put serverID before serverName, the reverse of pay, and
		/// end with isCreate as text: true is sent as "True".
		/// </summary>
		public void updateRoleInfo(GameRoleInfo gameRoleInfo, bool isCreate)
		{
			if (gameRoleInfo == null)
			{
				Debug.LogError("updateRoleInfo is error, gameRoleInfo is null");
				return;
			}
			string serverName = string.IsNullOrEmpty(gameRoleInfo.serverName) ? string.Empty : gameRoleInfo.serverName;
			string serverID = string.IsNullOrEmpty(gameRoleInfo.serverID) ? string.Empty : gameRoleInfo.serverID;
			string gameRoleName = string.IsNullOrEmpty(gameRoleInfo.gameRoleName) ? string.Empty : gameRoleInfo.gameRoleName;
			string gameRoleID = string.IsNullOrEmpty(gameRoleInfo.gameRoleID) ? string.Empty : gameRoleInfo.gameRoleID;
			string gameRoleBalance = string.IsNullOrEmpty(gameRoleInfo.gameRoleBalance) ? string.Empty : gameRoleInfo.gameRoleBalance;
			string vipLevel = string.IsNullOrEmpty(gameRoleInfo.vipLevel) ? string.Empty : gameRoleInfo.vipLevel;
			string gameRoleLevel = string.IsNullOrEmpty(gameRoleInfo.gameRoleLevel) ? string.Empty : gameRoleInfo.gameRoleLevel;
			string partyName = string.IsNullOrEmpty(gameRoleInfo.partyName) ? string.Empty : gameRoleInfo.partyName;
			string roleCreateTime = string.IsNullOrEmpty(gameRoleInfo.roleCreateTime) ? string.Empty : gameRoleInfo.roleCreateTime;
			string gameRoleGender = string.IsNullOrEmpty(gameRoleInfo.gameRoleGender) ? string.Empty : gameRoleInfo.gameRoleGender;
			string gameRolePower = string.IsNullOrEmpty(gameRoleInfo.gameRolePower) ? string.Empty : gameRoleInfo.gameRolePower;
			string partyId = string.IsNullOrEmpty(gameRoleInfo.partyId) ? string.Empty : gameRoleInfo.partyId;
			string professionId = string.IsNullOrEmpty(gameRoleInfo.professionId) ? string.Empty : gameRoleInfo.professionId;
			string profession = string.IsNullOrEmpty(gameRoleInfo.profession) ? string.Empty : gameRoleInfo.profession;
			string partyRoleId = string.IsNullOrEmpty(gameRoleInfo.partyRoleId) ? string.Empty : gameRoleInfo.partyRoleId;
			string partyRoleName = string.IsNullOrEmpty(gameRoleInfo.partyRoleName) ? string.Empty : gameRoleInfo.partyRoleName;
			string friendlist = string.IsNullOrEmpty(gameRoleInfo.friendlist) ? string.Empty : gameRoleInfo.friendlist;
			this.ao.Call("requestUpdateRole", new object[]
			{
				serverID,
				serverName,
				gameRoleName,
				gameRoleID,
				gameRoleBalance,
				vipLevel,
				gameRoleLevel,
				partyName,
				roleCreateTime,
				gameRoleGender,
				gameRolePower,
				partyId,
				professionId,
				profession,
				partyRoleId,
				partyRoleName,
				friendlist,
				isCreate + string.Empty
			});
			Debug.LogWarning("updateRoleInfo executed");
		}

		/// <summary>
		/// Empty body; JALVERENImplement.Bind forwards here.
		/// </summary>
		internal void Bind()
		{
		}

		/// <summary>
		/// Maps the enum to a numeric code for the Java callFunc method and returns its int result.
		/// UNDEFINED, and any value not listed, leaves the code at 0; for example,
		/// ENTER_USER_CENTER sends 102.
		/// </summary>
		public int callFunc(FuncType funcType)
		{
			int funcCode = 0;
			switch (funcType)
			{
			case FuncType.QUICK_SDK_FUNC_TYPE_UNDEFINED:
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_ENTER_BBS:
				funcCode = 101;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_ENTER_USER_CENTER:
				funcCode = 102;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_SHOW_TOOLBAR:
				funcCode = 103;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_HIDE_TOOLBAR:
				funcCode = 104;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_REAL_NAME_REGISTER:
				funcCode = 105;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_ANTI_ADDICTION_QUERY:
				funcCode = 106;
				break;
			}
			return this.ao.Call<int>("callFunc", funcCode);
		}

		/// <summary>
		/// Uses the same enum-to-code table as callFunc, so both switches must change together when
		/// a FuncType is added.
		/// </summary>
		public bool isFuncSupport(FuncType funcType)
		{
			int funcCode = 0;
			switch (funcType)
			{
			case FuncType.QUICK_SDK_FUNC_TYPE_UNDEFINED:
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_ENTER_BBS:
				funcCode = 101;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_ENTER_USER_CENTER:
				funcCode = 102;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_SHOW_TOOLBAR:
				funcCode = 103;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_HIDE_TOOLBAR:
				funcCode = 104;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_REAL_NAME_REGISTER:
				funcCode = 105;
				break;
			case FuncType.QUICK_SDK_FUNC_TYPE_ANTI_ADDICTION_QUERY:
				funcCode = 106;
				break;
			}
			return this.ao.Call<bool>("isFuncSupport", funcCode);
		}

		public string getChannelName()
		{
			return this.ao.Call<string>("getChannelName");
		}

		public string getChannelVersion()
		{
			return this.ao.Call<string>("getChannelVersion");
		}

		public int getChannelType()
		{
			return this.ao.Call<int>("getChannelType");
		}

		public string getSDKVersion()
		{
			return this.ao.Call<string>("getSDKVersion");
		}

		/// <summary>
		/// A null or empty key returns null without calling into Java.
		/// </summary>
		public string getConfigValue(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return null;
			}
			return this.ao.Call<string>("getConfigValue", key);
		}

		public bool isChannelHasExitDialog()
		{
			return this.ao.Call<bool>("isChannelHasExitDialog");
		}

		public void exitGame()
		{
			this.ao.Call("exitGame");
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

		/// <summary>
		/// The Java method name is requestShareIma as written. JALVERENImplement.ShareImage routes
		/// only scenes 0 and 1 here.
		/// </summary>
		public void ShareImage(string iconpath, int scene)
		{
			this.ao.Call("requestShareIma", new object[]
			{
				iconpath,
				scene
			});
		}

		/// <summary>
		/// Uses exact, case-sensitive string Equals: only "QQ" or "WX" starts a login, and any
		/// other value, including null, does nothing.
		/// </summary>
		public void ArgLogin(string arg)
		{
			if ("QQ".Equals(arg))
			{
				this.ao.Call("QQLogin");
				return;
			}
			if ("WX".Equals(arg))
			{
				this.ao.Call("WXLogin");
			}
		}
	}
}
