/*
 * Shows media bound to a supplied view model, and stops playback through it when the page leaves
 * the screen.
 */
using Xamarin.Forms;
using LanroTec.ViewModels;
using Xamarin.Forms.Xaml;

namespace LanroTec.Views
{
    /// <summary>
    /// Page viewing a media.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MediaPlayerPage : ContentPage
    {
        private readonly MediaPlayerViewModel vm;

        /// <summary>
        /// Create a new MediaPlayerPage.
        /// </summary>
        public MediaPlayerPage(MediaPlayerViewModel viewModel)
        {
            // The binding context is set before the XAML loads, so its bindings resolve against
            // the view model at once.
            BindingContext = vm = viewModel;
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            vm.StopCommand.ExecuteAsync();
        }
    }
}
