using System;

/// <summary>
/// 参数检查
/// </summary>
public static class Guard
{
    /// <summary>
    /// 字符串为 null 或空时抛出 ArgumentException
    /// </summary>
    public static void NotEmptyOrNull(string argumentValue, string message)
    {
        if (string.IsNullOrEmpty(argumentValue))
        {
            throw new ArgumentException(message);
        }
    }
}
