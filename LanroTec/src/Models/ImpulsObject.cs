using System.Collections.Generic;
using LanroTec.Services;
using SQLite;

namespace LanroTec.Models
{
    public enum ImpulsObjectType
    {
        Person,
        Location,
        Painting
    }

    /// <summary>
    /// A person, location or painting as the content server delivers it. The list of all objects
    /// carries the plain fields; the details of one object bring its pictures, references and videos.
    /// </summary>
    public class ImpulsObject
    {
        [PrimaryKey]
        public string Id { get; set; }
        public ImpulsObjectType Type { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Subsubtitle { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Description { get; set; }
        public string Author { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string ThumbRelPath { get; set; }
        /// <summary>Size of the thumbnail in bytes, as the server reports it.</summary>
        public long ThumbSize { get; set; }
        /// <summary>True once the details of this object are stored.</summary>
        public bool HasDetails { get; set; }

        [Ignore]
        public string ThumbAbsPath => ThumbRelPath.AddBaseUrl();
        [Ignore]
        public List<ImpulsMediaPicture> Images { get; set; }
        [Ignore]
        public List<ImpulsReference> References { get; set; }
        [Ignore]
        public List<ImpulsMediaVideo> Videos { get; set; }
    }
}
