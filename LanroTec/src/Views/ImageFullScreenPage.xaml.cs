/*
 * Displays the given image full screen; tapping it pops the top modal page, and the page
 * broadcasts ALLOW_ROTATION when built and LOCK_ROTATION when it disappears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageFullScreenPage : ContentPage
    {
        public ImageFullScreenPage(ImageSource source)
        {
            InitializeComponent();

            // The image element comes from the XAML, so this must follow InitializeComponent.
            image.Source = source;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                Navigation.PopModalAsync();
            };

            image.GestureRecognizers.Add(tap);

            MessagingCenter.Send(this, "ALLOW_ROTATION");
        }

        protected override void OnDisappearing()
        {
            // Pairs with the constructor's ALLOW_ROTATION message.
            MessagingCenter.Send(this, "LOCK_ROTATION");
            base.OnDisappearing();
        }
    }
}
