/*
 * Stores the title and HTML of each web page, one row per ImpulsWebViewId, which sqlite-net keeps
 * as an integer.
 */
using SQLite;

namespace LanroTec.Models
{
    public enum ImpulsWebViewId
    {
        info,
        Datenschutsz,
        Impressum,
        Feedback
    }

    public class ImpulsWebview
    {
        [PrimaryKey]
        public ImpulsWebViewId Id { get; set; }
        public string Title { get; set; }
        public string Html { get; set; }
    }
}
