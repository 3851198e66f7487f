using LanroTec.ViewModels;
using LanroTec.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using LanroTec.Models.AudioVideo;
using Xamarin.Essentials;

namespace LanroTec.Views
{
    [DesignTimeVisible(false)]
    public partial class ObjectDetailPage : ContentPage
    {
        public ObjectDetailPage(Object item)
        {
            // Sent once per page construction, before InitializeComponent; a null item throws here
            // before any UI exists.
            Analytics.TrackEvent("DetailPage_Loaded", new Dictionary<string, string> { { "DetailPage_Item", item.Name } });
            InitializeComponent();
            this.BindingContext = new ObjectDetailViewModel(item);
        }

        private void LayoutRoot_Tapped(object sender, EventArgs e)
        {
            // Returns to the previous page with animation.
            Navigation.PopAsync(true);
        }
    }
}
