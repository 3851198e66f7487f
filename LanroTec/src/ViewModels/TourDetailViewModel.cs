/*
 * Shows one tour's stations as a filterable object list, and opens an object's detail page or a
 * map of all stations. The constructor starts LoadItemsAsync on the main thread and keeps its
 * task, and loading fills allItems. Every later change to the filter text or one of the three type
 * flags goes through PropertyChangedHandler to FilterItems, which rebuilds ListItemSource from
 * allItems. OpenMap awaits the load task so its ids are complete.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LanroTec.Models;
using LanroTec.Services;
using LanroTec.Misc;
using Xamarin.Forms;
using LanroTec.Views;
using LanroTec.ViewItems;

namespace LanroTec.ViewModels
{
    public class TourDetailViewModel : BaseViewModel
    {
        private ObservableCollection<ObjectListItem> _listItemSource;
        private bool _showLocationObjects = true;
        private bool _showPaintingObjects = true;
        private bool _showPersonObjects = true;
        private string _filterText;

        private ImpulsDataBase database;
        private CachingMediaService cachingMediaService;
        /// <summary>
        /// Every station that has an object, before filtering; null until LoadItemsAsync finishes.
        /// </summary>
        private List<ObjectListItem> allItems;
        /// <summary>
        /// The load started by the constructor; OpenMap waits for it.
        /// </summary>
        private Task loadItems;
        string tourId;

        public ObservableCollection<ObjectListItem> ListItemSource
        {
            get { return _listItemSource; }
            set { SetProperty(ref _listItemSource, value); }
        }

        public bool ShowLocationObjects
        {
            get { return _showLocationObjects; }
            set { SetProperty(ref _showLocationObjects, value); }
        }

        public bool ShowPaintingObjects
        {
            get { return _showPaintingObjects; }
            set { SetProperty(ref _showPaintingObjects, value); }
        }

        public bool ShowPersonObjects
        {
            get { return _showPersonObjects; }
            set { SetProperty(ref _showPersonObjects, value); }
        }

        public string FilterText
        {
            get { return _filterText; }
            set { SetProperty(ref _filterText, value); }
        }

        public IAsyncCommand<ObjectListItem> ItemSelectedCommand { get; set; }
        public IAsyncCommand ShowTourOnMapCommand { get; set; }
        public ICommand ShowLocationObjectsCommand { get; set; }
        public ICommand ShowPaintingObjectsCommand { get; set; }
        public ICommand ShowPersonObjectsCommand { get; set; }

        public TourDetailViewModel(string tourId, string title)
        {
            this.tourId = tourId;
            Title = title;

            database = DependencyService.Get<ImpulsDataBase>();
            cachingMediaService = DependencyService.Get<CachingMediaService>();

            _listItemSource = new ObservableCollection<ObjectListItem>();
            ItemSelectedCommand = new AsyncCommand<ObjectListItem>(ItemSelected);
            ShowTourOnMapCommand = new AsyncCommand(OpenMap);
            ShowLocationObjectsCommand = new Command(ToggleLocationObjects);
            ShowPaintingObjectsCommand = new Command(TogglePaintingObjects);
            ShowPersonObjectsCommand = new Command(TogglePersonObjects);

            // Because the view model subscribes to its own PropertyChanged, the toggle commands
            // and a bound filter text only have to set a property to trigger a refilter.
            PropertyChanged += PropertyChangedHandler;

            // Loads on the main thread that shows the list; until it completes allItems is null, so
            // FilterItems does nothing and OpenMap waits for it.
            loadItems = Device.InvokeOnMainThreadAsync(LoadItemsAsync);
        }

        private async Task OpenMap()
        {
            await loadItems;
            // The map gets the ids of every loaded station, whatever the current filter.
            var ids = allItems.Select(item => item.Id).ToList();


            await Navigation.PushAsync(new MapPage(ids));
        }

        private void PropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(FilterText):
                case nameof(ShowLocationObjects):
                case nameof(ShowPaintingObjects):
                case nameof(ShowPersonObjects):
                    // Reached before loading finishes if a filter is set early; LoadItemsAsync then
                    // filters once it is done.
                    FilterItems();
                    break;
            }
        }

        private void ToggleLocationObjects()
        {
            ShowLocationObjects = !ShowLocationObjects;
        }

        private void TogglePaintingObjects()
        {
            ShowPaintingObjects = !ShowPaintingObjects;
        }

        private void TogglePersonObjects()
        {
            ShowPersonObjects = !ShowPersonObjects;
        }

        private async Task ItemSelected(ObjectListItem selectedItem)
        {
            // The string Id is parsed as an integer; a non-numeric Id throws FormatException from
            // the command.
            await Navigation.PushAsync(new ObjectDetailPage(new ObjectDetailViewModel(int.Parse(selectedItem.Id), selectedItem.Text)));
        }

        async Task LoadItemsAsync()
        {
            // Stations are fetched by tour, then each station's object is looked up with its own
            // query, one after another.
            var stations = await database.GetQueryable<ImpulsTourStation>().Where(s => s.FK_Tour == tourId).ToListAsync();

            foreach (var station in stations)
            {
                station.ImpulsObject = await database.GetQueryable<ImpulsObject>().Where(obj => obj.Id == station.FK_Objekt).FirstOrDefaultAsync();
            }

            // The null-conditional keeps stations with no object at this step; the next step
            // removes them.
            stations = stations.Where(s => s.ImpulsObject?.Type != ImpulsObjectType.Painting).ToList();

            allItems = stations.Where(station => station.ImpulsObject != null).Select(CreateObjectViewModelItem).ToList();

            // Filters once the data is in, which also applies any filter changes made while
            // loading.
            FilterItems();
        }

        private void FilterItems()
        {
            // Returns early while loading has not finished, leaving the list empty.
            if (allItems == null) return;

            // An item passes only if its type's flag is on and FilterText is blank or found in its
            // Text or Description. Example: with ShowPersonObjects false and FilterText "dom",
            // only Location items whose title or subtitle contains it remain. Types other than the
            // three never pass.
            var filteredItems = allItems.Where(item =>
                (item.Type == ImpulsObjectType.Location && ShowLocationObjects) ||
                (item.Type == ImpulsObjectType.Painting && ShowPaintingObjects) ||
                (item.Type == ImpulsObjectType.Person && ShowPersonObjects))
                .Where(item => string.IsNullOrWhiteSpace(FilterText) || item.Text.ContainsIgnoreCase(FilterText) || item.Description.ContainsIgnoreCase(FilterText))
                .ToList();

            // A new collection replaces the old one, so the view receives one property change
            // instead of per-item notifications.
            ListItemSource = new ObservableCollection<ObjectListItem>(filteredItems);
        }

        /// <summary>
        /// Needs a non-null ImpulsObject, which the filter in LoadItemsAsync ensures; the thumbnail
        /// source comes from the caching service.
        /// </summary>
        ObjectListItem CreateObjectViewModelItem(ImpulsTourStation station)
        {
            return new ObjectListItem
            {
                Id = station.ImpulsObject.Id,
                Description = station.ImpulsObject.Subtitle,
                Text = station.ImpulsObject.Title,
                Type = station.ImpulsObject.Type,
                ImgSource = cachingMediaService.GetImageSource(station.ImpulsObject.ThumbAbsPath)
            };
        }
    }
}
