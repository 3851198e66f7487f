/*
 * Shows a loading overlay. The constructor sets the caller's message, makes the popup visible and
 * starts the spinner straight away.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTec.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingView : ContentView
    {
        public LoadingView(string text)
        {
            InitializeComponent();

            loadingLabel.Text = text;
            popupView.IsVisible = true;
            activityIndicator.IsRunning = true;      
        }
    }
}
