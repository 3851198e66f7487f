using System.Threading.Tasks;
using LanroTec.ViewItems;
using LanroTec.Views;
using Xamarin.Forms;

namespace LanroTec.Misc
{
    /// <summary>
    /// Navigation that does not belong to one page: side menu sections and the way back to the
    /// intro page.
    /// </summary>
    public static class Navigator
    {
        /// <summary>
        /// Shows the section in the MainPage; nothing happens while another page is the main page.
        /// </summary>
        public static async Task NavigateSidemenu(SidemenuId sidemenuId)
        {
            if (Application.Current?.MainPage is MainPage mainPage)
            {
                await mainPage.NavigateFromMenu(sidemenuId);
            }
        }

        public static Task NavigateBackToIntroPage()
        {
            Application.Current.MainPage = new IntroPage();
            return Task.CompletedTask;
        }
    }
}
