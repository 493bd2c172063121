/*
 * Loading indicator kinds; LoadingNull, at zero, is the enum's default value.
 */
using UnityEngine;
using UnityEngine.UI;

public enum UILoadType
{
    LoadingNull = 0,
    LoadingCircle = 1,
    LoadingCard = 2,
    LoadingProgress = 3,
}
