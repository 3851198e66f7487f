/*
 * Hosts the app's side-menu shell, a master-detail page whose master is the side menu and whose
 * detail shows one navigation stack per menu entry. Stacks are built on first selection and cached
 * by menu id. Returning to an entry shows its cached stack popped back to its root, except the
 * map, which is rebuilt each time. Switches come from NavigateFromMenu or from a message sent by
 * the object detail view model, and each one is announced by a message before the detail changes.
 */
namespace LanroTec.Views
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Xamarin.Forms;
    using LanroTec.Services;
    using System.Threading.Tasks;
    using LanroTec.Misc;
    using LanroTec.Models;
    using LanroTec.ViewItems;

    [DesignTimeVisible(false)]
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// Used only to load the content of the web view menu entries.
        /// </summary>
        ImpulsDataBase database;

        /// <summary>
        /// The constructor adds the start entry here so that NavigateFromMenu reuses that stack
        /// instead of building a second one.
        /// </summary>
        Dictionary<SidemenuId, NavigationPage> MenuPages = new Dictionary<SidemenuId, NavigationPage>();
        public MainPage(SidemenuId sidemenuId)
        {
            database = DependencyService.Get<ImpulsDataBase>();
            InitializeComponent();
            NavigationPage navPage = null;
            // Only the map, A to Z and tour entries are handled as start pages here.
            switch (sidemenuId)
            {
                case SidemenuId.Karte:
                    navPage = new NavigationPage(new Views.MapPage());
                    break;
                case SidemenuId.AtoZ:
                    navPage = new NavigationPage(new Views.AtoZPage());
                    break;
                case SidemenuId.Touren:
                    navPage = new NavigationPage(new Views.TourPage());
                    break;
            }

            navPage.BarBackgroundColor = (Color)Application.Current.Resources["BackgroundPrimaryDark"];
            this.Master = new Views.SidemenuPage();
            Detail = navPage;
            MenuPages.Add(sidemenuId, navPage);

            // Lets the object detail view model switch menu entries through the same path as a tap
            // in the side menu.
            MessagingCenter.Subscribe<ViewModels.ObjectDetailViewModel, SidemenuId>(this, MessagingKeys.SidemenuNavigationRequest.ToString(), async (sender, sidemenuId) =>
            {
                await NavigateFromMenu(sidemenuId);
            });
            // Every error message from that view model produces the same generic alert, because
            // the message carries no details.
            MessagingCenter.Subscribe<ViewModels.ObjectDetailViewModel>(this, MessagingKeys.Error.ToString(), async vm =>
            {
                // show alert
                await DisplayAlert("Ups", "Da ist etwas schief gelaufen", "OK");
            });
        }

        public async Task NavigateFromMenu(SidemenuId sidemenuId)
        {

            if (!MenuPages.ContainsKey(sidemenuId))
            {
                NavigationPage navigationPage = null;
                switch (sidemenuId)
                {
                    case SidemenuId.Karte:
                        navigationPage = new NavigationPage(new Views.MapPage());
                        break;
                    case SidemenuId.AtoZ:
                        navigationPage = new NavigationPage(new Views.AtoZPage());
                        break;
                    case SidemenuId.Touren:
                        navigationPage = new NavigationPage(new Views.TourPage());
                        break;
                    case SidemenuId.Info:
                        // Web view entries fetch their content record from the database by id
                        // before the page is built, so the first visit waits on that lookup.
                        navigationPage = new NavigationPage(new Views.Webview(await database.GetWebViewByID(ImpulsWebViewId.info)));
                        break;
                    case SidemenuId.Datenschutz:
                        navigationPage = new NavigationPage(new Views.Webview(await database.GetWebViewByID(ImpulsWebViewId.Datenschutsz)));
                        break;
                    case SidemenuId.Impressum:
                        navigationPage = new NavigationPage(new Views.Webview(await database.GetWebViewByID(ImpulsWebViewId.Impressum)));
                        break;
                    case SidemenuId.Feedback:
                        navigationPage = new NavigationPage(new Views.Webview(await database.GetWebViewByID(ImpulsWebViewId.Feedback)));
                        break;
                    case SidemenuId.Einstellungen:
                        navigationPage = new NavigationPage(new Views.SettingsPage());
                        break;
                }
                navigationPage.BarBackgroundColor = (Color)Application.Current.Resources["BackgroundPrimaryDark"];
                MenuPages.Add(sidemenuId, navigationPage);
            }
            else
            {
                // When we reselect the map menu item
                if (sidemenuId == SidemenuId.Karte)
                {
                    // The cached map stack is replaced with a fresh map page, so reselecting the
                    // map starts it over. The pop below then runs on the new stack.
                    var mapNavigationPage = new NavigationPage(new Views.MapPage());
                    mapNavigationPage.BarBackgroundColor = (Color)Application.Current.Resources["BackgroundPrimaryDark"];
                    MenuPages.Remove(sidemenuId);
                    MenuPages.Add(sidemenuId, mapNavigationPage);
                }
                // Other cached stacks go back to their root without animation, which drops any
                // pages pushed on top.
                await MenuPages[sidemenuId].Navigation.PopToRootAsync(false);

            }
            if (!MenuPages.ContainsKey(sidemenuId))
            {
                return;
            }

            // Sent before Detail changes, so subscribers learn of the switch while the old page is
            // still shown.
            MessagingCenter.Send(this, MessagingKeys.SidemenuWillNavigate.ToString(), sidemenuId);

            var newPageNav = MenuPages[sidemenuId];

            if (newPageNav != null)
            {
                Detail = newPageNav;
                // On Android the menu closes only after a 100 ms pause following the detail swap.
                if (Device.RuntimePlatform == Device.Android)
                {
                    await Task.Delay(100);
                }
                IsPresented = false;
            }
        }
    }
}
