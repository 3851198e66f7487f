// Stand-in for the Xamarin.Forms Android platform (Xamarin.Forms.Platform.Android) and for
// Xamarin.Forms.Maps on Android. There is no device: Forms.Init installs platform services that
// run on this machine, and LoadApplication plays the part of the renderers: it starts the app,
// sends appearing and disappearing to the pages shown (main page, detail, pushed, popped and modal
// pages), creates the exported renderers of the elements shown and answers DisplayAlert.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, PropertiesDeserializer>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed at 1080×1920 pixels with a scale of 3 (360×640 units) in this stub; Xamarin.Forms
        /// on Android reads these values from the device's display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// Returns an empty dictionary here, so the Device.Styles system styles resolve to nothing;
        /// on Android, Xamarin.Forms fills them from the platform's text appearances.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Application.Properties, kept for the life of the process.</summary>
    class PropertiesDeserializer : IDeserializer
    {
        /// <summary>
        /// Properties live only in this static dictionary and are lost when the process ends;
        /// Xamarin.Forms writes them to a file in the app's storage.
        /// </summary>
        static IDictionary<string, object> stored = new Dictionary<string, object>();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult(stored);

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            stored = new Dictionary<string, object>(properties);
            return Task.CompletedTask;
        }
    }

    /// <summary>The app's own storage (Forms keeps its image cache there), in the temp folder.</summary>
    class AppStorage : IIsolatedStorageFile
    {
        static readonly string root = Path.Combine(Path.GetTempPath(), "lanrotec-forms-store");

        string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    class AndroidTicker : Ticker
    {
        readonly Timer timer;
        public AndroidTicker() { timer = new Timer(_ => SendSignals(16), null, Timeout.Infinite, Timeout.Infinite); }
        protected override void EnableTimer() => timer.Change(16, 16);
        protected override void DisableTimer() => timer.Change(Timeout.Infinite, Timeout.Infinite);
    }

    /// <summary>
    /// The platform services of this machine. There is one thread of interest, so work for the
    /// main thread runs at once.
    /// </summary>
    class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => false;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light here; on Android the theme follows the device's night mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// Main-thread work runs synchronously on the calling thread in this stub; on Android it is
        /// posted to the main looper and runs later.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action();

        public Ticker CreateTicker() => new AndroidTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("X2")));
        }

        /// <summary>Android's text sizes in scaled pixels.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Caption: return 12;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Body: return 16;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default here; Xamarin.Forms on Android resolves Android's named
        /// system colours.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// The cancellation token is ignored here, so an image download that has started cannot be
        /// cancelled.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        public void OpenUriAction(Uri uri) =>
            Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.ToString())));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                if (!callback())
                    timer.Dispose();
            }, null, interval, interval);
        }

        public void QuitApplication() { }

        /// <summary>
        /// Always a zero size here; on Android the renderer's native view is measured.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class ViewRenderer<TView, TNativeView> : IVisualElementRenderer where TView : View where TNativeView : global::Android.Views.View
    {
        public ViewRenderer(Context context) { Context = context; }

        protected Context Context { get; }
        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = (TView)element;
            // Subscribed first: a change made from another thread while OnElementChanged sets up
            // the native view still reaches the renderer.
            if (Element != null)
                Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    public interface IImageSourceHandler : IRegisterable
    {
        Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default);
    }

    /// <summary>Loads a UriImageSource's bytes from the network.</summary>
    public sealed class ImageLoaderSourceHandler : IImageSourceHandler
    {
        static readonly HttpClient http = new HttpClient();

        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            var uri = ((UriImageSource)imagesource).Uri;
            using (var response = await http.GetAsync(uri, cancelationToken))
                return response.IsSuccessStatusCode ? new Bitmap(await response.Content.ReadAsByteArrayAsync()) : null;
        }
    }

    /// <summary>Loads a FileImageSource's bytes from its file; null when there is none.</summary>
    public sealed class FileImageSourceHandler : IImageSourceHandler
    {
        public Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            var file = ((FileImageSource)imagesource).File;
            return Task.FromResult(File.Exists(file) ? new Bitmap(File.ReadAllBytes(file)) : null);
        }
    }

    /// <summary>Loads a StreamImageSource's bytes from its stream.</summary>
    public sealed class StreamImagesourceHandler : IImageSourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            using (var stream = await ((IStreamImageSource)imagesource).GetStreamAsync(cancelationToken))
            using (var memory = new MemoryStream())
            {
                await stream.CopyToAsync(memory);
                return new Bitmap(memory.ToArray());
            }
        }
    }

    public class FormsAppCompatActivity : Activity
    {
        static FormsAppCompatActivity current;
        static readonly object alertSubscriber = new object();

        readonly HashSet<Page> hookedPages = new HashSet<Page>();
        readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        Application application;
        bool started;
        bool paused;

        static FormsAppCompatActivity()
        {
            // Alerts are never shown here: they are recorded and answered at once through
            // AlertAnswer, whereas on Android a dialog waits for the user.
            MessagingCenter.Subscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName, (page, arguments) => current?.ShowAlert(arguments));
        }

        /// <summary>The alerts shown, oldest first.</summary>
        public List<AlertArguments> Alerts { get; } = new List<AlertArguments>();

        /// <summary>How the user answers an alert: true taps the accept button. Cancel by default.</summary>
        public Func<AlertArguments, bool> AlertAnswer { get; set; } = arguments => false;

        /// <summary>The renderer created for an element that is shown; null when it has none.</summary>
        public IVisualElementRenderer GetRenderer(VisualElement element) => renderers.TryGetValue(element, out var renderer) ? renderer : null;

        protected void LoadApplication(Application application)
        {
            current = this;
            this.application = application;
            application.PropertyChanging += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && application.MainPage != null)
                    Disappear(application.MainPage);
            };
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && application.MainPage != null)
                    Appear(application.MainPage);
            };
            application.ModalPushing += (s, e) => Disappear(TopPage());
            application.ModalPushed += (s, e) => Appear(e.Modal);
            application.ModalPopped += (s, e) =>
            {
                Disappear(e.Modal);
                Appear(TopPage());
            };
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started)
            {
                started = true;
                application.SendStart();
                Appear(application.MainPage);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (paused)
            {
                paused = false;
                application.SendResume();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            paused = true;
            application.SendSleep();
        }

        Page TopPage()
        {
            var modalStack = application.MainPage.Navigation.ModalStack;
            return modalStack.Count > 0 ? modalStack[modalStack.Count - 1] : application.MainPage;
        }

        void ShowAlert(AlertArguments arguments)
        {
            Alerts.Add(arguments);
            arguments.SetResult(AlertAnswer(arguments));
        }

        void Appear(Page page)
        {
            if (page == null)
                return;
            Hook(page);
            // A page's alerts wait until the platform has taken the page on.
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            if (page is MasterDetailPage masterDetailPage)
            {
                Appear(masterDetailPage.Master);
                Appear(masterDetailPage.Detail);
            }
            else if (page is NavigationPage navigationPage)
            {
                Appear(navigationPage.CurrentPage);
            }
            CreateRenderers(page);
        }

        void Disappear(Page page)
        {
            if (page == null)
                return;
            if (page is MasterDetailPage masterDetailPage)
            {
                Disappear(masterDetailPage.Master);
                Disappear(masterDetailPage.Detail);
            }
            else if (page is NavigationPage navigationPage)
            {
                Disappear(navigationPage.CurrentPage);
            }
            page.SendDisappearing();
        }

        void Hook(Page page)
        {
            if (!hookedPages.Add(page))
                return;
            if (page is MasterDetailPage masterDetailPage)
            {
                masterDetailPage.PropertyChanging += (s, e) =>
                {
                    if (e.PropertyName == nameof(MasterDetailPage.Detail))
                        Disappear(masterDetailPage.Detail);
                };
                masterDetailPage.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(MasterDetailPage.Detail))
                        Appear(masterDetailPage.Detail);
                };
            }
            else if (page is NavigationPage navigationPage)
            {
                navigationPage.Pushed += (s, e) =>
                {
                    var stack = navigationPage.Navigation.NavigationStack;
                    if (stack.Count > 1)
                        Disappear(stack[stack.Count - 2]);
                    Appear(e.Page);
                };
                navigationPage.Popped += (s, e) =>
                {
                    Disappear(e.Page);
                    Appear(navigationPage.CurrentPage);
                };
                navigationPage.PoppedToRoot += (s, e) =>
                {
                    foreach (var popped in ((PoppedToRootEventArgs)e).PoppedPages)
                        Disappear(popped);
                    Appear(navigationPage.CurrentPage);
                };
            }
        }

        /// <summary>Creates the exported renderer of each element on the page that has none yet.</summary>
        void CreateRenderers(Element element)
        {
            if (element is VisualElement visualElement && !renderers.TryGetValue(visualElement, out _))
            {
                var rendererType = Registrar.Registered.GetHandlerType(element.GetType());
                if (rendererType != null && typeof(IVisualElementRenderer).IsAssignableFrom(rendererType))
                {
                    var renderer = (IVisualElementRenderer)Activator.CreateInstance(rendererType, this);
                    renderers.Add(visualElement, renderer);
                    renderer.SetElement(visualElement);
                }
            }
            if (element is Page && !(element is ContentPage))
                return;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                CreateRenderers(child);
        }
    }
}

namespace Xamarin
{
    /// <summary>The maps need no setup off the device.</summary>
    public static class FormsMaps
    {
        /// <summary>
        /// Empty here; on the device, Xamarin.Forms.Maps initialises the Google Maps services
        /// before any map can be shown.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle) { }
    }
}

namespace Android.Gms.Maps
{
    /// <summary>The view of a map; Map is the map the device shows in it.</summary>
    public class MapView : global::Android.Views.View
    {
        public MapView(Context context) : base(context) { }
        /// <summary>
        /// The map exists at once here; on Android, a MapView hands out its GoogleMap only
        /// asynchronously through GetMapAsync.
        /// </summary>
        public GoogleMap Map { get; } = new GoogleMap();
    }
}

namespace Xamarin.Forms.Maps.Android
{
    /// <summary>
    /// Renderer of a Map: it makes the GoogleMap and calls OnMapReady when it is ready. Each entry
    /// of Map.Pins is drawn as a plain marker, drawn anew as the collection changes.
    /// </summary>
    public class MapRenderer : ViewRenderer<Map, MapView>
    {
        readonly List<Marker> pinMarkers = new List<Marker>();

        public MapRenderer(Context context) : base(context) { }

        protected GoogleMap NativeMap { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(new MapView(Context));
                NativeMap = Control.Map;
                // Called synchronously while the element is being set; Xamarin.Forms.Maps calls
                // OnMapReady only once Google Maps reports the map ready.
                OnMapReady(NativeMap);
            }
        }

        protected virtual void OnMapReady(GoogleMap map)
        {
            Element.Pins.CollectionChanged += (sender, e) => DrawPins(map);
            DrawPins(map);
        }

        void DrawPins(GoogleMap map)
        {
            lock (pinMarkers)
            {
                pinMarkers.ForEach(marker => marker.Remove());
                pinMarkers.Clear();
                // Only the position and the label reach the marker here; Xamarin.Forms.Maps also
                // sets the pin's address as the marker's snippet.
                foreach (var pin in Element.Pins.ToList())
                    pinMarkers.Add(map.AddMarker(new MarkerOptions()
                        .SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude)).SetTitle(pin.Label)));
            }
        }
    }
}
