// Stand-in for Mono.Android's Android.Content, Android.Content.PM, Android.Content.Res and
// Android.OS: contexts, intents, the package manager and the build version of an Android 9 phone.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Emulation;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string LayoutInflaterService = "layout_inflater";

        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public PM.PackageManager PackageManager { get; } = new PM.PackageManager();

        /// <summary>
        /// Any name other than the layout inflater's gives a new NotificationManager, unlike
        /// Android, which returns null for an unknown service name.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name)
            => name == LayoutInflaterService ? new Android.Views.LayoutInflater() : new NotificationManager();

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public void StartActivity(Intent intent) => Phone.Post(() => Phone.Launch(intent, this as Activity, -1));

        /// <summary>
        /// Always returns null and only posts the start; on Android the result names the service
        /// that was started.
        /// </summary>
        public ComponentName StartService(Intent intent)
        {
            Phone.Post(() => Phone.StartService(intent));
            return null;
        }

        public ComponentName StartForegroundService(Intent intent) => StartService(intent);

        /// <summary>
        /// Always true here; on Android it is true only if a running service was stopped.
        /// </summary>
        public bool StopService(Intent intent)
        {
            Phone.Post(() => Phone.StopService(intent));
            return true;
        }
    }

    public class ComponentName : Java.Lang.Object { }

    public class ContentResolver : Java.Lang.Object { }

    public class ActivityNotFoundException : Exception { }

    public class DialogClickEventArgs : EventArgs { }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x4000000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        internal const string ActionChooser = "android.intent.action.CHOOSER";
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();
        internal Type Component;
        internal string LaunchPackage, ChooserTitle;

        public Intent() { }
        public Intent(Context context, Type type) { Component = type; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public Android.OS.Bundle Extras => extras.Count == 0 ? null : new Android.OS.Bundle(extras);

        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value : null;
        /// <summary>
        /// Type and flags are ignored in this stub, unlike Android, which stores them in the
        /// intent.
        /// </summary>
        public Intent SetType(string type) => this;
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetFlags(ActivityFlags flags) => this;
        public Intent AddFlags(ActivityFlags flags) => this;
        /// <summary>
        /// The target intent is dropped; only the title is kept.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) => new Intent { Action = ActionChooser, ChooserTitle = title };
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum PackageInfoFlags { Activities = 1 }

    public class PackageInfo : Java.Lang.Object { }

    public class PackageManager : Java.Lang.Object
    {
        public const string AppPackage = "com.example.fcmnotifications";

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }

        static bool Installed(string name)
            => name == AppPackage || (Phone.Setting("FCM_PACKAGES", "")).Split(',').Select(p => p.Trim()).Contains(name);

        public PackageInfo GetPackageInfo(string name, PackageInfoFlags flags)
            => Installed(name) ? new PackageInfo() : throw new NameNotFoundException(name);

        public Intent GetLaunchIntentForPackage(string name)
            => Installed(name) ? new Intent { Action = "android.intent.action.MAIN", LaunchPackage = name } : null;
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> values;
        internal Bundle(Dictionary<string, string> values) { this.values = new Dictionary<string, string>(values); }
        public ICollection<string> KeySet() => values.Keys;
        public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;
    }

    public interface IBinder { }

    public enum BuildVersionCodes { O = 26, P = 28 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
            public static string Release => "9";
        }
    }
}
