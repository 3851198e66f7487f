/*
 * Each time the page appears, it shows a loading overlay while either a full synchronization runs
 * (if the database is not initialized) or a resync runs. Either way it then broadcasts a reload
 * request so listeners refresh their items. It also counts app starts in the database and, when
 * the stored count is exactly 5, calls the rating service: directly on iOS, or after a yes/no
 * alert on Android. The start button replaces the application's main page with one opened on the
 * A-to-Z side-menu entry.
 */
using LanroTec.Misc;
using LanroTec.Services;
using LanroTec.ViewItems;
using LanroTec.Views.ContentViews;

using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntroPage : ContentPage
    {
        private ImpulsDataBase database;
        private ObjectSynchronizationService objectSynchronizationService;


        public IntroPage()
        {
            database = DependencyService.Get<ImpulsDataBase>();
            objectSynchronizationService = DependencyService.Get<ObjectSynchronizationService>();

            InitializeComponent();
        }

        /// <summary>
        /// OnAppearing runs on every appearance, so the sync and the start-counter increment repeat
        /// each time.
        /// </summary>
        protected override async void OnAppearing()
        {
            if(!database.IsDBInitialized())
            {
                var loadingView = new LoadingView("Daten werden geladen...");
                rootLayout.Children.Add(loadingView);
                await objectSynchronizationService.FullSynchronization();
                rootLayout.Children.Remove(loadingView);
                MessagingCenter.Send(this, MessagingKeys.ReloadItemsRequest.ToString());
            }
            else
            {
                var loadingView = new LoadingView("Daten werden aktualisiert...");
                rootLayout.Children.Add(loadingView);
                await objectSynchronizationService.ReSyncIfNeccessary();
                rootLayout.Children.Remove(loadingView);
                MessagingCenter.Send(this, MessagingKeys.ReloadItemsRequest.ToString());
            }

            // The count is read before incrementing, and every path increments once.
            if(database.GetAppStarts() == 5)
            {
                // The increment comes before the prompt, so the counter advances even if the user
                // declines.
                await database.IncrementAppStarts();
                IAppRating appRatingService = DependencyService.Get<IAppRating>();
                // Platforms other than iOS and Android get no rating request.
                if(Device.RuntimePlatform == Device.iOS)
                {
                    appRatingService.RateApp();
                }
                else if(Device.RuntimePlatform == Device.Android)
                {
                    if(await DisplayAlert("Wie gefällt Ihnen die App PelteMex?", "Möchten Sie die App jetzt bewerten?", "Ja", "Nein"))
                    {
                        appRatingService.RateApp();
                    }
                }
            }
            else
            {
                await database.IncrementAppStarts();
            }
        }

        async void OnBtnStart(object sender, System.EventArgs args)
        {
            var mainPage = new MainPage(SidemenuId.AtoZ);
            Application.Current.MainPage = mainPage;
            MessagingCenter.Send(this, MessagingKeys.SidemenuWillNavigate.ToString(), SidemenuId.AtoZ);
            // Opens the side menu immediately on the new page.
            mainPage.IsPresented = true;
            // This only satisfies the async signature; the handler does no asynchronous work.
            await Task.CompletedTask;
        }
    }
}
