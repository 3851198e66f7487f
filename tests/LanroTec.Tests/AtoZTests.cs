/*
 * Drives the A-Z page of the app and checks which titles its list shows, and in what order.
 * OpenList opens the main page, takes the page it shows as the A-Z page and waits until seven rows
 * are there. Titles reads the first text of each row, and TapToggle taps one of the image buttons
 * in the page's title view. The tests set the search bar's text and tap the toggles, checking the
 * remaining titles after each step.
 */
using System.Linq;
using LanroTec.Views;
using Xamarin.Forms;
using Xunit;

namespace LanroTec.Tests
{
    public class AtoZTests
    {
        static ListView OpenList(out AtoZPage page)
        {
            var main = Ui.OpenMainPage();
            page = (AtoZPage)Ui.Shown(main);
            var list = Ui.Find<ListView>(page);
            // Rows arrive after the page opens, so the helper waits; every later assert assumes
            // all seven entries are loaded.
            TestPhone.WaitUntil(() => Titles(list).Length == 7);
            return list;
        }

        /// <summary>
        /// Only the first text of each cell is kept, which is the row's title, e.g. "Clemens
        /// Brentano".
        /// </summary>
        static string[] Titles(ListView list) => Ui.Rows(list).Select(c => Ui.Texts(c).First()).ToArray();

        /// <summary>
        /// The button is picked by its position among the title view's ImageButtons; the tests use
        /// positions 0 and 1.
        /// </summary>
        static void TapToggle(AtoZPage page, int column) =>
            Ui.Tap(TestPhone.Descendants(NavigationPage.GetTitleView(page)).OfType<ImageButton>().ElementAt(column));

        [Fact]
        public void ListsPersonsAndLocationsByTitleSortAndFilters()
        {
            var list = OpenList(out var page);

            Assert.Equal(new[] { "Bettina von Arnim", "Clemens Brentano", "Brentanohaus", "Goethe-Haus", "Karoline von Günderrode", "Kloster Eberbach", "Niederwalddenkmal" }, Titles(list));

            Ui.Find<SearchBar>(page).Text = "rhein";
            // Two of the kept entries, "Kloster Eberbach" and "Niederwalddenkmal", do not contain
            // "rhein" in their title, so the search matches more than the title.
            Assert.Equal(new[] { "Brentanohaus", "Kloster Eberbach", "Niederwalddenkmal" }, Titles(list));

            Ui.Find<SearchBar>(page).Text = "";
            // The search is cleared first, so only toggle 0 narrows the list.
            TapToggle(page, 0);
            Assert.Equal(new[] { "Bettina von Arnim", "Clemens Brentano", "Karoline von Günderrode" }, Titles(list));

            Ui.TapRow(list, c => Ui.Texts(c).First() == "Clemens Brentano");
            var main = (MainPage)Application.Current.MainPage;
            // Tapping a row pushes the detail page asynchronously, so the test waits before
            // reading its title.
            TestPhone.WaitUntil(() => Ui.Shown(main) is ObjectDetailPage);
            Assert.Equal("Clemens Brentano", Ui.Shown(main).Title);
        }

        [Fact]
        public void BothTogglesWorkTogetherWithTheSearchText()
        {
            var list = OpenList(out var page);
            Ui.Find<SearchBar>(page).Text = "brentano";
            Assert.Equal(new[] { "Clemens Brentano", "Brentanohaus" }, Titles(list));

            // Worked trace with "brentano": toggle 1 hides "Clemens Brentano", toggle 0 then hides
            // "Brentanohaus" too and leaves nothing, and turning toggle 1 back shows "Clemens
            // Brentano" again, so both toggles and the search text apply together.
            TapToggle(page, 1);
            Assert.Equal(new[] { "Brentanohaus" }, Titles(list));
            TapToggle(page, 0);
            Assert.Empty(Titles(list));
            TapToggle(page, 1);
            Assert.Equal(new[] { "Clemens Brentano" }, Titles(list));
        }
    }
}
