/*
 * Builds the carousel's item view, a vertical stack with an image bound to the item's ImgSource
 * that sends the tapped item to a command on the carousel's binding context.
 */
using Xamarin.Forms;

namespace LanroTec.Views
{
    [Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/ObjectDetailPage.xaml")]
    public partial class ObjectDetailPage : ContentPage
    {
        private DataTemplate CreateCarouselItemTemplate()
        {
            // The factory runs for each item view created, so every item gets its own layout,
            // recognizer and image.
            return new DataTemplate(() =>
            {
                var itemLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };

                var tapGesture = new TapGestureRecognizer();
                // Each item's BindingContext is the item, so the command is read from
                // carouselView's context instead.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.CarouselViewTappedCommand", source: carouselView));
                // "." passes the tapped item itself as the parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                itemLayout.GestureRecognizers.Add(tapGesture);

                var image = new Image
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Aspect = Aspect.AspectFit,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                image.SetBinding(Image.SourceProperty, new Binding("ImgSource"));
                itemLayout.Children.Add(image);

                return itemLayout;
            });
        }
    }
}
