using LanroTec.Misc;
using LanroTec.Models;
using LanroTec.Services;
using LanroTec.ViewItems;
using LanroTec.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace LanroTec.ViewModels
{
    /// <summary>
    /// ViewModel for <see cref="TourPage"/>
    /// </summary>
    public class TourViewModel 
        : BaseViewModel
    {
        private ObservableCollection<TourListItem> _listItemSource;
        private string _filterText;
        /// <summary>
        /// Both checkboxes start checked, so the first filter pass after loading shows every tour
        /// of type "1" and "2".
        /// </summary>
        private bool _showThemenTouren = true;
        private bool _showSpaziergangTouren = true;
        private readonly ImpulsDataBase database;
        private readonly CachingMediaService cachingMediaService;
        /// <summary>
        /// Full unfiltered list built once by LoadItemsAsync; stays null until loading finishes,
        /// and FilterItems does nothing while it is null.
        /// </summary>
        private List<TourListItem> allItems;

        /// <summary>
        /// Collection of list items the <see cref="TourPage"/> displays.
        /// </summary>
        public ObservableCollection<TourListItem> ListItemSource
        {
            get { return _listItemSource; }
            set { SetProperty(ref _listItemSource, value); }
        }
        /// <summary>
        /// Property to bind the checkbox checked state of the "Themen Touren" checkbox to this <see cref="TourViewModel"/>.
        /// </summary>
        public bool ShowThemenTouren
        {
            get => _showThemenTouren;
            set => SetProperty(ref _showThemenTouren, value);
        }
        /// <summary>
        /// Property to bind the checkbox checked state of the "Spaziergang Touren" checkbox to this <see cref="TourViewModel"/>.
        /// </summary>
        public bool ShowSpaziergangTouren
        {
            get => _showSpaziergangTouren;
            set => SetProperty(ref _showSpaziergangTouren, value);
        }
        /// <summary>
        /// Property to bind the search filter text to this <see cref="TourViewModel"/>.
        /// </summary>
        public string FilterText
        {
            get { return _filterText; }
            set { SetProperty(ref _filterText, value); }
        }
        /// <summary>
        /// Command called when the user selects an item in the list.
        /// </summary>
        public IAsyncCommand<TourListItem> ItemSelectedCommand { get; set; }
        /// <summary>
        /// Command called when the user toggles the visibility of "Spaziergang Touren" in the list.
        /// </summary>
        public ICommand ToggleSpaziergangTourCommand { get; set; }
        /// <summary>
        /// Command called when the user toggles the visibility of "Themen Touren" in the list.
        /// </summary>
        public ICommand ToggleThemenTourCommand { get; set; }

        // Constructor of this ViewModel
        public TourViewModel()
        {
            Title = "Touren";

            // Both services are resolved here, before loading starts, because LoadItemsAsync and
            // CreateTourViewModelItem use them.
            database = DependencyService.Get<ImpulsDataBase>();
            cachingMediaService = DependencyService.Get<CachingMediaService>();

            _listItemSource = new ObservableCollection<TourListItem>();

            ItemSelectedCommand = new AsyncCommand<TourListItem>(ItemSelected);
            ToggleSpaziergangTourCommand = new Command(ToggleSpaziergangTour);
            ToggleThemenTourCommand = new Command(ToggleThemenTour);

            // Subscribing before loading starts means a later change to the filter text or a
            // checkbox rebuilds the list from allItems.
            PropertyChanged += PropertyChangedHandler;

            // Load the tours on the main thread that shows them
            Device.BeginInvokeOnMainThread(async () => await LoadItemsAsync());
        }

        /// <summary>
        /// Called whenever this ViewModel changes a property
        /// </summary>
        private void PropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // When the filter text or a checkbox changes , refresh the list
                case nameof(FilterText):
                case nameof(ShowThemenTouren):
                case nameof(ShowSpaziergangTouren):
                    FilterItems();
                    break;
            }
        }

        /// <summary>
        /// Toggles <see cref="ShowThemenTouren"/>
        /// </summary>
        private void ToggleThemenTour() => ShowThemenTouren = !ShowThemenTouren;
        
        /// <summary>
        /// Toggles <see cref="ShowSpaziergangTouren"/>
        /// </summary>
        private void ToggleSpaziergangTour() => ShowSpaziergangTouren = !_showSpaziergangTouren;

        /// <summary>
        /// Called when the user select an item in the list. Opens the <see cref="TourDetailPage"/>
        /// </summary>
        private async Task ItemSelected(TourListItem selectedItem)
        {
            // Only the id and title are handed over; the detail page has to load the rest itself.
            await Navigation.PushAsync(new TourDetailPage(selectedItem.Id, selectedItem.Title));
        }

        /// <summary>
        /// Loads all <see cref="ImpulsTour"/>s from the <see cref="ImpulsDataBase"/> and builds a <see cref="TourListItem"/>
        /// </summary>
        private async Task LoadItemsAsync()
        {
            var tours = await database.GetEntities<ImpulsTour>();

            foreach (var tour in tours)
            {
                // One query per tour, then one more per station below, so the number of database
                // round trips grows with the total number of stations.
                tour.Stations = await database.GetQueryable<ImpulsTourStation>()
                                              .Where(s => s.FK_Tour == tour.Id)
                                              .ToListAsync();

                foreach (var station in tour.Stations)
                {
                    // FirstOrDefaultAsync yields null when no object matches the station's
                    // FK_Objekt.
                    station.ImpulsObject = await database.GetQueryable<ImpulsObject>()
                                                         .Where(obj => obj.Id == station.FK_Objekt)
                                                         .FirstOrDefaultAsync();
                }

                // Painting stations and stations whose object was not found are removed after
                // loading, so StationCount counts only the remaining stations.
                tour.Stations = tour.Stations.Where(s => s.ImpulsObject != null && s.ImpulsObject.Type != ImpulsObjectType.Painting).ToList();
            }

            // Runs on the main thread, so the ListItemSource assignment inside FilterItems happens
            // there too.
            allItems = tours.Select(CreateTourViewModelItem).ToList();
            FilterItems();
        }
        /// <summary>
        /// Filter the list item source depending on the <see cref="ShowThemenTouren"/> and <see cref="ShowSpaziergangTouren"/> checkboxes and the <see cref="FilterText"/>
        /// </summary>
        private void FilterItems()
        {
            // Guards against filter changes that arrive before loading has finished.
            if (allItems == null) return;

            var filter = allItems.Where(item =>
                                     {
                                         // Only Tourtype "1" (tied to Spaziergang) and "2" (tied
                                         // to Themen) can pass; any other value, null included, is
                                         // always hidden.
                                         if (item.Tourtype == "1" && ShowSpaziergangTouren) return true;
                                         if (item.Tourtype == "2" && ShowThemenTouren) return true;
                                         return false;
                                     })
                                 .Where(item => string.IsNullOrWhiteSpace(FilterText) || item.Title.ContainsIgnoreCase(FilterText))
                                 .ToList();
            // A new collection replaces the old one instead of being edited in place, so
            // SetProperty raises a single change for the whole list.
            ListItemSource = new ObservableCollection<TourListItem>(filter);
        }

        /// <summary>
        /// Maps an <see cref="ImpulsTour"/> to a <see cref="TourListItem"/>
        /// </summary>
        private TourListItem CreateTourViewModelItem(ImpulsTour tour) => new TourListItem
                                                                         {
                                                                             Id          = tour.Id,
                                                                             Duration    = tour.Duration,
                                                                             StationCount= tour.Stations?.Count ?? 0,
                                                                             Title       = tour.Title,
                                                                             Tourtype    = tour.FK_Tourtype,
                                                                             ImgSource   = cachingMediaService.GetImageSource(tour.ThumbAbsPath)
                                                                         };
    }
}
