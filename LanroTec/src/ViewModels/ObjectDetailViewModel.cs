/*
 * Presents one object, looked up by numeric id, together with its image carousel and its list of
 * related references. GetDataAsync fetches the object through the synchronization service and maps
 * it into an ObjectDetailItem. It sorts the references by their order value and only then copies
 * the results into the bound properties and collections. It must have run before commands that
 * read objectDetailItem, such as ShowOnMap and ExpandReference. The other commands open a map, a
 * media player, nested object details, a full-screen image, an external link or the share sheet,
 * through page navigation or platform services.
 */
using LanroTec.Models;
using LanroTec.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using LanroTec.Misc;
using LanroTec.ViewItems;
using LanroTec.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LanroTec.ViewModels
{
    public class ObjectDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Identifies the object to load and is embedded in the shared link.
        /// </summary>
        public int objectId;
        /// <summary>
        /// Stays null until GetDataAsync succeeds; its References list holds the same reference
        /// objects that ReferenceItems shows.
        /// </summary>
        public ObjectDetailItem objectDetailItem;
        ObjectSynchronizationService objectSynchronizationService;
        CachingMediaService cachingMediaService;

        #region Bindings

        public ICommand ShareImpulsObjektCommand { get; set; }
        public ICommand ExpandCommand { get; set; }
        public ICommand NavigateObjectCommand { get; set; }
        public ICommand NavigateAudioVideoCommand { get; set; }
        public ICommand CarouselViewTappedCommand { get; set; }
        public ICommand ImageTappedCommand { get; set; }
        public ICommand OpenLinkCommand { get; set; }
        public ICommand ShowOnMapCommand { get; set; }

        private string _objectTitle;
        public string ObjectTitle
        {
            get { return _objectTitle; }
            set => SetProperty(ref _objectTitle, value);
        }

        private ObjectDetailImageForCarousel _currentCarouselItem;
        public ObjectDetailImageForCarousel CurrentCarouselItem
        {
            get { return _currentCarouselItem; }
            set => SetProperty(ref _currentCarouselItem, value);
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set => SetProperty(ref _description, value);
        }

        private string _author;
        public string Author
        {
            get { return _author; }
            set => SetProperty(ref _author, value);
        }

       
        /// <summary>
        /// This instance is kept and refilled by GetDataAsync, so bindings to it see item-level
        /// changes.
        /// </summary>
        private ObservableCollection<ObjectDetailImageForCarousel> _carouselItems = new ObservableCollection<ObjectDetailImageForCarousel>();
        public ObservableCollection<ObjectDetailImageForCarousel> CarouselItems
        {
            get
            {
                return _carouselItems;
            }
            set
            {
                SetProperty(ref _carouselItems, value);
            }
        }

        /// <summary>
        /// GetDataAsync refills this collection in place, while ExpandReference replaces it as a
        /// whole.
        /// </summary>
        private ObservableCollection<ObjectDetailReference> _referenceItems = new ObservableCollection<ObjectDetailReference>();
        public ObservableCollection<ObjectDetailReference> ReferenceItems
        {
            get
            {
                return _referenceItems;
            }
            set
            {
                SetProperty(ref _referenceItems, value);
            }
        }

        private ImpulsObjectType _objectType;
        public ImpulsObjectType ObjectType
        {
            get
            {
                return _objectType;
            }
            set
            {
                SetProperty(ref _objectType, value);
            }
        }

        private string _subTitle;

        public string SubTitle
        {
            get { return _subTitle; }
            set => SetProperty(ref _subTitle, value);
        }

        private string _subSubTitle;

        public string SubSubTitle
        {
            get { return _subSubTitle; }
            set => SetProperty(ref _subSubTitle, value);
        }

        #endregion

        /// <summary>
        /// Only command and service wiring happens here; no object data is loaded until
        /// GetDataAsync is called.
        /// </summary>
        public ObjectDetailViewModel(int objectId, string title)
        {
            ExpandCommand = new Command<ObjectDetailReference>(ExpandReference);
            NavigateObjectCommand = new Command<ObjectDetailReference>(async (o) => await NavigateObject(o));
            NavigateAudioVideoCommand = new Command<ObjectDetailReference>(async (o) => await NavigateAudioVideo(o));

            objectSynchronizationService = DependencyService.Get<ObjectSynchronizationService>();
            cachingMediaService = DependencyService.Get<CachingMediaService>();
            ShareImpulsObjektCommand = new AsyncCommand(ShareImpulsObjekt);

            CarouselViewTappedCommand = new Command(async () => await OnCarouselViewTapped());
            ImageTappedCommand = new Command<ObjectDetailReference>(async o => await OnImageTapped(o));
            OpenLinkCommand = new Command<ObjectDetailReference>(async o => await OpenLink(o));
            ShowOnMapCommand = new Command(async () => await ShowOnMap());

            this.objectId = objectId;
            Title = title;
        }

        private async Task ShowOnMap()
        {
            // Uses the coordinates parsed in GetDataAsync; a coordinate that failed to parse was
            // never assigned on objectDetailItem.
            await Navigation.PushAsync(new MapPage(objectDetailItem.Latitude, objectDetailItem.Longitude));
        }

        async Task OpenLink(ObjectDetailReference o)
        {
            try
            {
                // Any link not starting with http, which also covers https, gets an https scheme,
                // so a bare host name becomes an absolute URI; the prefixed value is written back
                // to the reference.
                if (!o.Link.StartsWith("http"))
                {
                    o.Link = "https://" + o.Link;
                }
                await Browser.OpenAsync(new Uri(o.Link), BrowserLaunchMode.SystemPreferred);
            }
            catch(Exception)
            {
                // Any failure, including a null link, a malformed URI or the browser not opening,
                // is reported as a generic error message instead of propagating.
                MessagingCenter.Send(this, MessagingKeys.Error.ToString());
            }
        }

        private async Task OnImageTapped(ObjectDetailReference obj)
        {
            await ShowImage(obj.ImgSource);
        }

        private async Task OnCarouselViewTapped()
        {
            // Shows whichever image CurrentCarouselItem holds at the moment of the tap.
            await ShowImage(CurrentCarouselItem.ImgSource);
        }

        private async Task ShowImage(ImageSource source)
        {
            // Images open modally over the current page rather than on the navigation stack.
            await Navigation.PushModalAsync(new ImageFullScreenPage(source));
        }

        private async Task NavigateAudioVideo(ObjectDetailReference obj)
        {
            // The new view model starts loading and playback on its own as soon as it is built, so
            // pushing the page is all that remains.
            MediaPlayerViewModel viewModel = new MediaPlayerViewModel(obj.Id, obj.Type);
            viewModel.Title = obj.Title;
            await Navigation.PushAsync(new MediaPlayerPage(viewModel));
        }

        private async Task NavigateObject(ObjectDetailReference obj)
        {
            // Reference ids are strings; for object references the id must be numeric, because it
            // is parsed into the int the detail page loads by.
            ObjectDetailViewModel detailVM = new ObjectDetailViewModel(Int32.Parse(obj.Id), obj.Title);
            await Navigation.PushAsync(new ObjectDetailPage(detailVM));
        }

        void ExpandReference(ObjectDetailReference objRef)
        {

            // The toggle changes the shared reference object; a fresh collection is then built
            // from objectDetailItem.References so the list re-renders with the new state. This
            // needs GetDataAsync to have run first.
            objRef.Expanded = !objRef.Expanded;
            ReferenceItems = new ObservableCollection<ObjectDetailReference>(objectDetailItem.References);
        }

        async Task ShareImpulsObjekt()
        {
            // The share request combines fixed text and title with a link that embeds objectId.
            ShareTextRequest request = new ShareTextRequest
            {
                Text = "Schau Dir den folgenden Link aus der App \"Romantik Rhein Main\" an. Er könnte Dich interessieren.",
                Uri = "https://detail-links.example/objekt/" + objectId + "/title",
                Title = "Romantik teilen"
            };

            await Share.RequestAsync(request);
        }

        public async Task<bool> GetDataAsync()
        {
            // A null result sends a navigation request to the A to Z side menu through
            // MessagingCenter, and false tells the caller that nothing was loaded.
            ImpulsObject impulsObject = await objectSynchronizationService.GetObjectSmartly(objectId);
            if (impulsObject == null)
            {
                MessagingCenter.Send(this, MessagingKeys.SidemenuNavigationRequest.ToString(), SidemenuId.AtoZ);
                return false;
            }
            // A local item is built in full and assigned to the field only once complete, so
            // commands never see a half-filled item.
            ObjectDetailItem objectDetailItem = new ObjectDetailItem();

            objectDetailItem.Id = impulsObject.Id;
            objectDetailItem.Type = impulsObject.Type;
            objectDetailItem.Title = impulsObject.Title;
            objectDetailItem.Description = impulsObject.Description;
            objectDetailItem.Author = impulsObject.Author;
            if (impulsObject.Type == ImpulsObjectType.Location)
            {
                // Coordinates are stored as strings and parsed with the invariant culture, so the
                // decimal separator must be a dot; AllowDecimalPoint alone accepts no sign or
                // exponent, and a value that fails to parse is simply not assigned.
                if (double.TryParse(impulsObject.Latitude, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out double latitude))
                {
                    objectDetailItem.Latitude = latitude;
                }
                if (double.TryParse(impulsObject.Longitude, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out double longitude))
                {
                    objectDetailItem.Longitude = longitude;
                }
            }

            objectDetailItem.CarouselItems = new List<ObjectDetailImageForCarousel>();
            impulsObject.Images.ForEach((ImpulsMediaPicture i) =>
            {
                objectDetailItem.CarouselItems.Add(ToCarouselItem(i));
            });

            objectDetailItem.References = new List<ObjectDetailReference>();
            // A null References list yields an empty list; Images is iterated directly.
            impulsObject.References?.ForEach((ImpulsReference r) =>
            {
                objectDetailItem.References.Add(ToReferenceItem(r));
            });

            // List.Sort is not stable, so references sharing a ReferenceOrder may come in any
            // order relative to each other; for example, orders 3, 1, 2 become 1, 2, 3.
            objectDetailItem.References.Sort((ObjectDetailReference left, ObjectDetailReference right) =>
            {
                return left.ReferenceOrder.CompareTo(right.ReferenceOrder);
            });

            this.objectDetailItem = objectDetailItem;

            Description = objectDetailItem.Description;
            ObjectTitle = objectDetailItem.Title;
            // A non-empty author is shown in parentheses, so a name N becomes (N); otherwise
            // Author keeps its previous value.
            if (!String.IsNullOrEmpty(objectDetailItem.Author))
            {
                Author = "(" + objectDetailItem.Author + ")";
            }
            // The bound collections are cleared and refilled rather than replaced, so the same
            // instances stay attached to the views.
            ReferenceItems.Clear();
            foreach (var item in objectDetailItem.References)
            {
                ReferenceItems.Add(item);
            }
            CarouselItems.Clear();
            foreach (var item in objectDetailItem.CarouselItems)
            {
                CarouselItems.Add(item);
            }
            SubTitle = impulsObject.Subtitle;
            SubSubTitle = impulsObject.Subsubtitle;
            ObjectType = impulsObject.Type;

            return true;
        }

        /// <summary>
        /// Each image's source is resolved through the caching service from its absolute path.
        /// </summary>
        private ObjectDetailImageForCarousel ToCarouselItem(ImpulsMediaPicture mediaDto)
        {
            return new ObjectDetailImageForCarousel
            {
                Title = mediaDto.Title,
                Copyright = mediaDto.Copyright,
                ImgSource = cachingMediaService.GetImageSource(mediaDto.AbsPath),
            };
        }

        private ObjectDetailReference ToReferenceItem(ImpulsReference referenceDto)
        {
            ObjectDetailReference objectDetailReference = new ObjectDetailReference();

            // Every reference starts collapsed; ExpandReference toggles it later.
            objectDetailReference.Expanded = false;

            // FK_Id becomes the reference's Id, which NavigateObject and NavigateAudioVideo pass
            // on.
            objectDetailReference.Id = referenceDto.FK_Id;
            objectDetailReference.Type = referenceDto.Type;
            objectDetailReference.MediatypeId = referenceDto.MediatypeId;
            objectDetailReference.Title = referenceDto.Title;
            objectDetailReference.Headline = referenceDto.Headline;
            objectDetailReference.Content = referenceDto.Content;
            objectDetailReference.Description = referenceDto.Description;
            objectDetailReference.ReferenceOrder = referenceDto.ReferenceOrder;
            objectDetailReference.Link = referenceDto.Link;

            if(referenceDto.Picture != null)
            {
                objectDetailReference.Copyright = referenceDto.Picture.Copyright;
                objectDetailReference.ImgSource = cachingMediaService.GetImageSource(referenceDto.Picture.AbsPath);
            }

            return objectDetailReference;
        }
    }
}
