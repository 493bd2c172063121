// Stand-in for NGUI's NGUITools: the helpers the game calls, done on the engine stand-in's objects
// (children added as clones under a parent, depths and sorting orders shifted, active state).
using UnityEngine;

public static class NGUITools
{
    /// <summary>A new empty child of parent, at the parent's origin.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject("GameObject");
        Attach(parent, go);
        return go;
    }

    /// <summary>A clone of prefab made a child of parent, at the parent's origin.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        if (prefab == null) return null;
        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (go != null) Attach(parent, go);
        return go;
    }

    private static void Attach(GameObject parent, GameObject go)
    {
        if (parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }
    }

    /// <summary>The component T on go or on the nearest parent holding one.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }

    /// <summary>
    /// Adds adjustment to the depth of every panel under go (hidden ones too); when go holds no
    /// panel, to the depth of every widget under it.
    /// </summary>
    public static void AdjustDepth(GameObject go, int adjustment)
    {
        if (go == null) return;
        UIPanel[] panels = go.GetComponentsInChildren<UIPanel>(true);
        if (panels.Length > 0)
        {
            foreach (UIPanel p in panels) p.depth = p.depth + adjustment;
            return;
        }
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.depth = w.depth + adjustment;
    }

    /// <summary>Adds adjustment to the sorting order of every panel under go.</summary>
    public static void AdjustSortingOrder(GameObject go, int adjustment)
    {
        if (go == null) return;
        foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(true)) p.sortingOrder = p.sortingOrder + adjustment;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }

    /// <summary>True when go exists and is active in the hierarchy.</summary>
    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    /// <summary>Rounds the local positions of t and everything under it to whole pixels.</summary>
    public static void MakePixelPerfect(Transform t)
    {
        if (t == null) return;
        Vector3 p = t.localPosition;
        t.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
        for (int i = 0; i < t.childCount; i++) MakePixelPerfect(t.GetChild(i));
    }

    public static void DestroyImmediate(Object obj)
    {
        if (obj != null) Object.DestroyImmediate(obj);
    }
}
