using UnityEngine;

/// <summary>
/// 常用颜色。STR_ 开头的是 NGUI 文字颜色标记 [RRGGBB] 里用的十六进制串，其余是 Color。
/// </summary>
public static class ColorDefine
{
    public static string STR_YELLOW = "FFFF00";

    public static string STR_GREEN = "00FF00";

    public static Color MAGENTA = new Color(1f, 0f, 1f, 1f);

    public static Color RED = new Color(1f, 0f, 0f, 1f);

    public static Color BLACK = new Color(0f, 0f, 0f, 1f);

    /// <summary>
    /// 0xRRGGBB 转成不透明的 Color
    /// </summary>
    public static Color ColorFromRGB(int rgb)
    {
        float r = ((rgb >> 16) & 0xFF) / 255f;
        float g = ((rgb >> 8) & 0xFF) / 255f;
        float b = (rgb & 0xFF) / 255f;
        return new Color(r, g, b, 1f);
    }
}
