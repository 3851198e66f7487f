/*
 * Builds the row template for a list of expandable sections, where each row shows a title with an
 * arrow and, below them, a description that appears only while the item's Expanded value is true.
 * Tapping a row sends that row's item to the page's expand command, and the bindings then turn the
 * arrow and show or hide the description.
 */
using System.ComponentModel;
using FFImageLoading.Svg.Forms;
using LanroTec.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTec.Views
{
    public partial class ObjectDetailPage : ContentPage
    {
        private DataTemplate CreateSectionTemplate()
        {
            // The factory runs once for each created cell, so every row gets its own grid, gesture
            // and labels.
            return new DataTemplate(() =>
            {
                var grid = new Grid { Margin = new Thickness(14, 0, 5, 0) };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

                var tap = new TapGestureRecognizer();
                // The cell's binding context is the item, so the source is collectionView and the
                // path reaches the command on that view's BindingContext.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ExpandCommand", source: collectionView));
                // The path "." passes the row's item itself as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tap);

                var title = new Label
                {
                    Margin = new Thickness(0, 10),
                    Style = (Style)FindResource("TitleStyle"),
                    VerticalOptions = LayoutOptions.Center
                };
                title.SetBinding(Label.TextProperty, "Title");
                Grid.SetRow(title, 0);
                Grid.SetColumn(title, 0);
                // Spanning columns 0 and 1 gives the title the star width and leaves column 2 to
                // the arrow.
                Grid.SetColumnSpan(title, 2);
                grid.Children.Add(title);

                var arrow = new SvgCachedImage
                {
                    HeightRequest = 20,
                    Source = "arrow_right.svg",
                    VerticalOptions = LayoutOptions.Center
                };
                arrow.SetBinding(VisualElement.RotationProperty, new Binding("Expanded", converter: (IValueConverter)FindResource("ExpandedToRotation")));
                Grid.SetRow(arrow, 0);
                Grid.SetColumn(arrow, 2);
                grid.Children.Add(arrow);

                var description = new Label
                {
                    Margin = new Thickness(0, 0, 0, 20),
                    Style = (Style)FindResource("TextStyle")
                };
                // Both rows have Auto height, so a hidden description leaves row 1 with no height.
                description.SetBinding(VisualElement.IsVisibleProperty, "Expanded");
                description.SetBinding(Label.TextProperty, "Description");
                Grid.SetRow(description, 1);
                Grid.SetColumnSpan(description, 3);
                grid.Children.Add(description);

                return new ViewCell { View = grid };
            });
        }
    }
}
