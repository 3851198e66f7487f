/*
 * Checks what the app shows on its first and later starts and what the rating prompt on the sixth
 * start leads to, by starting it through the launcher much as Android would. StartAndWatchOverlay
 * records the label text of every loading overlay added while the app is shown, then waits for the
 * overlay to go. StartSixTimes uses one new phone, answers each prompt with a fixed choice, and
 * returns after the sixth start has raised its single alert. The rating tests count the device's
 * started activities before and after, because that list is shared by all tests.
 */
using System.Collections.Generic;
using System.Linq;
using AndroidLauncher;
using LanroTec.Services;
using LanroTec.Views;
using LanroTec.Views.ContentViews;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace LanroTec.Tests
{
    public class StartTests
    {
        /// <summary>
        /// True while a loading view is anywhere under the current main page.
        /// </summary>
        static bool OverlayShown() => TestPhone.Descendants(Application.Current.MainPage).OfType<LoadingView>().Any();

        /// <summary>Starts the app and returns the texts of the loading overlays it showed.</summary>
        static List<string> StartAndWatchOverlay()
        {
            var overlays = new List<string>();
            var activity = Launcher.Create();
            // The handler is attached between Create and Show so that it sees overlays added
            // during showing.
            Application.Current.DescendantAdded += (s, e) =>
            {
                if (e.Element is LoadingView view)
                    overlays.Add(Ui.Find<Label>(view).Text);
            };
            Launcher.Show(activity);
            // Returning only after the overlay is gone means the list holds every overlay of this
            // start.
            TestPhone.WaitUntil(() => !OverlayShown());
            return overlays;
        }

        [Fact]
        public void FirstStartSynchronisesAndLaterStartsUpdate()
        {
            // The database is fetched after the new data folder is made, so it is the new
            // singleton for this empty folder.
            TestPhone.NewDataFolder();
            var database = DependencyService.Get<ImpulsDataBase>();

            // On an empty folder the loading text appears once; the second start on the same
            // folder shows the update text instead.
            Assert.Equal(new[] { "Daten werden geladen..." }, StartAndWatchOverlay());
            Assert.IsType<IntroPage>(Application.Current.MainPage);
            Assert.True(database.IsDBInitialized());
            Assert.Equal(8, database.GetEntities<Models.ImpulsObject>().Result.Count);
            // The start counter is polled rather than asserted, since it may reach 1 only after
            // the overlay has gone.
            TestPhone.WaitUntil(() => database.GetAppStarts() == 1);

            Assert.Equal(new[] { "Daten werden aktualisiert..." }, StartAndWatchOverlay());
            TestPhone.WaitUntil(() => database.GetAppStarts() == 2);
        }

        static Android.Content.Context Device => Android.App.Application.Context;

        /// <summary>Starts the app six times on a new phone, answering the prompt of the sixth start.</summary>
        static FormsAppCompatActivity StartSixTimes(bool answer)
        {
            TestPhone.Start();
            // One new-phone start plus four more on the same data makes five silent starts, so the
            // next start is the sixth.
            for (int i = 0; i < 4; i++)
                Assert.Empty(TestPhone.Start(newPhone: false).Alerts);
            var activity = Launcher.Create();
            // Every alert of this start is answered with the given choice.
            activity.AlertAnswer = alert => answer;
            Launcher.Show(activity);
            TestPhone.WaitUntil(() => activity.Alerts.Count == 1);
            Assert.Equal("Wie gefällt Ihnen die App PelteMex?", activity.Alerts[0].Title);
            return activity;
        }

        [Fact]
        public void SixthStartAsksForARatingAndYesOpensTheStore()
        {
            int started = Device.StartedActivities.Count;

            StartSixTimes(answer: true);

            // A yes starts exactly one more activity, opening the store address.
            TestPhone.WaitUntil(() => Device.StartedActivities.Count == started + 1);
            Assert.Equal("market://details?id=de.lanrotec.app", Device.StartedActivities.Last().Data.ToString());
        }

        [Fact]
        public void RatingPromptAnsweredNoOpensNothingAndComesOnlyOnce()
        {
            int started = Device.StartedActivities.Count;

            StartSixTimes(answer: false);
            // A seventh start on the same phone raises no alert again.
            Assert.Empty(TestPhone.Start(newPhone: false).Alerts);

            Assert.Equal(started, Device.StartedActivities.Count);
        }

        [Fact]
        public void WithoutAStoreAppTheBrowserOpensTheStorePage()
        {
            int started = Device.StartedActivities.Count;
            // The store package is reinstalled without the "market" argument for the sixth start;
            // finally passes it again so later tests get it back with that argument.
            Device.PackageManager.InstallPackage("com.android.vending");
            try
            {
                StartSixTimes(answer: true);
            }
            finally
            {
                Device.PackageManager.InstallPackage("com.android.vending", "market");
            }

            // With that setup the yes leads to the store's web page, not the market address.
            TestPhone.WaitUntil(() => Device.StartedActivities.Count == started + 1);
            Assert.Equal("https://play.google.com/store/apps/details?id=de.lanrotec.app", Device.StartedActivities.Last().Data.ToString());
        }
    }
}
