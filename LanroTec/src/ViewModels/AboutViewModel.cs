/*
 * Sets the page title and a command that opens a fixed web address through the Xamarin.Essentials
 * Launcher, which hands it to the platform's default handler.
 */
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LanroTec.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            Title = "About";
            OpenWebCommand = new Command(() => Launcher.OpenAsync(new System.Uri("https://xamarin.com/platform")));
        }

        public ICommand OpenWebCommand { get; }
    }
}
