/*
 * Builds an alphabetical list of person and location objects from the local database and shows a
 * filtered view of it. ExecuteLoadItemsCommand refills AllItems, sorted by TitleSort, and
 * FilterItems derives CurrentItems from it. FilterItems runs again whenever a type toggle flips or
 * FilterText changes, the latter through the view model's own PropertyChanged event. AllItems is
 * the master list, and CurrentItems is replaced with a new collection each time rather than
 * edited, so filtering before a load yields an empty list.
 */
using LanroTec.Misc;
using LanroTec.Models;
using LanroTec.Services;
using LanroTec.ViewItems;
using Microsoft.AppCenter.Crashes;
using System;
using LanroTec.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace LanroTec.ViewModels
{
    public class AtoZViewModel : BaseViewModel
    {
        /// <summary>
        /// When set, FilterItems drops Location items; the Person flag below does the same for
        /// Person items.
        /// </summary>
        bool _orteFilterIsActive = false;
        bool _personenFilterIsActive = false;
        string _filterText;
        ImpulsDataBase database;
        CachingMediaService cachingMediaService;

        /// <summary>
        /// Master list, cleared and refilled only by ExecuteLoadItemsCommand; FilterItems reads it
        /// but never changes it.
        /// </summary>
        public List<ObjectListItem> AllItems { get; set; }
        private ObservableCollection<ObjectListItem> _currentItems = new ObservableCollection<ObjectListItem>();
        public ICommand LoadItemsCommand { get; set; }
        public ICommand TogglePersonFilterCommand { get; set; }
        public ICommand ToggleOrteFilterCommand { get; set; }

        public ObservableCollection<ObjectListItem> CurrentItems
        {
            get => _currentItems;
            set => SetProperty(ref _currentItems, value);
        }

        public AtoZViewModel()
        {
            cachingMediaService = DependencyService.Get<CachingMediaService>();
            database = DependencyService.Get<ImpulsDataBase>();
            Title = "A-Z";
            AllItems = new List<ObjectListItem>();
            CurrentItems = new ObservableCollection<ObjectListItem>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
            TogglePersonFilterCommand = new Command(async () => await ExecuteTogglePersonFilterCommand());
            ToggleOrteFilterCommand = new Command(async () => await ExecuteToggleOrteFilterCommand());
            // Only FilterText changes are handled here; the toggle commands call FilterItems
            // themselves, so a flag change is not filtered twice.
            PropertyChanged += PropertyChangedHandler;
        }

        void PropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FilterText))
            {
                FilterItems();
            }
        }

        void FilterItems()
        {
            // Two stages: the type toggles first, then a ContainsIgnoreCase match on TitleSort.
            // For example, with the Person filter on and FilterText "mei", only locations whose
            // TitleSort matches "mei" remain; a null or empty FilterText keeps every item that
            // passed the first stage.
            IEnumerable<ObjectListItem> filteredItems = AllItems.Where(o =>
            {
                switch (o.Type)
                {
                    case ImpulsObjectType.Person:
                        return !PersonenFilterIsActive;
                    case ImpulsObjectType.Location:
                        return !OrteFilterIsActive;
                    default:
                        return true;
                }
            }).Where(o => string.IsNullOrEmpty(FilterText) || o.TitleSort.ContainsIgnoreCase(FilterText));
            // A new collection goes through the setter so the bound list receives one property
            // change instead of many item events.
            CurrentItems = new ObservableCollection<ObjectListItem>(filteredItems);
        }

        Task ExecuteTogglePersonFilterCommand()
        {
            // The flag flips before FilterItems runs, so filtering reads the new value.
            PersonenFilterIsActive = !PersonenFilterIsActive;
            FilterItems();
            return Task.CompletedTask;
        }

        Task ExecuteToggleOrteFilterCommand()
        {
            OrteFilterIsActive = !OrteFilterIsActive;
            FilterItems();
            return Task.CompletedTask;
        }

        public bool OrteFilterIsActive
        {
            get => _orteFilterIsActive;
            set => SetProperty(ref _orteFilterIsActive, value);
        }

        public bool PersonenFilterIsActive
        {
            get => _personenFilterIsActive;
            set => SetProperty(ref _personenFilterIsActive, value);
        }

        public string FilterText
        {
            get => _filterText;
            set => SetProperty(ref _filterText, value);
        }

        async Task ExecuteLoadItemsCommand()
        {
            // A second call while a load is running returns at once instead of starting an
            // overlapping load.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Emptying CurrentItems first makes the list appear empty while the database query
                // is running.
                CurrentItems.Clear();

                AllItems.Clear();
                var entries = (await database.GetEntities<ImpulsObject>()).Where(o => o.Type == ImpulsObjectType.Location || o.Type == ImpulsObjectType.Person);
                // The query is lazy, so ObjectDtoToListItem runs inside the foreach. If it throws
                // there, the catch is reached with AllItems only partly filled.
                var items = entries.Select(w => ObjectDtoToListItem(w)).OrderBy(item => item.TitleSort);
                foreach (ObjectListItem item in items)
                    AllItems.Add(item);
                // Refiltering here applies the current toggles and search text to the freshly
                // loaded list.
                FilterItems();
            }
            catch (Exception ex)
            {
                // Errors are reported to App Center and swallowed; the finally block still clears
                // IsBusy.
                Crashes.TrackError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        ObjectListItem ObjectDtoToListItem(ImpulsObject objectDto)
        {
            ObjectListItem item = new ObjectListItem
            {
                Id = objectDto.Id,
                Text = objectDto.Title,
                Description = objectDto.Subtitle,
                ImgSource = cachingMediaService.GetImageSource(objectDto.ThumbRelPath.AddBaseUrl()),
                TitleIconSource = objectDto.Type.GetListIconSource(),
                Type = objectDto.Type
            };

            // TitleSort serves both for sorting and for the text search. For a person it starts
            // with the last name, so Lastname "B", Firstname "A" gives "B A " followed by the
            // subtitle, which sorts under B.
            if (objectDto.Type == ImpulsObjectType.Person)
            {
                item.TitleSort = objectDto.Lastname + " " + objectDto.Firstname + " " + objectDto.Subtitle;
            }
            else if (objectDto.Type == ImpulsObjectType.Location)
            {
                // A location sorts and matches on title, subtitle and sub-subtitle joined by
                // spaces.
                item.TitleSort = objectDto.Title + " " + objectDto.Subtitle + " " + objectDto.Subsubtitle;
            }
            else
            {
                // Only for other types, which the load step never passes in because it keeps
                // persons and locations only.
                item.TitleSort = objectDto.Title;
            }

            // Debug
            Console.WriteLine(
                    item.TitleSort +
                    ": LastName: " + objectDto.Lastname +
                    " FirstName:" + objectDto.Firstname +
                    ": Title: " + objectDto.Title +
                    " Subtitle:" + objectDto.Subtitle +
                    " SubSubtitle:" + objectDto.Subsubtitle +
                    " Type:" + objectDto.Type);

            return item;
        }
    }
}
