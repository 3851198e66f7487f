/*
 * Shows one tour's details, building the view model from the tour id and title and passing list
 * taps to its selection command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LanroTec.ViewItems;
using LanroTec.ViewModels;

namespace LanroTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourDetailPage : ContentPage
    {
        TourDetailViewModel vm;

        public TourDetailPage(string tourId, string title)
        {
            this.BindingContext = vm = new TourDetailViewModel(tourId, title);
            // Gives the view model this page's navigation so its command can push pages.
            vm.Navigation = this.Navigation;

            InitializeComponent();
        }

        public void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            ObjectListItem item = args.SelectedItem as ObjectListItem;
            // Clearing the selection below raises this handler again with a null item, and this
            // return keeps the command from running a second time.
            if (item == null)
                return;

            vm.ItemSelectedCommand.Execute(item);

            // Manually deselect item
            ListView list = sender as ListView;
            if (list != null)
            {
                list.SelectedItem = null;
            }
        }
    }
}
