using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Gms.Maps.Utils.Clustering;

using LanroTec.CustomControls;
using LanroTec.Droid.CustomRenderers;

using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;

[assembly: ExportRenderer(typeof(CustomMap), typeof(RomanticMapRenderer))]
namespace LanroTec.Droid.CustomRenderers
{
	/// <summary>
	/// Renders a CustomMap with clustered pins: a cluster tap runs the map's ClusterClickedCommand,
	/// an info-window tap raises the pin's InfoWindowClicked, the camera follows MapSpan and reports
	/// the shown radius as ZoomLevel.
	/// </summary>
	public class RomanticMapRenderer : MapRenderer, GoogleMap.IOnCameraIdleListener, ClusterManager.IOnClusterClickListener
	{
		const double EarthCircumferenceKm = 40075.0;

		ClusterManager clusterManager;
		// Pins by marker position, filled by the cluster renderer and read by the info window.
		readonly Dictionary<string, CustomPin> pinDict = new Dictionary<string, CustomPin>();
		// The PinsSource whose changes re-cluster the pins.
		INotifyCollectionChanged pinsSource;

		public RomanticMapRenderer(Context context) : base(context)
		{
		}

		CustomMap CustomMap => Element as CustomMap;

		/// <summary>
		/// The pin a cluster item was made from.
		/// </summary>
		public Pin GetPinForClusterItem(RomanticClusterItem item)
		{
			return CustomMap?.PinsSource?.FirstOrDefault(pin => pin.ObjectId == item?.Id);
		}

		protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Map> e)
		{
			base.OnElementChanged(e);
			WatchPinsSource();
		}

		protected override void OnMapReady(GoogleMap map)
		{
			base.OnMapReady(map);

			clusterManager = new ClusterManager(Context, map);
			clusterManager.Renderer = new ClusterRenderer((Activity)Context, map, clusterManager, this, pinDict);
			clusterManager.SetOnClusterClickListener(this);
			map.SetOnCameraIdleListener(this);
			map.SetOnMarkerClickListener(clusterManager);
			map.SetInfoWindowAdapter(new CustomGoogleMapInfoWindow((Activity)Context, pinDict));
			map.InfoWindowClick += OnInfoWindowClick;

			AddClusterItems();
			MoveCamera(CustomMap?.MapSpan);
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			if (e.PropertyName == CustomMap.MapSpanProperty.PropertyName)
			{
				MoveCamera(CustomMap.MapSpan);
			}
			else if (e.PropertyName == CustomMap.PinsSourceProperty.PropertyName)
			{
				WatchPinsSource();
				AddClusterItems();
			}
		}

		void WatchPinsSource()
		{
			if (pinsSource != null)
			{
				pinsSource.CollectionChanged -= OnPinsChanged;
			}
			pinsSource = CustomMap?.PinsSource as INotifyCollectionChanged;
			if (pinsSource != null)
			{
				pinsSource.CollectionChanged += OnPinsChanged;
			}
		}

		public void OnCameraIdle()
		{
			// Radius of the camera's view, from the world's width at its zoom.
			CustomMap.ZoomLevel = Distance.FromKilometers(EarthCircumferenceKm / System.Math.Pow(2, NativeMap.CameraPosition.Zoom + 1));
			clusterManager.OnCameraIdle();
		}

		public bool OnClusterClick(ICluster cluster)
		{
			var args = new ClusterClickedEventArgs(cluster.Position.Latitude, cluster.Position.Longitude);
			if (CustomMap?.ClusterClickedCommand?.CanExecute(args) == true)
			{
				CustomMap.ClusterClickedCommand.Execute(args);
			}
			return true;
		}

		void MoveCamera(MapSpan span)
		{
			if (span == null || NativeMap == null)
			{
				return;
			}
			// The zoom at which the camera's view reaches the span's radius.
			float zoom = (float)System.Math.Log(EarthCircumferenceKm / (2 * span.Radius.Kilometers), 2);
			NativeMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(span.Center.Latitude, span.Center.Longitude), zoom));
		}

		void OnPinsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			AddClusterItems();
		}

		void AddClusterItems()
		{
			if (clusterManager == null)
			{
				return;
			}
			lock (pinDict)
			{
				pinDict.Clear();
				clusterManager.ClearItems();
				foreach (var pin in CustomMap?.PinsSource?.ToList() ?? new List<CustomPin>())
				{
					clusterManager.AddItem(new RomanticClusterItem(pin.Position.Latitude, pin.Position.Longitude)
					{
						Id = pin.ObjectId,
						Title = pin.Label,
						Snippet = pin.Address
					});
				}
				clusterManager.Cluster();
			}
		}

		void OnInfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
		{
			if (pinDict.TryGetValue(e.Marker.Position.Latitude.ToString() + ';' + e.Marker.Position.Longitude.ToString(), out CustomPin pin))
			{
				pin.SendInfoWindowClick();
			}
		}
	}
}
