using Xamarin.Forms.Maps;

namespace LanroTec.CustomControls
{
    /// <summary>
    /// Pin of an object: its id for the detail page and its thumbnail for the info window.
    /// </summary>
    public class CustomPin : Pin
    {
        public string ObjectId { get; set; }
        /// <summary>
        /// Relative path of the object's thumbnail.
        /// </summary>
        public string Thumbnail { get; set; }
    }
}
