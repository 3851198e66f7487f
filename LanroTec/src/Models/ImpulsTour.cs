/*
 * Stores tours and their stations with sqlite-net. Each station row links a tour, through FK_Tour,
 * to an object, through FK_Objekt. The unstored Stations and ImpulsObject properties are filled
 * from these keys.
 */
using System.Collections.Generic;
using LanroTec.Services;
using SQLite;

namespace LanroTec.Models
{
    public class ImpulsTour
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Title { get; set; }
        public string Duration { get; set; }
        public string FK_Tourtype { get; set; }
        public string ThumbRelPath { get; set; }

        [Ignore]
        public string ThumbAbsPath => ThumbRelPath.AddBaseUrl();
        [Ignore]
        public List<ImpulsTourStation> Stations { get; set; }
    }

    public class ImpulsTourStation
    {
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }
        /// <summary>
        /// Indexed so that a tour's stations can be found without a full scan.
        /// </summary>
        [Indexed]
        public string FK_Tour { get; set; }
        public string FK_Objekt { get; set; }

        [Ignore]
        public ImpulsObject ImpulsObject { get; set; }
    }
}
