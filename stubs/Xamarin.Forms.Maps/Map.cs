// Stand-in for Xamarin.Forms.Maps: the map control, its pins and the geometry types the app uses.
// Position, Distance and MapSpan compute real geometry; drawing is left to a platform renderer.
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public enum MapType { Street, Satellite, Hybrid }

    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public class Map : View
    {
        public static readonly BindableProperty IsShowingUserProperty =
            BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);
        public static readonly BindableProperty MapTypeProperty =
            BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);
        public static readonly BindableProperty MoveToLastRegionOnLayoutChangeProperty =
            BindableProperty.Create(nameof(MoveToLastRegionOnLayoutChange), typeof(bool), typeof(Map), true);

        public bool IsShowingUser { get => (bool)GetValue(IsShowingUserProperty); set => SetValue(IsShowingUserProperty, value); }
        public MapType MapType { get => (MapType)GetValue(MapTypeProperty); set => SetValue(MapTypeProperty, value); }
        public bool MoveToLastRegionOnLayoutChange { get => (bool)GetValue(MoveToLastRegionOnLayoutChangeProperty); set => SetValue(MoveToLastRegionOnLayoutChangeProperty, value); }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        /// <summary>The region the map was last moved to.</summary>
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// Here VisibleRegion takes the requested span at once. In Xamarin.Forms.Maps, MoveToRegion
        /// only asks the renderer to move the map, and the renderer sets VisibleRegion once the map
        /// has moved, so the two can differ.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }

    public class PinClickedEventArgs : EventArgs
    {
        public bool HideInfoWindow { get; set; }
    }

    public class Pin : Element
    {
        /// <summary>
        /// These are plain properties here, so setting them raises no PropertyChanged and they
        /// cannot be data-bound. In Xamarin.Forms.Maps they are bindable properties.
        /// </summary>
        public string Label { get; set; }
        public string Address { get; set; }
        public PinType Type { get; set; }
        public Position Position { get; set; }

        public event EventHandler<PinClickedEventArgs> InfoWindowClicked;

        /// <summary>Called by the platform when the pin's info window is tapped.</summary>
        public bool SendInfoWindowClick()
        {
            var args = new PinClickedEventArgs();
            InfoWindowClicked?.Invoke(this, args);
            return args.HideInfoWindow;
        }
    }

    public struct Position : IEquatable<Position>
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            Longitude = Math.Min(Math.Max(longitude, -180.0), 180.0);
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public bool Equals(Position other) => Latitude == other.Latitude && Longitude == other.Longitude;
        public override bool Equals(object obj) => obj is Position other && Equals(other);
        public override int GetHashCode() => (Latitude, Longitude).GetHashCode();
        public static bool operator ==(Position left, Position right) => left.Equals(right);
        public static bool operator !=(Position left, Position right) => !left.Equals(right);
    }

    public struct Distance : IEquatable<Distance>
    {
        const double MetersPerKilometer = 1000.0;

        public Distance(double meters) { Meters = meters; }

        public double Meters { get; }
        public double Kilometers => Meters / MetersPerKilometer;

        public static Distance FromMeters(double meters) => new Distance(meters);
        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * MetersPerKilometer);

        public bool Equals(Distance other) => Meters == other.Meters;
        public override bool Equals(object obj) => obj is Distance other && Equals(other);
        public override int GetHashCode() => Meters.GetHashCode();
        public static bool operator ==(Distance left, Distance right) => left.Equals(right);
        public static bool operator !=(Distance left, Distance right) => !left.Equals(right);
    }

    /// <summary>A region given by its centre and its height and width in degrees.</summary>
    public sealed class MapSpan : IEquatable<MapSpan>
    {
        const double EarthRadiusKm = 6371.0;
        const double KmPerDegree = 2 * Math.PI * EarthRadiusKm / 360.0;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, 8.993216059187306E-06), 90.0);
            LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, 8.993216059187306E-06), 180.0);
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        /// <summary>Half the smaller side of the region.</summary>
        public Distance Radius
        {
            get
            {
                double latKm = LatitudeDegrees * KmPerDegree;
                double lonKm = LongitudeDegrees * KmPerDegree * Math.Cos(Center.Latitude * Math.PI / 180.0);
                return Distance.FromKilometers(Math.Min(latKm, lonKm) / 2);
            }
        }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            double latDegrees = 2 * radius.Kilometers / KmPerDegree;
            double lonDegrees = 2 * radius.Kilometers / (KmPerDegree * Math.Cos(center.Latitude * Math.PI / 180.0));
            return new MapSpan(center, latDegrees, lonDegrees);
        }

        public bool Equals(MapSpan other) =>
            !(other is null) && Center == other.Center && LatitudeDegrees == other.LatitudeDegrees && LongitudeDegrees == other.LongitudeDegrees;
        public override bool Equals(object obj) => Equals(obj as MapSpan);
        public override int GetHashCode() => (Center, LatitudeDegrees, LongitudeDegrees).GetHashCode();
        public static bool operator ==(MapSpan left, MapSpan right) => left is null ? right is null : left.Equals(right);
        public static bool operator !=(MapSpan left, MapSpan right) => !(left == right);
    }
}
