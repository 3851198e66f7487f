/*
 * Closes this detail page when its root layout is tapped, returning to the previous page.
 */
using LanroTec.ViewModels;
using LanroTec.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;

namespace LanroTec.Views
{
    public partial class ObjectDetailPage : ContentPage
    {
        private void LayoutRoot_Tapped(object sender, EventArgs e)
        {
            // Passing true animates the pop; the returned task isn't awaited, so the handler
            // returns before navigation finishes.
            Navigation.PopAsync(true);
        }
    }
}
