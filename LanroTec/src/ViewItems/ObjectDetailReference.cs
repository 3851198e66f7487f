using LanroTec.Models;
using Xamarin.Forms;

namespace LanroTec.ViewItems
{
    /// <summary>
    /// Represents an <see cref="ImpulsReference"/> in the references list of the object detail page;
    /// its <see cref="Type"/> chooses the template.
    /// </summary>
    public class ObjectDetailReference
    {
        /// <summary>
        /// Id of what the reference shows: the audio, the video or the linked object.
        /// </summary>
        public string Id { get; set; }
        public ImpulsMediaType Type { get; set; }
        public string MediatypeId { get; set; }
        public string Title { get; set; }
        public string Headline { get; set; }
        public string Content { get; set; }
        public string Description { get; set; }
        public int ReferenceOrder { get; set; }
        public string Link { get; set; }
        public string Copyright { get; set; }
        public ImageSource ImgSource { get; set; }
        /// <summary>
        /// Whether an info box shows its description.
        /// </summary>
        public bool Expanded { get; set; }
    }
}
