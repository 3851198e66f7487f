/*
 * Picks the display template for each item of a details list from the item's media type. It
 * returns one of seven template properties that are assigned from outside this class, so an unset
 * property yields null.
 */
using LanroTec.Models;
using LanroTec.ViewItems;
using Xamarin.Forms;

namespace LanroTec.TemplateSelector
{
    /// <summary>
    /// Custom Data template selector which uses <see cref="ObjectDetailReference.Type"/> to determine the DataTemplate
    /// </summary>
    public class ObjectDetailsTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TextTemplate { get; set; }
        public DataTemplate PictureTemplate { get; set; }
        public DataTemplate AudioTemplate { get; set; }
        public DataTemplate VideoTemplate { get; set; }
        public DataTemplate ObjectLinkTemplate { get; set; }
        public DataTemplate LogoTemplate { get; set; }
        public DataTemplate InfoBoxTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The cast throws InvalidCastException for any item that is not an
            // ObjectDetailReference; a null item passes the cast but fails when Type is read.
            var templateObject = (ObjectDetailReference)item;

            switch(templateObject.Type)
            {
                case ImpulsMediaType.Picture:
                    return PictureTemplate;
                // Person, Location and Painting all share ObjectLinkTemplate.
                case ImpulsMediaType.Person:
                    return ObjectLinkTemplate;
                case ImpulsMediaType.Text:
                    return TextTemplate;
                case ImpulsMediaType.Logo:
                    return LogoTemplate;
                case ImpulsMediaType.Location:
                    return ObjectLinkTemplate;
                case ImpulsMediaType.Audio:
                    return AudioTemplate;
                case ImpulsMediaType.Video:
                    return VideoTemplate;
                case ImpulsMediaType.Infobox:
                    return InfoBoxTemplate;
                case ImpulsMediaType.Painting:
                    return ObjectLinkTemplate;
            }
            // Media types not listed above fall through to null.
            return null;
        }
    }
}
