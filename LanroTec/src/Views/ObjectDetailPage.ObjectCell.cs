/*
 * Loads the page's XAML at runtime and builds, in code, the row shown for each object in the list:
 * a grid with a type icon, a title and a right arrow. Tapping a row runs the navigation command on
 * the list's binding context and passes the row's item. Converters and styles are looked up in
 * page resources first, then application resources. The tap binding uses collectionView as its
 * source, so that field should be set before any cell is created.
 */
using System;
using System.ComponentModel;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTec.Views
{
    public partial class ObjectDetailPage : ContentPage
    {
        void __InitComponentRuntime()
        {
            this.LoadFromXaml(typeof(ObjectDetailPage));
            mainLayout = this.FindByName<AbsoluteLayout>("mainLayout");
            collectionView = this.FindByName<ListView>("collectionView");
        }

        ViewCell CreateObjectCell()
        {
            // The two outer columns are fixed at 30 units and the title column takes the remaining
            // width.
            var grid = new Grid { Margin = new Thickness(14, 0, 5, 0) };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

            var tap = new TapGestureRecognizer();
            // The cell's own context is the item, so the command is reached through the list's
            // BindingContext instead.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.NavigateObjectCommand", source: collectionView));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            grid.GestureRecognizers.Add(tap);

            var typeImage = new Image
            {
                Margin = new Thickness(0, 5, 0, 5),
                Aspect = Aspect.AspectFit,
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.Center
            };
            // The item's Type goes through the converter resource to become the icon source.
            typeImage.SetBinding(Image.SourceProperty, new Binding("Type", converter: FindResource<IValueConverter>("MediaTypeToImageSource")));
            Grid.SetRow(typeImage, 0);
            Grid.SetColumn(typeImage, 0);
            grid.Children.Add(typeImage);

            var titleLabel = new Label
            {
                Style = FindResource<Style>("TitleStyle"),
                VerticalOptions = LayoutOptions.Center
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 1);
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

            return new ViewCell { View = grid };
        }

        /// <summary>
        /// If the key is in neither dictionary, the application indexer throws, and a value of
        /// another type fails the cast.
        /// </summary>
        T FindResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }
    }
}
