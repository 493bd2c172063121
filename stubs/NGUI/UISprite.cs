// Stand-in for NGUI's UISprite: keeps the name of the sprite it shows; there is no atlas or drawing.
public class UISprite : UIWidget
{
    private string m_spriteName;

    public string spriteName
    {
        get { return m_spriteName; }
        set { m_spriteName = value; }
    }
}
