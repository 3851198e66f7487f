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

        [Fact]
        public void StartButtonOpensTheAtoZWithTheMenuShown()
        {
            var main = Ui.OpenMainPage();

            Assert.IsType<AtoZPage>(Ui.Shown(main));
            Assert.True(main.IsPresented);
            var menuItems = Menu(main, "PrimaryListView").ItemsSource.Cast<PrimarySidemenuItem>();
            Assert.True(menuItems.Single(i => i.Id == SidemenuId.AtoZ).Selected);
            Assert.False(menuItems.Single(i => i.Id == SidemenuId.Karte).Selected);
        }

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

            TestPhone.WaitUntil(() => page.IsInstanceOfType(Ui.Shown(main)) && !main.IsPresented);
            if (title != null)
                Assert.Equal(title, Ui.Shown(main).Title);
        }

        [Fact]
        public void ChosenAgainASectionIsReusedAndTheMapRebuilt()
        {
            var main = Ui.OpenMainPage();
            var atoZ = Ui.Shown(main);
            Ui.TapMenu(main, "KARTEN");
            var map = Ui.WaitForShown<MapPage>(main);

            Ui.TapMenu(main, "A-Z");
            TestPhone.WaitUntil(() => Ui.Shown(main) == atoZ);
            Ui.TapMenu(main, "KARTEN");

            TestPhone.WaitUntil(() => Ui.Shown(main) is MapPage && Ui.Shown(main) != map);
            var menuItems = Menu(main, "PrimaryListView").ItemsSource.Cast<PrimarySidemenuItem>();
            Assert.Equal(new[] { SidemenuId.Karte }, menuItems.Where(i => i.Selected).Select(i => i.Id));
        }
    }
}
