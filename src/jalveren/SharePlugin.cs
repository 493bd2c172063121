/*
 * Wraps a ShareSDK component as a singleton that survives scene loads and passes on its share
 * results. Start finds the ShareSDK on the same GameObject and registers OnShareResultHandler as
 * its callback. Each result goes to the one listener set through AddListOnShareResultHandler and
 * is then logged by response state.
 */
using UnityEngine;
using System;
using System.Collections;

namespace jalveren
{
		public class SharePlugin : MonoBehaviour
	{

				static SharePlugin _instance = null;
				public static SharePlugin Instance {
						get {
								// Finds an instance in the scene if Awake has not run yet; stays
								// null if there is none.
								if (null == _instance) {
										_instance = FindObjectOfType (typeof(SharePlugin)) as SharePlugin;
								}
								return _instance;
						}
				}


				void Awake ()
				{
						// Each Awake overwrites the stored instance, so the last one created wins.
						_instance = this;
						DontDestroyOnLoad (this);
				}

				public System.EventHandler shareHandler;

				[System.NonSerializedAttribute]
				public cn.sharesdk.unity3d.ShareSDK ssdk;


				Action<int, cn.sharesdk.unity3d.ResponseState, cn.sharesdk.unity3d.PlatformType, Hashtable> resultHandler;

				// Use this for initialization
				void Start ()
				{
						// Needs a ShareSDK on this GameObject, or the next line throws.
						ssdk = gameObject.GetComponent<cn.sharesdk.unity3d.ShareSDK> ();
						ssdk.shareHandler = OnShareResultHandler;
				}

				public void AddListOnShareResultHandler (Action<int, cn.sharesdk.unity3d.ResponseState, cn.sharesdk.unity3d.PlatformType, Hashtable> _resultHandler)
				{
						// Replaces any earlier listener; passing null stops forwarding.
						resultHandler = _resultHandler;
				}

				void OnShareResultHandler (int reqID, cn.sharesdk.unity3d.ResponseState state, cn.sharesdk.unity3d.PlatformType type, System.Collections.Hashtable result)
				{
						if (resultHandler != null) {
								// The listener runs before logging, so an exception in it skips
								// the log.
								resultHandler (reqID, state, type, result);
						}

						if (state == cn.sharesdk.unity3d.ResponseState.Success) {
								print ("share successfully - share result :");
								print (cn.sharesdk.unity3d.MiniJSON.jsonEncode (result));
						} else if (state == cn.sharesdk.unity3d.ResponseState.Fail) {
								print ("fail! throwable stack = " + result ["stack"] + "; error msg = " + result ["msg"]);
						} else if (state == cn.sharesdk.unity3d.ResponseState.Cancel) {
								print ("cancel !");
						}
				}
		}
}
