/*
 * Supplies the pop-up shown for a tapped Google map marker. GetInfoWindow returns null, so the map
 * keeps its default frame and asks GetInfoContents for the inner view. GetInfoContents fills one
 * inflated layout with the marker's title, snippet and an image. The pin is looked up in a
 * dictionary keyed by latitude and longitude joined with ';', the same key format the cluster
 * renderer writes.
 */
using System.Threading.Tasks;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Runtime;
using Android.Widget;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;

using Xamarin.Forms;

using LanroTec;

using LanroTec.CustomControls;
using LanroTec.Services;
using LanroTec.Droid.Misc;

using View = Android.Views.View;

namespace LanroTec.Droid.CustomRenderers
{

	public class CustomGoogleMapInfoWindow : Java.Lang.Object, GoogleMap.IInfoWindowAdapter
	{
		private Activity context = null;
		private View view = null;
		private Dictionary<string, CustomPin> pinDict;
		private readonly CachingMediaService cachingMediaService = DependencyService.Get<CachingMediaService>();

		public CustomGoogleMapInfoWindow(Activity context, Dictionary<string, CustomPin> pinDict)
		{
			this.context = context;
			this.pinDict = pinDict;
			// The layout is inflated once and reused for every marker, so each call overwrites the
			// previous marker's text and image.
			view = context.LayoutInflater.Inflate(Resource.Layout.InfoWindow, null);
		}

		public View GetInfoWindow(Marker marker)
		{
			return null;
		}

		
		public View GetInfoContents(Marker marker)
		{
			if (marker == null)
			{
				return null;
			}

			// With no matching entry, pin stays null and only the default bubble image is shown.
			pinDict.TryGetValue(marker.Position.Latitude.ToString() + ';' + marker.Position.Longitude.ToString(), out CustomPin pin);
	
			ImageView imageview = view.FindViewById<ImageView>(Resource.Id.markerIconView);

			TextView titleTextView = view.FindViewById<TextView>(Resource.Id.markerLabelTitle);
			TextView contentTextView = view.FindViewById<TextView>(Resource.Id.markerLabelContent);

			titleTextView.Text = marker.Title;
			contentTextView.Text = marker.Snippet;

			if (pin != null)
			{
				// The default image goes in first so it stays visible if the thumbnail misses the
				// time limit below.
				imageview.SetImageResource(Resource.Drawable.defbubble);
				// The thumbnail is resolved and decoded on a thread-pool task, which this thread
				// then blocks on.
				var thumbnail = Task.Run(async () =>
				{

					ImageSource source = cachingMediaService.GetImageSource(pin.Thumbnail.AddBaseUrl());
					return await source.GetHandler().LoadImageAsync(source, context);
				});
				// The thumbnail is set here, on the thread that shows the view, and only when it has
				// loaded in time; a later one never lands in the shared view.
				if (thumbnail.Wait(200)) // wait just for 200 ms (or less)
				{
					imageview.SetImageBitmap(thumbnail.Result);
				}
			} else
			{
				imageview.SetImageResource(Resource.Drawable.defbubble);
			}

			return view;
		} // GetInfoContents End

	}
}
