/*
 * Shows an image on this object's UITexture, either downloaded or local. SetUrl cancels any
 * running download and starts a coroutine that retries up to the given count, stopping at the
 * first response that decodes into a texture. Relative URLs are prefixed with a shared static
 * server address, which therefore has to be set before they are used.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 网络图片（头像等）：SetUrl 下载图片字节，做成 Texture2D 交给同一物体上的 UITexture 显示。
/// 相对地址拼在 SetHttpServer 设置的服务器地址后面；SetTexture 换成本地/Resources 里的图片。
/// </summary>
public class LoadWebImage : MonoBehaviour
{
    private static string s_httpServer = string.Empty;

    public string m_url;

    private Coroutine m_loading;

    public static void SetHttpServer(string server)
    {
        // Null is stored as empty, so relative URLs are then used unchanged.
        s_httpServer = server ?? string.Empty;
    }

    public void SetUrl(string url)
    {
        SetUrl(url, 1);
    }

    /// <summary>
    /// times：最多尝试下载的次数（失败后重试），少于 1 按 1 次算。
    /// </summary>
    public void SetUrl(string url, int times)
    {
        m_url = url;
        // The previous download is stopped so that a slower earlier image cannot overwrite the
        // newer one.
        if (m_loading != null) StopCoroutine(m_loading);
        m_loading = null;
        // An empty URL only cancels; the texture already shown stays.
        if (string.IsNullOrEmpty(url)) return;
        m_loading = StartCoroutine(Load(GetFullUrl(url), Mathf.Max(1, times)));
    }

    /// <summary>
    /// 显示本地图片：先按文件路径读，没有文件再从 Resources 取。
    /// </summary>
    public void SetTexture(string path)
    {
        if (File.Exists(path))
        {
            // The 2×2 size is only a start value, because LoadImage resizes the texture to the
            // image.
            Texture2D tex = new Texture2D(2, 2);
            if (tex.LoadImage(File.ReadAllBytes(path))) Show(tex);
            return;
        }
        Texture2D res = Resources.Load(path, typeof(Texture2D)) as Texture2D;
        if (res != null) Show(res);
    }

    private static string GetFullUrl(string url)
    {
        if (url.Contains("://")) return url;
        return s_httpServer + url;
    }

    private IEnumerator Load(string url, int times)
    {
        for (int i = 0; i < times; i++)
        {
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.Send();
            // Any status other than 200 counts as a failed attempt.
            bool ok = !request.isError && request.responseCode == 200;
            byte[] data = ok ? request.downloadHandler.data : null;
            request.Dispose();
            if (data != null)
            {
                Texture2D tex = new Texture2D(2, 2);
                if (tex.LoadImage(data))
                {
                    Show(tex);
                    break;
                }
            }
            // Each failed attempt logs, and the next attempt starts at once with no delay.
            Debug.LogWarning("LoadWebImage failed: " + url);
        }
        m_loading = null;
    }

    private void Show(Texture tex)
    {
        UITexture uiTexture = GetComponent<UITexture>();
        // Without a UITexture on this object, the texture is dropped.
        if (uiTexture != null) uiTexture.mainTexture = tex;
    }
}
