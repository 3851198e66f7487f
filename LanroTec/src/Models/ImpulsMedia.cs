/*
 * Defines the media rows stored with sqlite-net: gallery pictures, audio items, videos, and the
 * references listed below an object's description. Rows point to each other through the string
 * keys FK_Object, FK_Id and FK_Picture. Properties marked [Ignore] are not stored; they are either
 * computed or filled later from those keys.
 */
using LanroTec.Services;
using SQLite;

namespace LanroTec.Models
{
    /// <summary>
    /// sqlite-net stores this as its integer value, so the members must keep their order; its
    /// lower-case name also picks the reference's icon file.
    /// </summary>
    public enum ImpulsMediaType
    {
        Picture,
        Text,
        Audio,
        Video,
        Logo,
        Infobox,
        Person,
        Location,
        Painting
    }

    /// <summary>
    /// A picture of an object's gallery (FK_Object set) or of a reference or an audio item.
    /// </summary>
    public class ImpulsMediaPicture
    {
        [PrimaryKey]
        public string Id { get; set; }
        [Indexed]
        public string FK_Object { get; set; }
        public string Title { get; set; }
        public string Copyright { get; set; }
        public string RelPath { get; set; }
        public long Size { get; set; }

        /// <summary>
        /// Computed from RelPath each time it is read, and never stored.
        /// </summary>
        [Ignore]
        public string AbsPath => RelPath.AddBaseUrl();
    }

    public class ImpulsMediaAudio
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Title { get; set; }
        public string Copyright { get; set; }
        public string Description { get; set; }
        public string RelPath { get; set; }
        public long Size { get; set; }
        public string FK_Picture { get; set; }

        /// <summary>
        /// Not stored; it holds the row that FK_Picture names once that row is loaded.
        /// </summary>
        [Ignore]
        public ImpulsMediaPicture Picture { get; set; }
    }

    public class ImpulsMediaVideo
    {
        [PrimaryKey]
        public string Id { get; set; }
        [Indexed]
        public string FK_Object { get; set; }
        public string Title { get; set; }
        public string Copyright { get; set; }
        public string RelPath { get; set; }
        public long Size { get; set; }
    }

    /// <summary>
    /// One entry below an object's description. FK_Id names what it shows: the audio, the video or
    /// the linked object.
    /// </summary>
    public class ImpulsReference
    {
        /// <summary>
        /// The database numbers this on insert, since the class has no other key.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }
        [Indexed]
        public string FK_Object { get; set; }
        public string FK_Id { get; set; }
        public ImpulsMediaType Type { get; set; }
        public string MediatypeId { get; set; }
        public string Title { get; set; }
        public string Headline { get; set; }
        public string Content { get; set; }
        public string Description { get; set; }
        public int ReferenceOrder { get; set; }
        public string Link { get; set; }
        public string FK_Picture { get; set; }

        [Ignore]
        public ImpulsMediaPicture Picture { get; set; }
    }
}
