/*
 * Rebuilds the map's markers from the frame's items. Earlier markers are first unbound, removed
 * from the map and cleared of their Tag. The item-to-marker dictionary is then emptied, or created
 * on first use, and each current item gets a new marker keyed by that item. A null data source
 * leaves the map with no markers.
 */
using System.Collections.Generic;
using Android.Gms.Maps.Model;
using System.Presentation;

namespace SolmeTix.Maps.Android.GoogleMaps
{
    public partial class MapFrameWithGoogleMapsViewBinder
    {
        /// <summary>
        /// Rebuilds the markers from Frame.DataSource, one per item.
        /// </summary>
        void UpdateMapItems()
        {
            _refreshSheduled = false;
            RemoveAnnotations();
            _annotations ??= new Dictionary<object, Marker>();
            if (Frame.DataSource == null)
                return;
            foreach (var item in Frame.DataSource)
                _annotations[item] = CreateAnnotation(item);
        }

        void RemoveAnnotations()
        {
            if (_annotations?.Values != null)
            {
                foreach (var item in _annotations.Values)
                {
                    FrameBinder.Unbind(item);
                    item.Remove();
                    item.Tag = null;
                }
            }

            _annotations?.Clear();
        }
    }
}
