/*
 * Hosts a Google Maps view: it requests the map asynchronously, drives the view's lifecycle calls,
 * and once the map arrives binds it to the same frame, so map binding starts only after the map is
 * ready.
 */
using Android.Gms.Maps;
using Android.OS;
using System.Presentation;

namespace SolmeTix.Maps.Android.GoogleMaps
{
    public class MapViewBindingContoller: BindingController<MapView, object>
    {
        GoogleMap _map;

        protected override void Bind()
        {
            View.GetMapAsync(new MapReadyCallback(OnMapReady));
            View.OnCreate(Bundle.Empty);
            
        }

        private void OnMapReady(GoogleMap map)
        {
            // A second callback first pauses and unbinds the earlier map.
            if (_map != null)
                View.OnPause();

            if (_map != null)
                FrameBinder.Unbind(_map);

            // A map that arrives after unbinding is dropped without being resumed or bound.
            if (IsBinded == false)
                return;

            _map = map;
            View.OnResume();

            FrameBinder.Bind(_map, Frame);            
        }

        protected override void Unbind()
        {
            if (_map != null)
                View.OnPause();

            if(_map!= null)
            FrameBinder.Unbind(_map);
            _map = null;

            // OnDestroy runs even when no map ever arrived.
            View.OnDestroy();
            base.Unbind();
        }

        class MapReadyCallback : Java.Lang.Object, IOnMapReadyCallback
        {
            readonly System.Action<GoogleMap> _onMapReady;

            public MapReadyCallback(System.Action<GoogleMap> onMapReady)
            {
                _onMapReady = onMapReady;
            }
            public void OnMapReady(GoogleMap googleMap)
            {
                _onMapReady(googleMap);
            }
        }
    }
}
