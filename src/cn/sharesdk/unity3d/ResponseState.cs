namespace cn.sharesdk.unity3d
{

    /// <summary>
    /// The explicit values 0 to 4 are part of the callback data, so keep them fixed.
    /// </summary>
    public enum ResponseState
    {
        Begin = 0,//开始操作
        Success = 1,//成功
        Fail = 2,//失败
        Cancel = 3,//取消
        BeginUPLoad = 4,
    }
}
