/*
 * Adds a fluent way to attach a custom marker and info-view adapter to a map frame, returning the
 * same frame for chaining.
 */
namespace System 
{
    public static class MapFrameBindingExtentionMethods
    {
        public static SolmeTix.Maps.Core.MapFrame<T> GMWithAdapter<T>(this SolmeTix.Maps.Core.MapFrame<T> self, SolmeTix.Maps.Android.GoogleMaps.IMapFrameToMapViewAdapter adapter)
            where T : class, SolmeTix.IItemVM, SolmeTix.Maps.Core.IMapPinFrame
        {
            self.ExtendBy(adapter);
            return self;
        }
    }
}
