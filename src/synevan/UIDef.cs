/*
 * Constants shared by the UI code: event names broadcast through Messenger, a payload type
 * carrying a window title, the root object's name, base depths, window prefab paths relative to
 * UIManager's "Game/" prefix, and the integer layer ids that key UIManager's layer tables.
 */
using UnityEngine;
using SYNEVAN.Lua;

namespace SYNEVAN{
    public class UIEventDef{
        public const string ON_LOADING_COMPLETE = "OnLoadingComplete";

        public const string PLAY_HIDE_ANI = "CloseWindowEvent";
        public const string ON_BEGIN_PALY_OPENANI = "OnBeginPlayOpenAni";
        public const string ON_OPEN_ANI_COMPLETE = "OnOpenAniComplete";
        public const string ON_BEGIN_PALY_CLOSEANI = "OnBeginPlayCloseAni";
        public const string ON_CLOSE_ANI_COMPLETE = "OnCloseAniComplete";
        public const string ON_OPEN_WINDOW = "OnOpenWindow";
        public const string ON_CLOSE_WINDOW = "OnCloseWindow";
        public const string ON_DESTROY_WINDOW = "OnDestroyWindow";
        public const string ON_OPEN_WINDOW_COMPLETE = "OnOpenWindowComplete";
    }

    public class UIEventArgs{
        public string title;
    }

    public class UIDef{
        public const string ROOT_UI = "UI Root";

        /// <summary>
        /// Base offsets applied by SetUILayer. They are separate from the WindowLayer ids below:
        /// FreeWindow is layer 3 but depth 500.
        /// </summary>
        public enum LayerDepth{
            MainWindow = 1,
            FullScreenWindow = 200,
            FreeWindow = 500,            
            MessageBox = 800,
            LoadingTipView = 1200
        }

		//常用窗口
        public const string MessageBox = "UI/Message/MessageBox";
        public const string TipsUI = "UI/Tips/TipsUI";
		public const string LoginUI = "UI/Login/LoginUI";
        //主要窗口
        public const string LoadingCircle = "UI/Loading/LoadingCircle";
        public const string LoadingCards = "UI/Loading/LoadingCards";
        public const string LoadingProgress = "UI/Loading/LoadingProgress";
    }

	public class WindowLayer
	{
		/// <summary>
		/// Keys of UIManager's layer tables and the values stored by RegisterWindow; UIManager's
		/// switch statements test these ids directly.
		/// </summary>
		public const int MainWindow = 0;
		public const int FullScreenWindow = 1;
		public const int MessageBoxWindow = 2;
		public const int FreeWindow = 3;//自由窗口，可以开多个
		public const int LoadingTipView = 4;
		public const int TopMessageBox = 5;//置顶弹窗提示


	}
}
