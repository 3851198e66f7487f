namespace LanroTec.Misc
{
    /// <summary>
    /// Message names for MessagingCenter; senders and subscribers use ToString().
    /// </summary>
    public enum MessagingKeys
    {
        Error,
        SidemenuNavigationRequest,
        SidemenuWillNavigate,
        SidemenuDeselectAll,
        ReloadItemsRequest
    }
}
