using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Presentation;
using System.Threading;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Example;
using SolmeTix.Maps.Android.GoogleMaps;
using SolmeTix.Maps.Core;
using SolmeTix.Presentation;
using UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Queues posts the way a UI thread's context does, until Run.
    /// </summary>
    class QueueContext : SynchronizationContext
    {
        public readonly Queue<Action> Posts = new Queue<Action>();
        public override void Post(SendOrPostCallback callback, object state) => Posts.Enqueue(() => callback(state));
        /// <summary>
        /// Also runs posts queued while it is running, since Count is checked again after each one.
        /// </summary>
        public void Run()
        {
            while (Posts.Count > 0)
                Posts.Dequeue()();
        }
    }

    class ViewFactory : IViewFactory
    {
        public readonly List<string> Asked = new List<string>();
        public bool HasWindow = true;

        public object CreateView(string style, string key)
        {
            Asked.Add(style + "/" + key);
            // Returns null only for a MarkerWindow request while HasWindow is false, which makes
            // the binder ask for MarkerContent instead.
            return HasWindow || key != "MarkerWindow" ? new View() : null;
        }
    }

    /// <summary>
    /// Adapter supplied by the frame: it counts its markers, puts each one at (0, 0), gives no
    /// content and always returns the same Window.
    /// </summary>
    class Adapter : IMapFrameToMapViewAdapter
    {
        public readonly View Window = new View();
        public int Created;

        public Marker CreateAnnotation(GoogleMap mapView, object item, string style)
        {
            Created++;
            return mapView.AddMarker(new MarkerOptions().SetPosition(new LatLng(0, 0)));
        }

        public View CreateInfoContent(Marker marker, object item, string style) => null;
        public View CreateInfoWindow(Marker marker, object item, string style) => Window;
    }

    public class MapTests
    {
        static MapTests() => new GoogleMapsModule().RegisterServices(new CompositionBatch());

        /// <summary>
        /// xUnit makes a new MapTests for each test, so each test starts with its own pins, frame
        /// and map view.
        /// </summary>
        readonly ObservableCollection<Pin> _pins = new ObservableCollection<Pin>
        {
            new Pin { Title = "A", Location = new Location(10, 20) },
            new Pin { Title = "B", Location = new Location(11, 21) },
        };
        readonly MapFrame<Pin> _frame;
        readonly MapView _mapView = new MapView();

        public MapTests()
        {
            _frame = new MapFrame<Pin> { Center = new Location(10, 20), ZoomLevel = 10, DataSource = _pins };
        }

        /// <summary>
        /// Binds on a thread whose context is the given one, or none.
        /// </summary>
        GoogleMap Bind(SynchronizationContext context = null)
        {
            // Null leaves the thread with no context, so the controller runs UI work at once,
            // while a QueueContext holds that work until Run.
            SynchronizationContext.SetSynchronizationContext(context);
            FrameBinder.Bind(_mapView, _frame);
            return _mapView.Map;
        }

        static void AssertAt(double latitude, double longitude, LatLng point)
        {
            Assert.Equal(latitude, point.Latitude, 6);
            Assert.Equal(longitude, point.Longitude, 6);
        }

        [Fact]
        public void BindingShowsTheFrameOnTheMapAndUnbindingClearsIt()
        {
            var map = Bind();

            // The camera starts at the frame's centre (10, 20) and zoom 10, with one marker per
            // pin in collection order.
            AssertAt(10, 20, map.CameraPosition.Target);
            Assert.Equal(10, map.CameraPosition.Zoom);
            Assert.Equal(new[] { "A", "B" }, map.Markers.Select(m => m.Title));
            AssertAt(11, 21, map.Markers[1].Position);

            FrameBinder.Unbind(_mapView);
            // Once the view is unbound, a frame change no longer moves the camera, which stays at
            // (10, 20).
            _frame.Center = new Location(40, 50);

            Assert.Empty(map.Markers);
            AssertAt(10, 20, map.CameraPosition.Target);
        }

        [Fact]
        public void MarkersFollowTheCollectionAndThePins()
        {
            var map = Bind();

            _pins.Add(new Pin { Title = "C", Location = new Location(12, 22) });
            _pins[0].Location = new Location(1, 2);
            _pins[0].Title = "A2";

            Assert.Equal(new[] { "A2", "B", "C" }, map.Markers.Select(m => m.Title));
            AssertAt(1, 2, map.Markers[0].Position);
            Assert.Same(_pins[2], ((JavaWrapper)map.Markers[2].Tag).Item);
        }

        [Fact]
        public void ANewDataSourceReplacesTheMarkersAndDropsTheOldCollection()
        {
            var map = Bind();
            var old = map.Markers.ToList();

            _frame.DataSource = new ObservableCollection<Pin> { new Pin { Title = "N", Location = new Location(0, 0) } };
            var marker = map.Markers.Single();
            // The old collection is no longer watched, so this add causes no rebuild and the
            // single marker is still the same object.
            _pins.Add(new Pin { Title = "C", Location = new Location(12, 22) });

            Assert.Equal("N", marker.Title);
            Assert.Same(marker, map.Markers.Single());
            // Removed markers lose their Tag, so they no longer hold their items.
            Assert.All(old, m => Assert.Null(m.Tag));
        }

        [Fact]
        public void QueuedChangesMakeOneRebuildAndNoneAfterUnbinding()
        {
            var context = new QueueContext();
            var map = Bind(context);

            _pins.Add(new Pin { Title = "C", Location = new Location(12, 22) });
            _pins.RemoveAt(0);
            // Two collection changes queue a single rebuild, and nothing changes on the map until
            // the context runs it.
            Assert.Single(context.Posts);
            Assert.Equal(2, map.Markers.Count);
            context.Run();
            Assert.Equal(new[] { "B", "C" }, map.Markers.Select(m => m.Title));

            _pins.RemoveAt(0);
            Assert.Single(context.Posts);
            // The rebuild queued before unbinding runs afterwards and must add no marker back.
            FrameBinder.Unbind(_mapView);
            context.Run();
            Assert.Empty(map.Markers);
        }

        [Fact]
        public void FrameChangesMoveTheCamera()
        {
            var map = Bind();

            _frame.Center = new Location(30, 40);
            _frame.ZoomLevel = 20;

            AssertAt(30, 40, map.CameraPosition.Target);
            Assert.Equal(21, map.CameraPosition.Zoom);
        }

        [Fact]
        public void CameraChangesWriteTheFrameWithoutMovingTheCameraAgain()
        {
            var map = Bind();

            map.MoveCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition { Target = new LatLng(5, 6), Zoom = 11 }));

            // At zoom 11 a pixel spans 360 / (256 * 2048) ≈ 0.000687 degrees, so the 512 x 256
            // view reaches about 0.0879 degrees up and down and 0.1758 degrees left and right of
            // (5, 6).
            var degrees = 360 / (256 * Math.Pow(2, 11));
            Assert.Equal(5, _frame.Center.Latitude);
            // The centre follows the camera while ZoomLevel keeps 10 and the camera keeps 11, so
            // writing the frame back did not move the camera again.
            Assert.Equal(10, _frame.ZoomLevel);
            Assert.Equal(11, map.CameraPosition.Zoom);
            Assert.Equal(5 + 128 * degrees, _frame.ViewPort.TopLeft.Latitude, 9);
            Assert.Equal(6 - 256 * degrees, _frame.ViewPort.TopLeft.Longitude, 9);
            Assert.Equal(5 - 128 * degrees, _frame.ViewPort.BottomRight.Latitude, 9);
            Assert.Equal(6 + 256 * degrees, _frame.ViewPort.BottomRight.Longitude, 9);
            Assert.Equal(2, _frame.HeightToWidthAspect, 9);
        }

        [Fact]
        public void AViewPortFitsTheCameraAndAViewPortThatMakesNoBoundsLeavesIt()
        {
            var map = Bind();

            _frame.ViewPort = new LocationRect(new Location(10, 0), new Location(0, 40));
            AssertAt(5, 20, map.CameraPosition.Target);
            Assert.Equal(Math.Log2(18), map.CameraPosition.Zoom, 5);
            Assert.Equal(2, _frame.HeightToWidthAspect, 9);

            _frame.ViewPort = new LocationRect(new Location(double.NaN, double.NaN), new Location(double.NaN, double.NaN));
            _frame.ViewPort = new LocationRect(new Location(0, 0), new Location(10, 40));
            AssertAt(5, 20, map.CameraPosition.Target);
        }

        [Fact]
        public void AViewPortReadFromTheMapBringsTheCameraBack()
        {
            var map = Bind();
            map.MoveCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition { Target = new LatLng(5, 6), Zoom = 8 }));
            var viewPort = _frame.ViewPort;

            _frame.Center = new Location(-30, -40);
            // At zoom 8 the viewport is 512 * 360 / (256 * 2^8) = 2.8125 degrees wide, and fitting
            // that width back gives exactly 2^8. So zoom 8 and centre (5, 6) return despite the
            // centre set just before.
            _frame.ViewPort = viewPort;

            AssertAt(5, 6, map.CameraPosition.Target);
            Assert.Equal(8, map.CameraPosition.Zoom, 4);
        }

        [Fact]
        public void InfoWindowsComeFromTheViewFactoryBoundToTheItem()
        {
            var factory = new ViewFactory();
            Service<IViewFactory>.SetInstance(factory);
            var map = Bind();

            var window = map.Markers[1].ShowInfoWindow();

            // The style is the item's type name and the key is MarkerWindow, and the window view
            // is bound to the pin it shows.
            Assert.Equal(new[] { "Pin/MarkerWindow" }, factory.Asked);
            Assert.Same(_pins[1], FrameBinder.GetBindedFrame(window));

            factory.HasWindow = false;
            // With no window from the factory, the content view is requested under MarkerContent
            // and is bound to its pin instead.
            var content = map.Markers[0].ShowInfoWindow();
            Assert.Equal("Pin/MarkerContent", factory.Asked.Last());
            Assert.Same(_pins[0], FrameBinder.GetBindedFrame(content));
        }

        [Fact]
        public void AFrameAdapterWinsOverTheDefault()
        {
            var adapter = new Adapter();
            _frame.GMWithAdapter(adapter);
            var map = Bind();

            // The frame's adapter made both markers, one per pin, and its window is the one shown.
            Assert.Equal(2, adapter.Created);
            Assert.Same(adapter.Window, map.Markers[0].ShowInfoWindow());
        }

        [Fact]
        public void ClicksReachTheFrame()
        {
            var map = Bind();
            object clicked = null;
            Location point = null;
            _frame.ItemClicked += item => clicked = item;
            _frame.MapClicked += location => point = location;

            // Plays the host's part: an info window click reports the marker's pin as the clicked
            // item, and a map click arrives as a Location.
            map.InfoWindowClick.OnInfoWindowClick(map.Markers[1]);
            map.MapClick.OnMapClick(new LatLng(1, 2));

            Assert.Same(_pins[1], clicked);
            Assert.Equal((1.0, 2.0), (point.Latitude, point.Longitude));
        }

        [Fact]
        public void UserLocationFollowsTheLayerAndTheButtonOnlyWhenEnabled()
        {
            var map = Bind();
            map.MyLocationEnabled = true;
            // With the layer on but no location yet, the button leaves UserLocation null.
            map.MyLocationButtonClick.OnMyLocationButtonClick();
            Assert.Null(_frame.UserLocation);

            map.MyLocationEnabled = false;
            map.MyLocation = new Android.Locations.Location { Latitude = 1, Longitude = 2 };

            // With the layer off, a known location is still not taken.
            map.MyLocationButtonClick.OnMyLocationButtonClick();
            Assert.Null(_frame.UserLocation);

            map.MyLocationEnabled = true;
            map.MyLocationButtonClick.OnMyLocationButtonClick();
            Assert.Equal(2, _frame.UserLocation.Longitude);

            map.MyLocationChange.OnMyLocationChange(new Android.Locations.Location { Latitude = 3, Longitude = 4 });
            Assert.Equal(4, _frame.UserLocation.Longitude);
        }
    }
}
