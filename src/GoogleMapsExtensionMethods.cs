/*
 * Converts in both directions between the shared Location type and Google Maps LatLng, copying
 * latitude and longitude unchanged, so binders can pass coordinates across without touching the
 * fields.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using SolmeTix;
using SolmeTix.Maps.Core;
using SolmeTix.Presentation;
using System.Presentation;

namespace SolmeTix.Maps.Android.GoogleMaps
{
    public static class GoogleMapsExtensionMethods
    {
        public static global::Android.Gms.Maps.Model.LatLng ConvertLocation(this Location loc)
        {
            return new global::Android.Gms.Maps.Model.LatLng(loc.Latitude,loc.Longitude);
        }

        public static Location ConvertLocation(this global::Android.Gms.Maps.Model.LatLng loc)
        {
            return new Location(loc.Latitude,loc.Longitude);
        }
    }
}
