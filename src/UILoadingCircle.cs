/*
 * Loading indicator window that shows a message, optionally with a content container, and closes
 * itself after hideTime seconds.
 */
using UnityEngine;


class UILoadingCircle : UIWindow
{
    public UILabel m_txtMsg;

    public GameObject m_cententContainer;

    private UILoadingCircleArgs m_args;

    /// <summary>
    /// Shared by all instances, and read only when an instance creates its timer.
    /// </summary>
    public static float hideTime = 10f;

    private Timer m_hideTimer;

    public virtual void OnInitWindow()
    {

    }

    public override void OnReOpenWindow(object _data)
    {
        SetMsg((UILoadingCircleArgs)_data);
    }

    public override void OnInitData(object _data)
    {
        SetMsg((UILoadingCircleArgs)_data);
    }

    public void SetMsg(UILoadingCircleArgs args)
    {
        if(m_hideTimer == null)
        {
            m_hideTimer = new Timer(hideTime, false);
            m_hideTimer.OnCallBack += hideCircle;
        }

        m_args = args;
        m_txtMsg.text = m_args.msg;
        ShowContent();
        // Cancels, then restarts, the countdown, so each new message gets a full hideTime before
        // the window closes.
        m_hideTimer.Cancel();
        m_hideTimer.Start();
    }

    private void ShowContent()
    {
        NGUITools.SetActive(m_cententContainer, m_args.isShowContent);
    }

    private void hideCircle()
    {
        CloseWindow();
    }
}
