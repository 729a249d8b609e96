// Stand-in for AndroidX (Xamarin.AndroidX.Core, Xamarin.AndroidX.Work): compat notifications,
// printed when posted, and the work-request type the app names.
using Android.App;
using Android.Content;
using Android.Emulation;
using Android.Graphics;

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public class Style : Java.Lang.Object { }

        public class BigPictureStyle : Style
        {
            public BigPictureStyle BigPicture(Bitmap bitmap) => this;
        }

        public class Builder
        {
            readonly Notification notification = new Notification();
            public Builder(Context context, string channelId) { }
            /// <summary>
            /// Icons, style, colour, sound, auto-cancel and ongoing are ignored, so only the title,
            /// text and content intent reach the notification.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetStyle(Style style) => this;
            public Builder SetColorized(bool colorized) => this;
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetOngoing(bool ongoing) => this;
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Notification Build() => notification;
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();
        public void Notify(int id, Notification notification) => Phone.Notify(id, notification);
    }
}

namespace AndroidX.Work
{
    public class PeriodicWorkRequest : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object { }
    }
}
