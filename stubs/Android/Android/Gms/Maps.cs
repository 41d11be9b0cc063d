// Stand-in for Google Maps for Android (Android.Gms.Maps, .Model, Maps.Utils' IconGenerator): a map view with a Web Mercator camera and markers.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Graphics;
using SixLabors.ImageSharp.PixelFormats;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback : Android.Runtime.IJavaObject
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class MapView : Android.Views.View
    {
        /// <summary>
        /// Calls back inside this call with a new GoogleMap each time, unlike the real MapView,
        /// which keeps one map for each view.
        /// </summary>
        public MapView(Context context) { }
        /// <summary>Width and height of the view in density-independent pixels (a phone screen).</summary>
        public int WidthDp { get; set; } = 360;
        public int HeightDp { get; set; } = 640;
        public void GetMapAsync(IOnMapReadyCallback callback) => callback.OnMapReady(new GoogleMap(WidthDp, HeightDp));
    }

    public class UiSettings : Java.Lang.Object
    {
        public bool ZoomControlsEnabled { get; set; } = true;
        public bool MapToolbarEnabled { get; set; } = true;
    }

    public class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom) { Target = target; Zoom = zoom; }
        public LatLng Target { get; }
        public float Zoom { get; }
    }

    public class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(Func<GoogleMap, CameraPosition> apply) { Apply = apply; }
        internal Func<GoogleMap, CameraPosition> Apply { get; }
    }

    public static class CameraUpdateFactory
    {
        /// <summary>The camera that shows the bounds whole, centred, within the view less the padding (dp).</summary>
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(map =>
        {
            double x1 = Projection.X(bounds.Southwest.Longitude), x2 = Projection.X(bounds.Northeast.Longitude);
            double y1 = Projection.Y(bounds.Northeast.Latitude), y2 = Projection.Y(bounds.Southwest.Latitude);
            if (x2 < x1) x2 += 1;
            // Padding is counted in dp here, while the real factory takes it in pixels.
            double w = Math.Max(1, map.WidthDp - 2 * padding), h = Math.Max(1, map.HeightDp - 2 * padding);
            double zoom = Math.Min(Math.Log2(w / (256 * Math.Max(x2 - x1, 1e-12))), Math.Log2(h / (256 * Math.Max(y2 - y1, 1e-12))));
            return new CameraPosition(Projection.At((x1 + x2) / 2, (y1 + y2) / 2), (float)Math.Clamp(zoom, 2, 21));
        });
    }

    public class VisibleRegion : Java.Lang.Object
    {
        internal VisibleRegion(LatLng nearLeft, LatLng nearRight, LatLng farLeft, LatLng farRight)
        { NearLeft = nearLeft; NearRight = nearRight; FarLeft = farLeft; FarRight = farRight; }
        public LatLng NearLeft { get; }
        public LatLng NearRight { get; }
        public LatLng FarLeft { get; }
        public LatLng FarRight { get; }
    }

    /// <summary>Web Mercator between the world (x, y in 0..1) and the screen at the map's camera.</summary>
    public class Projection : Java.Lang.Object
    {
        readonly GoogleMap map;
        internal Projection(GoogleMap map) { this.map = map; }

        internal static double X(double longitude) => (longitude + 180) / 360;
        internal static double Y(double latitude)
        {
            var s = Math.Sin(Math.Clamp(latitude, -85.05112878, 85.05112878) * Math.PI / 180);
            return 0.5 - Math.Log((1 + s) / (1 - s)) / (4 * Math.PI);
        }
        internal static LatLng At(double x, double y)
            => new LatLng(Math.Atan(Math.Sinh(Math.PI * (1 - 2 * y))) * 180 / Math.PI, (x - Math.Floor(x)) * 360 - 180);

        public VisibleRegion VisibleRegion
        {
            get
            {
                var camera = map.CameraPosition;
                double world = 256 * Math.Pow(2, camera.Zoom), cx = X(camera.Target.Longitude), cy = Y(camera.Target.Latitude);
                double dx = map.WidthDp / 2.0 / world, dy = map.HeightDp / 2.0 / world;
                LatLng Corner(double sx, double sy) => At(cx + sx * dx, Math.Clamp(cy + sy * dy, 0, 1));
                return new VisibleRegion(Corner(-1, 1), Corner(1, 1), Corner(-1, -1), Corner(1, -1));
            }
        }
    }

    /// <summary>A Google map: camera, markers drawn on it, and the events its user's gestures raise.</summary>
    public class GoogleMap : Java.Lang.Object
    {
        readonly List<Marker> markers = new List<Marker>();
        IInfoWindowAdapter infoWindowAdapter;

        internal GoogleMap(int widthDp, int heightDp)
        {
            WidthDp = widthDp;
            HeightDp = heightDp;
            Projection = new Projection(this);
        }

        internal int WidthDp { get; }
        internal int HeightDp { get; }
        public UiSettings UiSettings { get; } = new UiSettings();
        public Projection Projection { get; }
        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(41.89, 12.49), 5);
        /// <summary>The markers on the map, in the order added (for the screen to show).</summary>
        public IReadOnlyList<Marker> Markers => markers;

        public event EventHandler CameraMove;
        public event EventHandler CameraIdle;
        public event EventHandler<MarkerClickEventArgs> MarkerClick;
        /// <summary>
        /// Never raised in this stub, while the real map raises it when an open info window is
        /// tapped.
        /// </summary>
        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;

        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => infoWindowAdapter = adapter;

        public void MoveCamera(CameraUpdate update)
        {
            CameraPosition = update.Apply(this);
            CameraMove?.Invoke(this, EventArgs.Empty);
            CameraIdle?.Invoke(this, EventArgs.Empty);
        }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, options);
            markers.Add(marker);
            return marker;
        }

        internal void Remove(Marker marker) => markers.Remove(marker);

        /// <summary>The user taps a marker: MarkerClick; unless handled, the marker's info window opens (its adapter's view, else title and snippet).</summary>
        public void TapMarker(Marker marker)
        {
            var e = new MarkerClickEventArgs(marker);
            MarkerClick?.Invoke(this, e);
            if (!e.Handled)
            {
                // The adapter's view is dropped and GetInfoContents is never called, while the
                // real map shows that view, or else the view from GetInfoContents.
                infoWindowAdapter?.GetInfoWindow(marker);
                marker.ShowInfoWindow();
            }
        }

        public interface IInfoWindowAdapter : Android.Runtime.IJavaObject
        {
            Android.Views.View GetInfoContents(Marker marker);
            Android.Views.View GetInfoWindow(Marker marker);
        }

        public class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(Marker marker) { Marker = marker; }
            public Marker Marker { get; }
            public bool Handled { get; set; }
        }

        public class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker) { Marker = marker; }
            public Marker Marker { get; }
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        /// <summary>
        /// Values are kept as given, while the real LatLng clamps latitude to -90..90 and wraps
        /// longitude into -180..180.
        /// </summary>
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
        public override string ToString() => FormattableString.Invariant($"lat/lng: ({Latitude},{Longitude})");
    }

    public class LatLngBounds : Java.Lang.Object
    {
        /// <summary>
        /// The corners are not checked here, while the real class throws when the northeast
        /// latitude is below the southwest one.
        /// </summary>
        public LatLngBounds(LatLng southwest, LatLng northeast) { Southwest = southwest; Northeast = northeast; }
        public LatLng Southwest { get; }
        public LatLng Northeast { get; }
    }

    /// <summary>An image for a marker: a bitmap or an app resource; Description says which, for the screen.</summary>
    public class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(string description) { Description = description; }
        public string Description { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor(image.Description ?? $"bitmap {image.Width}x{image.Height}");
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor($"resource 0x{resourceId:x8}");
        public static BitmapDescriptor DefaultMarker() => new BitmapDescriptor("marker");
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
        readonly GoogleMap map;
        internal Marker(GoogleMap map, MarkerOptions options)
        {
            this.map = map;
            // Counts the markers now on the map, so ids repeat after a removal (add m0 and m1,
            // remove m0, and the next is m1 again), while real marker ids are not reused.
            Id = "m" + map.Markers.Count;
            Position = options.Position;
            Title = options.Title;
            Snippet = options.Snippet;
            Icon = options.Icon ?? BitmapDescriptorFactory.DefaultMarker();
        }

        public string Id { get; }
        public LatLng Position { get; set; }
        public string Title { get; set; }
        public string Snippet { get; set; }
        public BitmapDescriptor Icon { get; private set; }
        public bool IsInfoWindowShown { get; private set; }

        public void SetIcon(BitmapDescriptor icon) => Icon = icon;
        /// <summary>
        /// Sets a flag that nothing clears, so several markers can be open at once, while the real
        /// map shows one info window at a time.
        /// </summary>
        public void ShowInfoWindow() => IsInfoWindowShown = true;
        public void Remove() => map.Remove(this);
    }
}

namespace Android.Gms.Maps.Utils.UI
{
    /// <summary>Makes a marker icon: a speech bubble of the style's colour around the text.</summary>
    public class IconGenerator : Java.Lang.Object
    {
        public const int StyleDefault = 1, StyleWhite = 2, StyleRed = 3, StyleBlue = 4, StyleGreen = 5, StylePurple = 6, StyleOrange = 7;
        static readonly string[] names = { null, "default", "white", "red", "blue", "green", "purple", "orange" };
        static readonly Rgba32[] colours = { default, new Rgba32(255, 255, 255), new Rgba32(255, 255, 255), new Rgba32(204, 0, 0),
            new Rgba32(0, 153, 204), new Rgba32(102, 153, 0), new Rgba32(153, 51, 204), new Rgba32(255, 136, 0) };
        int style = StyleDefault;

        public IconGenerator(Context context) { }
        public void SetStyle(int style) => this.style = style;

        public Bitmap MakeIcon(string text)
        {
            // A plain box of the style's colour, 24 + 9 per character wide and 40 high ("AB" gives
            // 42x40), with no text drawn, unlike the real generator, which draws the text inside
            // the bubble.
            var image = new SixLabors.ImageSharp.Image<Rgba32>(24 + 9 * (text ?? "").Length, 40, colours[style]);
            return new Bitmap(image) { Description = $"{names[style]} \"{text}\"" };
        }
    }
}
