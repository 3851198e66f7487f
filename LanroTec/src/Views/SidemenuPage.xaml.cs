/*
 * Drives the side menu. Tapping an entry in either of two lists marks it as the only selected item
 * and asks the view model to navigate to its id. Messages from other pages also change the
 * selection: one clears both lists' ListView selection, one from the intro page recomputes the
 * Selected flags, and one from the main page stores the id being navigated to.
 */
using System;
using System.ComponentModel;
using System.Linq;
using FFImageLoading.Svg.Forms;
using LanroTec.CustomControls;
using LanroTec.Misc;
using LanroTec.ViewItems;
using LanroTec.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTec.Views
{
    [DesignTimeVisible(false)]
    public partial class SidemenuPage : ContentPage
    {

        private SidemenuId previousId;

        private SidemenuViewModel vm;
        public SidemenuPage()
        {
            InitializeComponent();
            IconImageSource = SvgImageSource.FromFile("hamburger.svg",24,24);

            // The view model is also kept in a field so the message handlers and the tap handler
            // can update its item lists.
            BindingContext = vm = new SidemenuViewModel();

            MessagingCenter.Subscribe<ObjectDetailPage>(this, MessagingKeys.SidemenuDeselectAll.ToString(), async (sender) => 
            {
                PrimaryListView.SelectedItem = null;
                SecondaryListView.SelectedItem = null;
            });
            
            MessagingCenter.Subscribe<MainPage,SidemenuId>(this, MessagingKeys.SidemenuWillNavigate.ToString(), async (sender,sidemenuId) => 
            {
                previousId = sidemenuId;
            });
            // Only primary items are searched, so an id that matches no primary item leaves every
            // entry unselected.
            MessagingCenter.Subscribe<IntroPage,SidemenuId>(this, MessagingKeys.SidemenuWillNavigate.ToString(), async (sender,sidemenuId) => 
            {
                vm.PrimarySidemenuItems.ForEach(i => i.Selected = false);
                vm.SecondarySidemenuItems.ForEach(i => i.Selected = false);

                var item = vm.primarySidemenuItems.FirstOrDefault(i => i.Id == sidemenuId);

                if (item != null)
                {
                    item.Selected = true;
                }
            });
        }
        private async void ListView_OnItemTapped(Object sender, ItemTappedEventArgs e)
        {

            if (e.Item==null)
            {
                return;
            }

            // Clearing the flags in both lists first means that at most one Selected flag is set
            // across the two menus after a tap.
            vm.PrimarySidemenuItems.ForEach(i=>i.Selected=false);
            vm.SecondarySidemenuItems.ForEach(i=>i.Selected=false);

            if (e.Item is PrimarySidemenuItem primaryItem)
            {

                primaryItem.Selected = true;
                // The other list's ListView selection is dropped so its highlight does not stay on
                // screen next to the new choice.
                SecondaryListView.SelectedItem = null;
                await vm.NavigateSidemenu(primaryItem.Id);
                
            }
            else if (e.Item is SecondarySidemenuItem secondaryItem)
            {
                
                secondaryItem.Selected = true;
                PrimaryListView.SelectedItem = null;
                
                await vm.NavigateSidemenu(secondaryItem.Id);
            }
            
            
            
        }
    }
}
