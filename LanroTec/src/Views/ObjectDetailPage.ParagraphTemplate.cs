/*
 * Builds the list cell template for paragraph items: a padded two-row grid with a headline label
 * above a content label, bound to the item's Headline and Content. Label styles are looked up by
 * key, first in the page's resources and then in the application's.
 */
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTec.Views;

public partial class ObjectDetailPage : ContentPage
{
    private DataTemplate CreateParagraphTemplate()
    {
        // The factory runs once per created cell, so each cell gets its own grid and labels.
        return new DataTemplate(() =>
        {
            var grid = new Grid { Padding = new Thickness(14, 0, 14, 20) };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var headlineLabel = new Label { Style = FindStyle("TitleStyle") };
            Grid.SetRow(headlineLabel, 0);
            headlineLabel.SetBinding(Label.TextProperty, "Headline");
            grid.Children.Add(headlineLabel);

            var contentLabel = new Label { Style = FindStyle("TextStyle") };
            Grid.SetRow(contentLabel, 1);
            contentLabel.SetBinding(Label.TextProperty, "Content");
            grid.Children.Add(contentLabel);

            return new ViewCell { View = grid };
        });
    }

    private Style FindStyle(string key)
    {
        // Page resources win when both have the key; a non-Style value returns null.
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value as Style;
        if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            return value as Style;
        // With no match the labels get a null style.
        return null;
    }
}
