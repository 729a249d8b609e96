/*
 * Keeps a service in the foreground with an ongoing notification. Every ten seconds it checks
 * whether this app's own process is in the foreground, and when it is not, it opens a fixed
 * package's launch activity. Start() starts the service with StartForegroundService on Android O
 * and later, and with StartService before that. OnStartCommand creates the channel, posts the
 * notification, replaces the timer and returns Sticky, so the system may recreate the service.
 * showManyTimes counts ticks and launches, and LaunchApp reposts the notification showing that
 * count, or the exception text when the launch throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;

namespace FCMNotifications
{
    [Service]
    public class DependentService : Service {
        /// <summary>
        /// Holds the intent last built by Start.
        /// </summary>
        public static Intent intent;

        /// <summary>
        /// Each StartForeground call uses this id, so every new notification replaces the same one.
        /// </summary>
        public const int SERVICE_RUNNING_NOTIFICATION_ID = 10000;
        int showManyTimes;
        Timer timer;

        public void Start() {
            intent = new Intent(Android.App.Application.Context, typeof(DependentService));
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                Android.App.Application.Context.StartForegroundService(intent);
            }
            else
            {
                Android.App.Application.Context.StartService(intent);
            }
        }

        public override IBinder OnBind(Intent intent)
        {
            // The service can't be bound; it only runs as a started service.
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) {
            CreateNotificationChannel();
            string input = "service started";

            // Must use the same channel id "10111" that CreateNotificationChannel registers. The
            // compat builder drops the channel before Android O, where channels do not exist.
            Notification notification = new NotificationCompat.Builder(this, "10111")
                .SetContentTitle("Foreground")
                .SetContentText(input)
                .SetSound(null)
                .SetSmallIcon(Resource.Drawable.notification_tile_bg)
                .SetOngoing(true)
                .Build();
            StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, notification);
            // A zero due time runs the first check at once, then every 10 seconds on a pool
            // thread.
            TimeSpan timeSpanInterval = TimeSpan.Zero;
            TimeSpan timeSpanRepeat = TimeSpan.FromSeconds(10);
            // The timer is held in a field, so it is not collected while the service runs. A
            // repeated start command replaces it, and OnDestroy stops it.
            timer?.Dispose();
            timer = new Timer(obj => {
                // This task will now run every 10 seconds.
                BringCompanionToFront();
            }, null, timeSpanInterval, timeSpanRepeat);
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            timer?.Dispose();
            base.OnDestroy();
        }

        private bool isApplicationInTheBackground()
        {
            // GetMyMemoryState fills in this process's importance; anything other than Foreground,
            // even Visible, counts as background.
            Android.App.ActivityManager.RunningAppProcessInfo appProcessInfo = new Android.App.ActivityManager.RunningAppProcessInfo();
            Android.App.ActivityManager.GetMyMemoryState(appProcessInfo);
            if (appProcessInfo.Importance != Android.App.Importance.Foreground)
                return true;
            return false;
        }

        private void BringCompanionToFront() {
            if (isApplicationInTheBackground())
            {
                // Only this app's own importance is checked, so while the launched app stays in
                // front this app counts as background and the launch repeats each tick.
                LaunchApp("com.wellelin.appsystems");
                // With a launch on each tick the count grows by 11: from 0 the notification shows
                // 1 and the field becomes 11; on the next tick it shows 12.
                showManyTimes += 10;
            }
        }

        /// <summary>
        /// The returned task holds false in every case, also after a launch.
        /// </summary>
        public Task<bool> LaunchApp(string packageName) {
            bool result = false;
            try
            {
                var pm = Android.App.Application.Context.PackageManager;
                if (IsAppInstalled(packageName))
                {
                    var intent = pm.GetLaunchIntentForPackage(packageName);
                    if (intent != null)
                    {
                        try {
                            showManyTimes++;
                            Notification notificationCrit = new NotificationCompat.Builder(this, "10111")
                       .SetContentTitle("Foreground")
                       .SetContentText(showManyTimes.ToString())
                       .SetSmallIcon(Resource.Drawable.notification_tile_bg)
                       .SetSound(null)
                       .SetOngoing(true)
                       .Build();
                            StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, notificationCrit);
                            // NewTask is needed because the activity is started from the
                            // application context, not from an activity.
                            intent.SetFlags(ActivityFlags.NewTask);
                            Android.App.Application.Context.StartActivity(intent);
                        }
                        catch (Exception ex) {
                            // The exception text replaces the count in the notification.
                            Notification notificationCrit = new NotificationCompat.Builder(this, "10111")
                      .SetContentTitle("Foreground")
                      .SetContentText(ex.Message)
                      .SetSound(null)
                      .SetSmallIcon(Resource.Drawable.notification_tile_bg)
                      .SetOngoing(true)
                      .Build();
                            StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, notificationCrit);
                        }
                    }
                }
                else
                {
                    // When the package isn't installed, the launch intent of a second fixed name
                    // is looked up; a null intent means nothing starts.
                    var intent = pm.GetLaunchIntentForPackage("the package name of play store on your device");
                    if (intent != null)
                    {
                        intent.SetFlags(ActivityFlags.NewTask);
                        Android.App.Application.Context.StartActivity(intent);
                    }
                }
            }
            catch (ActivityNotFoundException)
            {
                result = false;
            }
            return Task.FromResult<bool>(result);
        }

        private bool IsAppInstalled(string packageName)
        {
            var pm = Android.App.Application.Context.PackageManager;
            bool isInstalled;
            try
            {
                // GetPackageInfo throws NameNotFoundException for a package that isn't installed.
                pm.GetPackageInfo(packageName, Android.Content.PM.PackageInfoFlags.Activities);
                isInstalled = true;
            }
            catch (Android.Content.PM.PackageManager.NameNotFoundException)
            {
                isInstalled = false;
            }
            return isInstalled;
        }

        private void CreateNotificationChannel() {
            // Channels exist only from Android O on; the same id "10111" is registered on every
            // start command.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                string channelName = "gamedivisionFailed";
                String description = "trycontent it";
                NotificationChannel serviceChannel = new NotificationChannel("10111",
                        channelName,
                        NotificationImportance.Default
                );

                serviceChannel.Description = description;

                NotificationManager manager = (NotificationManager)GetSystemService(
                        Context.NotificationService
                );

                manager.CreateNotificationChannel(serviceChannel);
            }
        }
    }
}
