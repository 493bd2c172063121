// Stand-in for NGUI's UITexture: a widget that keeps the texture it shows; nothing is drawn.
using UnityEngine;

public class UITexture : UIWidget
{
    private Texture m_mainTexture;

    public Texture mainTexture
    {
        get { return m_mainTexture; }
        set { m_mainTexture = value; }
    }
}
