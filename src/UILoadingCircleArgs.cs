/*
 * Value-type arguments: a message string and an isShowContent flag.
 */
using UnityEngine;
using UnityEngine.UI;

public struct UILoadingCircleArgs {

    public string msg;
    public bool isShowContent;
}
