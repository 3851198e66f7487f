using System;
using System.Collections.Generic;

using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Gms.Maps.Utils.Clustering;
using Android.Gms.Maps.Utils.Clustering.View;
using Android.Gms.Maps.Utils.UI;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Widget;

using Java.Lang;

using LanroTec;
using LanroTec.CustomControls;

using IClusterItem = Android.Gms.Maps.Utils.Clustering.IClusterItem;

namespace LanroTec.Droid.CustomRenderers
{
	/// <summary>
	/// Map item for the clustering library; the title defaults to the coordinates, for example
	/// "48.1, 11.5".
	/// </summary>
	public class RomanticClusterItem : Java.Lang.Object, IClusterItem
	{
		public string Id { get; set; }
		public LatLng Position { get; set; }
		public string Snippet { get; set; }
		public string Title { get; set; }

		public RomanticClusterItem(double lat, double lon)
		{
			Position = new LatLng(lat, lon);
			Title = lat.ToString() + ", " + lon.ToString();
		}

		/// <summary>
		/// Needed so the Java runtime can wrap an existing native instance of this item.
		/// </summary>
		public RomanticClusterItem(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}
	}


	public class ClusterRenderer : DefaultClusterRenderer
	{
		IconGenerator iconGeneratorForMarkerGroup; // e.g. a circle with the number of elements in the class
		ImageView imageviewForMarkerGroup;

		Dictionary<string, CustomPin> pinDict;
		RomanticMapRenderer mapRenderer;

		public ClusterRenderer(Android.App.Activity context, GoogleMap map, ClusterManager clusterManager, RomanticMapRenderer mapRenderer, Dictionary<string, CustomPin> pinDict) : base(context, map, clusterManager)
		{
			this.pinDict = pinDict;
			this.mapRenderer = mapRenderer;
			
			Android.Views.View viewForMarkerGroup = context.LayoutInflater.Inflate(Resource.Layout.marker_group, null);
			imageviewForMarkerGroup = viewForMarkerGroup.FindViewById<ImageView>(Resource.Id.markerGroupImageView);
			iconGeneratorForMarkerGroup = new IconGenerator(context);
			iconGeneratorForMarkerGroup.SetContentView(viewForMarkerGroup);
			// No background, so the group icon shows only the inflated marker_group layout.
			iconGeneratorForMarkerGroup.SetBackground(null);
		}

		protected override void OnBeforeClusterItemRendered(Java.Lang.Object item, MarkerOptions markerOptions)
		{
			// use this to make your change to the marker option for the marker
			// representing the ClusterItem (item) BEFORE the marker is drawn on the map.
			BitmapDescriptor icon = BitmapDescriptorFactory.FromResource(Resource.Drawable.poi_marker);
			markerOptions.SetIcon(icon);
			markerOptions.SetTitle(((RomanticClusterItem)item).Title);
		}

		protected override void OnBeforeClusterRendered(ICluster cluster, MarkerOptions markerOptions)
		{
			//This one is used for groups. here we can make changes to how the groups are 
			//displayed BEFORE the groups marker is drawn on the map.
			string clusterSize = cluster.Size.ToString();
			// The cluster's item count becomes the group label, for example "12" for a group of
			// twelve points.
			Android.Graphics.Bitmap icon = iconGeneratorForMarkerGroup.MakeIcon(clusterSize);
			markerOptions.SetIcon(BitmapDescriptorFactory.FromBitmap(icon));
		}

		//This method allows us to insert the contents of the clusterItem into the Dictionary for retrieval when the InfoWindow shows.
		//Since the Info-Window is rendered LATER than the item itself (item) we can't access this value otherwise.
		protected override void OnClusterItemRendered(Java.Lang.Object item, Marker marker)
		{
			base.OnClusterItemRendered(item, marker);

			CustomPin pin = mapRenderer.GetPinForClusterItem(item as RomanticClusterItem) as CustomPin;

			// Key is latitude and longitude joined by ';', and the info window builds the same key
			// to find the pin, so both formats must stay identical. TryAdd keeps the first pin
			// when a marker re-renders at the same position.
			pinDict.TryAdd(marker.Position.Latitude.ToString() + ';' + marker.Position.Longitude.ToString(), pin);

		}
	}

}
