/*
 * Draws the shared CustomMap with Google Maps on Android and links the native map to
 * DorteTecModel.Instance. Once the map is ready, it hides the zoom and toolbar controls, handles
 * info windows itself and listens to camera moves. On each move it stores half the larger visible
 * span, in kilometres, as CurrentZoomMap and, unless IsAutoMoving is set, asks the model to
 * refresh pins with that value. Markers are matched to the model's CustomPins by exact position,
 * and a match gets a generated label icon, blue when selected and white otherwise.
 */
using System;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.Views;
using DorteTec.Droid.CustomRenderers;
using DorteTec.Models;
using DorteTec.Services;
using Xamarin.Forms;
using Xamarin.Forms.Maps.Android;
using XFMap = Xamarin.Forms.Maps;
using View = Android.Views.View;
using Android.Widget;
using Android.Content;
using System.Linq;
using Android.Gms.Maps.Utils.UI;

[assembly: ExportRenderer(typeof(CustomMap), typeof(CustomMapRenderer))]
namespace DorteTec.Droid.CustomRenderers
{
    public class CustomMapRenderer : MapRenderer, GoogleMap.IInfoWindowAdapter
    {
        public CustomMapRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<XFMap.Map> e)
        {
            base.OnElementChanged(e);
            // Removing the handler when the old element leaves keeps the one added in OnMapReady
            // from staying attached to the native map.
            if (e.OldElement != null)
            {
                NativeMap.InfoWindowClick -= OnInfoWindowClick;
            }
            if (e.NewElement != null)
            {
                var formsMap = (CustomMap)e.NewElement;
            }
        }


        protected override void OnMapReady(GoogleMap map)
        {
            base.OnMapReady(map);

            NativeMap.InfoWindowClick += OnInfoWindowClick;
            // Passing this sends info window requests to GetInfoWindow and GetInfoContents below.
            NativeMap.SetInfoWindowAdapter(this);
            NativeMap.UiSettings.ZoomControlsEnabled = false;
            NativeMap.UiSettings.MapToolbarEnabled = false;
            NativeMap.CameraMove += NativeMap_CameraMove;
        }
        /// <summary>
        /// Runs on every camera step while the map moves, so the radius is recomputed continuously;
        /// IsAutoMoving lets programmatic moves update the zoom value without also reloading pins.
        /// </summary>
        void NativeMap_CameraMove(object sender, System.EventArgs e)
        {
            double radius = GetRadius();
            DorteTecModel.Instance.CurrentZoomMap = radius;
            if (DorteTecModel.Instance.IsAutoMoving == false)
            {
                DorteTecModel.Instance.UpdateMapPins(DorteTecModel.Instance.CurrentZoomMap);
            }
        }
        
        /// <summary>
        /// Returns half of the longer visible side in kilometres: horizontal is measured between
        /// the midpoints of the right and left edges, vertical between the midpoints of the far and
        /// near edges. For a view 4,000 m wide and 6,000 m tall, vertical wins and the result is
        /// 6000 / 1000 / 2 = 3.
        /// </summary>
        double GetRadius()
        {
            var visibleRegion = NativeMap.Projection.VisibleRegion;
            var farRight = visibleRegion.FarRight;
            var farLeft = visibleRegion.FarLeft;
            var nearRight = visibleRegion.NearRight;
            var nearLeft = visibleRegion.NearLeft;
            // DistanceBetween writes metres into index 0; the second slot receives the initial
            // bearing and is not read.
            float[] horizontalDistance = new float[2];
            Android.Locations.Location.DistanceBetween((farRight.Latitude + nearRight.Latitude) / 2,
                (farRight.Longitude + nearRight.Longitude) / 2,
                (farLeft.Latitude + nearLeft.Latitude) / 2,
                (farLeft.Longitude + nearLeft.Longitude) / 2,
                horizontalDistance);
            float[] verticalDistance = new float[2];
            Android.Locations.Location.DistanceBetween((farRight.Latitude + farLeft.Latitude) / 2,
                (farRight.Longitude + farLeft.Longitude) / 2,
                (nearRight.Latitude + nearLeft.Latitude) / 2,
                (nearRight.Longitude + nearLeft.Longitude) / 2,
                verticalDistance);
            if (horizontalDistance[0] > verticalDistance[0])
            {
                return horizontalDistance[0] / 1000d / 2d;
            }
            else
            {
                return verticalDistance[0] / 1000d / 2d;
            }
        }

        /// <summary>
        /// Icon choice has three cases: no CustomPins list, a list with no pin at this exact
        /// position, or a matching pin that gets a generated bubble icon showing pin.Label.
        /// </summary>
        protected override MarkerOptions CreateMarker(XFMap.Pin pin)
        {
            var marker = new MarkerOptions();

            marker.SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude));
            marker.SetSnippet(pin.Address);
            if (DorteTecModel.Instance.CustomPins != null)
            {
                // Position equality compares latitude and longitude exactly, so a pin whose
                // coordinates differ only by rounding gets the fallback icon.
                var customPin = DorteTecModel.Instance.CustomPins.Where(x => x.Position == new XFMap.Position(pin.Position.Latitude, pin.Position.Longitude)).FirstOrDefault();
                if (customPin != null)
                {
                    IconGenerator generator = new IconGenerator(Context);
                    if (customPin.IsSelected) generator.SetStyle(IconGenerator.StyleBlue);
                    else generator.SetStyle(IconGenerator.StyleWhite);
                    marker.SetIcon(BitmapDescriptorFactory.FromBitmap(generator.MakeIcon(pin.Label)));
                }
                else marker.SetIcon(BitmapDescriptorFactory.FromResource(2131165336));
            }
            else marker.SetIcon(BitmapDescriptorFactory.FromResource(2131165335));
            return marker;
        }

        /// <summary>
        /// Returning null from both adapter methods makes Google Maps fall back to its default info
        /// window with title and snippet.
        /// </summary>
        public View GetInfoContents(Marker marker)
        {
            return null;
        }

        public View GetInfoWindow(Marker marker)
        {
            return null;
        }

        private void OnInfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            var customPin = GetCustomPin(e.Marker);
            if (customPin == null)
            {
            }
        }
        /// <summary>
        /// Linear scan that returns the first CustomPin at the marker's exact position, or null
        /// when the list is missing or nothing matches.
        /// </summary>
        private CustomPin GetCustomPin(Marker marker)
        {
            var position = new XFMap.Position(marker.Position.Latitude, marker.Position.Longitude);
            if (DorteTecModel.Instance.CustomPins != null)
            {
                foreach (var pin in DorteTecModel.Instance.CustomPins)
                {
                    if (pin.Position == position)
                    {
                        return pin;
                    }
                }
            }
            return null;
        }
    }
}
