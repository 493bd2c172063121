/// <summary>
/// Toolbar position and transition edge choices; edge None is zero, the default.
/// </summary>
public enum UniWebViewToolbarPosition
{
    Top = 0,
    Bottom = 1,
}

public enum UniWebViewTransitionEdge
{
    None = 0,
    Top = 1,
    Left = 2,
    Bottom = 3,
    Right = 4,
}
