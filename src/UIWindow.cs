/*
 * Base MonoBehaviour for UI windows. Awake calls OnInitWindow, and the show and hide methods run
 * their begin and complete hooks back to back within one call, broadcasting a UIEventArgs carrying
 * the GameObject's name after each hook. DoCloseWindow calls OnDestroyWindow before destroying the
 * object, while CloseWindow hands the name to UIManager.
 */
using System;
using UnityEngine;
using SYNEVAN;

/// <summary>
/// 所有窗口的基类（MessageBox、UILoadingCircle、LuaUIWindowWrapper）。
/// UIManager 负责创建、显示、隐藏和销毁窗口，窗口在各个时刻调用下面的虚方法，子类按需重写。
/// 没有动画：打开和关闭的动画在调用时立即开始并完成，依次调用对应的钩子并广播 UIEventDef 里的事件。
/// </summary>
public class UIWindow : MonoBehaviour
{
	/// <summary>
	/// 模态遮罩，由 UIManager 在需要时创建
	/// </summary>
	public GameObject goModal;

	private int m_uiLayer = -1;

	private bool m_isAnimating;

	/// <summary>
	/// 窗口所在的层级深度（UIDef.LayerDepth），-1 表示还没设置
	/// </summary>
	public int UILayer {
		get {
			return m_uiLayer;
		}
		set {
			m_uiLayer = value;
		}
	}

	/// <summary>
	/// 是否正在播放打开或关闭动画
	/// </summary>
	public bool IsAnimating {
		get {
			return m_isAnimating;
		}
	}

	/// <summary>
	/// 实例创建时调用一次（LuaUIWindowWrapper 有自己的 Awake，先唤醒 Lua 再调用它）
	/// </summary>
	void Awake() {
		OnInitWindow();
	}

	#region 子类重写
	public virtual void OnInitWindow() {
	}

	public virtual void OnInitData(object _data) {
	}

	public virtual void OnOpenWindow() {
	}

	public virtual void OnReOpenWindow(object _data) {
	}

	public virtual void OnCloseWindow() {
	}

	public virtual void OnDestroyWindow() {
	}

	public virtual void OnBeginPlayOpenWindowAni() {
	}

	public virtual void OnPlayOpenWindowAniComplete() {
	}

	public virtual void OnBeginPlayCloseAnim() {
	}

	public virtual void OnPlayCloseWindowAniComplete() {
	}
	#endregion

	/// <summary>
	/// 播放打开动画，结束后调用 callback
	/// </summary>
	public void PlayOpenWindowAni(Action callback) {
		m_isAnimating = true;
		OnBeginPlayOpenWindowAni();
		Broadcast(UIEventDef.ON_BEGIN_PALY_OPENANI);

		// IsAnimating is true only while the begin hook and its broadcast run, and it is cleared
		// before the complete hook.
		m_isAnimating = false;
		OnPlayOpenWindowAniComplete();
		Broadcast(UIEventDef.ON_OPEN_ANI_COMPLETE);

		// The callback runs before ON_OPEN_WINDOW_COMPLETE is broadcast, so that event's listeners
		// see whatever the callback set up.
		if (callback != null) {
			callback();
		}
		Broadcast(UIEventDef.ON_OPEN_WINDOW_COMPLETE);
	}

	/// <summary>
	/// 通过 UIManager 关闭自己（窗口名就是注册时的 title）
	/// </summary>
	public void CloseWindow() {
		SingleMono<UIManager>.Instance.CloseWindow(gameObject.name);
	}

	/// <summary>
	/// 播放关闭动画，结束后隐藏窗口；已经隐藏的窗口不再处理
	/// </summary>
	public void HideWindow() {
		if (!gameObject.activeSelf) {
			return;
		}
		m_isAnimating = true;
		OnBeginPlayCloseAnim();
		Broadcast(UIEventDef.ON_BEGIN_PALY_CLOSEANI);

		m_isAnimating = false;
		// Deactivated before OnPlayCloseWindowAniComplete, so that hook and its listeners run on
		// an object that is already inactive.
		NGUITools.SetActive(gameObject, false);
		OnPlayCloseWindowAniComplete();
		Broadcast(UIEventDef.ON_CLOSE_ANI_COMPLETE);
	}

	/// <summary>
	/// 销毁窗口
	/// </summary>
	public void DoCloseWindow() {
		OnDestroyWindow();
		// OnDestroyWindow runs first, while the object is still whole, and Unity carries out
		// Destroy later in the frame.
		Destroy(gameObject);
	}

	private void Broadcast(string eventName) {
		Messenger.Broadcast<UIEventArgs>(eventName, new UIEventArgs{ title = gameObject.name });
	}
}
