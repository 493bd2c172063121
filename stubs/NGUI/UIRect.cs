// Stand-in for NGUI's UIRect (the base of widgets and panels): keeps its four anchors and how
// they update. No layout or drawing happens; the anchors are only state that can be read back.
using UnityEngine;

public class UIRect : MonoBehaviour
{
    public enum AnchorUpdate
    {
        OnEnable,
        OnUpdate,
    }

    [System.Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        /// <summary>The UIRect found on the target by the last ResetAnchors (null if none).</summary>
        public UIRect rect;
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint();

    public AnchorUpdate updateAnchors = AnchorUpdate.OnEnable;

    /// <summary>Looks up again the rect each anchor target carries.</summary>
    public void ResetAnchors()
    {
        foreach (AnchorPoint ap in new[] { leftAnchor, rightAnchor, bottomAnchor, topAnchor })
        {
            ap.rect = ap.target ? ap.target.GetComponent<UIRect>() : null;
        }
    }
}
