/*
 * Display data for one row of the tour list.
 */
using Xamarin.Forms;

namespace LanroTec.ViewItems
{
    public class TourListItem 
    {
        public string Id            { get; set; }
        /// <summary>
        /// Kept as text; the tour list filter matches it against "1" and "2".
        /// </summary>
        public string Tourtype      { get; set; }
        public string Title         { get; set; }
        public string Duration      { get; set; }
        public int StationCount     { get; set; }
        public ImageSource ImgSource{ get; set; } = null;
    }
}
