/*
 * Builds the row template for audio and video entries in the page's list: each row is a
 * three-column grid with a media-type icon, the item's title and a fixed arrow. The row's binding
 * context is the item, so Type and Title bind to it directly. The tap command comes from the
 * collection view's own binding context and receives the tapped item. Converter and style
 * resources are looked up inside the factory, so each created row resolves them again.
 */
using System;
using System.ComponentModel;
using FFImageLoading.Svg.Forms;
using LanroTec.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTec.Views
{
    public partial class ObjectDetailPage : ContentPage
    {
        private DataTemplate CreateAudioVideoTemplate()
        {
            // The factory lambda runs for each row the list creates, so every row gets its own
            // grid, gesture and bindings.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(14, 0, 5, 0)
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The outer columns are fixed at 30 units for the icon and the arrow, and the star
                // column gives the title all remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

                var tapGesture = new TapGestureRecognizer();
                // A plain "NavigateAudioVideoCommand" path would resolve against the row item, so
                // sourcing from collectionView reaches its context instead.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.NavigateAudioVideoCommand", source: collectionView));
                // The "." path passes the whole bound item, not one of its properties, as the
                // command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tapGesture);

                var typeImage = new Image
                {
                    HeightRequest = 40
                };
                Grid.SetRow(typeImage, 0);
                Grid.SetColumn(typeImage, 0);
                // FindResource throws when neither the page nor the application holds the
                // converter key.
                typeImage.SetBinding(Image.SourceProperty,
                    new Binding("Type", converter: (IValueConverter)FindResource("MediaTypeToImageSource")));
                grid.Children.Add(typeImage);

                var titleLabel = new Label
                {
                    Style = (Style)FindResource("TitleStyle"),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(titleLabel, 0);
                Grid.SetColumn(titleLabel, 1);
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
                grid.Children.Add(titleLabel);

                var arrowImage = new SvgCachedImage
                {
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 20,
                    Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("arrow_right.svg"),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(arrowImage, 0);
                Grid.SetColumn(arrowImage, 2);
                grid.Children.Add(arrowImage);

                return new ViewCell
                {
                    View = grid
                };
            });
        }
    }
}
