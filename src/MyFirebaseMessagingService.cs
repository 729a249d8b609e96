/*
 * Receives Firebase Cloud Messaging messages and turns them into actions or notifications. Each
 * data entry is checked. A "#OPEN#" value launches a fixed package. A "url" key carries three
 * '*'-separated fields for a plain notification. A "bgimage" key carries five fields for a
 * big-picture notification built from downloaded images. When no entry matched, the notification
 * payload's body and title are shown after the stored device id is loaded into GeneralAppInfo.
 * Both builders post under SignInAndLogin's channel and id, so each notification replaces the
 * last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.Runtime;
using Android.Widget;
using Firebase.Messaging;
using AndroidX.Core.App;
using Newtonsoft.Json;
using FCMNotifications.Models;
using FCMNotifications.Controllers;
using Realms;
using Android.Webkit;
using System.Threading.Tasks;
using AndroidX.Work;
using CWorkRequest = AndroidX.Work.PeriodicWorkRequest.Builder;
using Xamarin.Essentials;

namespace FCMNotifications
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]

    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";
        public string DeviceId;
        GeolocationRequest request;
        Location location;
        string lat;
        string longt;
        static PeriodicWorkRequest taxWorkRequest;

        // DeviceId gets a fixed fallback text first; GeneralAppInfo.DeviceId is updated only when
        // a stored DeviceID row exists.
        private void DevicingIdSet()
        {
            try
            {
                var realm = Realm.GetInstance();
                var devices = realm.All<DeviceID>();
                DeviceId = "Não encontrado !";
                if (devices.FirstOrDefault() != null)
                {
                    DeviceId = devices.FirstOrDefault().idDev;
                    GeneralAppInfo.DeviceId = DeviceId;
                    new GeneralAppInfo();
                }
            }
            catch { }
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);
            Android.Util.Log.Debug(TAG, "From: " + message.From);
            IDictionary<string, string> data = message.Data;
            bool isMsg = false;
            // The checks are not exclusive, so one message can launch the app and post
            // notifications in the same pass.
            foreach (var key in data.Keys)
            {

                // This test looks at the value regardless of its key.
                if (data[key] == "#OPEN#")
                {
                    LaunchApp("com.wellelin.appsystems");
                    isMsg = true;
                }

                if (key.ToLower() == "url")
                {
                    string[] msgSplited = data[key].Split("*");
                    SendNotification(msgSplited[0], null, msgSplited[1], msgSplited[2]);
                    isMsg = true;
                }

                if (key == "bgimage")
                {
                    // Field order is title*body*iconUrl*thumbUrl*targetUrl; fewer than five parts
                    // throws out of this handler.
                    string[] msgSplited = data[key].Split("*");
                    SendFullNotification(msgSplited[1], msgSplited[0], msgSplited[2], msgSplited[3], msgSplited[4]);
                    isMsg = true;
                }
            }


            // The payload fallback runs only when no data key was handled.
            if (!isMsg)
            {

                try
                {
                    DevicingIdSet();

                    // Any exception in this block, such as one raised by a message without usable
                    // notification fields, is swallowed, and nothing is shown.
                    var msgBody = message.GetNotification().Body;
                    var msgTitle = message.GetNotification().Title;
                    Android.Util.Log.Debug(TAG, "Notification Message Body: " + msgBody);
                    SendNotification(msgBody, message.Data, msgTitle, null);
                }
                catch { }
            }

        }

        // Starts the package's launch activity when the package is installed; otherwise it tries a
        // launch intent for another fixed package name.
        public Task<bool> LaunchApp(string packageName)
        {
            var canLaunch = false;
            try
            {
                var packageManager = Android.App.Application.Context.PackageManager;
                var isAppAvailable = IsAppInstalled(packageName);
                if (isAppAvailable)
                {
                    Intent intentLaunch = packageManager.GetLaunchIntentForPackage(packageName);
                    if (intentLaunch != null)
                    {
                        try
                        {
                            // NewTask is required because the activity is started from the
                            // application context rather than from an activity.
                            intentLaunch.SetFlags(ActivityFlags.NewTask);
                            Application.Context.StartActivity(intentLaunch);
                        }
                        catch(Exception)
                        {}

                    }
                }
                else
                {
                    Intent intentPlayStore = packageManager.GetLaunchIntentForPackage("the package name of play store on your device");
                    if (intentPlayStore != null)
                    {
                        intentPlayStore.SetFlags(ActivityFlags.NewTask);
                        System.Diagnostics.Debug.WriteLine("Open App on google");
                        Application.Context.StartActivity(intentPlayStore);
                    }
                }
            }
            catch (Android.Content.ActivityNotFoundException)
            {
                System.Diagnostics.Debug.WriteLine("ActivityNotFoundException: ");
                canLaunch = false;
            }
            return Task.FromResult(canLaunch);
        }

        private bool IsAppInstalled(string packageName)
        {
            var pm = Android.App.Application.Context.PackageManager;
            // GetPackageInfo throws NameNotFoundException for an absent package, and that
            // exception is the only signal used here.
            bool installed;
            try
            {
                pm.GetPackageInfo(packageName, PackageInfoFlags.Activities);
                installed = true;
            }
            catch (PackageManager.NameNotFoundException)
            {
                installed = false;
            }

            return installed;
        }


        // Downloads synchronously on the calling thread. The result is null on a WebException or
        // an empty body, and also when the bytes cannot be decoded; other exceptions propagate.
        private Bitmap GetImageBitmapFromUrl(string url)
        {
            Bitmap imageBitmap = null;

            try
            {
                using (var webClient = new WebClient())
                {
                    var imageBytes = webClient.DownloadData(url);
                    if (imageBytes != null && imageBytes.Length > 0)
                    {
                        imageBitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                    }
                }
            }
            catch (WebException)
            {
            }

            return imageBitmap;
        }



        void SendFullNotification(string messageBody,string tittle, string imageIcon, string imageThumb, string url)
        {
            var intent = new Intent(this, typeof(SignInAndLogin));
            intent.AddFlags(ActivityFlags.ClearTop);

            // Only URLs longer than four characters switch the tap target to callbackNotification;
            // "none" (4 characters) keeps the sign-in screen.
            if (url.Length > 4)
            {
                intent = new Intent(this, typeof(callbackNotification));
                intent.PutExtra("URL", url);
            }

            Bitmap bitmap = GetImageBitmapFromUrl(imageThumb);
            Bitmap bitmapLogo = GetImageBitmapFromUrl(imageIcon);
            ImageView imageView = new ImageView(this);

            // The shared request code with UpdateCurrent replaces the previous pending intent's
            // extras, and OneShot lets it fire only once.
            var pendingIntent = PendingIntent.GetActivity(this, SignInAndLogin.NOTIFICATION_ID, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

            var notificationBuilder = new NotificationCompat.Builder(this, SignInAndLogin.CHANNEL_ID)
                .SetSmallIcon(Resource.Drawable.my_sign)
                .SetLargeIcon(bitmapLogo)
                .SetStyle(new NotificationCompat.BigPictureStyle().BigPicture(bitmap))
                .SetColorized(true)
                .SetContentTitle(tittle)
                .SetContentText(messageBody)               
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent);

            var notificationManager = NotificationManagerCompat.From(this);
            notificationManager.Notify(SignInAndLogin.NOTIFICATION_ID, notificationBuilder.Build());

        }

        void SendNotification(string messageBody, IDictionary<string, string> data, string tittle, string url)
        {
            var intent = new Intent(this, typeof(SignInAndLogin));
            intent.AddFlags(ActivityFlags.ClearTop);

            // Unlike SendFullNotification, any non-empty URL here is enough to redirect the tap to
            // callbackNotification.
            if (!string.IsNullOrEmpty(url))
            {
                intent = new Intent(this, typeof(callbackNotification));
                intent.PutExtra("URL", url);
            }

            var pendingIntent = PendingIntent.GetActivity(this, SignInAndLogin.NOTIFICATION_ID, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

            var notificationBuilder = new NotificationCompat.Builder(this, SignInAndLogin.CHANNEL_ID)
                .SetSmallIcon(Resource.Drawable.my_sign)
                .SetContentTitle(tittle)
                .SetContentText(messageBody)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent);

            var notificationManager = NotificationManagerCompat.From(this);
            notificationManager.Notify(SignInAndLogin.NOTIFICATION_ID, notificationBuilder.Build());
        }


    }
}
