/*
 * Opens this app's store page. A market: link is used only if the Play Store package is found; if
 * no activity handles that link, the web store address is opened in a browser instead.
 */
using System;

using Android.Content;
using Android.Content.PM;
using Android.Net;

using LanroTec.Services;

namespace LanroTec.Droid.Services
{
	public class AppRating : IAppRating
	{
		public void RateApp()
		{
			Context context = Android.App.Application.Context;
			string url = "market://details?id=" + context?.PackageName;

			try
			{
				// Throws NameNotFoundException when the Play Store is not installed.
				context.PackageManager.GetPackageInfo("com.android.vending", PackageInfoFlags.Activities);
				Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
				intent.SetFlags(ActivityFlags.NewTask);

				context.StartActivity(intent);
			} catch (PackageManager.NameNotFoundException ex)
			{
				// In that case the request is only logged, and no browser fallback is attempted.
				Console.WriteLine(ex.Message);
			} catch (ActivityNotFoundException)
			{
				string browserUrl = "https://play.google.com/store/apps/details?id=" + context?.PackageName;
				Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(browserUrl));
				intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ResetTaskIfNeeded);
				context.StartActivity(intent);
			}
		}
	}
}
