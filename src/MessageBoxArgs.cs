/*
 * Holds the text, button labels, style and the two click callbacks for a box, with no logic of its
 * own.
 */
using System;

/// <summary>
/// 弹窗参数：MessageBox（窗口版）和 HotUpdateMessageBox（热更新版）都按它填内容、按钮文字和按钮样式，
/// 点确定/取消时调用对应的回调。
/// </summary>
public class MessageBoxArgs
{
    public string content;

    public string title;

    public string txtBtnOk;

    public string txtBtnCancle;

    public MessageStytle style;

    public Action btnOkCall;

    public Action btnCancleCall;
}
