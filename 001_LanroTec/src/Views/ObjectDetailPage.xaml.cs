using LanroTec.ViewModels;
using System;
using System.ComponentModel;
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
            InitializeComponent();

            BindingContext = this.vm = vm;
            vm.Navigation = Navigation;

            Title = vm.Title;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (!isInitialized)
            {
                // OnAppearing runs every time the page appears, and a false result leaves the flag
                // unset, so loading is retried on the next appearance.
                isInitialized = await vm.GetDataAsync();

            }
        }
    }
}
