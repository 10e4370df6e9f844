// Example app: registers GoogleMapsModule, binds a stand-in MapView to a map frame of two pins, and
// plays the host's part (info window, clicks) while printing what the library did after each step.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Presentation;
using System.Runtime.CompilerServices;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using SolmeTix;
using SolmeTix.Maps.Android.GoogleMaps;
using SolmeTix.Maps.Core;
using SolmeTix.Presentation;
using UI;

namespace Example
{
    /// <summary>
    /// Map item that the frame lists. Each setter goes through Set and raises PropertyChanged with
    /// its property's name, which is how the renamed step below reaches the marker's title.
    /// </summary>
    public class Pin : IItemVM, IMapPinFrame
    {
        Location _location;
        string _title;

        public event PropertyChangedEventHandler PropertyChanged;

        public Location Location { get => _location; set => Set(ref _location, value); }
        public string Title { get => _title; set => Set(ref _title, value); }

        /// <summary>
        /// The compiler fills in name with the calling property's name, and the event is raised
        /// even when the value is unchanged.
        /// </summary>
        void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// A view that says which style and key it was made for.
    /// </summary>
    public class LabelView : Android.Views.View
    {
        public string Text;
    }

    class ViewFactory : IViewFactory
    {
        /// <summary>
        /// Labels the view with the style and key it was asked for, so a pin's info window prints
        /// as "Pin/MarkerWindow".
        /// </summary>
        public object CreateView(string style, string key) => new LabelView { Text = style + "/" + key };
    }

    static class Program
    {
        static void Main()
        {
            // Registers the module's controllers first, because FrameBinder.Bind only remembers a
            // view and frame pair that no registered controller fits.
            new GoogleMapsModule().RegisterServices(new CompositionBatch());
            Service<IViewFactory>.SetInstance(new ViewFactory());

            var pins = new ObservableCollection<Pin>
            {
                new Pin { Title = "Harbour", Location = new Location(53.54, 9.98) },
                new Pin { Title = "Station", Location = new Location(53.55, 10.01) },
            };
            var frame = new MapFrame<Pin> { Center = new Location(53.55, 10.0), ZoomLevel = 10, DataSource = pins };
            frame.ItemClicked += item => Console.WriteLine($"  frame: item clicked {((Pin)item).Title}");
            frame.MapClicked += point => Console.WriteLine($"  frame: map clicked at {Format(point)}");

            var mapView = new MapView();
            FrameBinder.Bind(mapView, frame);
            var map = mapView.Map;
            Show("bound", map, frame);

            // A console thread has no synchronization context, so the binder's updates run at once
            // and Show sees each change straight away.
            frame.Center = new Location(53.6, 10.1);
            Show("frame centre moved", map, frame);

            pins.Add(new Pin { Title = "Airport", Location = new Location(53.63, 9.99) });
            Show("pin added", map, frame);

            pins[0].Title = "Old harbour";
            Show("pin renamed", map, frame);

            // Markers follow the data source's order, so this is the marker of pins[0], now titled
            // Old harbour.
            var marker = map.Markers.First();
            Console.WriteLine($"info window shown: {((LabelView)marker.ShowInfoWindow()).Text}");
            // Plays the host's part: these listener calls print the clicked item's title and the
            // map point (53.5, 9.9) through the frame's handlers.
            map.InfoWindowClick.OnInfoWindowClick(marker);
            map.MapClick.OnMapClick(new LatLng(53.5, 9.9));

            // After unbinding, the map has no markers, while the camera and the frame keep their
            // last values.
            FrameBinder.Unbind(mapView);
            Show("unbound", map, frame);
        }

        static void Show(string step, GoogleMap map, MapFrame<Pin> frame)
        {
            var camera = map.CameraPosition;
            Console.WriteLine($"{step}: camera {Format(camera.Target.ConvertLocation())} zoom {camera.Zoom:0.##}");
            foreach (var marker in map.Markers)
                Console.WriteLine($"  marker {marker.Title} at {Format(marker.Position.ConvertLocation())}");
            var viewPort = frame.ViewPort == null ? "none" : Format(frame.ViewPort.TopLeft) + " - " + Format(frame.ViewPort.BottomRight);
            Console.WriteLine($"  frame: centre {Format(frame.Center)} zoom {frame.ZoomLevel} viewport {viewPort}");
        }

        /// <summary>
        /// Prints up to four decimals with trailing zeros dropped, so 10.0 prints as 10 and 53.54
        /// as 53.54.
        /// </summary>
        static string Format(Location location) => $"({location.Latitude:0.####}, {location.Longitude:0.####})";
    }
}
