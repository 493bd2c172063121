// Stand-in for the ShareSDK Unity plug-in (cn.sharesdk.unity3d): the ShareSDK component, the
// share content and the platform ids. Nothing is drawn or sent: each request is recorded in
// Requests with its content, and the share result comes back through shareHandler when the
// host or a test delivers it (DeliverResult), as the SDK calls back when the user has finished.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    /// <summary>Platform ids; JALVERENImplement sends scene 122 as platform 22.</summary>
    public enum PlatformType
    {
        WeChat = 22,
    }

    public class ShareContent
    {
        /// <summary>What was set on this content, by parameter name.</summary>
        public readonly Hashtable Params = new Hashtable();

        public void SetImagePath(string imagePath) { Params["imagePath"] = imagePath; }

        public void SetTitle(string title) { Params["title"] = title; }

        public void SetText(string text) { Params["text"] = text; }

        public void SetUrl(string url) { Params["url"] = url; }

        public void SetShareType(int shareType) { Params["shareType"] = shareType; }

        public void SetTitleUrl(string titleUrl) { Params["titleUrl"] = titleUrl; }
    }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

        /// <summary>One share the game asked for.</summary>
        public class Request
        {
            public int ReqID;
            public string Method;          // "ShowPlatformList" or "ShareContent"
            public PlatformType[] Platforms;
            public PlatformType Platform;
            public ShareContent Content;
            public int X;
            public int Y;
        }

        public EventHandler shareHandler;

        public readonly List<Request> Requests = new List<Request>();

        private int m_NextReqID = 1;

        public int ShowPlatformList(PlatformType[] platforms, ShareContent content, int x, int y)
        {
            return Add(new Request { Method = "ShowPlatformList", Platforms = platforms, Content = content, X = x, Y = y });
        }

        public int ShareContent(PlatformType platform, ShareContent content)
        {
            return Add(new Request { Method = "ShareContent", Platform = platform, Content = content });
        }

        private int Add(Request r)
        {
            r.ReqID = m_NextReqID++;
            Requests.Add(r);
            Debug.Log("ShareSDK " + r.Method + " reqID=" + r.ReqID + " " + MiniJSON.jsonEncode(r.Content == null ? null : r.Content.Params));
            return r.ReqID;
        }

        /// <summary>
        /// Stand-in entry point: the outcome of a share request, as the SDK reports it when the user
        /// has shared (or cancelled, or it failed). Handed to shareHandler on the calling thread.
        /// </summary>
        public void DeliverResult(int reqID, ResponseState state, PlatformType type, Hashtable data)
        {
            if (shareHandler != null)
            {
                shareHandler(reqID, state, type, data);
            }
        }
    }
}
