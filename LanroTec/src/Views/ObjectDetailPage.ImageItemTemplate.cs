using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.ComponentModel;

namespace LanroTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ObjectDetailPage : ContentPage
    {
        private DataTemplate CreateImageItemTemplate()
        {
            // The lambda runs each time a cell is created from the template, so every cell gets
            // its own grid, gesture recognizer and bindings.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(14, 0, 14, 20)
                };
                // The image row is fixed at 300 units so all images share one height; the two
                // label rows size to their text.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(300) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var tapGesture = new TapGestureRecognizer();
                // Using collectionView as source makes the path resolve against its BindingContext
                // rather than the item, which is the cell's own context.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.ImageTappedCommand", source: collectionView));
                // The path "." passes the whole item as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tapGesture);

                var image = new Image
                {
                    Aspect = Aspect.AspectFit,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(image, 0);
                image.SetBinding(Image.SourceProperty, new Binding("ImgSource"));
                grid.Children.Add(image);

                var titleLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Style = FindStaticResource("SubTextStyle") as Style
                };
                Grid.SetRow(titleLabel, 1);
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
                grid.Children.Add(titleLabel);

                var copyrightLabel = new Label
                {
                    FontAttributes = FontAttributes.Italic,
                    FontSize = 10,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                Grid.SetRow(copyrightLabel, 2);
                copyrightLabel.SetBinding(Label.TextProperty, new Binding("Copyright", stringFormat: "© {0}"));
                grid.Children.Add(copyrightLabel);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Page resources win over application resources for the same key. A missing key yields
        /// null, and the "as Style" cast then leaves the title label unstyled.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
