/*
 * Drives the tour list and tour detail pages through the Ui helpers against the server's sample
 * data. OpenTours opens the main page, taps the tours menu and waits for both tours; OpenTour then
 * taps one by title and waits for its stations. The tests check tour and station filters, the
 * map's pins and centre, tours with broken server data, and input given while a database lock
 * holds up the station load. Server files are changed only for the length of one test.
 */
using System.IO;
using System.Linq;
using FFImageLoading.Svg.Forms;
using LanroTec.Services;
using LanroTec.ViewModels;
using LanroTec.Views;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace LanroTec.Tests
{
    public class TourTests
    {
        static TourPage OpenTours(out MainPage main, out ListView list)
        {
            main = Ui.OpenMainPage();
            Ui.TapMenu(main, "TOUREN");
            var page = Ui.WaitForShown<TourPage>(main);
            var tours = list = Ui.Find<ListView>(page);
            // Rows arrive after loading; the sample data has two tours.
            TestPhone.WaitUntil(() => Ui.Rows(tours).Count == 2);
            return page;
        }

        /// <summary>
        /// A row's title is its first non-empty label text.
        /// </summary>
        static string[] Titles(ListView list) => Ui.Rows(list).Select(c => Ui.Texts(c).First()).ToArray();

        static TourDetailPage OpenTour(string title, out MainPage main, out ListView list)
        {
            OpenTours(out main, out var tours);
            Ui.TapRow(tours, c => Ui.Texts(c).First() == title);
            var page = Ui.WaitForShown<TourDetailPage>(main);
            var stations = list = Ui.Find<ListView>(page);
            // Only "some rows" is waited for, since each tour has a different station count.
            TestPhone.WaitUntil(() => Ui.Rows(stations).Count > 0);
            return page;
        }

        [Fact]
        public void ToursListTheirStationsAndOpenObjectsAndTheMap()
        {
            var page = OpenTours(out var main, out var list);

            // Row texts run title, station count, the word "Stationen", then duration.
            Assert.Equal(new[] { "Romantisches Frankfurt", "2", "Stationen", "2 Stunden" }, Ui.Texts(Ui.Rows(list)[0]));
            Assert.Equal(new[] { "Dichter im Rheingau", "4", "Stationen", "1 Tag" }, Ui.Texts(Ui.Rows(list)[1]));
            // The lower-case "rhein" still matches "Rheingau", so the search ignores case.
            Ui.Find<SearchBar>(page).Text = "rhein";
            Assert.Equal(new[] { "Dichter im Rheingau" }, Titles(list));

            // After filtering, row 0 is the Rheingau tour.
            Ui.TapRow(list, 0);
            var tour = Ui.WaitForShown<TourDetailPage>(main);
            Assert.Equal("Dichter im Rheingau", Ui.Find<Label>(NavigationPage.GetTitleView(tour)).Text);
            var stations = Ui.Find<ListView>(tour);
            TestPhone.WaitUntil(() => Ui.Rows(stations).Count == 4);
            Assert.Equal(new[] { "Brentanohaus", "Kloster Eberbach", "Niederwalddenkmal", "Clemens Brentano" }, Titles(stations));

            Ui.TapRow(stations, 1);
            TestPhone.WaitUntil(() => Ui.Shown(main) is ObjectDetailPage detail && detail.Title == "Kloster Eberbach");
            // Going back leaves the tour page shown for the map button.
            main.Detail.Navigation.PopAsync();

            Ui.Tap(Ui.Find<ImageButton>(NavigationPage.GetTitleView(tour)));
            var map = Ui.WaitForShown<MapPage>(main);
            var vm = (MapViewModel)map.BindingContext;
            // Three pins for four stations. The expected centre lies midway between the extreme
            // coordinates, for example (50.0428 + 49.9808) / 2 = 50.0118 latitude and (8.0466 +
            // 7.9226) / 2 = 7.9846 longitude, compared to six decimals.
            TestPhone.WaitUntil(() => vm.PinsSource.Count == 3 && vm.MapSpan != null);
            Assert.Equal((50.0428 + 49.9808) / 2, vm.MapSpan.Center.Latitude, 6);
            Assert.Equal((8.0466 + 7.9226) / 2, vm.MapSpan.Center.Longitude, 6);
        }

        [Fact]
        public void ATourWithoutTypeOrWithAMissingStationObjectLeavesTheOthersListed()
        {
            // Both edits change the same file; the second reads the file after the first. The
            // using variables are disposed in reverse, so the first edit's text is written back
            // before the original.
            using var noType = TestPhone.ChangeServerFile("tours.json", "\"FK_Tourtype\": \"2\"", "\"FK_Tourtype\": null");
            using var missingObject = TestPhone.ChangeServerFile("tours.json", "{ \"FK_Objekt\": \"1\" }", "{ \"FK_Objekt\": \"99\" }");
            var main = Ui.OpenMainPage();
            Ui.TapMenu(main, "TOUREN");
            var list = Ui.Find<ListView>(Ui.WaitForShown<TourPage>(main));

            // Only the Frankfurt tour remains, with one station instead of two, because its
            // missing station object is left out rather than dropping the whole tour.
            TestPhone.WaitUntil(() => Ui.Rows(list).Count == 1);
            Assert.Equal(new[] { "Romantisches Frankfurt", "1", "Stationen", "2 Stunden" }, Ui.Texts(Ui.Rows(list)[0]));
        }

        [Fact]
        public void SearchTextAndMapTapWhileTheStationsLoadWaitForThem()
        {
            OpenTours(out var main, out var tours);
            TourDetailPage page;
            // Another connection holds the database, so the stations are still loading while the
            // user types and taps; the app's queries wait for it.
            var file = Path.Combine(ImpulsDataBase.DataFolder, "impuls.db3");
            // Queries through this async connection wait up to ten seconds for a lock instead of
            // failing at once.
            new SQLiteAsyncConnection(file).GetConnection().BusyTimeout = System.TimeSpan.FromSeconds(10);
            using (var busy = new SQLiteConnection(file))
            {
                // The exclusive lock lasts until busy is disposed, so the typing and map tap
                // happen while the stations cannot load; the empty list below shows that.
                busy.Execute("BEGIN EXCLUSIVE");
                Ui.TapRow(tours, c => Ui.Texts(c).First() == "Romantisches Frankfurt");
                page = Ui.WaitForShown<TourDetailPage>(main);
                Ui.Find<SearchBar>(page).Text = "frankfurt am";
                Ui.Tap(Ui.Find<ImageButton>(NavigationPage.GetTitleView(page)));
                Assert.Empty(Ui.Rows(Ui.Find<ListView>(page)));
            }

            // Once the lock is released, the map shows only the one station matching the search,
            // centred at latitude 50.111 to four decimals.
            var vm = (MapViewModel)Ui.WaitForShown<MapPage>(main).BindingContext;
            TestPhone.WaitUntil(() => vm.PinsSource.Count == 1 && vm.MapSpan != null);
            Assert.Equal(50.111, vm.MapSpan.Center.Latitude, 4);
            main.Detail.Navigation.PopAsync();
            // After going back, the list shows the text typed during loading as already applied.
            Assert.Equal(new[] { "Goethe-Haus" }, Titles(Ui.Find<ListView>(page)));
        }

        /// <summary>Sets the checkbox in front of this label, as a tap on it does.</summary>
        static void Check(TourPage page, string label, bool isChecked)
        {
            var text = Ui.Find<Label>(page, l => l.Text == label);
            // The checkbox is the label's sibling placed just before it in the same StackLayout.
            var row = ((StackLayout)text.Parent).Children;
            ((CheckBox)row[row.IndexOf(text) - 1]).IsChecked = isChecked;
        }

        /// <summary>Taps the title bar's button that shows this icon.</summary>
        static void TapIcon(TourDetailPage page, string icon) =>
            Ui.Tap(Ui.Find<ImageButton>(NavigationPage.GetTitleView(page), b => ((SvgImageSource)b.Source).File == icon));

        [Fact]
        public void TourTypesAndSearchTextFilterTheTours()
        {
            var page = OpenTours(out _, out var list);

            // Unchecking the walking type leaves the Rheingau tour; unchecking the other type as
            // well leaves none; rechecking walking leaves Frankfurt.
            Check(page, "Spaziergang Touren", false);
            Assert.Equal(new[] { "Dichter im Rheingau" }, Titles(list));
            Check(page, "Themen Touren", false);
            Assert.Empty(Titles(list));
            Check(page, "Spaziergang Touren", true);
            Assert.Equal(new[] { "Romantisches Frankfurt" }, Titles(list));
            // Upper case still matches; "rhein" then finds nothing because the type and text
            // filters combine.
            Ui.Find<SearchBar>(page).Text = "FRANK";
            Assert.Equal(new[] { "Romantisches Frankfurt" }, Titles(list));
            Ui.Find<SearchBar>(page).Text = "rhein";
            Assert.Empty(Titles(list));
        }

        [Fact]
        public void StationsSkipPaintingsAndFilterByTypeAndText()
        {
            var page = OpenTour("Romantisches Frankfurt", out _, out var list);
            Assert.Equal(new[] { "Goethe-Haus", "Karoline von Günderrode" }, Titles(list));

            // The icon file names the button's current state: tapping the person button while on
            // hides the person station, and tapping it again while off brings it back.
            TapIcon(page, "icon_person_on.svg");
            Assert.Equal(new[] { "Goethe-Haus" }, Titles(list));
            TapIcon(page, "icon_person_off.svg");
            TapIcon(page, "icon_location_on.svg");
            Assert.Equal(new[] { "Karoline von Günderrode" }, Titles(list));
            TapIcon(page, "icon_location_off.svg");
            // Neither title contains "frankfurt am", so the station search also matches text other
            // than the title.
            Ui.Find<SearchBar>(page).Text = "frankfurt am";
            Assert.Equal(new[] { "Goethe-Haus" }, Titles(list));
        }
    }
}
