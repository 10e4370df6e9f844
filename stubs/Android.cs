// Plain stand-in for the Android host: the base types of the Android bindings that the library and its
// example touch. No Android workload is on this machine; nothing here talks to a device.
namespace Java.Lang
{
    public class Object
    {
    }
}

namespace Android.Runtime
{
    public class RegisterAttribute : System.Attribute
    {
        public RegisterAttribute(string name)
        {
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
        public static readonly Bundle Empty = new Bundle();
    }
}

namespace Android.Views
{
    public class View
    {
    }
}

namespace Android.Locations
{
    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}

namespace _Microsoft.Android.Resource.Designer
{
    public class Resource
    {
    }
}
