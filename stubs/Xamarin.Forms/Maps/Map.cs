// Stand-in for Xamarin.Forms.Maps: Map with its pins and visible region, Pin with its click events (raised by the host),
// Position, MapSpan (from a centre and radius) and Distance.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public struct Position : IEquatable<Position>
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            Longitude = Math.Min(Math.Max(longitude, -180.0), 180.0);
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public bool Equals(Position other) => Latitude == other.Latitude && Longitude == other.Longitude;
        public override bool Equals(object obj) => obj is Position p && Equals(p);
        public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);
        public static bool operator ==(Position left, Position right) => left.Equals(right);
        public static bool operator !=(Position left, Position right) => !left.Equals(right);
    }

    public struct Distance
    {
        const double MetersPerKilometer = 1000.0;

        public Distance(double meters) { Meters = meters; }

        public double Meters { get; }
        public double Kilometers => Meters / MetersPerKilometer;

        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * MetersPerKilometer);
    }

    public sealed class MapSpan
    {
        const double EarthCircumferenceKm = 6371 * 2 * Math.PI;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, 8.99e-6), 90.0);
            LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, 8.99e-6), 180.0);
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            double latDegrees = radius.Kilometers / EarthCircumferenceKm * 360;
            double lonDegrees = radius.Kilometers / (EarthCircumferenceKm * Math.Cos(center.Latitude * Math.PI / 180)) * 360;
            return new MapSpan(center, 2 * latDegrees, 2 * lonDegrees);
        }
    }

    public class PinClickedEventArgs : EventArgs
    {
        public bool HideInfoWindow { get; set; }
    }

    public class Pin : Element
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));
        public static readonly BindableProperty AddressProperty = BindableProperty.Create(nameof(Address), typeof(string), typeof(Pin), default(string));
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin), default(string));

        public Position Position { get => (Position)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public string Address { get => (string)GetValue(AddressProperty); set => SetValue(AddressProperty, value); }
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }

        public event EventHandler<PinClickedEventArgs> MarkerClicked;

        // The user tapped the marker; returns whether the info window should stay hidden.
        public bool SendMarkerClick()
        {
            var args = new PinClickedEventArgs();
            MarkerClicked?.Invoke(this, args);
            return args.HideInfoWindow;
        }
    }

    public class Map : View
    {
        readonly ObservableCollection<Pin> _pins = new ObservableCollection<Pin>();
        MapSpan _visibleRegion;

        public Map()
        {
            _pins.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (Pin pin in e.NewItems)
                        if (pin.Label == null) throw new ArgumentException("Pin must have a Label to be added to a map");
                if (e.OldItems != null) foreach (Pin pin in e.OldItems) if (pin.Parent == this) pin.Parent = null;
                if (e.NewItems != null) foreach (Pin pin in e.NewItems) pin.Parent = this;
            };
        }

        public Map(MapSpan region) : this() { MoveToRegion(region); }

        public IList<Pin> Pins => _pins;
        public override IReadOnlyList<Element> LogicalChildren => _pins;
        public MapSpan LastMoveToRegion { get; private set; }

        // Shown region; MoveToRegion sets it at once (a renderer may also set it when the user pans).
        public MapSpan VisibleRegion
        {
            get => _visibleRegion;
            set { if (_visibleRegion == value) return; _visibleRegion = value; OnPropertyChanged(); }
        }

        public void MoveToRegion(MapSpan mapSpan)
        {
            LastMoveToRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
            // Xamarin.Forms' MoveToRegion only records LastMoveToRegion and asks the renderer to
            // move, and VisibleRegion changes when the renderer reports it. Here it changes and
            // raises PropertyChanged at once.
            VisibleRegion = mapSpan;
        }
    }
}
