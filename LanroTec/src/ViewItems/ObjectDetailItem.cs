using LanroTec.Models;
using System.Collections.Generic;
using Xamarin.Forms;

namespace LanroTec.ViewItems
{
    /// <summary>
    /// Represents a <see cref="ImpulsObject"/> in the <see cref="ObjectDetailPage"/>
    /// </summary>
    public class ObjectDetailItem
    {
        /// <summary>
        /// The ImpulsObject's id.
        /// </summary>
        public string                                 Id            { get; set; }
        /// <summary>
        /// Type of this <see cref="ImpulsObject"/>
        /// </summary>
        public ImpulsObjectType                       Type          { get; set; }
        /// <summary>
        /// Title of this <see cref="ImpulsObject"/>
        /// </summary>
        public string                                 Title         { get; set; }
        /// <summary>
        /// Description of this <see cref="ImpulsObject"/>
        /// </summary>
        public string                                 Description   { get; set; }
        /// <summary>
        /// Author of this <see cref="ImpulsObject"/>
        /// </summary>
        public string                                 Author        { get; set; }
        /// <summary>
        /// Latitude of the <see cref="ImpulsObject"/>'s location
        /// </summary>
        public double                                 Latitude      { get; set; }
        /// <summary>
        /// Longitude of the <see cref="ImpulsObject"/>'s location
        /// </summary>    
        public double                                 Longitude     { get; set; }
        /// <summary>
        /// Items that are displayed in the detail page media carousel
        /// </summary>
        public List<ObjectDetailImageForCarousel>     CarouselItems { get; set; }
        /// <summary>
        /// Items that are displayed in the detail page references list
        /// </summary>
        public List<ObjectDetailReference>            References    { get; set; }
    }
    /// <summary>
    /// Represents an <see cref="ImpulsMediaPicture"/> that is displayed in the media carousel on the <see cref="ObjectDetailPage"/>
    /// </summary>
    public class ObjectDetailImageForCarousel
    {
        /// <summary>
        /// The <see cref="ImpulsMediaPicture"/>'s title
        /// </summary>
        public string       Title       { get; set; }
        /// <summary>
        /// The <see cref="ImpulsMediaPicture"/>'s copyright information
        /// </summary>
        public string       Copyright   { get; set; }
        /// <summary>
        /// The source the image will be loaded from.
        /// </summary>
        public ImageSource  ImgSource   { get; set; }
    }
}
