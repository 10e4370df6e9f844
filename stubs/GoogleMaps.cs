// Plain stand-in for Google Play services Maps: a 512 x 256 pixel map with no tiles and no device.
// At zoom z a pixel spans 360 / (256 * 2^z) degrees both ways (flat, no Mercator). Camera updates apply
// at once and are reported to the camera-change listener; the adapter and listeners are kept in fields
// so that an example or a test can call them as the host would.
using System;
using System.Collections.Generic;
using Android.Gms.Maps.Model;
using Android.Views;

namespace Android.Gms.Maps.Model
{
    public class LatLng
    {
        public readonly double Latitude, Longitude;

        /// <summary>
        /// Stores both values as given, unlike the Maps SDK's LatLng, which clamps latitude to
        /// [-90, 90] and wraps longitude into [-180, 180).
        /// </summary>
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }

    public class LatLngBounds
    {
        public readonly LatLng Southwest, Northeast;

        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            if (southwest.Latitude > northeast.Latitude)
                throw new ArgumentException("southern latitude exceeds northern latitude");
            Southwest = southwest;
            Northeast = northeast;
        }
    }

    public class VisibleRegion
    {
        public readonly LatLngBounds LatLngBounds;

        public VisibleRegion(LatLngBounds bounds)
        {
            LatLngBounds = bounds;
        }
    }

    public class MarkerOptions
    {
        internal LatLng Position;

        public MarkerOptions SetPosition(LatLng position)
        {
            Position = position;
            return this;
        }
    }

    public class Marker
    {
        readonly GoogleMap _map;

        internal Marker(GoogleMap map, string id, LatLng position)
        {
            _map = map;
            Id = id;
            Position = position;
        }

        public string Id { get; }
        public LatLng Position { get; set; }
        public string Title { get; set; }
        public Java.Lang.Object Tag { get; set; }

        public void Remove() => _map.Markers.Remove(this);

        /// <summary>
        /// Returns the view the host would show: the adapter's window, else its contents.
        /// </summary>
        public View ShowInfoWindow() => _map.InfoWindowAdapter?.GetInfoWindow(this) ?? _map.InfoWindowAdapter?.GetInfoContents(this);
    }

    public class CameraPosition
    {
        public LatLng Target;
        public float Zoom, Bearing, Tilt;

        public static Builder InvokeBuilder() => new Builder();

        public class Builder
        {
            readonly CameraPosition _position = new CameraPosition();

            public void Target(LatLng target) => _position.Target = target;
            public void Zoom(float zoom) => _position.Zoom = zoom;
            public void Bearing(float bearing) => _position.Bearing = bearing;
            public void Tilt(float tilt) => _position.Tilt = tilt;
            public CameraPosition Build() => (CameraPosition)_position.MemberwiseClone();
        }
    }
}

namespace Android.Gms.Maps
{
    public class CameraUpdate
    {
        internal readonly Func<GoogleMap, CameraPosition> Apply;

        internal CameraUpdate(Func<GoogleMap, CameraPosition> apply)
        {
            Apply = apply;
        }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewCameraPosition(CameraPosition position) => new CameraUpdate(map => position);

        /// <summary>
        /// Centres on the bounds at the largest zoom whose view, less the padding, holds them.
        /// </summary>
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(map =>
        {
            LatLng sw = bounds.Southwest, ne = bounds.Northeast;
            var width = ne.Longitude - sw.Longitude;
            if (width < 0)
                width += 360;
            // Uses a flat fit, not the SDK's Mercator one. Bounds of 10 by 40 degrees at padding 0
            // give min(512 / 40, 256 / 10) * 360 / 256 = 18, so the zoom is log2 18 ≈ 4.17.
            var fit = Math.Min((512 - 2 * padding) / width, (256 - 2 * padding) / (ne.Latitude - sw.Latitude)) * 360 / 256;
            var center = new LatLng((sw.Latitude + ne.Latitude) / 2, sw.Longitude + width / 2);
            return At(center, Math.Clamp(Math.Log2(fit), 0, map.MaxZoomLevel));
        });

        public static CameraUpdate ZoomIn() => new CameraUpdate(map => At(map.CameraPosition.Target, map.CameraPosition.Zoom + 1));
        public static CameraUpdate ZoomOut() => new CameraUpdate(map => At(map.CameraPosition.Target, map.CameraPosition.Zoom - 1));

        static CameraPosition At(LatLng target, double zoom)
        {
            var builder = CameraPosition.InvokeBuilder();
            builder.Target(target);
            builder.Zoom((float)zoom);
            return builder.Build();
        }
    }

    public class Projection
    {
        public readonly VisibleRegion VisibleRegion;

        internal Projection(VisibleRegion region)
        {
            VisibleRegion = region;
        }
    }

    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class MapView : View
    {
        IOnMapReadyCallback _callback;

        public GoogleMap Map { get; private set; }

        /// <summary>
        /// Waits for OnCreate; like the host, refuses a null callback.
        /// </summary>
        public void GetMapAsync(IOnMapReadyCallback callback) => _callback = callback ?? throw new ArgumentNullException(nameof(callback));

        /// <summary>
        /// Each call makes a new GoogleMap and calls back at once. A callback given after OnCreate
        /// is never called here, unlike the SDK, which calls it even when the map is already ready.
        /// </summary>
        public void OnCreate(Android.OS.Bundle state)
        {
            Map = new GoogleMap();
            _callback?.OnMapReady(Map);
        }

        /// <summary>
        /// The lifecycle calls do nothing here, whereas the SDK's MapView starts, pauses and frees
        /// its map through them.
        /// </summary>
        public void OnResume()
        {
        }

        public void OnPause()
        {
        }

        public void OnDestroy()
        {
        }
    }

    public class GoogleMap
    {
        int _nextMarker;

        public readonly List<Marker> Markers = new List<Marker>();
        public IInfoWindowAdapter InfoWindowAdapter;
        public IOnMyLocationButtonClickListener MyLocationButtonClick;
        public IOnMyLocationChangeListener MyLocationChange;
        public IOnMapClickListener MapClick;
        public IOnMapLongClickListener MapLongClick;
        public IOnInfoWindowClickListener InfoWindowClick;
        public IOnInfoWindowLongClickListener InfoWindowLongClick;
        public IOnCameraChangeListener CameraChange;

        /// <summary>
        /// Fixed at 21 here, whereas the SDK's value depends on the map type and the camera
        /// location.
        /// </summary>
        public float MaxZoomLevel => 21;
        public CameraPosition CameraPosition { get; private set; } = new CameraPosition { Target = new LatLng(0, 0) };
        public bool MyLocationEnabled { get; set; }
        public Android.Locations.Location MyLocation { get; set; }

        public Projection Projection
        {
            get
            {
                var target = CameraPosition.Target;
                var degrees = 360 / (256 * Math.Pow(2, CameraPosition.Zoom));
                return new Projection(new VisibleRegion(new LatLngBounds(
                    new LatLng(target.Latitude - 128 * degrees, target.Longitude - 256 * degrees),
                    new LatLng(target.Latitude + 128 * degrees, target.Longitude + 256 * degrees))));
            }
        }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, "m" + _nextMarker++, options.Position);
            Markers.Add(marker);
            return marker;
        }

        public void Clear() => Markers.Clear();

        public void MoveCamera(CameraUpdate update)
        {
            CameraPosition = update.Apply(this);
            CameraChange?.OnCameraChange(CameraPosition);
        }

        public void AnimateCamera(CameraUpdate update) => MoveCamera(update);

        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => InfoWindowAdapter = adapter;
        public void SetOnMyLocationButtonClickListener(IOnMyLocationButtonClickListener listener) => MyLocationButtonClick = listener;
        public void SetOnMyLocationChangeListener(IOnMyLocationChangeListener listener) => MyLocationChange = listener;
        public void SetOnMapClickListener(IOnMapClickListener listener) => MapClick = listener;
        public void SetOnMapLongClickListener(IOnMapLongClickListener listener) => MapLongClick = listener;
        public void SetOnInfoWindowClickListener(IOnInfoWindowClickListener listener) => InfoWindowClick = listener;
        public void SetOnInfoWindowLongClickListener(IOnInfoWindowLongClickListener listener) => InfoWindowLongClick = listener;
        public void SetOnCameraChangeListener(IOnCameraChangeListener listener) => CameraChange = listener;

        public interface IInfoWindowAdapter
        {
            View GetInfoContents(Marker marker);
            View GetInfoWindow(Marker marker);
        }

        public interface IOnInfoWindowClickListener
        {
            void OnInfoWindowClick(Marker marker);
        }

        public interface IOnInfoWindowLongClickListener
        {
            void OnInfoWindowLongClick(Marker marker);
        }

        public interface IOnCameraChangeListener
        {
            void OnCameraChange(CameraPosition position);
        }

        public interface IOnMapClickListener
        {
            void OnMapClick(LatLng point);
        }

        public interface IOnMapLongClickListener
        {
            void OnMapLongClick(LatLng point);
        }

        public interface IOnMyLocationChangeListener
        {
            void OnMyLocationChange(Android.Locations.Location location);
        }

        public interface IOnMyLocationButtonClickListener
        {
            bool OnMyLocationButtonClick();
        }

        public interface IOnMarkerClickListener
        {
            bool OnMarkerClick(Marker marker);
        }
    }
}
