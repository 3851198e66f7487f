namespace LanroTec.ViewItems
{
    static class SidemenuIdExtensions
    {
        /// <summary>
        /// Is the provided <see cref="SidemenuId"/> a valid primary sidemenu item id.
        /// </summary>
        public static bool IsSidemenuIdPrimary(this SidemenuId id)
        {
            // Every other SidemenuId, such as those of secondary toggle items, counts as
            // non-primary.
            return id == SidemenuId.Karte || id == SidemenuId.AtoZ || id == SidemenuId.Touren;
        }
    }
}
