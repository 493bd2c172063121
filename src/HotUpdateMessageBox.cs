/*
 * A message box that listens on Messenger for "SHOW_MSG_BOX" events and stops listening once
 * "LUABINDER_COMPLETE" arrives. Awake subscribes, then hides the box. Each message goes through
 * FillData, which shows the box, fills the labels and turns buttons on or off by style. The OK and
 * cancel clicks hide the box and run the callbacks stored from the latest message.
 */
using UnityEngine;
using DG.Tweening;

class HotUpdateMessageBox : MonoBehaviour
{

    public UILabel m_txtTitle;

    public UILabel m_txtContent;

    public UIButton m_btnClose;

    public UIButton m_btnCancle;

    public UIButton m_btnOk;

    public UILabel m_txtRight;

    public UILabel m_txtLeft;

    public UIGrid uiGrid;

    /// <summary>
    /// Set by AddListener and cleared by RemoveListener, so whichever of OnLuaBinderComplete and
    /// OnDestroy runs second skips the removal.
    /// </summary>
    protected bool isAddListener = false;


    public void Awake()
    {
        // Subscribing before hiding lets an inactive box still receive messages, because FillData
        // calls Show itself.
        AddListener();
        Hide();
    }
    public void Show()
    {
        SetActive(true);
    }

    public void Hide()
    {
        SetActive(false);
    }

    public void SetActive(bool visible)
    {

        if (this.gameObject != null)
        {

            NGUITools.SetActive(this.gameObject, visible);
        }
    }

    public void OnDestroy()
    {
        RemoveListener();
    }


    public void RemoveListener()
    {
        if (isAddListener)
        {
            isAddListener = false;
            Messenger.RemoveListener<MessageBoxArgs>("SHOW_MSG_BOX", FillData);


            Messenger.RemoveListener("LUABINDER_COMPLETE", OnLuaBinderComplete);
        }


    }

    public void AddListener()
    {
        isAddListener = true;
        Messenger.AddListener<MessageBoxArgs>("SHOW_MSG_BOX", FillData);

        Messenger.AddListener("LUABINDER_COMPLETE", OnLuaBinderComplete);
    }

    private void OnLuaBinderComplete()
    {
        Hide();
        // Once the binder completes, later SHOW_MSG_BOX events no longer reach this box.
        RemoveListener();
    }

    private MessageBoxArgs m_msgData;
    protected void FillData(MessageBoxArgs _data)
    {
        Show();
   
        // Stored so the click handlers run the callbacks of the most recent message, and a newer
        // message replaces them.
        m_msgData = _data;
        m_txtContent.text = m_msgData.content;
        m_txtTitle.text = m_msgData.title;
        m_txtLeft.text = m_msgData.txtBtnCancle;
        m_txtRight.text = m_msgData.txtBtnOk;
        // Each listed style sets all three buttons. For example, BOTH turns OK and cancel on and
        // close off. A style not listed here leaves the buttons as the previous message set them.
        switch (m_msgData.style)
        {
            case MessageStytle.OK:
                NGUITools.SetActive(m_btnOk.gameObject, true);
                NGUITools.SetActive(m_btnCancle.gameObject, false);
                NGUITools.SetActive(m_btnClose.gameObject, false);
                break;

            case MessageStytle.CANCALE:
                NGUITools.SetActive(m_btnOk.gameObject, false);
                NGUITools.SetActive(m_btnCancle.gameObject, true);
                NGUITools.SetActive(m_btnClose.gameObject, false);
                break;
            case MessageStytle.OKCLOSE:
                NGUITools.SetActive(m_btnOk.gameObject, true);
                NGUITools.SetActive(m_btnCancle.gameObject, false);
                NGUITools.SetActive(m_btnClose.gameObject, true);
                break;
            case MessageStytle.CANCALECLOSE:
                NGUITools.SetActive(m_btnOk.gameObject, false);
                NGUITools.SetActive(m_btnCancle.gameObject, true);
                NGUITools.SetActive(m_btnClose.gameObject, true);
                break;
            case MessageStytle.BOTH:
                NGUITools.SetActive(m_btnOk.gameObject, true);
                NGUITools.SetActive(m_btnCancle.gameObject, true);
                NGUITools.SetActive(m_btnClose.gameObject, false);
                break;
            case MessageStytle.ALL:
                NGUITools.SetActive(m_btnOk.gameObject, true);
                NGUITools.SetActive(m_btnCancle.gameObject, true);
                NGUITools.SetActive(m_btnClose.gameObject, true);
                break;
        }

        // Re-laid out after the buttons are toggled, so positions follow the current set of active
        // buttons.
        if (uiGrid)
        {
            uiGrid.enabled = true;
            uiGrid.Reposition();
        }
    }

    public void OnClickBtnOk()
    {
        // Hiding first means a callback that raises another message ends with the box shown,
        // because FillData's Show runs after this Hide.
        Hide();
        if (m_msgData.btnOkCall != null)
        {
            m_msgData.btnOkCall();
        }
    }

    public void OnClickBtnCancle()
    {
        Hide();
        if (m_msgData.btnCancleCall != null)
        {
            m_msgData.btnCancleCall();
        }
    }
}
