// Stand-in for Xamarin.Essentials, the phone's GPS and device facts. The served package throws on
// these APIs off a phone, so this assembly of the same name replaces it, with only the members the
// app calls. The position is read at each call from the setting GPS_LOCATION ("lat,lon",
// invariant culture); without it the GPS has no fix and the call returns null.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Default,
        Lowest,
        Low,
        Medium,
        High,
        Best
    }

    public enum DeviceType
    {
        Unknown,
        Physical,
        Virtual
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; }
        public TimeSpan Timeout { get; }
    }

    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public bool IsFromMockProvider { get; set; }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            string setting = Environment.GetEnvironmentVariable("GPS_LOCATION");
            if (string.IsNullOrWhiteSpace(setting))
                return Task.FromResult<Location>(null);
            string[] parts = setting.Split(',');
            if (parts.Length != 2)
                throw new FormatException("GPS_LOCATION must be \"lat,lon\", not \"" + setting + "\".");
            return Task.FromResult(new Location
            {
                Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture)
            });
        }
    }

    public static class DeviceInfo
    {
        public static string Model => "phone stand-in";
        public static string Platform => "Android";
        public static string Manufacturer => "stand-in";
        public static string Name => Environment.MachineName;
        public static string VersionString => Environment.OSVersion.Version.ToString();
        public static string Idiom => "Phone";
        public static DeviceType DeviceType => DeviceType.Virtual;
    }
}
