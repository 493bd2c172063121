/*
 * Extend Transform and GameObject with find-or-create helpers: FindChildIf returns a named child
 * or makes an empty one through AddEmptyChild, and FindChildComponentIf then gets or adds a
 * component on that child via GetComponentIf, so these lookups do not return null for a missing
 * child or component.
 */
using UnityEngine;
using LuaInterface;

public static class UnityExtendtions
{
    /// <summary>
    /// 增加空子节点
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public static Transform AddEmptyChild(this Transform trans, string name = "newChild")
    {
        // The new object starts at the scene root; SetParent keeps its world pose, so
        // ResetTransform then zeroes the local pose to place it exactly at the parent's origin.
        var newChildGO = new GameObject(name);
        newChildGO.transform.SetParent(trans);
        newChildGO.transform.ResetTransform();
        newChildGO.layer = trans.gameObject.layer;
        return newChildGO.transform;
    }

    public static void ResetTransform(this Transform trans)
    {
        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;
        trans.localScale = Vector3.one;
    }

    public static Transform GetLastChild(this Transform trans)
    {
        if (trans.childCount > 0)
            return trans.GetChild(trans.childCount - 1);
        return null;
    }

    public static Transform FindChildIf(this Transform trans, string name)
    {
        // An empty name skips Find, so every such call adds another child with an empty name.
        if (!string.IsNullOrEmpty(name))
        {
            var findTrans = trans.Find(name);
            if (findTrans)
            {
                return findTrans;
            }
        }
        return trans.AddEmptyChild(name);
    }

    [NoToLuaAttribute]
    public static T FindChildComponentIf<T>(this Transform trans, string childName) where T : Component
    {
        Transform child = trans.FindChildIf(childName);
        T comp = null;
        if (child)
        {
            comp = child.gameObject.GetComponentIf<T>();
        }
        return comp;
    }

    public static Component GetComponentIf(this GameObject obj, Component comp)
    {
        // comp only supplies its runtime type, so it must be a non-null instance; the component
        // found or added is a different object.
        var newComp = obj.GetComponent(comp.GetType());
        if (newComp == null)
        {
            newComp = obj.AddComponent(comp.GetType());
        }
        return newComp;
    }

    [NoToLuaAttribute]
    public static T GetComponentIf<T>(this GameObject obj) where T : Component
    {
        T comp = obj.GetComponent<T>();
        if (comp == null)
        {
            comp = obj.AddComponent<T>();
        }
        return comp;
    }
}
