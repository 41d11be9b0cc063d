// Stand-in for Xamarin.Forms.Maps.Android: FormsMaps.Init and MapRenderer, which draws a Forms Map's pins as markers on a Google map (CreateMarker for each).
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Xamarin.Forms.Maps.Map), typeof(Xamarin.Forms.Maps.Android.MapRenderer))]

namespace Xamarin
{
    public static class FormsMaps
    {
        /// <summary>Nothing to set up: the map renderer needs no Play services key here.</summary>
        public static void Init(Activity activity, Bundle bundle) { }
    }
}

namespace Xamarin.Forms.Maps.Android
{
    /// <summary>
    /// Keeps a Google map in step with its Forms Map: a marker made by <see cref="CreateMarker"/> for each pin, the camera moved
    /// to each region asked for (MoveToRegion), the visible region written back; a marker's tap goes to its pin.
    /// The screen makes it when it shows the map, reads <see cref="Markers"/> and taps through <see cref="GoogleMap"/>.TapMarker.
    /// </summary>
    public class MapRenderer : ViewRenderer<Map, MapView>, IOnMapReadyCallback
    {
        readonly Dictionary<Marker, Pin> pins = new Dictionary<Marker, Pin>();
        bool writingRegion;

        public MapRenderer(Context context) : base(context) { }

        protected GoogleMap NativeMap { get; private set; }
        protected Map Map => Element;
        /// <summary>The native map (for the screen).</summary>
        public GoogleMap GoogleMap => NativeMap;
        /// <summary>The markers drawn, with the pin each shows (for the screen).</summary>
        public IReadOnlyList<KeyValuePair<Marker, Pin>> Markers => NativeMap == null ? new KeyValuePair<Marker, Pin>[0]
            : NativeMap.Markers.Where(pins.ContainsKey).Select(m => new KeyValuePair<Marker, Pin>(m, pins[m])).ToList();

        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                ((INotifyCollectionChanged)e.OldElement.Pins).CollectionChanged -= OnPinsChanged;
                e.OldElement.PropertyChanged -= OnMapPropertyChanged;
            }
            if (e.NewElement != null)
            {
                var view = new MapView(Context);
                SetNativeControl(view);
                ((INotifyCollectionChanged)e.NewElement.Pins).CollectionChanged += OnPinsChanged;
                e.NewElement.PropertyChanged += OnMapPropertyChanged;
                view.GetMapAsync(this);
            }
        }

        void IOnMapReadyCallback.OnMapReady(GoogleMap map)
        {
            NativeMap = map;
            OnMapReady(map);
        }

        protected virtual void OnMapReady(GoogleMap map)
        {
            // Only marker taps and camera idle are wired here, whereas Xamarin.Forms also handles
            // map and info-window clicks and applies the map type, user location and scroll and
            // zoom settings.
            map.MarkerClick += OnMarkerClick;
            map.CameraIdle += (s, e) => WriteVisibleRegion();
            AddPins(Element.Pins);
            if (Element.LastMoveToRegion != null) MoveToRegion(Element.LastMoveToRegion);
        }

        protected virtual MarkerOptions CreateMarker(Pin pin) => new MarkerOptions()
            .SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude)).SetTitle(pin.Label).SetSnippet(pin.Address);

        void AddPins(IEnumerable<Pin> added)
        {
            if (NativeMap == null) return;
            foreach (var pin in added)
            {
                pins[NativeMap.AddMarker(CreateMarker(pin))] = pin;
                pin.PropertyChanged += OnPinPropertyChanged;
            }
        }

        void RemovePins(IEnumerable<Pin> removed)
        {
            foreach (var pin in removed)
            {
                pin.PropertyChanged -= OnPinPropertyChanged;
                foreach (var marker in pins.Where(p => p.Value == pin).Select(p => p.Key).ToList())
                {
                    marker.Remove();
                    pins.Remove(marker);
                }
            }
        }

        void OnPinsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                RemovePins(pins.Values.Distinct().ToList());
                AddPins(Element.Pins);
                return;
            }
            if (e.OldItems != null) RemovePins(e.OldItems.Cast<Pin>());
            if (e.NewItems != null) AddPins(e.NewItems.Cast<Pin>());
        }

        /// <summary>
        /// Any change to a pin removes its marker and adds a new one, so marker objects held from
        /// Markers go stale; Xamarin.Forms updates the existing marker's position, title and
        /// snippet instead.
        /// </summary>
        void OnPinPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var pin = (Pin)sender;
            RemovePins(new[] { pin });
            AddPins(new[] { pin });
        }

        /// <summary>
        /// Here a VisibleRegion change moves the camera, whereas Xamarin.Forms moves it on the
        /// Map's MoveToRegion message.
        /// </summary>
        void OnMapPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Map.VisibleRegion) && !writingRegion && NativeMap != null && Element.VisibleRegion != null)
                MoveToRegion(Element.VisibleRegion);
        }

        void MoveToRegion(MapSpan span)
        {
            double lat = span.LatitudeDegrees / 2, lon = span.LongitudeDegrees / 2;
            var bounds = new LatLngBounds(new LatLng(span.Center.Latitude - lat, span.Center.Longitude - lon), new LatLng(span.Center.Latitude + lat, span.Center.Longitude + lon));
            NativeMap.MoveCamera(CameraUpdateFactory.NewLatLngBounds(bounds, 0));
        }

        void WriteVisibleRegion()
        {
            var region = NativeMap.Projection.VisibleRegion;
            var center = new Position((region.FarLeft.Latitude + region.NearLeft.Latitude) / 2, (region.NearLeft.Longitude + region.NearRight.Longitude) / 2);
            writingRegion = true;
            try { Element.VisibleRegion = new MapSpan(center, region.FarLeft.Latitude - region.NearLeft.Latitude, region.NearRight.Longitude - region.NearLeft.Longitude); }
            finally { writingRegion = false; }
        }

        void OnMarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            if (pins.TryGetValue(e.Marker, out var pin)) e.Handled = pin.SendMarkerClick();
        }
    }
}
