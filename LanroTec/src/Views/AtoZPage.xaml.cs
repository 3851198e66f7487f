/*
 * Shows an A-to-Z list bound to an AtoZViewModel, loading items on first appearance or when
 * IntroPage sends the reload message, and opens a detail page for a tapped item.
 */
using LanroTec.ViewItems;
using LanroTec.ViewModels;
using LanroTec.Misc;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTec.Views
{
    [DesignTimeVisible(false)]
    public partial class AtoZPage : ContentPage
    {
        AtoZViewModel vm;

        public AtoZPage()
        {
            InitializeComponent();

            BindingContext = vm = new AtoZViewModel();

            Title = vm.Title;

            // Only messages sent by an IntroPage under this key reach the handler.
            MessagingCenter.Subscribe<IntroPage>(this, MessagingKeys.ReloadItemsRequest.ToString(), OnReloadItemsRequest);
        }

        /* INTERACTION */
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            ObjectListItem item = args.SelectedItem as ObjectListItem;
            if (item == null)
                return;
        
            // A non-numeric item Id makes int.Parse throw here.
            await Navigation.PushAsync(new ObjectDetailPage(new ObjectDetailViewModel(int.Parse(item.Id), item.Text)));

            // Clearing the selection lets the same item be tapped again; the resulting null
            // selection event returns at the null check.
            objectsListView.SelectedItem = null;
        }

        /* OVERRIDES: */
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loading only when empty avoids reloading each time the detail page is popped.
            if (vm.CurrentItems.Count == 0)
                vm.LoadItemsCommand.Execute(null);           
        }

        void OnReloadItemsRequest(IntroPage sender)
        {
            vm.LoadItemsCommand.Execute(null);
        }
    }
}
