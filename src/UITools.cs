/*
 * Opens and closes loading windows and message boxes through the UIManager singleton, keyed by
 * fixed prefab paths. The loading calls take an int that is cast to UILoadType. HideLoading must
 * get the same type that ShowLoading used, so that the matching path is closed. LuaShowMsgBox
 * wraps Lua callbacks into the same MessageBoxArgs that ShowMsgBox fills from C# delegates.
 */
using System;
using UnityEngine;
using LuaInterface;


public class UITools
{
    public static void ShowLoading(int type = (int)UILoadType.LoadingCircle,object msg = null,bool isShowContent = true)
    {
        // An int that matches no UILoadType opens nothing.
        switch ((UILoadType)type)
        {
            case UILoadType.LoadingCircle:
                var args = new UILoadingCircleArgs();
                // A non-string msg throws InvalidCastException here, while null becomes an empty
                // message.
                args.msg = msg != null ? (string)msg : string.Empty;
                args.isShowContent = isShowContent;
                SingleMono<UIManager>.Instance.OpenWindowAync("UI/Loading/LoadingCircle", args);
                break;
            case UILoadType.LoadingCard:
                SingleMono<UIManager>.Instance.OpenWindowAync("UI/Loading/LoadingCards", msg);
                break;
            case UILoadType.LoadingProgress:
                // The progress window opens synchronously; the other two open asynchronously.
                SingleMono<UIManager>.Instance.OpenWindowSync("UI/Loading/LoadingProgress", msg);
                break;
        }
    }

    public static void HideLoading(int type = (int)UILoadType.LoadingCircle)
    {
        switch ((UILoadType)type)
        {
            case UILoadType.LoadingCircle:
                SingleMono<UIManager>.Instance.CloseWindow("UI/Loading/LoadingCircle");
                break;
            case UILoadType.LoadingCard:
                SingleMono<UIManager>.Instance.CloseWindow("UI/Loading/LoadingCards");
                break;
            case UILoadType.LoadingProgress:
                SingleMono<UIManager>.Instance.CloseWindow("UI/Loading/LoadingProgress");
                break;
        }
    }

    public static void LuaShowMsgBox(string content, string title = "", string btnSureTxt = "确 定", string btnCancleTxt = "取 消",
        LuaFunction sureCall = null, LuaFunction cancleCall = null, int style = (int)MessageStytle.ALL)
    {
        var temp = new MessageBoxArgs();
        temp.content = content;
        // Both closures capture the same two parameters. Whichever button runs calls its own
        // function, then disposes both and sets them to null, so each Lua reference is released
        // once and a repeated press calls nothing.
        temp.btnOkCall = () =>
        {
            if (sureCall != null)
            {
                sureCall.Call();
                sureCall.Dispose();
                sureCall = null;
            }
            if (cancleCall != null)
            {
                cancleCall.Dispose();
                cancleCall = null;
            }
        };
        temp.btnCancleCall = () =>
        {
            if (cancleCall != null)
            {
                cancleCall.Call();
                cancleCall.Dispose();
                cancleCall = null;
            }
            if (sureCall != null)
            {
                sureCall.Dispose();
                sureCall = null;
            }
        };

        temp.title = title;
        temp.txtBtnCancle = btnCancleTxt;
        temp.txtBtnOk = btnSureTxt;
        // style arrives as an int so Lua can pass it, and it is cast without a range check.
        temp.style = (MessageStytle)style;
        SingleMono<UIManager>.Instance.OpenWindowSync("UI/Message/MessageBox",temp);
    }

    /// <summary>
    /// NoToLua keeps this overload out of the Lua binding.
    /// </summary>
    [NoToLua]
    public static void ShowMsgBox(string content, string title = "", string btnSureTxt = "确 定",string btnCancleTxt = "取 消",
        Action sureCall = null, Action cancleCall = null, MessageStytle style = MessageStytle.ALL)
    {
        var temp = new MessageBoxArgs();
        temp.content = content;
        temp.btnOkCall = sureCall;        
        temp.btnCancleCall = cancleCall;
        
        temp.title = title;
        temp.txtBtnCancle = btnCancleTxt;
        temp.txtBtnOk = btnSureTxt;
        temp.style = style;
        // Once the bundle manifest is loaded, the box opens through UIManager; before that, the
        // args go out as a SHOW_MSG_BOX message for whichever listener handles it.
        if (ResourcesManager.IsLoadBundlesManifest())
        {
            SingleMono<UIManager>.Instance.OpenWindowsWithResouces("UI/Message/MessageBox", temp);    
        }
        else
        {
            Messenger.Broadcast<MessageBoxArgs>("SHOW_MSG_BOX", temp);
        }
    }

}
