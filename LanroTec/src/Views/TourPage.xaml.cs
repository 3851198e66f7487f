using LanroTec.ViewItems;
using LanroTec.ViewModels;
using Xamarin.Forms;

namespace LanroTec.Views
{
    public partial class TourPage : ContentPage
    {
        private TourViewModel vm;

        public TourPage()
        {
            BindingContext = vm = new TourViewModel();
            vm.Navigation = Navigation;
            InitializeComponent();
        }

        public void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            TourListItem item = args.SelectedItem as TourListItem;
            if (item == null)
            {
                return;
            }
            vm.ItemSelectedCommand.Execute(item);
            ListView list = sender as ListView;
            if (list != null)
            {
                // Clearing the selection lets the same tour be picked again. It re-raises
                // ItemSelected with null, which the check above ignores.
                list.SelectedItem = null;
            }
        }
    }
}
