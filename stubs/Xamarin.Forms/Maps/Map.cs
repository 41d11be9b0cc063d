// Stand-in for Xamarin.Forms.Maps: Map with its pins and visible region, Pin with its click events (raised by the host),
// Position, MapSpan and Distance with the real geodesy.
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
        const double MetersPerMile = 1609.344;
        internal const double EarthRadiusKm = 6371;

        public Distance(double meters) { Meters = meters; }

        public double Meters { get; }
        public double Kilometers => Meters / MetersPerKilometer;
        public double Miles => Meters / MetersPerMile;

        public static Distance FromMeters(double meters) => new Distance(meters);
        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * MetersPerKilometer);
        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);

        // Great-circle (haversine) distance.
        public static Distance BetweenPositions(Position position1, Position position2)
        {
            double R(double d) => d * Math.PI / 180;
            double dLat = R(position2.Latitude - position1.Latitude), dLon = R(position2.Longitude - position1.Longitude);
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(R(position1.Latitude)) * Math.Cos(R(position2.Latitude)) * Math.Pow(Math.Sin(dLon / 2), 2);
            return FromKilometers(EarthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a)));
        }
    }

    public sealed class MapSpan
    {
        const double EarthCircumferenceKm = Distance.EarthRadiusKm * 2 * Math.PI;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, 8.99e-6), 90.0);
            LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, 8.99e-6), 180.0);
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
        public Distance Radius => new Distance(1000 * Math.Min(LatitudeDegrees / 360 * EarthCircumferenceKm,
            LongitudeDegrees / 360 * EarthCircumferenceKm * Math.Cos(Center.Latitude * Math.PI / 180)) / 2);

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            double latDegrees = radius.Kilometers / EarthCircumferenceKm * 360;
            double lonDegrees = radius.Kilometers / (EarthCircumferenceKm * Math.Cos(center.Latitude * Math.PI / 180)) * 360;
            return new MapSpan(center, 2 * latDegrees, 2 * lonDegrees);
        }
    }

    public enum PinType { Generic, Place, SavedPin, SearchResult }
    public enum MapType { Street, Satellite, Hybrid }

    public class PinClickedEventArgs : EventArgs
    {
        public bool HideInfoWindow { get; set; }
    }

    public class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Position position) { Position = position; }
        public Position Position { get; }
    }

    public class Pin : Element
    {
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(PinType), typeof(Pin), default(PinType));
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));
        public static readonly BindableProperty AddressProperty = BindableProperty.Create(nameof(Address), typeof(string), typeof(Pin), default(string));
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin), default(string));

        public PinType Type { get => (PinType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }
        public Position Position { get => (Position)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public string Address { get => (string)GetValue(AddressProperty); set => SetValue(AddressProperty, value); }
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }

        public event EventHandler<PinClickedEventArgs> MarkerClicked;
        public event EventHandler<PinClickedEventArgs> InfoWindowClicked;

        // The user tapped the marker; returns whether the info window should stay hidden.
        public bool SendMarkerClick()
        {
            var args = new PinClickedEventArgs();
            MarkerClicked?.Invoke(this, args);
            return args.HideInfoWindow;
        }

        public bool SendInfoWindowClick()
        {
            var args = new PinClickedEventArgs();
            InfoWindowClicked?.Invoke(this, args);
            return args.HideInfoWindow;
        }
    }

    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), default(MapType));
        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), default(bool));
        public static readonly BindableProperty HasScrollEnabledProperty = BindableProperty.Create(nameof(HasScrollEnabled), typeof(bool), typeof(Map), true);
        public static readonly BindableProperty HasZoomEnabledProperty = BindableProperty.Create(nameof(HasZoomEnabled), typeof(bool), typeof(Map), true);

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

        public MapType MapType { get => (MapType)GetValue(MapTypeProperty); set => SetValue(MapTypeProperty, value); }
        public bool IsShowingUser { get => (bool)GetValue(IsShowingUserProperty); set => SetValue(IsShowingUserProperty, value); }
        public bool HasScrollEnabled { get => (bool)GetValue(HasScrollEnabledProperty); set => SetValue(HasScrollEnabledProperty, value); }
        public bool HasZoomEnabled { get => (bool)GetValue(HasZoomEnabledProperty); set => SetValue(HasZoomEnabledProperty, value); }
        public IList<Pin> Pins => _pins;
        public override IReadOnlyList<Element> LogicalChildren => _pins;
        public MapSpan LastMoveToRegion { get; private set; }

        // Shown region; MoveToRegion sets it at once (a renderer may also set it when the user pans).
        public MapSpan VisibleRegion
        {
            get => _visibleRegion;
            set { if (_visibleRegion == value) return; OnPropertyChanging(); _visibleRegion = value; OnPropertyChanged(); }
        }

        public event EventHandler<MapClickedEventArgs> MapClicked;

        public void MoveToRegion(MapSpan mapSpan)
        {
            LastMoveToRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
            VisibleRegion = mapSpan;
        }

        public void SendMapClicked(Position position) => MapClicked?.Invoke(this, new MapClickedEventArgs(position));
    }
}
