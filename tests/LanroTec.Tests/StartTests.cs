using System.Collections.Generic;
using System.Linq;
using AndroidLauncher;
using LanroTec.Services;
using LanroTec.Views;
using LanroTec.Views.ContentViews;
using Xamarin.Forms;
using Xunit;

namespace LanroTec.Tests
{
    public class StartTests
    {
        static bool OverlayShown() => TestPhone.Descendants(Application.Current.MainPage).OfType<LoadingView>().Any();

        /// <summary>Starts the app and returns the texts of the loading overlays it showed.</summary>
        static List<string> StartAndWatchOverlay()
        {
            var overlays = new List<string>();
            var activity = Launcher.Create();
            Application.Current.DescendantAdded += (s, e) =>
            {
                if (e.Element is LoadingView view)
                    overlays.Add(Ui.Find<Label>(view).Text);
            };
            Launcher.Show(activity);
            TestPhone.WaitUntil(() => !OverlayShown());
            return overlays;
        }

        [Fact]
        public void FirstStartSynchronisesAndLaterStartsUpdate()
        {
            TestPhone.NewDataFolder();
            var database = DependencyService.Get<ImpulsDataBase>();

            Assert.Equal(new[] { "Daten werden geladen..." }, StartAndWatchOverlay());
            Assert.IsType<IntroPage>(Application.Current.MainPage);
            Assert.True(database.IsDBInitialized());
            Assert.Equal(8, database.GetEntities<Models.ImpulsObject>().Result.Count);
            TestPhone.WaitUntil(() => database.GetAppStarts() == 1);

            Assert.Equal(new[] { "Daten werden aktualisiert..." }, StartAndWatchOverlay());
            TestPhone.WaitUntil(() => database.GetAppStarts() == 2);
        }

        [Fact]
        public void SixthStartAsksForARatingAndYesOpensTheStore()
        {
            TestPhone.Start();
            for (int i = 0; i < 4; i++)
                Assert.Empty(TestPhone.Start(newPhone: false).Alerts);
            int started = Android.App.Application.Context.StartedActivities.Count;

            var activity = Launcher.Launch();
            activity.AlertAnswer = alert => true;
            TestPhone.WaitUntil(() => activity.Alerts.Count == 1);

            Assert.Equal("Wie gefällt Ihnen die App PelteMex?", activity.Alerts[0].Title);
            TestPhone.WaitUntil(() => Android.App.Application.Context.StartedActivities.Count == started + 1);
            Assert.Equal("market://details?id=de.lanrotec.app", Android.App.Application.Context.StartedActivities.Last().Data.ToString());
        }
    }
}
