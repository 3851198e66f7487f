using Xamarin.Forms;

namespace LanroTec.CustomControls
{
    /// <summary>
    /// List of the side menu, laid out as a fixed block.
    /// </summary>
    public class NotScrollableListView : ListView
    {
    }
}
