using UnityEngine;

/// <summary>
/// No member is 0, so default(SoundType) names no member; UICLIP implicitly takes 3.
/// </summary>
public enum SoundType
{
    BACKGROUND = 1,   //背景音乐
    EFFECTCLIP = 2,   //音效
    UICLIP,           //UI音效
}
