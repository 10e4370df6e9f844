/*
 * Lets a map frame decide how each item becomes a marker and how its info window and contents are
 * built.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;

namespace SolmeTix.Maps.Android.GoogleMaps
{
    public interface IMapFrameToMapViewAdapter
    {
        Marker CreateAnnotation( GoogleMap mapView, object item, string style);
        View CreateInfoContent(Marker marker, object item, string style);
        View CreateInfoWindow(Marker marker, object item, string style);
    }
}
