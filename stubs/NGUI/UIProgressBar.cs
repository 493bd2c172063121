// Stand-in for NGUI's UIProgressBar and UISlider: keep their value, clamped to 0..1; no drawing.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public delegate void OnDragFinished();

    private float m_value = 1f;

    public float value
    {
        get { return m_value; }
        set { m_value = Mathf.Clamp01(value); }
    }
}

public class UISlider : UIProgressBar
{
}
