/*
 * Detail page that binds a given view model, logs its title to analytics, and on each appearance
 * sends a side-menu message and loads data until a load succeeds.
 */
using LanroTec.Misc;
using LanroTec.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTec.Views
{
    [DesignTimeVisible(false)]
    public partial class ObjectDetailPage : ContentPage
    {
        bool isInitialized;

        ObjectDetailViewModel vm;

        public ObjectDetailPage(ObjectDetailViewModel vm)
        {
            // Sent once per page construction, before InitializeComponent.
            Analytics.TrackEvent("DetailPage_Loaded", new Dictionary<string, string> { { "DetailPage_Item", vm.Title } });
            InitializeComponent();

            BindingContext = this.vm = vm;
            // Lets the view model navigate from this page's navigation stack.
            vm.Navigation = Navigation;

            Title = vm.Title;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Send(this, MessagingKeys.SidemenuDeselectAll.ToString());

            if (!isInitialized)
            {
                // Only a true result sets the flag, so a false result retries the load the next
                // time the page appears.
                isInitialized = await vm.GetDataAsync();

            }
        }
    }
}
