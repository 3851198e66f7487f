// Stand-in for the Google Maps (Android.Gms.Maps) and maps-utils clustering members that the
// Android head calls. The map draws nothing: it keeps its camera and markers, shows an info window
// through its adapter, and the user's taps on it are the methods Tap*.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Gms.Maps.Utils.Clustering;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom) { Target = target; Zoom = zoom; }
        public LatLng Target { get; }
        public float Zoom { get; }
    }

    public class BitmapDescriptor : Java.Lang.Object
    {
        public int ResourceId { get; internal set; }
        public Bitmap Bitmap { get; internal set; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor { ResourceId = resourceId };
        public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor { Bitmap = image };
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public string Snippet { get; private set; }
        public BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
    }

    public class Marker : Java.Lang.Object
    {
        readonly List<Marker> markers;
        internal Marker(MarkerOptions options, List<Marker> markers) { Options = options; this.markers = markers; }
        internal MarkerOptions Options { get; }
        public LatLng Position => Options.Position;
        public string Title => Options.Title;
        public string Snippet => Options.Snippet;
        public BitmapDescriptor Icon => Options.Icon;

        /// <summary>Takes the marker off its map.</summary>
        public void Remove() { lock (markers) markers.Remove(this); }
    }
}

namespace Android.Gms.Maps
{
    public static class CameraUpdateFactory
    {
        public static CameraPosition NewLatLngZoom(LatLng latLng, float zoom) => new CameraPosition(latLng, zoom);
    }

    public class GoogleMap : Java.Lang.Object
    {
        public interface IInfoWindowAdapter
        {
            Android.Views.View GetInfoWindow(Marker marker);
            Android.Views.View GetInfoContents(Marker marker);
        }

        public interface IOnCameraIdleListener
        {
            void OnCameraIdle();
        }

        public interface IOnMarkerClickListener
        {
            bool OnMarkerClick(Marker marker);
        }

        public class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker) { Marker = marker; }
            public Marker Marker { get; }
        }

        readonly List<Marker> markers = new List<Marker>();
        IInfoWindowAdapter infoWindowAdapter;
        IOnCameraIdleListener cameraIdleListener;
        IOnMarkerClickListener markerClickListener;

        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2);

        public IReadOnlyList<Marker> Markers { get { lock (markers) return markers.ToList(); } }

        /// <summary>The info window shown last, as the adapter made it.</summary>
        public Android.Views.View InfoWindow { get; private set; }

        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(options, markers);
            lock (markers) markers.Add(marker);
            return marker;
        }

        /// <summary>The camera moves at once and the map reports that it is idle.</summary>
        public void MoveCamera(CameraPosition update)
        {
            CameraPosition = update;
            cameraIdleListener?.OnCameraIdle();
        }

        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => infoWindowAdapter = adapter;
        public void SetOnCameraIdleListener(IOnCameraIdleListener listener) => cameraIdleListener = listener;
        public void SetOnMarkerClickListener(IOnMarkerClickListener listener) => markerClickListener = listener;

        /// <summary>The user taps a marker: the listener may take the tap, else the info window opens.</summary>
        public void TapMarker(Marker marker)
        {
            if (markerClickListener?.OnMarkerClick(marker) == true)
                return;
            InfoWindow = infoWindowAdapter?.GetInfoWindow(marker) ?? infoWindowAdapter?.GetInfoContents(marker);
        }

        /// <summary>The user taps the open info window of a marker.</summary>
        public void TapInfoWindow(Marker marker) => InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(marker));
    }
}

namespace Android.Gms.Maps.Utils.Clustering
{
    public interface IClusterItem
    {
        LatLng Position { get; }
        string Title { get; }
        string Snippet { get; }
    }

    public interface ICluster
    {
        LatLng Position { get; }
        int Size { get; }
        ICollection<IClusterItem> Items { get; }
    }

    class StaticCluster : Java.Lang.Object, ICluster
    {
        public StaticCluster(List<IClusterItem> items)
        {
            Items = items;
            Position = new LatLng(items.Average(i => i.Position.Latitude), items.Average(i => i.Position.Longitude));
        }

        public LatLng Position { get; }
        public int Size => Items.Count;
        public ICollection<IClusterItem> Items { get; }
    }

    /// <summary>
    /// Groups the items that share a grid cell at the camera's zoom (a cell is 100 of the 256
    /// units of the world's width at zoom 0, halved at each zoom step) and hands the groups to the
    /// renderer.
    /// </summary>
    public class ClusterManager : Java.Lang.Object, GoogleMap.IOnCameraIdleListener, GoogleMap.IOnMarkerClickListener
    {
        public interface IOnClusterClickListener
        {
            bool OnClusterClick(ICluster cluster);
        }

        readonly GoogleMap map;
        readonly List<IClusterItem> items = new List<IClusterItem>();
        IOnClusterClickListener clusterClickListener;

        public ClusterManager(Context context, GoogleMap map) { this.map = map; }

        public View.DefaultClusterRenderer Renderer { get; set; }

        public void AddItem(IClusterItem item) { lock (items) items.Add(item); }
        public void ClearItems() { lock (items) items.Clear(); }
        public void SetOnClusterClickListener(IOnClusterClickListener listener) => clusterClickListener = listener;

        /// <summary>
        /// Reads the items and the camera and renders under one lock, so the last call shows the
        /// current items at the current zoom.
        /// </summary>
        public void Cluster()
        {
            lock (items)
            {
                double cellDegrees = 360.0 * 100.0 / 256.0 / Math.Pow(2, map.CameraPosition.Zoom);
                var clusters = items
                    .GroupBy(i => (Math.Floor(i.Position.Latitude / cellDegrees), Math.Floor(i.Position.Longitude / cellDegrees)))
                    .Select(g => (ICluster)new StaticCluster(g.ToList()))
                    .ToList();
                Renderer?.Render(clusters);
            }
        }

        public void OnCameraIdle() => Cluster();

        public bool OnMarkerClick(Marker marker)
        {
            var cluster = Renderer?.ClusterOf(marker);
            return cluster != null && clusterClickListener != null && clusterClickListener.OnClusterClick(cluster);
        }
    }
}

namespace Android.Gms.Maps.Utils.Clustering.View
{
    /// <summary>
    /// Draws a single item as its own marker and a group of two or more as one cluster marker,
    /// with the hooks before and after each; a new rendering replaces only its own markers.
    /// </summary>
    public class DefaultClusterRenderer : Java.Lang.Object
    {
        const int MinClusterSize = 2;
        readonly GoogleMap map;
        readonly Dictionary<Marker, ICluster> clusterMarkers = new Dictionary<Marker, ICluster>();
        readonly List<Marker> ownMarkers = new List<Marker>();

        public DefaultClusterRenderer(Context context, GoogleMap map, ClusterManager clusterManager) { this.map = map; }

        protected virtual void OnBeforeClusterItemRendered(Java.Lang.Object item, MarkerOptions markerOptions) { }
        protected virtual void OnBeforeClusterRendered(ICluster cluster, MarkerOptions markerOptions) { }
        protected virtual void OnClusterItemRendered(Java.Lang.Object clusterItem, Marker marker) { }

        internal ICluster ClusterOf(Marker marker)
        {
            lock (clusterMarkers)
                return clusterMarkers.TryGetValue(marker, out var cluster) ? cluster : null;
        }

        internal void Render(IEnumerable<ICluster> clusters)
        {
            lock (clusterMarkers)
            {
                ownMarkers.ForEach(marker => marker.Remove());
                ownMarkers.Clear();
                clusterMarkers.Clear();
                foreach (var cluster in clusters)
                {
                    if (cluster.Size < MinClusterSize)
                    {
                        foreach (var item in cluster.Items)
                        {
                            var options = new MarkerOptions().SetPosition(item.Position).SetTitle(item.Title).SetSnippet(item.Snippet);
                            OnBeforeClusterItemRendered((Java.Lang.Object)item, options);
                            var marker = map.AddMarker(options);
                            ownMarkers.Add(marker);
                            OnClusterItemRendered((Java.Lang.Object)item, marker);
                        }
                    }
                    else
                    {
                        var options = new MarkerOptions().SetPosition(cluster.Position);
                        OnBeforeClusterRendered(cluster, options);
                        var marker = map.AddMarker(options);
                        ownMarkers.Add(marker);
                        clusterMarkers[marker] = cluster;
                    }
                }
            }
        }
    }
}

namespace Android.Gms.Maps.Utils.UI
{
    /// <summary>Makes a marker icon: the text drawn on the content view.</summary>
    public class IconGenerator : Java.Lang.Object
    {
        public IconGenerator(Context context) { }

        public void SetContentView(Android.Views.View contentView) { }
        public void SetBackground(Drawable background) { }
        public Bitmap MakeIcon(string text) => new Bitmap(null, text);
    }
}
