namespace LanroTec.ViewItems
{
    /// <summary>
    /// MenuItem that opens a page.
    /// </summary>
    public class PrimarySidemenuItem
    : ViewModelItemBase
    {
        /// <summary>
        /// Backing field so SetProperty can notify the menu when the selection changes.
        /// </summary>
        private bool _selected;
        /// <summary>
        /// Id of the item to identify it from the list.
        /// </summary>
        public SidemenuId Id            { get; set; }
        /// <summary>
        /// Title of this item.
        /// </summary>
        public string Title             { get; set; }
        /// <summary>
        /// Secondary line of the title.
        /// </summary>
        public string SubTitle          { get; set; }
        /// <summary>
        /// Image path of the menu icon
        /// </summary>
        public string IconImageSource   { get; set; }
        /// <summary>
        /// Is the items page currently active?
        /// </summary>
        public bool Selected            
        { 
            get => _selected; 
            set => SetProperty(ref _selected, value); 
        }
    }
}
