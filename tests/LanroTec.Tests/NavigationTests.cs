/*
 * Tests the main page's side menu: which section each entry opens, how the chosen entry is
 * highlighted, and whether sections are reused. Menu finds the primary or secondary ListView of
 * the master page by its StyleId. RowColor looks through the rows of both lists for the label with
 * the given text and reads its highlight. Highlighted is the colour every assert expects for the
 * chosen entry.
 */
using System;
using System.Linq;
using LanroTec.ViewItems;
using LanroTec.Views;
using Xamarin.Forms;
using Xunit;

namespace LanroTec.Tests
{
    public class NavigationTests
    {
        static ListView Menu(MainPage main, string name) => Ui.Find<ListView>(main.Master, l => l.StyleId == name);

        static readonly Color Highlighted = Color.FromHex("#EA9200");

        /// <summary>How a menu row shows its title: the colour behind a primary row's title, the text colour of a secondary row.</summary>
        static Color RowColor(MainPage main, string title)
        {
            // Both lists are searched for the title; First throws if no label has it.
            var label = new[] { "PrimaryListView", "SecondaryListView" }.SelectMany(name => Ui.Rows(Menu(main, name)))
                .SelectMany(TestPhone.Descendants).OfType<Label>().First(l => l.Text == title);
            // A label whose parent is a StackLayout is taken as a primary row and its background
            // is read; any other label gives its text colour.
            return label.Parent is StackLayout row ? row.BackgroundColor : label.TextColor;
        }

        [Fact]
        public void StartButtonOpensTheAtoZWithTheMenuShown()
        {
            var main = Ui.OpenMainPage();

            Assert.IsType<AtoZPage>(Ui.Shown(main));
            // At start the A-Z page is shown with the menu open, "A-Z" highlighted and "KARTEN"
            // plain black.
            Assert.True(main.IsPresented);
            Assert.Equal(Highlighted, RowColor(main, "A-Z"));
            Assert.Equal(Color.Black, RowColor(main, "KARTEN"));
        }

        /// <summary>
        /// A null title means the section's title is not checked, as for the map and the tours.
        /// </summary>
        [Theory]
        [InlineData("KARTEN", typeof(MapPage), null)]
        [InlineData("TOUREN", typeof(TourPage), null)]
        [InlineData("Info", typeof(Webview), "Info")]
        [InlineData("Datenmanagement", typeof(SettingsPage), "Datenmanagement")]
        [InlineData("Feedback", typeof(Webview), "Feedback")]
        [InlineData("Impressum", typeof(Webview), "Impressum")]
        [InlineData("Datenschutz", typeof(Webview), "Datenschutz")]
        public void MenuItemOpensItsSection(string item, Type page, string title)
        {
            var main = Ui.OpenMainPage();

            Ui.TapMenu(main, item);

            // The tap both shows the section and closes the menu, so the wait needs both.
            TestPhone.WaitUntil(() => page.IsInstanceOfType(Ui.Shown(main)) && !main.IsPresented);
            if (title != null)
                Assert.Equal(title, Ui.Shown(main).Title);
            Assert.Equal(Highlighted, RowColor(main, item));
            Assert.Equal(Color.Black, RowColor(main, "A-Z"));
            // An unchosen secondary entry keeps white text; "Impressum" serves as that entry
            // unless it is the one chosen, and then "Info" is used.
            Assert.Equal(Color.White, RowColor(main, item == "Impressum" ? "Info" : "Impressum"));
        }

        [Fact]
        public void ChosenAgainASectionIsReusedAndTheMapRebuilt()
        {
            var main = Ui.OpenMainPage();
            var atoZ = Ui.Shown(main);
            Ui.TapMenu(main, "KARTEN");
            var map = Ui.WaitForShown<MapPage>(main);

            Ui.TapMenu(main, "A-Z");
            // Choosing "A-Z" again shows the very same page instance.
            TestPhone.WaitUntil(() => Ui.Shown(main) == atoZ);
            Ui.TapMenu(main, "KARTEN");

            // Choosing "KARTEN" again builds a new map page instead of reusing the earlier one.
            TestPhone.WaitUntil(() => Ui.Shown(main) is MapPage && Ui.Shown(main) != map);
            var menuItems = Menu(main, "PrimaryListView").ItemsSource.Cast<PrimarySidemenuItem>();
            // Only the map entry is marked as selected in the primary menu.
            Assert.Equal(new[] { SidemenuId.Karte }, menuItems.Where(i => i.Selected).Select(i => i.Id));
        }
    }
}
