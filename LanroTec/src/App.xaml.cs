/*
 * Registers the app's services, opens on the intro page, starts analytics and crash reporting,
 * pauses media on sleep, and returns to the intro page after a long absence.
 */
using System;
using LanroTec.Misc;
using LanroTec.Services;
using LanroTec.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MediaManager;

namespace LanroTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Set on each sleep and read on resume.
        /// </summary>
        private DateTime sleptAt;

        public App()
        {
            DependencyService.Register<MockDataStore>();
            DependencyService.Register<ImpulsDataBase>();
            DependencyService.Register<ImpulsRestClient>();
            DependencyService.Register<CachingMediaService>();
            DependencyService.Register<ObjectSynchronizationService>();
            InitializeComponent();
            MainPage = new IntroPage();
        }

        protected override void OnStart()
        {
            AppCenter.Start("ios={your-ios-app-secret};android={your-android-app-secret}", typeof(Analytics), typeof(Crashes));
        }

        protected override async void OnSleep()
        {
            sleptAt = DateTime.Now;
            // OnSleep is async void, so the platform does not wait for this pause to finish.
            await CrossMediaManager.Current.Pause();
        }

        protected override async void OnResume()
        {
            // Example: sleeping at 10:00 and resuming at 10:31 navigates back to the intro page,
            // while resuming at 10:20 keeps the current page.
            if (DateTime.Now - sleptAt > TimeSpan.FromMinutes(30))
            {
                await Navigator.NavigateBackToIntroPage();
            }
        }
    }
}
