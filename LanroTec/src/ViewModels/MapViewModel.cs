/*
 * Turns location objects from the local database into map pins and steers the visible region by
 * replacing MapSpan. Both constructors queue pin loading on the main thread. The parameterless one
 * first centers on a fixed region, while the one taking ids keeps only those objects and then fits
 * the span around the resulting pins. Cluster taps zoom in around the tapped point, and the
 * around-me command centers on the device with a radius that reaches the third-nearest pin.
 * Fitting and around-me both read PinsSource, so they depend on pin loading having finished.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LanroTec.CustomControls;
using LanroTec.Models;
using LanroTec.Services;
using LanroTec.Views;
using LanroTec.Views.ContentViews;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Location = Xamarin.Essentials.Location;

namespace LanroTec.ViewModels
{
    public class MapViewModel : BaseViewModel
    {
        bool _showUserLocation;
        List<CustomPin> pins;
        private MapSpan _mapSpan;
        private Distance _zoomLevel;
        ImpulsDataBase database;
        bool _isAroundMeRunning;

        public bool ShowUserLocation
        {
            get => _showUserLocation;
            set => SetProperty(ref _showUserLocation, value);
        }

        private ObservableCollection<CustomPin> _pinsSource = new ObservableCollection<CustomPin>();

        public ObservableCollection<CustomPin> PinsSource
        {
            get => _pinsSource;
            set => SetProperty(ref _pinsSource, value);
        }

        public MapSpan MapSpan
        {
            get => _mapSpan;
            set => SetPropertyNoEqualityCheck(ref _mapSpan, value);
        }

        public Distance ZoomLevel
        {
            get => _zoomLevel;
            set => SetPropertyNoEqualityCheck(ref _zoomLevel, value);
        }

        public MapViewModel()
        {
            database = DependencyService.Get<ImpulsDataBase>();
            // The can-execute check reads IsAroundMeRunning, so the command is disabled while a
            // location lookup runs.
            AroundMeCommand = new Command(async () => await AroundMe(), () => !IsAroundMeRunning);
            ClusterClickedCommand = new Command<ClusterClickedEventArgs>(ClusterClicked);

            ShowUserLocation = false;
            // A fixed 50 km starting view is shown until the pins arrive.
            CenterMap();
            // Pins are loaded after the constructor returns, on the main thread that shows them.
            // PinsSource is replaced when loading finishes.
            Device.BeginInvokeOnMainThread(async () => await CreatePinsAsync());
        }

        public MapViewModel(IEnumerable<string> objectIds)
        {
            database = DependencyService.Get<ImpulsDataBase>();
            AroundMeCommand = new Command(async () => await AroundMe(), () => !IsAroundMeRunning);
            ClusterClickedCommand = new Command<ClusterClickedEventArgs>(ClusterClicked);
            ShowUserLocation = false;
            // This constructor does not center the map; MapSpan stays unset until CreatePinsAsync
            // fits it to the loaded pins.
            Device.BeginInvokeOnMainThread(async () => await CreatePinsAsync(objectIds));
        }

        public void CenterMap()
        {
            // Also the fallback when a fit finds no pins.
            MapSpan = MapSpan.FromCenterAndRadius(new Position(50.0, 8.5), Distance.FromKilometers(50));
        }

        public async Task CreatePinsAsync(IEnumerable<string> objectIds = null)
        {
            // All objects are loaded and then filtered in memory; objectIds is searched linearly
            // for each object.
            List<ImpulsObject> entries = await database.GetEntities<ImpulsObject>();
            if (objectIds != null)
            {
                entries = entries.Where(obj => objectIds.Contains(obj.Id)).ToList();
            }

            // Only Location objects become pins, and objects whose coordinates fail to parse come
            // back as null and are dropped.
            pins = entries.
                Where(dto => dto.Type == ImpulsObjectType.Location)
                .Select(dto => CreateCustomPin(dto))
                .Where(pin => pin != null).ToList();
            // PinsSource is replaced rather than edited, so a bound map sees one property change
            // for the whole pin set.
            PinsSource = new ObservableCollection<CustomPin>(pins);
            if (objectIds != null)
            {
                // Only the id-restricted map is fitted to its pins; the full map keeps its
                // starting view.
                SetMapspanToShowAllPins();
            }
        }

        private void ClusterClicked(ClusterClickedEventArgs args)
        {
            // The zoom level is divided by 16. For example, 80 km becomes a 5 km radius around the
            // tapped cluster. This class never assigns ZoomLevel itself.
            Distance zoomLevel = Distance.FromKilometers(ZoomLevel.Kilometers / 16);
            MapSpan = MapSpan.FromCenterAndRadius(new Position(args.Latitude, args.Longitude), zoomLevel);
        }

        public ICommand AroundMeCommand { get; set; }

        public ICommand ClusterClickedCommand { get; set; }

        public bool IsAroundMeRunning
        {
            get => _isAroundMeRunning;
            set
            {
                // ChangeCanExecute runs after the store, so the command's check sees the new
                // value. Both constructors create AroundMeCommand before anything sets this
                // property.
                SetProperty(ref _isAroundMeRunning, value);
                (AroundMeCommand as Command).ChangeCanExecute();
            }
        }
        /// <summary>
        /// AroundMe hides this overlay when one has been assigned.
        /// </summary>
        public MapRegionSelection Overlay { get; internal set; }

        /// <summary>
        /// Without any pin there is nothing to fit, and the map shows its default view.
        /// </summary>
        private void SetMapspanToShowAllPins()
        {
            if (PinsSource.Count == 0)
            {
                CenterMap();
                return;
            }

            // calculate min and max position
            var sortedPinsAscendingByLatitude = PinsSource.OrderBy(pin => pin.Position.Latitude);
            var sortedPinsAscendingByLongitude = PinsSource.OrderBy(pin => pin.Position.Longitude);
            // Ordering by each axis gives its extremes through First and Last. With a single pin,
            // minimum and maximum are equal and the radius is 0 km.
            double minLatitude = sortedPinsAscendingByLatitude.First().Position.Latitude;
            double minLongitude = sortedPinsAscendingByLongitude.First().Position.Longitude;
            double maxLatitude = sortedPinsAscendingByLatitude.Last().Position.Latitude;
            double maxLongitude = sortedPinsAscendingByLongitude.Last().Position.Longitude;
            // calulate radius
            Distance distance = Distance.FromKilometers(Location.CalculateDistance(minLatitude, minLongitude, maxLatitude, maxLongitude, DistanceUnits.Kilometers));

            // The radius is the full corner-to-corner distance, not half of it, so the pins sit
            // well inside the span. For example, pins at (50, 8) and (51, 9) give center (50.5,
            // 8.5) and a radius of about 130 km.
            Position center = new Position((minLatitude + maxLatitude) / 2, (minLongitude + maxLongitude) / 2);
            MapSpan = MapSpan.FromCenterAndRadius(center, distance);
        }

        private async Task AroundMe()
        {
            // The flag is set first so the command stays disabled for the whole lookup.
            IsAroundMeRunning = true;
            if (Overlay != null)
            {
                Overlay.IsVisible = false;
            }
            // Showing the user location stays on after the method ends; nothing here turns it off.
            ShowUserLocation = true;
            try
            {
                Location location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));
                // With a null location, the current span is left as it is.
                if (location != null)
                {
                    Distance dist = CalculateAroundMeDistance(location);

                    // If the new span equals the current one, its radius grows by 0.001 km, so the
                    // assigned value still differs. For example, 2.5 km becomes 2.501 km.
                    MapSpan mapSpan = MapSpan.FromCenterAndRadius(new Position(location.Latitude, location.Longitude), dist);

                    if (mapSpan == MapSpan)
                        mapSpan = MapSpan.FromCenterAndRadius(mapSpan.Center, Distance.FromKilometers(dist.Kilometers + 0.001));
                    
                    MapSpan = mapSpan;
                }
            }
            catch (Exception ex)
            {
                // Every exception, whether from an unsupported, disabled or denied location or
                // anything else, ends in the same 150 km view around (51, 10).
                if (ex is FeatureNotSupportedException || ex is FeatureNotEnabledException || ex is PermissionException)
                {
                    MapSpan = MapSpan.FromCenterAndRadius(
                        new Position(51, 10), Distance.FromKilometers(150));
                }
                else
                {
                    MapSpan = MapSpan.FromCenterAndRadius(
                        new Position(51, 10), Distance.FromKilometers(150));
                }
            }

            // This line is reached on every path, because the catch swallows all exceptions.
            IsAroundMeRunning = false;
        }

        private Distance CalculateAroundMeDistance(Location location)
        {
            // Index 2 picks the third-nearest pin, so the span reaches at least three pins. For
            // example, distances of 1.2, 3.4 and 5.0 km give a 5 km radius. With fewer than three
            // pins, ElementAt throws and AroundMe falls back to its default view.
            const int pinToCenterIndex = 2;
            var sortedPinsAscendingByDistanceToCenter = PinsSource.OrderBy(pin => 
                Location.CalculateDistance(location, new Location(pin.Position.Latitude, pin.Position.Longitude), DistanceUnits.Kilometers));
            var pinToCenter = sortedPinsAscendingByDistanceToCenter.ElementAt(pinToCenterIndex);

            return Distance.FromKilometers(Location.CalculateDistance(
                location,
                new Location(pinToCenter.Position.Latitude, pinToCenter.Position.Longitude),
                DistanceUnits.Kilometers));
        }

        /// <summary>
        /// The id is parsed as an int, so a non-numeric id throws FormatException.
        /// </summary>
        public async Task MarkerInfoClicked(string id, string title) =>
            await Navigation.PushAsync(new ObjectDetailPage(new ObjectDetailViewModel(int.Parse(id), title)));

        private CustomPin CreateCustomPin(ImpulsObject dto)
        {
            try
            {
                CustomPin pin = new CustomPin
                {
                    ObjectId = dto.Id,
                    Thumbnail = dto.ThumbRelPath,
                    Position = new Position(double.Parse(dto.Latitude, CultureInfo.InvariantCulture), double.Parse(dto.Longitude, CultureInfo.InvariantCulture)),
                    Label = dto.Title,
                    Address = dto.Subtitle,
                    Type = PinType.Place
                };

                // The handler captures this pin, so each info window opens the detail page of its
                // own object.
                pin.InfoWindowClicked += async (s, e) => await MarkerInfoClicked(pin.ObjectId, pin.Label);

                return pin;
            }
            catch (Exception)
            {
                // Any failure, such as an unparsable or missing coordinate, yields null, which
                // CreatePinsAsync filters out.
                return null;
            }
        }
    }
}
