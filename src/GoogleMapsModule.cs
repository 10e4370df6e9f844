/*
 * Registers factories for three binding controllers that link map frames, pins and the hosting map
 * view to Google Maps objects; each call builds a fresh controller.
 */
using SolmeTix;
using SolmeTix.Maps.Core;
using SolmeTix.Presentation;
using System.Presentation;

namespace SolmeTix.Maps.Android.GoogleMaps
{
    public class GoogleMapsModule:Module
    {
        public override void RegisterServices(ICompositionBatch batch)
        {
            batch.RegisterController(()=> new MapFrameWithGoogleMapsViewBinder());
            batch.RegisterController(()=> new IMapPinFrameWithMarkerBinder());
            batch.RegisterController(()=> new MapViewBindingContoller());
        }
    }
}
