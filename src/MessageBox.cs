/*
 * A window-framework version of the same message box. The framework's OnInitData and
 * OnReOpenWindow both pass their data to FillData, which casts it to MessageBoxArgs. FillData then
 * fills the labels, toggles buttons by style and re-lays out the button grid. The clicks close the
 * window before running the stored callbacks.
 */
using UnityEngine;

public class MessageBox : UIWindow
{

    public UILabel m_txtTitle;

    public UILabel m_txtContent;

    public UIButton m_btnClose;

    public UIButton m_btnCancle;

    public UIButton m_btnOk;

    public UILabel m_txtRight;

    public UILabel m_txtLeft;


    private MessageBoxArgs m_msgData;

    private UIGrid uiGrid;

    public override void OnInitWindow()
    {
    }

    public override void OnOpenWindow()
    {
    }

    /// <summary>
    /// A reopened window is refilled from the new data, replacing the previous message and its
    /// callbacks.
    /// </summary>
    public override void OnReOpenWindow(object _data)
    {
        FillData(_data);
    }

    public void OnClickBtnOk()
    {
        // Closing before the callback lets a callback open another message box without this close
        // undoing it.
        CloseWindow();
        if (m_msgData.btnOkCall != null)
        {
            m_msgData.btnOkCall();
        }
    }

    public void OnClickBtnCancle()
    {
        CloseWindow();
        if (m_msgData.btnCancleCall != null)
        {
            m_msgData.btnCancleCall();
        }
    }

    public override void OnInitData(object _data)
    {
        FillData(_data);
    }

    protected void FillData(object _data)
    {
        // The grid is found once among the OK button's parents and then cached in uiGrid.
        if (uiGrid == null && m_btnClose != null)
        {
            uiGrid = m_btnOk.transform.GetComponentInParent<UIGrid>();
        }
        // A direct cast: data of another type throws InvalidCastException, and null data makes the
        // next line throw NullReferenceException.
        m_msgData = (MessageBoxArgs)_data;
        m_txtTitle.text = m_msgData.title;
        m_txtContent.text = m_msgData.content;
        m_txtLeft.text = m_msgData.txtBtnCancle;
        m_txtRight.text = m_msgData.txtBtnOk;
        // Every listed style sets all three buttons. An unlisted style keeps the previous states.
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

        // Repositioning after toggling keeps the grid matching the buttons now active.
        if (uiGrid != null)
        {
            uiGrid.enabled = true;
            uiGrid.Reposition();
        }
    }
}
