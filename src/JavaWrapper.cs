/*
 * Wraps any managed object in a Java object so it can be stored as a marker tag.
 */
using System;

namespace SolmeTix.Maps.Android.GoogleMaps
{

    [global::Android.Runtime.Register("solmetix.maps.android.googlemaps.JavaWrapper")]
    class JavaWrapper:Java.Lang.Object
    {
        public readonly object Item;
        public JavaWrapper(object item)
        {
            Item = item;
        }
    }
}
