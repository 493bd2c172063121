// Stand-in for NGUI's UIPanel: keeps depth and sorting order and offers the two comparisons NGUI
// sorts panels with. No draw calls are built.
public class UIPanel : UIRect
{
    public delegate void OnGeometryUpdated();
    public delegate void OnClippingMoved();
    public delegate void OnCreateMaterial();

    private int m_depth;
    private int m_sortingOrder;

    public int depth
    {
        get { return m_depth; }
        set { m_depth = value; }
    }

    public int sortingOrder
    {
        get { return m_sortingOrder; }
        set { m_sortingOrder = value; }
    }

    /// <summary>By depth, then by instance id so the order is stable.</summary>
    public static int CompareFunc(UIPanel a, UIPanel b)
    {
        if (a != b && a != null && b != null)
        {
            if (a.m_depth < b.m_depth) return -1;
            if (a.m_depth > b.m_depth) return 1;
            return a.GetInstanceID() < b.GetInstanceID() ? -1 : 1;
        }
        return 0;
    }

    /// <summary>By sorting order, then as CompareFunc.</summary>
    public static int CompareFuncWithSortingOrder(UIPanel a, UIPanel b)
    {
        if (a != b && a != null && b != null)
        {
            if (a.m_sortingOrder < b.m_sortingOrder) return -1;
            if (a.m_sortingOrder > b.m_sortingOrder) return 1;
            return CompareFunc(a, b);
        }
        return 0;
    }
}
