using UnityEngine;
using AnimationOrTween;

/// <summary>
/// Members up to FADE_OUT take implicit values 0 to 14, so inserting one shifts every later value.
/// </summary>
public enum UIAnimationType
{
    NONE,

    MOVE_BACK ,             //向后移动
    MOVE_FRONT ,            //向前移动

    MOVE_LEFT_IN ,          //向左移动进入
    MOVE_RIGHT_IN ,         //右面移动进入
    MOVE_UP_IN ,            //向上移动进入
    MOVE_DOWN_IN,           //向下移动进入

    MOVE_LEFT_OUT,          //向左移动出去
    MOVE_RIGHT_OUT ,        //向右移动出去
    MOVE_UP_OUT ,           //向上移动出去
    MOVE_DOWN_OUT ,         //向下移动出去

    EJECT ,                 //由快变慢（有缩放效果）
    SHRINK ,                 //弹缩淡入淡出进入

    FADE_IN ,               //淡入
    FADE_OUT ,              //淡出

    /// <summary>
    /// CUSTOM is pinned at 99, so built-in styles added before it leave its value unchanged.
    /// </summary>
    CUSTOM = 99,
}
