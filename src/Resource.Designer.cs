#pragma warning disable 1591

namespace SolmeTix.Maps.Android.GoogleMaps {
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
	}
}
#pragma warning restore 1591
