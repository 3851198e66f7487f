using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace LanroTec.CustomControls
{
    /// <summary>
    /// Map whose pins, region and zoom can be bound. The platform renderer draws PinsSource
    /// clustered; Map.Pins stays empty, since the map would draw its entries once more. It
    /// reports the zoom back through <see cref="ZoomLevel"/> and runs
    /// <see cref="ClusterClickedCommand"/> when a cluster is tapped.
    /// </summary>
    public class CustomMap : Map
    {
        public static readonly BindableProperty PinsSourceProperty = BindableProperty.Create(
            nameof(PinsSource), typeof(IEnumerable<CustomPin>), typeof(CustomMap));

        public static readonly BindableProperty MapSpanProperty = BindableProperty.Create(
            nameof(MapSpan), typeof(MapSpan), typeof(CustomMap),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (newValue is MapSpan mapSpan)
                    ((CustomMap)bindable).MoveToRegion(mapSpan);
            });

        public static readonly BindableProperty ZoomLevelProperty = BindableProperty.Create(
            nameof(ZoomLevel), typeof(Distance), typeof(CustomMap), default(Distance), BindingMode.TwoWay);

        public static readonly BindableProperty ClusterClickedCommandProperty = BindableProperty.Create(
            nameof(ClusterClickedCommand), typeof(ICommand), typeof(CustomMap));

        public IEnumerable<CustomPin> PinsSource
        {
            get => (IEnumerable<CustomPin>)GetValue(PinsSourceProperty);
            set => SetValue(PinsSourceProperty, value);
        }

        public MapSpan MapSpan
        {
            get => (MapSpan)GetValue(MapSpanProperty);
            set => SetValue(MapSpanProperty, value);
        }

        /// <summary>
        /// The radius the map currently shows.
        /// </summary>
        public Distance ZoomLevel
        {
            get => (Distance)GetValue(ZoomLevelProperty);
            set => SetValue(ZoomLevelProperty, value);
        }

        public ICommand ClusterClickedCommand
        {
            get => (ICommand)GetValue(ClusterClickedCommandProperty);
            set => SetValue(ClusterClickedCommandProperty, value);
        }
    }
}
