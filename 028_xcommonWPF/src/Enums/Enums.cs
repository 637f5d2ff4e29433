namespace x.common.WPF.Enums
{
    /// <summary>Art der farbigen Linie einer ColorLineBox.</summary>
    public enum ColorLineStyle
    {
        None,
        Solid,
        Dashed
    }

    /// <summary>Seite, an der die ColorLineBox ihre Linie zeichnet.</summary>
    public enum ColorLineSide
    {
        Left,
        Top,
        Right,
        Bottom
    }

    /// <summary>Wo ein Element im SidebarPanel angeordnet wird, wenn alles zusammen Platz hat.</summary>
    public enum SidebarTotalElementArrangement
    {
        Top,
        Bottom
    }
}
