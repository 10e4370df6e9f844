// Small working replacement for SolmeTix.Maps.Core, the map part of the SolmeTix framework (not served
// by any registry): locations, the viewport rectangle, and the map and pin frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using SolmeTix.Presentation;

namespace SolmeTix.Maps.Core
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public bool Undefined => double.IsNaN(Latitude) || double.IsNaN(Longitude);
    }

    public class LocationRect
    {
        public LocationRect(Location topLeft, Location bottomRight)
        {
            TopLeft = topLeft;
            BottomRight = bottomRight;
        }

        public Location TopLeft { get; }
        public Location BottomRight { get; }
        public Location Center => new Location((TopLeft.Latitude + BottomRight.Latitude) / 2, (TopLeft.Longitude + BottomRight.Longitude) / 2);
    }

    public interface IMapPinFrame : INotifyPropertyChanged
    {
        Location Location { get; }
        string Title { get; }
    }

    public interface IMapFrame : INotifyPropertyChanged
    {
        Location Center { get; set; }
        int ZoomLevel { get; set; }
        LocationRect ViewPort { get; set; }
        IEnumerable DataSource { get; }
        double HeightToWidthAspect { get; set; }
        Location UserLocation { get; set; }
        void MapClick(Location location);
        void MapLongClick(Location location);
        string GetItemType(object item);
        T As<T>() where T : class;
    }

    /// <summary>
    /// A map frame over items of type T; each property change is raised with its name, and the click
    /// calls raise the events that the app handles.
    /// </summary>
    public class MapFrame<T> : IMapFrame, IListFrame where T : class
    {
        readonly List<object> _extensions = new List<object>();
        Location _center, _userLocation;
        int _zoomLevel;
        LocationRect _viewPort;
        IEnumerable<T> _dataSource;
        double _heightToWidthAspect;

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action<object> ItemClicked, ItemLongClicked;
        public event Action<Location> MapClicked, MapLongClicked;

        public Location Center { get => _center; set => Set(ref _center, value); }
        public int ZoomLevel { get => _zoomLevel; set => Set(ref _zoomLevel, value); }
        public LocationRect ViewPort { get => _viewPort; set => Set(ref _viewPort, value); }
        public IEnumerable<T> DataSource { get => _dataSource; set => Set(ref _dataSource, value); }
        IEnumerable IMapFrame.DataSource => DataSource;
        public double HeightToWidthAspect { get => _heightToWidthAspect; set => Set(ref _heightToWidthAspect, value); }
        public Location UserLocation { get => _userLocation; set => Set(ref _userLocation, value); }

        public void ExtendBy(object extension) => _extensions.Add(extension);

        /// <summary>
        /// The frame itself or an extension that is a TResult, else null.
        /// </summary>
        public TResult As<TResult>() where TResult : class => this as TResult ?? _extensions.OfType<TResult>().FirstOrDefault();

        public string GetItemType(object item) => item?.GetType().Name;
        public void ItemClick(object item) => ItemClicked?.Invoke(item);
        public void ItemLongClick(object item) => ItemLongClicked?.Invoke(item);
        public void MapClick(Location location) => MapClicked?.Invoke(location);
        public void MapLongClick(Location location) => MapLongClicked?.Invoke(location);

        void Set<TValue>(ref TValue field, TValue value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
