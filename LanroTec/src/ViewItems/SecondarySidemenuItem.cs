namespace LanroTec.ViewItems
{
    /// <summary>
    /// MenuItem that toggles a setting on the dependant page.
    /// </summary>
    public class SecondarySidemenuItem
    : ViewModelItemBase
    {
        /// <summary>
        /// Backing field so SetProperty can notify the menu when the toggle changes.
        /// </summary>
        private bool _selected;

        /// <summary>
        /// Id of the item to identify it from the list.
        /// </summary>
        public SidemenuId Id     { get; set; }
        /// <summary>
        /// Title of this item.
        /// </summary>
        public string Title      { get; set; }
        /// <summary>
        /// Toggle state
        /// </summary>
        public bool Selected     
        { 
            get => _selected;
            set => SetProperty(ref _selected, value); 
        }
    }
}
