// Stand-in for NGUI's UIWidget: depth, colour and the collider flag are kept as state; nothing is
// drawn and no collider exists, so ResizeCollider only records that the collider follows the widget.
using UnityEngine;

public class UIWidget : UIRect
{
    public delegate void OnDimensionsChanged();
    public delegate void OnPostFillCallback();
    public delegate void HitCheck();

    private int m_depth;
    private Color m_color = Color.white;

    public bool autoResizeBoxCollider;

    /// <summary>Set by ResizeCollider while autoResizeBoxCollider is on.</summary>
    public bool colliderResized;

    public int depth
    {
        get { return m_depth; }
        set { m_depth = value; }
    }

    public Color color
    {
        get { return m_color; }
        set { m_color = value; }
    }

    public void ResizeCollider()
    {
        colliderResized = autoResizeBoxCollider;
    }
}
