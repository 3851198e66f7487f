/*
 * Tests the map page: the region overlay, the around-me button, cluster and pin markers, and the
 * info window with its thumbnail. OpenMap opens the map from the side menu, waits until the custom
 * map has four pins, and reaches through the Xamarin.Forms map renderer to its GoogleMap, so the
 * tests read and tap the markers actually drawn. After each tap the tests compare the view model's
 * MapSpan with the expected centre and radius.
 */
using System.IO;
using System.Linq;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Widget;
using LanroTec.CustomControls;
using LanroTec.Droid;
using LanroTec.ViewModels;
using LanroTec.Views;
using LanroTec.Views.ContentViews;
using Xamarin.Forms;
using Xamarin.Forms.Maps.Android;
using Xunit;

namespace LanroTec.Tests
{
    public class MapTests
    {
        static MapPage OpenMap(out MainPage main, out GoogleMap googleMap)
        {
            main = Ui.OpenMainPage();
            Ui.TapMenu(main, "KARTEN");
            var page = Ui.WaitForShown<MapPage>(main);
            var map = Ui.Find<CustomMap>(page);
            // PinsSource is null until the pins are loaded; the null-conditional operator keeps
            // the wait from throwing meanwhile.
            TestPhone.WaitUntil(() => map.PinsSource?.Count() == 4);
            // The renderer and its GoogleMap exist only once the map page is shown, which the line
            // above waits for.
            googleMap = ((MapRenderer)Ui.CurrentActivity.GetRenderer(map)).Control.Map;
            return page;
        }

        /// <summary>
        /// The around-me button is the first ImageButton in the page's title view.
        /// </summary>
        static void AroundMe(MapPage page) => Ui.Tap(Ui.Find<ImageButton>(NavigationPage.GetTitleView(page)));

        /// <summary>
        /// Single throws when no marker or more than one marker has the title, so titles in these
        /// tests must be unique.
        /// </summary>
        static Marker MarkerOf(GoogleMap map, string title) => map.Markers.Single(m => m.Title == title);

        [Fact]
        public void RegionsAroundMeClustersAndPinsLeadAround()
        {
            var page = OpenMap(out var main, out var googleMap);
            var vm = (MapViewModel)page.BindingContext;
            var overlay = Ui.Find<MapRegionSelection>(page);
            // The overlay offers eight region buttons.
            Assert.Equal(8, TestPhone.Descendants(overlay).OfType<CustomButton>().Count());

            AroundMe(page);
            // Around-me runs asynchronously; the span is read only after the view model clears its
            // flag.
            TestPhone.WaitUntil(() => !vm.IsAroundMeRunning);
            Assert.False(overlay.IsVisible);
            Assert.True(Ui.Find<CustomMap>(page).IsShowingUser);
            // Around-me centres the map at latitude 51 with a radius of 150 km and hides the
            // overlay.
            Assert.Equal(51, vm.MapSpan.Center.Latitude);
            Assert.Equal(150, vm.MapSpan.Radius.Kilometers, 3);

            // Cluster markers carry no title; exactly one exists at this zoom.
            var cluster = googleMap.Markers.Single(m => m.Title == null);
            googleMap.TapMarker(cluster);
            // Tapping a cluster zooms in on its position: the radius of 150 km becomes 150 / 16 =
            // 9.375 km.
            Assert.Equal(150.0 / 16, vm.MapSpan.Radius.Kilometers, 3);
            Assert.Equal(cluster.Position.Latitude, vm.MapSpan.Center.Latitude, 6);

            // Around-me hid the overlay, so it is shown again before a region is picked.
            overlay.IsVisible = true;
            Ui.Tap(Ui.Find<CustomButton>(overlay, b => b.Text == "Rheingau"));
            Assert.False(overlay.IsVisible);
            // Picking "Rheingau" closes the overlay and moves the map to latitude 49.999592 with a
            // radius of 5 km.
            Assert.Equal(49.999592, vm.MapSpan.Center.Latitude, 6);
            Assert.Equal(5, vm.MapSpan.Radius.Kilometers, 3);

            var marker = MarkerOf(googleMap, "Brentanohaus");
            googleMap.TapMarker(marker);
            // The marker tap opens its info window, and tapping that window opens the entry's
            // detail page.
            googleMap.TapInfoWindow(marker);
            TestPhone.WaitUntil(() => Ui.Shown(main) is ObjectDetailPage detail && detail.Title == "Brentanohaus");
        }

        [Fact]
        public void MarkersClusterIconsAndInfoWindowAreDrawn()
        {
            var page = OpenMap(out _, out var googleMap);
            AroundMe(page);
            // Four pins are drawn as two markers after around-me: one cluster and one single pin.
            TestPhone.WaitUntil(() => googleMap.Markers.Count == 2);

            // A marker without an icon would be the map's own plain marker for an entry of Map.Pins.
            Assert.All(googleMap.Markers, m => Assert.NotNull(m.Icon));
            // The cluster's icon shows how many pins it holds: 3 of the 4, next to the single
            // "Goethe-Haus" marker.
            Assert.Equal("3", googleMap.Markers.Single(m => m.Title == null).Icon.Bitmap.Text);
            var marker = MarkerOf(googleMap, "Goethe-Haus");
            // A single pin uses the poi_marker drawable as its icon.
            Assert.Equal(Resource.Drawable.poi_marker, marker.Icon.ResourceId);

            googleMap.TapMarker(marker);
            var window = googleMap.InfoWindow;
            Assert.Equal("Goethe-Haus", window.FindViewById<TextView>(Resource.Id.markerLabelTitle).Text);
            Assert.Equal("Frankfurt am Main", window.FindViewById<TextView>(Resource.Id.markerLabelContent).Text);
            // The expected thumbnail is the file the test server hands out, read byte for byte.
            var thumbnail = File.ReadAllBytes(Path.Combine(TestPhone.ServerData, "media/thumbnails/goethehaus.jpg"));
            // The thumbnail is set before the window is shown, on the thread that shows it.
            Assert.Equal(thumbnail, window.FindViewById<ImageView>(Resource.Id.markerIconView).ImageBitmap?.Bytes);
        }
    }
}
