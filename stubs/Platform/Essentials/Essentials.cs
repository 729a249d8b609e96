// Stand-in for Xamarin.Essentials: the GPS position comes from the setting FCM_GPS
// ("lat,lon[,speed in m/s]", read at every call; none set means no fix), and the clipboard keeps
// its text.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Android.App;
using Android.Emulation;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// Does nothing here; Xamarin.Essentials records the current activity.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle) { }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }

    public enum GeolocationAccuracy { Default = 0, Lowest = 1, Low = 2, Medium = 3, High = 4, Best = 5 }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy) { DesiredAccuracy = accuracy; }
        public GeolocationAccuracy DesiredAccuracy { get; }
    }

    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Speed { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// The request's accuracy is ignored here; Xamarin.Essentials uses it to choose how the
        /// device finds a fix.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            var fix = Phone.Setting("FCM_GPS");
            if (fix == null) return Task.FromResult<Location>(null);
            var parts = fix.Split(',');
            double Part(int i) => double.Parse(parts[i], CultureInfo.InvariantCulture);
            return Task.FromResult(new Location { Latitude = Part(0), Longitude = Part(1), Speed = parts.Length > 2 ? Part(2) : null });
        }
    }

    public static class Clipboard
    {
        public static string Text { get; private set; }
        public static Task SetTextAsync(string text)
        {
            Text = text;
            return Task.CompletedTask;
        }
    }

    public class PermissionException : UnauthorizedAccessException { }
    public class FeatureNotSupportedException : NotSupportedException { }
    public class FeatureNotEnabledException : InvalidOperationException { }
}
