/*
 * A selection overlay of named regions for a map. The constructor stores the shared MapViewModel
 * and registers this view as its Overlay. Each click handler hides the overlay and writes a fixed
 * center and radius into the view model's MapSpan.
 */
using System;
using LanroTec.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;
namespace LanroTec.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapRegionSelection : ContentView
    {

        /// <summary>
        /// Shared view model that receives the chosen span; it is set once in the constructor and
        /// never replaced.
        /// </summary>
        private readonly MapViewModel mapViewModel;

        public MapRegionSelection(MapViewModel mapViewModel)
        {
            InitializeComponent();
            this.mapViewModel = mapViewModel;
            // Gives the view model a reference to this instance, so the overlay and view model
            // point at each other.
            mapViewModel.Overlay = this;
        }

        

        public void OnKasselClicked(object sender, EventArgs e)
        {
            // Hiding only sets IsVisible, so the view stays in place and becomes visible again
            // when IsVisible is set back to true.
            this.IsVisible = false;
            // FromCenterAndRadius builds a span around the center that covers the given radius, so
            // 10 km gives roughly 20 km across.
            mapViewModel.MapSpan = MapSpan.FromCenterAndRadius(
                new Position(51.316582, 9.47778), Distance.FromKilometers(10.0));
        }
        public void OnMarburgClicked(object sender, EventArgs e)
        {
            this.IsVisible = false;
            mapViewModel.MapSpan = MapSpan.FromCenterAndRadius(
                new Position(50.805223, 8.754829), Distance.FromKilometers(10.0));
        }
        public void OnMainKinzigClicked(object sender, EventArgs e)
        {
            this.IsVisible = false;
            mapViewModel.MapSpan = MapSpan.FromCenterAndRadius(
                new Position(50.18752, 8.980033), Distance.FromKilometers(10.0));
        }
        public void OnTaunusClicked(object sender, EventArgs e)
        {
            this.IsVisible = false;
            mapViewModel.MapSpan = MapSpan.FromCenterAndRadius(
                new Position(50.218447, 8.417828), Distance.FromKilometers(10.0));
        }
        public void OnFrankfurtClicked(object sender, EventArgs e)
        {
            this.IsVisible = false;
            mapViewModel.MapSpan = MapSpan.FromCenterAndRadius(
                new Position(50.112179, 8.6816), Distance.FromKilometers(10.0));
        }
        public void OnKoblenzClicked(object sender, EventArgs e)
        {
            this.IsVisible = false;
            mapViewModel.MapSpan = MapSpan.FromCenterAndRadius(
                new Position(50.359635, 7.5913), Distance.FromKilometers(10.0));
        }
        public void OnRheingauClicked(object sender, EventArgs e)
        {
            this.IsVisible = false;
            // This region uses a 5 km radius, about 10 km across, half the extent of every other
            // region here.
            mapViewModel.MapSpan = MapSpan.FromCenterAndRadius(
                new Position(49.999592, 8.008738), Distance.FromKilometers(5.0));
        }
        public void OnOdenwaldClicked(object sender, EventArgs e)
        {
            this.IsVisible = false;
            mapViewModel.MapSpan = MapSpan.FromCenterAndRadius(
                new Position(49.621383, 8.995193), Distance.FromKilometers(10.0));
        }
    }
}
