/*
 * Writes, copies, deletes and reads local files, creating the parent folders before any write.
 * ShearOutFile is a coroutine: it copies plain paths at once and fetches URL sources with a web
 * request before writing the bytes.
 */
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 文件工具
/// </summary>
public static class FileUtil
{
    /// <summary>
    /// 覆盖写入文本文件（目录不存在时先建目录）
    /// </summary>
    public static void CoverFile(string path, string content)
    {
        CreateFolderForFile(path);
        // The encoding passed here is UTF-8 without a byte-order mark.
        File.WriteAllText(path, content, new UTF8Encoding(false));
    }

    /// <summary>
    /// 为文件建好它所在的目录
    /// </summary>
    public static void CreateFolderForFile(string filePath)
    {
        string folder = Path.GetDirectoryName(filePath);
        // A bare file name has an empty folder part, so nothing is created for it.
        if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
    }

    /// <summary>
    /// 把文件拷贝到 dstPath（覆盖），用 yield return 等待完成。
    /// srcPath 是地址时（Android 的 StreamingAssets 是 jar:file:// 地址）经 UnityWebRequest 读取；
    /// 读不到时写日志，不生成目标文件。
    /// </summary>
    public static IEnumerator ShearOutFile(string srcPath, string dstPath)
    {
        // A source with no scheme is copied synchronously, and the coroutine then ends without
        // waiting a frame.
        if (!srcPath.Contains("://"))
        {
            CreateFolderForFile(dstPath);
            File.Copy(srcPath, dstPath, true);
            yield break;
        }
        UnityWebRequest request = UnityWebRequest.Get(srcPath);
        yield return request.Send();
        // Only request-level errors are checked here; on success the whole downloaded body is
        // written in one call.
        if (request.isError)
        {
            Debug.LogError(string.Format("ShearOutFile {0} failed: {1}", srcPath, request.error));
        }
        else
        {
            CreateFolderForFile(dstPath);
            File.WriteAllBytes(dstPath, request.downloadHandler.data);
        }
        // The request is disposed on both the success and the failure branch.
        request.Dispose();
    }

    public static void DeleteFile(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// 删除目录及其中全部内容
    /// </summary>
    public static void DeleteFolder(string path)
    {
        if (Directory.Exists(path))
        {
            Directory.Delete(path, true);
        }
    }

    /// <summary>
    /// 读取文本文件，文件不存在时返回 null；logMissing 为 true 时对不存在的文件写错误日志
    /// （LuaManager 先判断了文件存在，传 false）
    /// </summary>
    public static string ReadFile(string path, bool logMissing)
    {
        if (!File.Exists(path))
        {
            if (logMissing)
            {
                Debug.LogError("ReadFile not found: " + path);
            }
            return null;
        }
        // The file is read as UTF-8 to match CoverFile.
        return File.ReadAllText(path, Encoding.UTF8);
    }
}
