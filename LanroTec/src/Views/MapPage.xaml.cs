/*
 * Hosts a map page whose constructors each create a MapViewModel, make it the binding context and
 * pass it the page's Navigation. The default constructor also adds a MapRegionSelection view built
 * on the same view model; another builds the view model from object ids; the third centers on
 * given coordinates.
 */
using LanroTec.ViewModels;
using LanroTec.Views.ContentViews;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPage : ContentPage
    {
        /// <summary>
        /// Set by every constructor and shared with the binding context and, in the default
        /// constructor, with MapRegionSelection.
        /// </summary>
        MapViewModel vm;

        public MapPage()
        {
            InitializeComponent();
            BindingContext = vm = new MapViewModel();
            // Navigation is assigned only after the view model is constructed.
            vm.Navigation = Navigation;

            MapRegionSelection mapRegionSelection = new MapRegionSelection(vm);
            rootLayout.Children.Add(mapRegionSelection);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public MapPage(IEnumerable<string> objectIds)
        {
            InitializeComponent();
            BindingContext = vm = new MapViewModel(objectIds);
            vm.Navigation = Navigation;
        }

        public MapPage(double lat, double lon)
        {
            InitializeComponent();
            BindingContext = vm = new MapViewModel();
            vm.Navigation = Navigation;
            // Exactly (0, 0) means no position was given; (0, 5) still centers on that point.
            if(lat == 0 && lon == 0)
            {
                vm.CenterMap();
            }
            else
            {
                // Zooms to a 50 meter radius around the given point.
                vm.MapSpan = Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(lat, lon), Xamarin.Forms.Maps.Distance.FromMeters(50));
            }
        }
    }
}
