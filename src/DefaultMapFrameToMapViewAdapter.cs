/*
 * Fallback for turning map items into markers and info views: markers go straight onto the map,
 * and info views come from the registered view factory by item style.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;

using System.Presentation;
using UI;
namespace SolmeTix.Maps.Android.GoogleMaps
{
    class DefaultMapFrameToMapViewAdapter : IMapFrameToMapViewAdapter
    {
        public global::Android.Gms.Maps.Model.Marker CreateAnnotation(GoogleMap mapView,object item, string style)
        {
            // Every marker starts at latitude 0, longitude 0; the item and style are not used
            // here.
            return mapView.AddMarker(new MarkerOptions().SetPosition( new global::Android.Gms.Maps.Model.LatLng(0,0)));
        }

        public View CreateInfoContent(Marker marker, object item, string style)
        {
            return (View)ViewFactory.CreateView(style, "MarkerContent");
        }

        public View CreateInfoWindow(Marker marker, object item, string style)
        {
            return (View)ViewFactory.CreateView(style, "MarkerWindow");
        }

        IViewFactory ViewFactory => Service<IViewFactory>.GetInstance();
    }
}
