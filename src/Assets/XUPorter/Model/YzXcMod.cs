/*
 * Patches a generated iOS Xcode project after a Unity build, in three ordered stages: build
 * settings, Info.plist entries, then edits to native source files. The constructor fills the
 * static PRODUCT_NAME from the application identifier, and Editor drives the stages with the
 * project root path. The static fields WX_APPID, SEND_MUSIC_THUMB and PRODUCT_NAME are written as
 * text into the plist fragment, the Objective-C headers and the Swift source. Each source edit
 * matches exact text, so the Unity-generated files must still contain the anchor strings.
 */
using System;

using UnityEngine;
using UnityEditor.XCodeEditor;
using Assets.XUPorter.Mods;
using UnityEditor;
namespace Assets.XUPorter.Model
{
    /// <summary>
    /// Implements XcModInterface; Editor is the only public method and the entry point for all
    /// edits.
    /// </summary>
    class YzXcMod : XcModInterface
    {
        /// <summary>
        /// Stays empty until an instance is constructed. EditorYzCode uses it as the prefix of the
        /// generated "-Swift.h" header name, so it must match the Swift module name of the Xcode
        /// target.
        /// </summary>
        public static string PRODUCT_NAME = string.Empty;
        /// <summary>
        /// Written into two places, the plist URL scheme (replacing WXKey) and WiXinUtil.swift
        /// (replacing #wxAppIdKey), so both always receive the same id.
        /// </summary>
        public static string WX_APPID = "YOUR_WECHAT_APP_ID";
        /// <summary>
        /// Substituted only for the #SEND_MUSIC_THUMB token in WiXinUtil.swift.
        /// </summary>
        public static string SEND_MUSIC_THUMB = "http://share.example:17180/images/shareIcon.png";
        public YzXcMod()
        {
            //将 identifier 转化为数组
            var strArray = Application.identifier.Split(new char[] { '.' });
            // 最后一个就是 工程名 产品名
            PRODUCT_NAME = strArray[strArray.Length - 1];
        }

        /// <summary>
        /// The plist and code stages both resolve files relative to path. The build settings stage
        /// works only through the project object.
        /// </summary>
        public void Editor(XCProject project, string path)
        {

            Debug.Log("1 - YzXcModEditorYzXCProject  path " + path);
            EditorYzXCProject(project);
            Debug.Log("2 - EditorYzXCProject");
            EditorYzPlist(path);
            Debug.Log("3 - EditorYzCode");
            EditorYzCode(path);
            
        }
        #region 修改 build setting
        /// <summary>
        /// The "all" argument applies each setting to every build configuration. The bridging
        /// header path is relative to the project root and names the same header that EditorYzCode
        /// includes in UnityAppController.h.
        /// </summary>
        private void EditorYzXCProject(XCProject project)
        {

		    project.overwriteBuildSetting("SWIFT_VERSION", "3.3", "all");
            project.overwriteBuildSetting("DEFINES_MODULE", "YES", "all");
            project.overwriteBuildSetting("SWIFT_OBJC_BRIDGING_HEADER", "Libraries/XUPorter/Mods/JalveRen/lib/Unity-iPhone-Bridging-Header.h", "all");
            project.overwriteBuildSetting("LD_RUNPATH_SEARCH_PATHS", "$(inherited) @executable_path/Frameworks", "all");
            project.overwriteBuildSetting("CLANG_ENABLE_MODULES","YES","all");
            project.overwriteBuildSetting("GCC_ENABLE_OBJC_EXCEPTIONS","YES","all");
        }
        #endregion
        #region 修改 info.plist
        /// <summary>
        /// XCPlist opens the plist under filePath. AddKey inserts the raw XML fragment below as
        /// key/value pairs, and Save writes the result back to disk.
        /// </summary>
        private void EditorYzPlist(string filePath)
        {
            XCPlist list = new XCPlist(filePath);
            string PlistAppend =
            @"  
    <key>CFBundleURLTypes</key>
	<array>
		<dict>
			<key>CFBundleTypeRole</key>
			<string>Editor</string>
			<key>CFBundleURLName</key>
			<string>weixin</string>
			<key>CFBundleURLSchemes</key>
			<array>
				<string>WXKey</string>
			</array>
		</dict>
		
	</array>
	<key>LSApplicationQueriesSchemes</key>
	<array>
		<string>weixin</string>
	</array>
	<key>NSPhotoLibraryUsageDescription</key> 
	<string>App需要拍照上传头像，您是否允许打开相机？</string> 
	<!-- 相机 --> 
	<key>NSCameraUsageDescription</key> 
	<string>App需要从照片中选择图片上传头像，您是否允许打开照片？</string> 
	<!-- 麦克风 --> 
	<key>NSMicrophoneUsageDescription</key> 
	<string>app需要访问麦克风用于语音聊天，您是否允许访问麦克风？</string>
	<!-- 日历 --> 
	<key>NSCalendarsUsageDescription</key> 
	<string>App需要您的同意,才能访问日历</string>
    <key>ITSAppUsesNonExemptEncryption</key><false/> 
    <key>NSAppTransportSecurity</key>
    <dict>
        <key>NSExceptionDomains</key>
        <dict>
            <key>r.sojump.net.cn</key>
            <dict>
                <key>NSExceptionAllowsInsecureHTTPLoads</key>
                <true/>
            </dict>
        </dict>
    </dict>
	<key>NSAppTransportSecurity</key> 
	<dict>     
	    <key>NSExceptionDomains</key>     
	    <dict>
		<key>sina.cn</key>         
		<dict>             
		    <key>NSIncludesSubdomains</key>            
	 	    <true/>             
		    <key>NSThirdPartyExceptionAllowsInsecureHTTPLoads</key>             
		    <true/>             
		    <key>NSExceptionMinimumTLSVersion</key>             
		<string>TLSv1.0</string>                    <key>NSThirdPartyExceptionRequiresForwardSecrecy</key>             
		    <false/>         
		</dict>
		<key>weibo.cn</key>         
		<dict>             
		    <key>NSIncludesSubdomains</key>            
	 	    <true/>             
		    <key>NSThirdPartyExceptionAllowsInsecureHTTPLoads</key>             
		    <true/>             
		    <key>NSExceptionMinimumTLSVersion</key>             
		<string>TLSv1.0</string>                    <key>NSThirdPartyExceptionRequiresForwardSecrecy</key>             
		    <false/>         
		</dict>
		<key>weibo.com</key>         
		<dict>             
		    <key>NSIncludesSubdomains</key>            
	 	    <true/>             
		    <key>NSThirdPartyExceptionAllowsInsecureHTTPLoads</key>             
		    <true/>             
		    <key>NSExceptionMinimumTLSVersion</key>             
		<string>TLSv1.0</string>                    <key>NSThirdPartyExceptionRequiresForwardSecrecy</key>             
		    <false/>         
		</dict>
		<key> sinaimg.cn</key>         
		<dict>             
		    <key>NSIncludesSubdomains</key>            
	 	    <true/>             
		    <key>NSThirdPartyExceptionAllowsInsecureHTTPLoads</key>             
		    <true/>             
		    <key>NSExceptionMinimumTLSVersion</key>             
		<string>TLSv1.0</string>                    <key>NSThirdPartyExceptionRequiresForwardSecrecy</key>             
		    <false/>         
		</dict>
		<key> sinajs.cn</key>         
		<dict>             
		    <key>NSIncludesSubdomains</key>            
	 	    <true/>             
		    <key>NSThirdPartyExceptionAllowsInsecureHTTPLoads</key>             
		    <true/>             
		    <key>NSExceptionMinimumTLSVersion</key>             
		<string>TLSv1.0</string>                    <key>NSThirdPartyExceptionRequiresForwardSecrecy</key>             
		    <false/>         
		</dict>
		<key>sina.com.cn</key>         
		<dict>             
		    <key>NSIncludesSubdomains</key>            
	 	    <true/>             
		    <key>NSThirdPartyExceptionAllowsInsecureHTTPLoads</key>             
		    <true/>             
		    <key>NSExceptionMinimumTLSVersion</key>             
		<string>TLSv1.0</string>                    <key>NSThirdPartyExceptionRequiresForwardSecrecy</key>             
		    <false/>         
		</dict>
	   </dict> 
        <key>NSAllowsArbitraryLoads</key>
        <true/>
	</dict>";

            // Replace swaps every "WXKey" in the fragment, but the token appears only inside
            // CFBundleURLSchemes.
            PlistAppend = PlistAppend.Replace("WXKey", WX_APPID);
            list.AddKey(PlistAppend);
            list.Save();
        }
        #endregion
        #region 修改 native code
        private void EditorYzCode(string filePath)
        {

            // Inserts the bridging header and the Swift-generated header directly after the
            // RenderPluginDelegate include, so the controller can see the WiXinUtil Swift class.
            XClass yzAppControllerH = new XClass(filePath + "/Classes/UnityAppController.h");
            yzAppControllerH.WriteBelow("#include \"PluginBase/RenderPluginDelegate.h\"", "#include \"Unity-iPhone-Bridging-Header.h\"\n#import \"" + PRODUCT_NAME + "-Swift.h\"");

            XClass yzAppControllerMm = new XClass(filePath+"/Classes/UnityAppController.mm");
            // The match includes the newline and four-space indent, so any whitespace change in
            // the generated file stops the replacement. The open-URL path then returns the WXApi
            // handleOpenURL result instead of always returning YES.
            yzAppControllerMm.Replace("AppController_SendNotificationWithArg(kUnityOnOpenURL, notifData);\n    return YES;","AppController_SendNotificationWithArg(kUnityOnOpenURL, notifData);\n WiXinUtil* wu = [WiXinUtil instance];\n return [WXApi handleOpenURL: url delegate:wu]; ");
            // Replaces the willFinishLaunching signature with a new handleOpenURL method followed
            // by that same signature, which inserts a method without removing one.
            yzAppControllerMm.Replace("- (BOOL)application:(UIApplication*)application willFinishLaunchingWithOptions:(NSDictionary*)launchOptions",
                "- (BOOL)application:(UIApplication *)application handleOpenURL:(NSURL *)url\n{\n\tWiXinUtil* wu = [WiXinUtil instance];\n\treturn [WXApi handleOpenURL:url delegate:wu];\n}\n- (BOOL)application:(UIApplication*)application willFinishLaunchingWithOptions:(NSDictionary*)launchOptions");
            // Registers the WiXinUtil singleton at startup, right after keyboard initialisation.
            yzAppControllerMm.Replace("[KeyboardDelegate Initialize];",
                "[KeyboardDelegate Initialize];\n\tWiXinUtil* wu = [WiXinUtil instance];\n\t[wu regist] ;\n");

            XClass yzNative2UnityCon = new XClass(filePath + "/Libraries/XUPorter/Mods/JalveRen/lib/Native2UnityController.mm");
            // Replaces the placeholder import with the real generated header name, using the same
            // PRODUCT_NAME rule as UnityAppController.h.
            yzNative2UnityCon.Replace("#import \"ProductName-Swift.h\"", "#import \"" + PRODUCT_NAME + "-Swift.h\"");


            XClass yzWiXinUtil = new XClass(filePath + "/Libraries/XUPorter/Mods/JalveRen/lib/WiXinUtil.swift");
            // Fills the two placeholder tokens in the Swift source with the static values above.
            yzWiXinUtil.Replace("#wxAppIdKey", WX_APPID);
            yzWiXinUtil.Replace("#SEND_MUSIC_THUMB", SEND_MUSIC_THUMB);
        }
        #endregion
    }
}
