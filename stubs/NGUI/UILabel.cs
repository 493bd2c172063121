// Stand-in for NGUI's UILabel: keeps its text and effect settings; nothing is rendered.
using UnityEngine;

/// <summary>
/// Setting text only stores it; NGUI also marks the label changed.
/// </summary>
public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Outline,
    }

    public delegate void ModifierFunc();

    private string m_text = string.Empty;
    private Effect m_effectStyle = Effect.None;
    private Color m_effectColor = Color.black;

    public string text
    {
        get { return m_text; }
        set { m_text = value; }
    }

    public Effect effectStyle
    {
        get { return m_effectStyle; }
        set { m_effectStyle = value; }
    }

    public Color effectColor
    {
        get { return m_effectColor; }
        set { m_effectColor = value; }
    }
}
