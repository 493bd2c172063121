/*
 * Keeps a registry from window names to layer ids, loads and caches window prefabs, creates
 * windows under the UI root and tracks every live window per layer. Each open request goes through
 * one of three Open methods, which fill the prefab cache and pass to DoOpenWindow. DoOpenWindow
 * either reactivates an existing window or creates one. It then applies per-layer depth and
 * exclusion rules, adds an optional modal mask, runs the window's lifecycle calls, recomputes the
 * top window and updates the back stack. Closing, hiding, destroying and lookups all resolve the
 * name to its layer through the registry first, so a window must be registered before any of them
 * act on it. Awake builds the layer tables and default registrations, and a scene-load message
 * destroys all windows and finds the root again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using SYNEVAN;
using SYNEVAN.Lua;

/// <summary>
/// GetInstance returns the shared Instance from the SingleMono base, so every caller works on the
/// same registries, caches and stacks declared below.
/// </summary>
public class UIManager : SingleMono<UIManager> {

	/// <summary>
	/// Loaded lazily by MaskPrefab the first time a modal window needs a mask.
	/// </summary>
	private static string BASEMASK__PATH = "Game/UI/Common/BaseMask.prefab";

	/// <summary>
	/// Set only by OnTopWindowChanged; it stays null when no active window outside the two
	/// message-box layers has a UILayer of 0 or more.
	/// </summary>
	private UIWindow _topWindow;

	/// <summary>
	/// Parent of every window created by DoOpenWindow; found by name in ResetUIRoot, and creating a
	/// new window fails while it is null.
	/// </summary>
	public GameObject root;

	protected GameObject m_maskPrefab;
	
	/// <summary>
	/// 窗口注册列表<ViewName, WindowLayer>
	/// </summary>
	private Dictionary<string, int> dicWinLayerResister = new Dictionary<string, int>();

	/// <summary>
	/// 窗口列表<WindowLayer, Dictionary<ViewName, UIWindow>>
	/// </summary>
	private Dictionary<int, Dictionary<string, UIWindow>> dicWinLayer = new Dictionary<int, Dictionary<string, UIWindow>>();

	/// <summary>
	/// 窗口缓存列表<>
	/// </summary>
	private Dictionary<string, GameObject> dicWinPrefab = new Dictionary<string, GameObject>();

	/// <summary>
	/// 激活的窗口堆栈
	/// </summary>
	private ArrayList m_stackActiveWindows = new ArrayList();

	/// <summary>
	/// 排除堆栈
	/// </summary>
	private ArrayList m_excludeStackWindows = new ArrayList();

	/// <summary>
	/// 当前场景的缓存列表
	/// </summary>
	private List<string> m_curSceneCacheList = new List<string>();

	public string _strUIRoot = UIDef.ROOT_UI;

	public UIManager() {

	}

	/// <summary>
	/// Same object as the Instance property inherited from SingleMono.
	/// </summary>
	public static UIManager GetInstance() {
		return Instance;
	}

    /// <summary>
    /// For debugging purpose, allow user to disable all touches.
    /// </summary>
    static public bool touchEnabled
    {
        // Routes through uiTouchEnabled, so both properties share one static flag and setting
        // either one also updates UICamera.eventHandler.
        get { return uiTouchEnabled; }
        set { uiTouchEnabled = value; }
    }

    /// <summary>
    /// 禁用或者启用UI事件侦听。所有UI事件会被忽略。
    /// </summary>
    static bool _uiTouchEnabled = true;
    static public bool uiTouchEnabled
    {
        get { return _uiTouchEnabled; }
        set
        {
            _uiTouchEnabled = value;
            // Besides storing the flag, the setter reconfigures the current UICamera event
            // handler: mouse, keyboard and controller input are switched off whatever the value,
            // and only touch follows it; with no handler the flag is only stored.
            UICamera ui = UICamera.eventHandler;
            if (ui != null)
            {
                ui.useMouse = false;
                ui.useTouch = value;
                ui.useKeyboard = false;
                ui.useController = false;
            }
        }
    }

	/// <summary>
	/// 当前最上的窗口
	/// </summary>
	/// <value>The top window.</value>
	public UIWindow TopWindow{
		get{
			return _topWindow;
		}
	}

	/// <summary>
	/// 添加到堆栈
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="winLayer">Window layer.</param>
	public void AddToExcludeStackWindons(string title) {
		// Excluded titles are never pushed by AddToStack, so CloselastWindow cannot reach them;
		// adding a title twice has no effect.
		if(m_excludeStackWindows.Contains(title) == false) {
			m_excludeStackWindows.Add(title);
		}
	} 
	
	public void AddToStack(string title, int winLayer) {
		// Only these four layers take part in the back stack; main windows, loading views and
		// unknown layer ids are ignored.
		switch(winLayer){
		case WindowLayer.FullScreenWindow:
		case WindowLayer.MessageBoxWindow:
		case WindowLayer.FreeWindow:
		case WindowLayer.TopMessageBox:
			if(m_excludeStackWindows.Contains(title)) {
				Debug.Log(string.Format("调用AddToStack时, 发现了排除窗口: {0}", title));
				return;
			}
	
			// Reopening moves a title to the end instead of duplicating it: stack [A, B] and
			// opening A again gives [B, A].
			if(m_stackActiveWindows.Contains(title)) {
				m_stackActiveWindows.Remove(title);
			}
			m_stackActiveWindows.Add(title);
			break;
		}
	}

	/// <summary>
	/// 从堆栈移除
	/// </summary>
	/// <param name="title">Title.</param>
	public void RemoveFromStack(string title) {
		if(m_stackActiveWindows.Contains(title)) {
			m_stackActiveWindows.Remove(title);
		}
	}

	/// <summary>
	/// 关闭最顶层窗口
	/// </summary>
	public bool CloselastWindow() {
		// The last entry is the most recently opened stackable window; CloseWindow takes it off
		// the stack, so a following call reaches the window opened before it.
		int count = m_stackActiveWindows.Count;
		if(count > 0) {
			CloseWindow(m_stackActiveWindows[count - 1].ToString());
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns null for a title that is not cached yet, because TryGetValue leaves prefab at its
	/// default.
	/// </summary>
	private GameObject GetPrefab(string title){
		GameObject prefab;
		dicWinPrefab.TryGetValue(title, out prefab);
		return prefab;
	}
	
	/// <summary>
	/// The first prefab stored under a title is kept; later adds for the same title are ignored.
	/// </summary>
	private void AddPrefab(string title, GameObject prefab){
		if(!dicWinPrefab.ContainsKey(title)){
			dicWinPrefab.Add(title, prefab);
		}
	}
	
	private void RemovePrefab(string title){
		if(dicWinPrefab.ContainsKey(title)){
			dicWinPrefab.Remove(title);
		}
	}

	/// <summary>
	/// 所有打开的窗口<WindowLayer, <ViewName, UIWindow>>
	/// </summary>
	/// <value>The dic win layer.</value>
	public Dictionary<int, Dictionary<string, UIWindow>> allOpenWindow{
		get{
			// Returns the live table itself, so callers see, and can change, the same dictionaries
			// the manager uses.
			return dicWinLayer;
		}
	}


	/// <summary>
	/// 蒙版
	/// </summary>
	/// <value>The mask prefab.</value>
	public GameObject MaskPrefab{
		get{
			// Unity's object truth test also treats a destroyed asset as missing, which triggers a
			// fresh load.
			if(!m_maskPrefab){
				m_maskPrefab = ResourcesManager.Load(BASEMASK__PATH).Original as GameObject ; 
			}
			return m_maskPrefab ; 
		}
	}
	
	#region 重置ui root
	/// <summary>
	/// RegisterAllWindowLayer must run before any open, close or lookup, because those methods
	/// index dicWinLayer by layer id.
	/// </summary>
	void Awake() {
		ResetUIRoot();
		RegisterAllWindowLayer();
		AddListener();
	}

	void AddListener() {
		Messenger.AddListener("END_LOADSCENE", OnLoadSceneEnd);
	}
	
	void OnLoadSceneEnd() {
		// Windows from the previous scene are destroyed before the root reference is refreshed.
		ClearAllWindows();
		ResetUIRoot();
	}
	
	public void ResetUIRoot() {
		// Tries the plain root name first, then the name Unity gives an instantiated copy, for
		// example "UI Root(Clone)". Clearing the back stack here means titles pushed before the
		// reset can no longer be closed by CloselastWindow.
		root = GameObject.Find(UIDef.ROOT_UI);
		if (root == null) {
			root = GameObject.Find($"{UIDef.ROOT_UI}(Clone)");
		}
		m_stackActiveWindows.Clear();
	}
	
	#endregion
	
	#region 打开界面
	/// <summary>
	/// 根据窗口名字获取窗口层级
	/// </summary>
	/// <returns>The window layer.</returns>
	/// <param name="_winName">Window 名字.</param>
	public int GetWindowLayer(string _winName){
		// -1 marks an unregistered name; it matches none of the WindowLayer ids.
		if(dicWinLayerResister.ContainsKey(_winName)){
			return dicWinLayerResister[_winName];
		}
		return -1;
	}
	
	
	/// <summary>
	/// Opens the window.
	/// name 为文件夹路径
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="_data">_data.</param>
	public void OpenWindowsWithResouces(string title, object _data = null, bool isModalView = false){		
		// All three open methods share this shape. A cached prefab goes straight to DoOpenWindow;
		// otherwise the prefab is loaded, cached and then opened. This method loads through
		// LoadResouce with the path that has no extension: "UI/Login/LoginUI" becomes
		// "Game/UI/Login/LoginUI".
		GameObject prefab = GetPrefab(title);
		
		if(prefab != null){
			DoOpenWindow(title, _data, isModalView);
		}else{
			prefab = ResourcesManager.LoadResouce(GetUIPathNoex(title)).Original as GameObject;
			if(prefab != null){
				AddPrefab(title, prefab);
				DoOpenWindow(title, _data , isModalView);
			}else{
				Debug.LogError(String.Format("没有找到该窗口的prefab title: {0}", title));
			}
		}
	}

	/// <summary>
	/// 同步调用
	/// </summary>
	/// <returns>The window sync.</returns>
	/// <param name="title">Title.</param>
	/// <param name="_data">Data.</param>
    public void OpenWindowSync(string title, object _data = null, bool isModalView = false)
    {
        GameObject prefab = GetPrefab(title);
        if (prefab != null)
        {            
            DoOpenWindow(title, _data, isModalView);
        }
        else
        {
            // Synchronous load using the full path that ends in .prefab.
            prefab = ResourcesManager.Load(GetUIPath(title)).Original as GameObject;
            if (prefab != null)
            {
                AddPrefab(title, prefab);
                DoOpenWindow(title, _data, isModalView);
            }
            else
            {
                Debug.LogError(String.Format("没有找到该窗口的prefab title: {0}", title));
            }
        }
    }

	public void OpenWindowAync(string title, object _data = null, bool isModalView = false, System.Action callBack = null)
    {
        GameObject prefab = GetPrefab(title);
        if (prefab != null)
        {
            DoOpenWindow(title, _data, isModalView);
            if (callBack != null) {
                callBack();
            }
        }
        else
        {
			// On a cache hit the callback runs before this method returns. Otherwise it runs when
			// the load completes, after the window is opened or the failure is logged, so callers
			// get it in both outcomes.
			ResourcesManager.LoadAssetAsync(GetUIPath(title), (IObject resObj) =>
			{
				if (resObj != null && resObj.Original != null)
				{
					AddPrefab(title, resObj.Original as GameObject);
					DoOpenWindow(title, _data, isModalView);
				}
				else
				{
					Debug.LogError(String.Format("没有找到该窗口的prefab title: {0}", title));
				}

				if (callBack != null){
					callBack();
				}
			});

        }
    }
	/// <summary>
	/// Opens the window.
	/// </summary>
	/// <param name="title">窗口名.</param>
	/// <param name="_data">传递参数.</param>
	protected GameObject DoOpenWindow(string title, object _data = null, bool isModalView = false){
		Debug.Log("UIManager.OpenWindow(), title=" + title);
		
		// This default is always overwritten or the method returns, so an unregistered title never
		// opens.
		int winLayer = WindowLayer.FreeWindow;
		
		//获取当前窗口对应的层级
		if (dicWinLayerResister.ContainsKey(title)) {
			winLayer = dicWinLayerResister[title];
		} else {
			Debug.LogError($"打开的窗口没有注册层级，请先注册窗口层级！title: {title}");
			return null;
		}

		//层级检查
		if(!dicWinLayer.ContainsKey(winLayer))  {
			Debug.LogWarning($"没有找到该窗口所在的层级。 layer: {winLayer} title: {title}");
			return null;
		}

		//判断窗口是否已经有了,有了的话直接显示
		Dictionary<string, UIWindow> dicLayerWin = dicWinLayer[winLayer];
		
		if (dicLayerWin.ContainsKey(title)) {
			UIWindow win = dicLayerWin[title];
			// A destroyed Unity object compares equal to null, so the stale entry is dropped and
			// the call recurses once into the create branch below.
			if(win == null){	
				Debug.LogWarning($"调用OpenWindow时, 引用了不存在的窗口对象: {title}");
				dicLayerWin.Remove(title);
				return DoOpenWindow(title, _data, isModalView);		
			}
			// An existing but hidden window is reactivated and goes through the full open
			// sequence. ProcessWinMutex gets needAdjustDepth false here, so the window keeps its
			// depth and only exclusion and the mask are handled.
			if (!NGUITools.GetActive(win.gameObject)) {
				NGUITools.SetActive(win.gameObject, true);
				//处理窗口遮盖
				ProcessWinMutex(win, winLayer, false, isModalView);
				// Free windows and message boxes are raised above their siblings and renumbered on
				// each open.
				if(winLayer == WindowLayer.FreeWindow || winLayer == WindowLayer.MessageBoxWindow) {
					BringFreeWindowFoward(win);
				} 
				// Data is passed before OnOpenWindow. The top window and stack are updated only
				// after activation, because OnTopWindowChanged considers active windows only.
				win.OnInitData(_data);
				win.OnOpenWindow();	
				win.PlayOpenWindowAni(null);

				OnTopWindowChanged(title);
				AddToStack(title, winLayer);
				Messenger.Broadcast<UIEventArgs>(UIEventDef.ON_OPEN_WINDOW, new UIEventArgs{ title = title });
			}else{
				// An already visible window only receives the new data through OnReOpenWindow; no
				// exclusion, stack update or open broadcast happens.
				win.OnReOpenWindow(_data);
			}
			
			
			return win.gameObject;
		} else {
			GameObject res = GetPrefab(title);
			if(res == null){
				Debug.Log($"对话框不存在: {title}");
				return null;
			}
			
			if(root == null) {
				Debug.LogWarning($"uiRoot不存在的时候调用OpenWindow: {title}");
				return null;
			}
			GameObject parent = root; 	// 为了做打开的动画，必须以uiRoot做父窗口
			// NGUITools.AddChild instantiates the prefab under the root. Its name is then set to
			// the title, which ProcessWinMutex relies on to skip the window itself.
			GameObject win = NGUITools.AddChild(parent, res);
			if(win){
				win.name = title;
				UIWindow w = win.GetComponent<UIWindow>();

				if(w == null) {
					Debug.LogWarning($"该窗口没有找到uiwindow脚本 title:{title}");
					return null;
				}
				
				//处理窗口遮盖
				ProcessWinMutex(w, winLayer, true, isModalView);
				
				// This branch runs only when the title is absent, so Add cannot meet a duplicate
				// key here.
				dicLayerWin.Add(title, w);
				if(winLayer == WindowLayer.FreeWindow || winLayer == WindowLayer.MessageBoxWindow) {
					BringFreeWindowFoward(w);
				}
				w.OnInitData(_data);			
				w.OnOpenWindow();	
				w.PlayOpenWindowAni(null);
				
				OnTopWindowChanged(title);
				AddToStack(title, winLayer);
			}
			
			Messenger.Broadcast<UIEventArgs>(UIEventDef.ON_OPEN_WINDOW, new UIEventArgs{ title = title });
			return win;
		}
	}
	#endregion
	
	#region 辅助方法
	/// <summary>
	/// For example, "UI/Login/LoginUI" becomes "Game/UI/Login/LoginUI.prefab".
	/// </summary>
	public string GetUIPath(string title){
		return "Game/" + title + ".prefab";
	}
	
	public string GetUIPathNoex(string title){		
		return "Game/" + title;
	} 
	
	/// <summary>
	/// Instantiates prefab under parent. For titles registered as main, free or full-screen
	/// windows, it then shifts every panel in the copy by the nearest parent panel's depth and
	/// sorting order. The base depth picked in the switch only decides whether that shift happens;
	/// its value is never added. Example: a parent panel at depth 500 and a child panel at depth 3
	/// give 503.
	/// </summary>
	public GameObject AddChild(string title, GameObject parent, GameObject prefab) {
		int intDept = 0;
		if (dicWinLayerResister.ContainsKey(title)) {
			switch(dicWinLayerResister[title]) {
			case WindowLayer.MainWindow:
				intDept = (int)UIDef.LayerDepth.MainWindow;//1
				break;
			case WindowLayer.FreeWindow:
				intDept = (int)UIDef.LayerDepth.FreeWindow;//500
				break;
			case WindowLayer.FullScreenWindow:
				intDept = (int)UIDef.LayerDepth.FullScreenWindow;//200
				break;
			default:
				intDept = 0;
				break;
			}
		}
		
		GameObject go = NGUITools.AddChild(parent, prefab);
		// FindInParents searches upward from parent itself for the panel whose depth and sorting
		// order become the offset.
		UIPanel uip = NGUITools.FindInParents<UIPanel>(parent);
		if(intDept != 0 && go != null) {
			UIPanel[] panelArray = go.GetComponentsInChildren<UIPanel>(true);	// 包括未激活的根节点(prefab)
			foreach(UIPanel p in panelArray) { 
				p.depth = p.depth + uip.depth; 
				p.sortingOrder = p.sortingOrder + uip.sortingOrder;
			}	
		}
		return go;
	}
	
	//把自由窗口放到最前端
	private void BringFreeWindowFoward(UIWindow w) {
		// Shifts this window by 600 through the NGUITools depth and sorting-order helpers.
		// NormalizeFreeWindowPanelDepths then compacts all active free-window and message-box
		// panels back into a range starting at 500.
		NGUITools.AdjustDepth(w.gameObject, 600);
		NGUITools.AdjustSortingOrder(w.gameObject, 600);
		
		NormalizeFreeWindowPanelDepths();
	}
	
	/// <summary>
	/// 拉平自由窗口的Panel的Depth, 设置在 500 之后
	/// </summary>
	private void NormalizeFreeWindowPanelDepths() {
		// Collects panels, inactive children included, from active windows of both the free and
		// message-box layers; panels of hidden windows keep their current values.
		List<UIPanel> allPanels = new List<UIPanel>();
		Dictionary<string, UIWindow> freeWindowDic = dicWinLayer[WindowLayer.FreeWindow];
		Dictionary<string, UIWindow> msgBoxes = dicWinLayer[WindowLayer.MessageBoxWindow];
		
		foreach(UIWindow win in freeWindowDic.Values) {
			if(NGUITools.GetActive(win.gameObject)) {
				allPanels.AddRange(win.GetComponentsInChildren<UIPanel>(true));
			}
		}
		
		foreach(UIWindow win in msgBoxes.Values) {
			if(NGUITools.GetActive(win.gameObject)) {
				allPanels.AddRange(win.GetComponentsInChildren<UIPanel>(true));
			}
		}
		
		int count = allPanels.Count;
		if(count > 0)
		{
			// Equal depths stay equal, and each new distinct depth becomes the next integer from
			// 500. Sorted depths 610, 610, 615 become 500, 500, 501.
			allPanels.Sort(UIPanel.CompareFunc);
			int val = (int)UIDef.LayerDepth.FreeWindow, i;
			int curDep = allPanels[0].depth;	// grab the original first element's depth
			UIPanel p;
			for(i = 0 ; i < count ; i++){
				p = allPanels[i];
				if(p.depth == curDep){
					// if i'm on the same depth then get same depth as last time
					p.depth = val;						
				}else{
					// if i'm on a different depth then get same depth as last time and increment
					curDep = p.depth; 					
					p.depth = val = val + 1;
				}
			}

			val = (int)UIDef.LayerDepth.FreeWindow;
			// Sorting orders are reassigned one per panel, with a step of 3 (500, 503, 506 and so
			// on), so no two panels share an order.
			allPanels.Sort(UIPanel.CompareFuncWithSortingOrder);
			for(int i1 = 0 ; i1 < count ; i1++){
				p = allPanels[i1];
				p.sortingOrder = (i1 + val); 
				val = val + 2;
			}
		}	
		allPanels.Clear();
	}
	
	/// <summary>
	/// 设置窗口的互斥
	/// </summary>
	/// <param name="w">要打开的窗口.</param>
	/// <param name="winLayer">窗口层级.</param>
	/// <param name="needAdjustDepth">If set to <c>true</c> need adjust depth.</param>
	/// <param name="isModalView">If set to <c>true</c> is modal view.</param>
	private void ProcessWinMutex(UIWindow w, int winLayer, bool needAdjustDepth, bool isModalView){
		// Indexing throws KeyNotFoundException for a layer without a table; DoOpenWindow checks
		// for this before calling.
		Dictionary<string, UIWindow> layerWins = dicWinLayer[winLayer];
		
		switch(winLayer) {
		// needAdjustDepth is true only for newly created windows. SetUILayer adds the layer's base
		// to the depth, so running it again on reopen would add the offset a second time.
		case WindowLayer.MainWindow:
			if(needAdjustDepth) {
				SetUILayer(w, UIDef.LayerDepth.MainWindow);
			}
			break;
		case WindowLayer.FullScreenWindow:
			// Only one full-screen window stays visible: every other active window in the layer is
			// closed through its own CloseWindow.
			List<string> hideFullWin = new List<string>();
			//设置互斥窗口	
			foreach(string key in layerWins.Keys) {
				if(!layerWins[key].gameObject.activeSelf){		// 只有显示的才需要关闭
					continue;
				}
				
				// Matches by GameObject name, which DoOpenWindow sets to the title when it creates
				// the window.
				if(string.Compare(w.gameObject.name, key) == 0) {
					continue;
				}
				
				hideFullWin.Add(key);
			}
			
			// Closing happens after the scan, so the Keys enumeration has finished before any
			// window's close code runs.
			foreach(string key in hideFullWin) {
				layerWins[key].CloseWindow();				
			}
			
			if(needAdjustDepth) {
				SetUILayer(w, UIDef.LayerDepth.FullScreenWindow);
			}
			break;
		case WindowLayer.MessageBoxWindow:
			if(needAdjustDepth) {
				// Message boxes share the free-window base depth and are then renumbered together
				// with free windows.
				SetUILayer(w, UIDef.LayerDepth.FreeWindow);
			}
			break;
		case WindowLayer.FreeWindow:
            if (needAdjustDepth)
            {
                SetUILayer(w, UIDef.LayerDepth.FreeWindow);
            }
			break;
		case WindowLayer.LoadingTipView:
			if(needAdjustDepth){
				SetUILayer(w, UIDef.LayerDepth.LoadingTipView);
			}
			break;
		case WindowLayer.TopMessageBox:
			if(needAdjustDepth){
				// The top message box uses the loading view's base depth of 1200, the highest
				// value in LayerDepth.
				SetUILayer(w, UIDef.LayerDepth.LoadingTipView);
			}
			break;
		default:
			Debug.Log("无效窗口层级");
			break;
		}
		
		//为了模拟模态的感觉生成一层Mask
		if(isModalView && w.goModal == null) {
			// Created once per window, since goModal is checked first.
			w.goModal = NGUITools.AddChild(w.gameObject, MaskPrefab);
			w.goModal.name = "Mask";

			UIWidget uiWidget = w.goModal.GetComponent<UISprite>();
			// Depth -1 keeps the mask behind the window's own widgets. The four anchors stretch it
			// over the window's bounds plus 10 units on each side, and they are re-evaluated on
			// every update.
			uiWidget.depth = -1;
			uiWidget.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
			
			uiWidget.leftAnchor.target = w.transform;
			uiWidget.leftAnchor.relative = 0.0f;
			uiWidget.leftAnchor.absolute = -10;	// Slightly wider than uiRoot
			
			uiWidget.rightAnchor.target = w.transform;
			uiWidget.rightAnchor.relative = 1f;
			uiWidget.rightAnchor.absolute = 10;	// Slightly wider than uiRoot
			
			uiWidget.topAnchor.target = w.transform;
			uiWidget.topAnchor.relative = 1f;
			uiWidget.topAnchor.absolute = 10;	// Slightly wider than uiRoot
			
			uiWidget.bottomAnchor.target = w.transform;
			uiWidget.bottomAnchor.relative = 0f;
			uiWidget.bottomAnchor.absolute = -10;
			
			uiWidget.ResetAnchors();
			UIButton uiButton = w.goModal.GetComponent<UIButton>();
			
			// Clicks on the mask go to the window's Lua "OnLuaClick" handler, with the mask's
			// button object as the first argument; windows without a LuaBehaviourWrapper get no
			// handler.
			var luabehaviour = w.GetComponent<LuaBehaviourWrapper>();
			if (luabehaviour){
				EventDelegate del = new EventDelegate(luabehaviour , "OnLuaClick");
				del.parameters[0].obj = uiButton.gameObject;
				uiButton.onClick.Add(del);	// 检验是否穿透的
			}
			
			// The box collider follows the anchored size, so the mask catches clicks across its
			// whole area.
			uiWidget.autoResizeBoxCollider = true;
			uiWidget.ResizeCollider();
		}
	}

	/// <summary>
	/// 查找最前端的窗口
	/// </summary>
	/// <param name="title">Title.</param>
	private void OnTopWindowChanged(string title = "None") {
		// Picks the active window with the highest UILayer across all layers except the two
		// message-box ones. When values are equal, the last window visited wins because the test
		// is >=. The title argument appears only in the warning.
		int winLayer = 0;
		UIWindow win = null;
		
		foreach(KeyValuePair<int, Dictionary<string, UIWindow>> layer in dicWinLayer) {
			if(layer.Key == WindowLayer.MessageBoxWindow || layer.Key == WindowLayer.TopMessageBox) {
				continue;
			}
			
			Dictionary<string, UIWindow> dicLayerWin = layer.Value;
			foreach(UIWindow w in dicLayerWin.Values) {
				if(w == null){
					Debug.LogWarning($"调用OnTopWindowChanged时, 引用了不存在的窗口对象: {title}");
					continue;
				}
				
				if(w.UILayer != -1 && w.UILayer >= winLayer && w.gameObject.activeSelf) {
					win = w;
					winLayer = w.UILayer;
				}
			}
		}
		
		_topWindow = win;
	}

	//根据窗口层级统一设置depth
	private void SetUILayer(UIWindow _win, UIDef.LayerDepth _layer){		
		// UILayer stores the base depth (for example 200 for full-screen), which
		// OnTopWindowChanged compares; the NGUITools helpers shift the window by that same amount.
		_win.UILayer = (int)_layer;
		NGUITools.AdjustDepth(_win.gameObject, (int)_layer);
		NGUITools.AdjustSortingOrder(_win.gameObject, (int)_layer);
	} 
	#endregion 打开界面
	
	#region 关闭窗口
	/// <summary>
	/// 仅仅设置激活为false
	/// </summary>
	/// <param name="title">Title.</param>
	public void HideWindow(string title){
		// Only deactivates through UIWindow.HideWindow. The window stays in its layer table and in
		// the stack, the top window is not recomputed and no close event is sent.
		if (!dicWinLayerResister.ContainsKey(title)) {
			return;
		}
		int winLayer = dicWinLayerResister[title];
		Dictionary<string, UIWindow> layerWins = dicWinLayer[winLayer];
		if(!layerWins.ContainsKey(title)) {
			return;
		}
		UIWindow win = layerWins[title];
		win.HideWindow();
	}

	public UIWindow GetTopWindow() {
		return 	_topWindow;
	}
	/// <summary>
	/// 关闭窗口
	/// </summary>
	/// <param name="title">Title.</param>
	public void CloseWindow(string title){
		if (!dicWinLayerResister.ContainsKey(title)) {
			return;
		}
		int winLayer = dicWinLayerResister[title];
		Dictionary<string, UIWindow> layerWins = dicWinLayer[winLayer];

		if(!layerWins.ContainsKey(title)) {
			return;
		}
		UIWindow win = layerWins[title];
		
		// The title leaves the back stack before the null and visibility checks, so even a window
		// that is already hidden is removed from it.
		RemoveFromStack(title);
		
		if(win == null){
			Debug.LogWarning($"调用CloseWindow时, 引用了不存在的窗口对象: {title}");
			return;
		}

		if (!IsWindowVisible(title)) {
			return;
		}
		
		// The window object stays in its layer table, so the next open reuses it through the
		// reactivation branch of DoOpenWindow.
		win.HideWindow();			
		win.OnCloseWindow();
		
		// Recomputed after hiding, so the closed window can no longer be picked.
		OnTopWindowChanged("None");
		Messenger.Broadcast<UIEventArgs>(UIEventDef.ON_CLOSE_WINDOW, new UIEventArgs{ title = title });
	}
	
	/// <summary>
	/// 销毁一个窗口
	/// </summary>
	/// <param name="title">Title.</param>
	public void DestroyWindow(string title){
		if (!dicWinLayerResister.ContainsKey(title)) {
			return;
		}
		int winLayer = dicWinLayerResister[title];
		Dictionary<string, UIWindow> layerWins = dicWinLayer[winLayer];
		
		if(!layerWins.ContainsKey(title)) {
			return;
		}
		UIWindow win = layerWins[title];
		
		RemoveFromStack(title);
		
		if(win == null){
			layerWins.Remove(title);
			return;
		}

		// An active window goes through the full close first, so its close event fires before the
		// destroy event.
		if(NGUITools.GetActive(win.gameObject)){
			CloseWindow(title);
		}
		// Removed before DoCloseWindow runs, so lookups made after this point treat the title as
		// not open.
		layerWins.Remove(title);
		win.DoCloseWindow();
		Messenger.Broadcast<UIEventArgs>(UIEventDef.ON_DESTROY_WINDOW, new UIEventArgs{ title = title });
	}
	
	/// <summary>
	/// 查看窗口是否存在，窗口如果没有找到，负责返回false
	/// </summary>
	/// <param name="title">Title.</param>
	public bool IsWindowVisible(string title){
        if (!dicWinLayerResister.ContainsKey(title))
        {
			Debug.LogWarning(string.Format("要查找的窗口没有注册层级title: {0}", title));
			return false;
		}
		
		int winLayer = dicWinLayerResister[title];
		
		Dictionary<string, UIWindow> layerWins = dicWinLayer[winLayer];
		// A destroyed window reference is pruned here, so this check also cleans the table.
		if(layerWins.ContainsKey(title) && layerWins[title] == null) {
			Debug.LogWarning($"调用IsWindowVisible时, 引用了不存在的窗口对象: {title}");
			layerWins.Remove(title);
			return false;
		}
		// False when the window was never created or is inactive.
		return layerWins.ContainsKey(title) && NGUITools.GetActive(layerWins[title].gameObject);
	}
	
	/// <summary>
	/// 获得窗口，注意不是所有的窗口都有
	/// </summary>
	/// <returns>The window by.</returns>
	/// <param name="title">Title.</param>
	public UIWindow FindWindowBy(string title){
        if (!dicWinLayerResister.ContainsKey(title))
        {
			Debug.LogWarning(string.Format("要查找的窗口没有注册层级title: {0}", title));
			return null;
		}
		
		int winLayer = dicWinLayerResister[title];
		Dictionary<string, UIWindow> layerWins = dicWinLayer[winLayer];
		// Returns the window whether it is visible or hidden.
		if(!layerWins.ContainsKey(title)) {
			Debug.LogWarning($"要查找的窗口并没有打开title: {title}");
			return null;
		}
		return layerWins[title];
	}
	
	
	//发消息
	public void SendMessage(string title, string funcName, object value = null){
		if (!dicWinLayerResister.ContainsKey(title)) {
			return;
		}
		int winLayer = dicWinLayerResister[title];
		Dictionary<string, UIWindow> layerWins = dicWinLayer[winLayer];
		if(!layerWins.ContainsKey(title)) {
			return;
		}
		UIWindow win = layerWins[title];

		// Only Lua-backed windows receive the message; for any other UIWindow the call does
		// nothing.
		TrySendLuaMessage(win, funcName, value);
	}

	private void TrySendLuaMessage(UIWindow win, string name, object value, SendMessageOptions options = SendMessageOptions.DontRequireReceiver)
	{
		LuaUIWindowWrapper luawin = win as LuaUIWindowWrapper;
		if (luawin != null)
		{
			luawin.SendLuaMessage(name, value);
		}
	}

	/// <summary>
	/// 清理所有已经打开的窗口
	/// </summary>
	public void ClearAllWindows() {
		Debug.LogWarning("清理所有的窗口");
		
		// Names are copied first because DestroyWindow removes entries from the dictionaries, and
		// they must not change while being enumerated.
		List<string> allWins = new List<string>();
		foreach(KeyValuePair<int, Dictionary<string, UIWindow>> layer in dicWinLayer) {
			allWins.AddRange(layer.Value.Keys);
		}
		
		foreach(string key in allWins) {
			DestroyWindow(key);
		}
	}
	
	/// <summary>
	/// 缓存当前场景
	/// </summary>
	public List<string> CacheCurScenceWindows() {
		// Snapshots every window in the tables, hidden ones included; the same names are kept for
		// ClearCacheWindows and also returned to the caller.
		List<string> allWins = new List<string>();
		m_curSceneCacheList.Clear();
		foreach(KeyValuePair<int, Dictionary<string, UIWindow>> layer in dicWinLayer) {
			allWins.AddRange(layer.Value.Keys);
		}
		
		m_curSceneCacheList.AddRange(allWins);
		
		return allWins;
    }
	
	/// <summary>
	/// 根据缓存列表清理
	/// </summary>
	public void ClearWindowsByList(List<string> windowsList) {
		foreach(string key in windowsList) {
			DestroyWindow(key);
		}
	}
	
	/// <summary>
	/// 清理缓存窗口
	/// </summary>
	public void ClearCacheWindows() {
		// Destroys the names from the last snapshot. The snapshot list itself is not cleared, so
		// titles that are already gone are skipped by DestroyWindow's lookups.
		ClearWindowsByList(m_curSceneCacheList);
	}


    public void ClearWindowsExceptList(string[] windowsList)
    {
        List<string> allWins = new List<string>();
        foreach (KeyValuePair<int, Dictionary<string, UIWindow>> layer in dicWinLayer)
        {
            allWins.AddRange(layer.Value.Keys);
        }

        foreach (string key in allWins)
        {
            // This Contains is the LINQ extension on the array; names must match exactly,
            // including case.
            if(!windowsList.Contains(key))
                DestroyWindow(key);
        }
    }
	/// <summary>
	/// 获取是否有窗口在做动画
	/// </summary>
	public bool HasWindowAnimating(){		
		foreach(KeyValuePair<int, Dictionary<string, UIWindow>> layer in dicWinLayer) {			
			foreach(UIWindow win in layer.Value.Values) {
				// Null entries, meaning destroyed windows, are skipped rather than counted.
				if(win != null && win.IsAnimating){
					return true ; 
				}
			}
		}
		return false ; 
	}

	#endregion

	#region 初始化
	private void RegisterAllWindowLayer() {

		// One table per WindowLayer id; an id outside these six makes the direct dicWinLayer
		// lookups in the hide, close, find and send methods throw.
		dicWinLayer.Add(WindowLayer.MainWindow, new Dictionary<string, UIWindow>());
		dicWinLayer.Add(WindowLayer.FullScreenWindow, new Dictionary<string, UIWindow>());
		dicWinLayer.Add(WindowLayer.MessageBoxWindow, new Dictionary<string, UIWindow>());
		dicWinLayer.Add(WindowLayer.FreeWindow, new Dictionary<string, UIWindow>());
		dicWinLayer.Add(WindowLayer.LoadingTipView, new Dictionary<string, UIWindow>());
		dicWinLayer.Add(WindowLayer.TopMessageBox, new Dictionary<string, UIWindow>());


		//main UI
        RegisterWindow(UIDef.LoadingCircle, WindowLayer.LoadingTipView);
		// Built-in registrations; any other window must go through RegisterWindow before it can be
		// opened.
		RegisterWindow(UIDef.LoadingCards, WindowLayer.LoadingTipView);
		RegisterWindow(UIDef.MessageBox, WindowLayer.TopMessageBox);

        RegisterWindow(UIDef.LoginUI, WindowLayer.FreeWindow);
	}
	
	/// <summary>
	/// 注册窗口
	/// </summary>
	/// <param name="winName">窗口名</param>
	/// <param name="winLayer">窗口层级</param>
	public void RegisterWindow(string winName, int winLayer){
		// The first registration wins: a repeat keeps the original layer and is only logged.
		if(dicWinLayerResister.ContainsKey(winName)){
			Debug.Log("重复注册窗口！" + winName);
			return ; 
		}
		dicWinLayerResister.Add(winName, winLayer);
	} 
	#endregion	
}
