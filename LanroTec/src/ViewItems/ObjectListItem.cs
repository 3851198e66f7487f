using LanroTec.Models;
using SQLite;
using Xamarin.Forms;

namespace LanroTec.ViewItems
{
    /// <summary>
    /// Represents an <see cref="ImpulsObject"/> which can be shown in the <see cref="AtoZPage"/> or a <see cref="MapPage"/>.
    /// </summary>
    public class ObjectListItem
    {
        /// <summary>
        /// The <see cref="ImpulsObject"/>'s database id
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }
        /// <summary>
        /// Type of this <see cref="ImpulsObject"/>
        /// </summary>
        public ImpulsObjectType Type { get; set; }
        /// <summary>
        /// Title of this <see cref="ImpulsObject"/>
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// <see cref="ImpulsObject"/> title version that can be repeatedly sorted alphabetically
        /// </summary>
        public string TitleSort { get; set; }
        /// <summary>
        /// Description of this <see cref="ImpulsObject"/>
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Image of this <see cref="ImpulsObject"/>
        /// </summary>
        public ImageSource ImgSource { get; set; }
        /// <summary>
        /// Image url of this <see cref="ImpulsObject"/>
        /// </summary>
        public string ImgUrl { get; set; }
        /// <summary>
        /// Title icon of this <see cref="ImpulsObject"/>
        /// </summary>
        public string TitleIconSource { get; set; }
    }
}
