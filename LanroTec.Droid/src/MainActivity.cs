using Android.App;
using Android.Content.PM;
using Android.OS;

using LanroTec.Droid.Services;
using LanroTec.Services;
using LanroTec.Views;

using Xamarin.Forms;

namespace LanroTec.Droid
{
	/// <summary>
	/// The app's start on Android: initialises Forms and the maps, registers the platform services
	/// and loads the shared app.
	/// </summary>
	[Activity(Label = "PelteMex", Theme = "@style/MainTheme", MainLauncher = true,
		ScreenOrientation = ScreenOrientation.Portrait,
		ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
	public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
			global::Xamarin.FormsMaps.Init(this, savedInstanceState);

			DependencyService.Register<IAudioSettings, AndroidAudioSettings>();
			DependencyService.Register<IAppRating, AppRating>();

			// The full screen image may turn with the device; every other page stays upright.
			MessagingCenter.Subscribe<ImageFullScreenPage>(this, "ALLOW_ROTATION", sender => RequestedOrientation = ScreenOrientation.Unspecified);
			MessagingCenter.Subscribe<ImageFullScreenPage>(this, "LOCK_ROTATION", sender => RequestedOrientation = ScreenOrientation.Portrait);

			LoadApplication(new App());
		}
	}
}
