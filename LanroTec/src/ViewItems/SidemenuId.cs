namespace LanroTec.ViewItems
{
    /// <summary>
    /// The sections of the side menu: Karte, AtoZ and Touren are primary items, the others
    /// secondary.
    /// </summary>
    public enum SidemenuId
    {
        Karte,
        AtoZ,
        Touren,
        Info,
        Einstellungen,
        Feedback,
        Impressum,
        Datenschutz
    }
}
