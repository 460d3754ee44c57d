// Stand-in for the Xam.Plugin.DeviceInfo plug-in (not served): the device id the app sends with
// each sign-in and check-in, here this machine's host name.
using System.Net;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static DeviceIdentity Current { get; } = new DeviceIdentity();
    }

    public class DeviceIdentity
    {
        public string Id => Dns.GetHostName();
    }
}
