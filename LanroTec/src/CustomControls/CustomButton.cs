using Xamarin.Forms;

namespace LanroTec.CustomControls
{
    /// <summary>
    /// Button of the map's region overlay.
    /// </summary>
    public class CustomButton : Button
    {
    }
}
