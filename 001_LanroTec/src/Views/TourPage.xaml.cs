#pragma warning disable 1591

namespace LanroTec.Views {
    public partial class TourPage : global::Xamarin.Forms.ContentPage {
        
        private global::LanroTec.ViewModels.TourViewModel vm;
        
        public TourPage() {
            this.BindingContext = this.vm = new global::LanroTec.ViewModels.TourViewModel();
            this.vm.Navigation = base.Navigation;
            this.InitializeComponent();
        }
        
        public void OnItemSelected(object sender, global::Xamarin.Forms.SelectedItemChangedEventArgs args) {
            global::LanroTec.ViewItems.TourListItem item = args.SelectedItem as global::LanroTec.ViewItems.TourListItem;
            if ((item == null)) {
                return;
            }
            this.vm.ItemSelectedCommand.Execute(item);
            global::Xamarin.Forms.ListView list = sender as global::Xamarin.Forms.ListView;
            if ((list != null)) {
                list.SelectedItem = null;
            }
        }
    }
}
