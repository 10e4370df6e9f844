/*
 * Keeps a map marker in step with its pin item, pushing location and title once when bound and
 * again on each change notification.
 */
using Android.Gms.Maps.Model;
using SolmeTix.Maps.Core;
using System.Presentation;

namespace SolmeTix.Maps.Android.GoogleMaps
{
    public class IMapPinFrameWithMarkerBinder:BindingController<Marker, IMapPinFrame>
    {
        protected override void Bind()
        {
            SubscribeOnPropertyChanged(Frame, nameof(Frame.Location), () => UpdateLocation());
            UpdateLocation();            
            
            SubscribeOnPropertyChanged(Frame, nameof(Frame.Title), () => UpdateTitle());
            UpdateTitle();
        }

        private void UpdateTitle()
        {
            View.Title = Frame.Title;
        }

        private void UpdateLocation()
        {
            // A new LatLng is assigned on every change, copied from the item's latitude and
            // longitude.
            View.Position = new global::Android.Gms.Maps.Model.LatLng(Frame.Location.Latitude,Frame.Location.Longitude);
        }
    }
}
