// Stand-in for Firebase (Xamarin.Firebase.Messaging, Xamarin.Firebase.Iid): the person's `push`
// and `token` commands stand for the messages and token refreshes Google's servers would deliver.
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Service
    {
        public override Android.OS.IBinder OnBind(Intent intent) => null;
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification notification;

        public RemoteMessage(string from, IDictionary<string, string> data, string title, string body)
        {
            From = from;
            Data = data;
            notification = title == null && body == null ? null : new Notification { Title = title, Body = body };
        }

        public string From { get; }
        public IDictionary<string, string> Data { get; }
        public Notification GetNotification() => notification;

        public class Notification : Java.Lang.Object
        {
            public string Title { get; internal set; }
            public string Body { get; internal set; }
        }
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceIdService : Service
    {
        public override Android.OS.IBinder OnBind(Intent intent) => null;
        public virtual void OnTokenRefresh() { }
    }

    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        /// <summary>
        /// The token stays null unless it is set in this assembly; in Firebase it is issued by
        /// Firebase's servers.
        /// </summary>
        public string Token { get; internal set; }
    }
}
