/*
 * Binds a map frame to a Google Map in both directions. Bind picks the marker adapter, sets the
 * starting camera from the frame's center and zoom, and routes every map listener to one nested
 * Java object. Frame property changes then move the camera, while camera moves write center, zoom,
 * viewport and aspect back into the frame with the property handler detached. Collection changes
 * are coalesced into one UI-thread refresh, and markers carry their item in a wrapper tag.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using SolmeTix.Maps.Core;
using SolmeTix.Presentation;
using System;

using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Presentation;

namespace SolmeTix.Maps.Android.GoogleMaps
{
    public partial class MapFrameWithGoogleMapsViewBinder:BindingController<GoogleMap, IMapFrame>
    {
        /// <summary>
        /// The data source currently subscribed to, kept so the handler can be detached from that
        /// same object when the source changes or on unbind.
        /// </summary>
        INotifyCollectionChanged _itemsSource;
        IMapFrameToMapViewAdapter _adapter;
        /// <summary>
        /// Set by the first collection change; while set, further changes queue no extra refresh.
        /// </summary>
        bool _refreshSheduled = false;

        Dictionary<object, Marker> _annotations;

        InternalGoogleMapAdapter _googleMapAdapter;


        protected override void Bind()
        {
            // A frame can carry its own adapter through its extensions; otherwise markers and info
            // views use the default.
            _adapter = Frame.As<IMapFrameToMapViewAdapter>() ?? new DefaultMapFrameToMapViewAdapter();

            // Square aspect until a camera change reports the real visible region.
            Frame.HeightToWidthAspect = 1f;

            _googleMapAdapter = new InternalGoogleMapAdapter(this);

            View.SetInfoWindowAdapter(_googleMapAdapter);

            var pos = CameraPosition.InvokeBuilder();
            pos.Target(Frame.Center.ConvertLocation());
            // Frame zoom is treated as a 0–20 scale and stretched to the map's maximum:
            // MaxZoomLevel 21 and ZoomLevel 10 give 10.5, which Math.Round takes to even, 10.
            pos.Zoom((int)Math.Round(View.MaxZoomLevel * (Frame.ZoomLevel / 20.0)));
            pos.Bearing(0);
            pos.Tilt(0);

            CameraPosition cameraPosition = pos.Build();
            UpdateMapItems();
            View.MoveCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));

            View.SetOnMyLocationButtonClickListener(_googleMapAdapter);
            View.SetOnMyLocationChangeListener(_googleMapAdapter);
            View.SetOnMapClickListener(_googleMapAdapter);
            View.SetOnMapLongClickListener(_googleMapAdapter);
            View.SetOnInfoWindowClickListener(_googleMapAdapter);
            View.SetOnInfoWindowLongClickListener(_googleMapAdapter);
            View.SetOnCameraChangeListener(_googleMapAdapter);
            

            Frame.PropertyChanged += OnFramePropertyChanged;
            SubscribeItemsChanged();
        }


        private  void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (!IsBinded)
                return;

            if (args.PropertyName == "Center")
            {
                UpdateCenter();
            }
            else if (args.PropertyName == "ZoomLevel")
            {
                UpdateZoomLevel();
            }
            else if (args.PropertyName == "ViewPort")
            {
                UpdateViewPort();
            }
            else if (args.PropertyName == "DataSource")
            {
                // The old source is detached before the refresh and the new one attached after, so
                // each source ends up with at most one handler.
                UnsubscribeItemsChanged();
                UpdateMapItems();
                SubscribeItemsChanged();
            }
        }

        private void UpdateViewPort()
        {
            if (IsBinded == false || Frame.ViewPort.Center.Undefined)
                return;
            {
                var bounds = View.Projection.VisibleRegion.LatLngBounds;
                var northeast = bounds.Northeast;
                var southwest = bounds.Southwest;
                
                // Aspect is the longitude span over the latitude span of what is visible now:
                // northeast (10, 20) and southwest (0, 0) give 20 / 10 = 2.
                Frame.HeightToWidthAspect = Math.Abs(northeast.Longitude - southwest.Longitude) / Math.Abs( northeast.Latitude - southwest.Latitude);
                
                var top = Frame.ViewPort.TopLeft;
                var bottom = Frame.ViewPort.BottomRight;
                // TopLeft supplies the north latitude and west longitude, BottomRight the south
                // latitude and east longitude, so the corners are recombined into LatLngBounds
                // order.
                northeast = new global::Android.Gms.Maps.Model.LatLng(top.Latitude, bottom.Longitude);
                southwest = new global::Android.Gms.Maps.Model.LatLng(bottom.Latitude, top.Longitude);
                try
                {
                    // Padding 0 fits the bounds to the map's edges; any exception from building or
                    // animating is swallowed and the camera update is skipped.
                    var camera = CameraUpdateFactory.NewLatLngBounds(new LatLngBounds(southwest, northeast),0);

                    View.AnimateCamera(camera);
                }
                catch (Exception)
                {

                }
            }
            
        }

        void OnFrameItemsCollectionChanged(object sender,NotifyCollectionChangedEventArgs args)
        {
            // Many changes in a row collapse into one pending refresh.
            if (_refreshSheduled)
                return;
            _refreshSheduled = true;

            // The refresh runs later on the UI thread and is skipped if the controller was unbound
            // or the flag cleared meanwhile.
            RunOnUIThread(() => { if (IsBinded == false) return; if (_refreshSheduled) { UpdateMapItems(); } });
        }
        void UnsubscribeItemsChanged()
        {
            if (_itemsSource == null)
                return;
            _itemsSource.CollectionChanged -= OnFrameItemsCollectionChanged;
            _itemsSource = null;
        }
        void SubscribeItemsChanged()
        {
            _itemsSource = Frame.DataSource as INotifyCollectionChanged;
            if (_itemsSource == null)
                return;

            _itemsSource.CollectionChanged += OnFrameItemsCollectionChanged;
        }

        Marker CreateAnnotation(object pushPin)
        {
            var pin = _adapter.CreateAnnotation(View,pushPin,Frame.GetItemType(pushPin));
            // The item rides on the marker tag so info-window and click callbacks can recover it;
            // the tag takes Java objects, hence the wrapper.
            pin.Tag = new JavaWrapper(pushPin);
            FrameBinder.Bind(pin, pushPin);
            return pin;
        }

        void  UpdateZoomLevel()
        {
            if (View == null)
                return;
            
            var zoom = (int)Math.Round(View.MaxZoomLevel * (Frame.ZoomLevel / 20.0));
            // Center and zoom are always applied together, so a zoom change also re-targets the
            // frame's current center.
            MoveCameraToPosition(Frame.Center, zoom);
        }

        void UpdateCenter()
        {
            if (View == null)
                return;
            
            var zoom = (int)Math.Round(View.MaxZoomLevel * (Frame.ZoomLevel / 20.0));
            MoveCameraToPosition(Frame.Center, zoom);
        }

        void ZoomIn()
        {
            if (View == null)
                return;
            View.AnimateCamera(CameraUpdateFactory.ZoomIn());
        }

        void ZoomOut()
        {
            if(View==null)
                return;

            View.AnimateCamera(CameraUpdateFactory.ZoomOut());
        }

        /// <summary>
        /// Builds a full camera position, so bearing and tilt reset to 0 unless given.
        /// </summary>
        private void MoveCameraToPosition(Location loc, float zoom, float bearing = 0, float tilt = 0)
        {
            if (View == null)
                return;

            var pos = CameraPosition.InvokeBuilder();
            pos.Target(loc.ConvertLocation());
            pos.Zoom(zoom);
            pos.Bearing(bearing);
            pos.Tilt(tilt);

            CameraPosition cameraPosition = pos.Build();
            View.AnimateCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
        }

        protected override void Unbind()
        {
            // Markers are removed before the map is cleared and listeners detached.
            RemoveAnnotations();

            View.MyLocationEnabled = false;
            View.Clear();
            UnsubscribeItemsChanged();
            Frame.PropertyChanged -= OnFramePropertyChanged;
            base.Unbind();            
        }

        /// <summary>
        /// Single Java object that serves as info-window adapter and every map listener Bind
        /// registers; it reads adapter, frame and map through the owning controller on each call.
        /// </summary>
        class InternalGoogleMapAdapter : Java.Lang.Object, GoogleMap.IInfoWindowAdapter,  GoogleMap.IOnInfoWindowClickListener, GoogleMap.IOnCameraChangeListener, GoogleMap.IOnInfoWindowLongClickListener, GoogleMap.IOnMapLongClickListener, GoogleMap.IOnMyLocationChangeListener, GoogleMap.IOnMyLocationButtonClickListener, GoogleMap.IOnMapClickListener
        {

            readonly MapFrameWithGoogleMapsViewBinder _contr;
            public InternalGoogleMapAdapter(MapFrameWithGoogleMapsViewBinder contr)
            {
                _contr = contr;
            }

            IMapFrameToMapViewAdapter Adapter => _contr._adapter;
            IMapFrame Frame => _contr.Frame;            
            GoogleMap View => _contr.View;

            public View GetInfoContents(Marker marker)
            {
                // Info contents find the item through the frame binder, while the info window
                // reads it from the marker tag.
                var item = FrameBinder.GetBindedFrame(marker);
                var type = Frame.GetItemType(item);
                var view = Adapter.CreateInfoContent(marker, item, type);
                FrameBinder.Bind(view, item);
                return view;
            }
            public View GetInfoWindow(Marker marker)
            {
                var item = ((JavaWrapper)marker.Tag).Item;
                var type = Frame.GetItemType(item);
                var view = Adapter.CreateInfoWindow(marker,item, type);
                FrameBinder.Bind(view, item);
                return view;
            }

            public void OnCameraChange(CameraPosition position)
            {
                if (_contr.IsBinded == false)
                    return;

                // The frame handler is detached while camera data is written back so these changes
                // start no new camera animation; finally restores it even on failure.
                Frame.PropertyChanged -= _contr.OnFramePropertyChanged;
                try
                {

                Frame.Center = position.Target.ConvertLocation();

                // Inverse of the zoom mapping in Bind: map zoom 10.5 with MaxZoomLevel 21 gives 20
                // × 0.5 = 10.
                var zoom = (int)Math.Round(20.0 * ((double)position.Zoom / View.MaxZoomLevel));
                Frame.ZoomLevel = zoom;
                var bounds = View.Projection.VisibleRegion.LatLngBounds;
                var northeast = bounds.Northeast;
                var southwest = bounds.Southwest;
                // Northeast and southwest corners are recombined into a top-left and bottom-right
                // pair for the frame's viewport.
                var top = new Location(northeast.Latitude, southwest.Longitude);
                var bottom = new Location(southwest.Latitude, northeast.Longitude);
                Frame.ViewPort = new LocationRect(top, bottom);

                Frame.HeightToWidthAspect = Math.Abs(northeast.Longitude - southwest.Longitude) / Math.Abs( northeast.Latitude - southwest.Latitude);
                }
                finally{
                    Frame.PropertyChanged += _contr.OnFramePropertyChanged;
                }
            }

            public void OnInfoWindowClick(Marker marker)
            {
                // The item comes from the marker tag, and the frame must also be an IListFrame for
                // the cast below.
                var item = ((JavaWrapper)marker.Tag).Item;
                ((IListFrame)Frame).ItemClick(item);
            }

            public void OnInfoWindowLongClick(Marker marker)
            {
                var item = ((JavaWrapper)marker.Tag).Item;
                ((IListFrame)Frame).ItemLongClick(item);
            }

            public void OnMapClick(global::Android.Gms.Maps.Model.LatLng point)
            {
                Frame.MapClick(point.ConvertLocation());
            }

            public void OnMapLongClick(global::Android.Gms.Maps.Model.LatLng point)
            {
                Frame.MapLongClick(point.ConvertLocation());
            }

            public bool OnMyLocationButtonClick()
            {
                if(View.MyLocationEnabled && View.MyLocation != null)
                Frame.UserLocation = new Location(View.MyLocation.Latitude,View.MyLocation.Longitude);
                // Returning false lets the map keep its default my-location button behavior.
                return false;
            }

            public void OnMyLocationChange(global::Android.Locations.Location location)
            {
                Frame.UserLocation = new Location(location.Latitude, location.Longitude);
            }
        }

        /// <summary>
        /// Maps a clicked marker back to its item by comparing marker Ids with the dictionary's
        /// markers and passes that item to the callback.
        /// </summary>
        internal class MarkerClickListner:Java.Lang.Object, GoogleMap.IOnMarkerClickListener
        {
            System.Action<object> _onClick;
            Dictionary<object,Marker> _annotations;

            internal MarkerClickListner(Dictionary<object, Marker> annotations, System.Action<object> onClick)
            {
                _onClick = onClick;
                _annotations = annotations;
            }

            public bool OnMarkerClick(Marker marker)
            {
                // Unknown markers are ignored; with duplicate Ids the first entry wins, and
                // returning false keeps the map's default click handling.
                if (_annotations.Values.Any(x => x.Id == marker.Id))
                {
                    var entry = _annotations.First(x => x.Value.Id == marker.Id);
                    _onClick?.Invoke(entry.Key);
                    
                }
                return false;
            }
        }
    }
}
