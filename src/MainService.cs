/*
 * A started service that, every ten seconds, re-reads a JSON list of scheduled notifications from
 * Realm. It posts a local notification for each entry that is due and not marked used, marks it,
 * and writes the whole list back as the single stored record. On each start it also copies the
 * last stored location into GeneralAppInfo and registers its notification channel. Timer ticks and
 * start commands share counter and the static timeForEachCall.
 */
using System;
using System.Timers;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Work;
using CWorkRequest = AndroidX.Work.PeriodicWorkRequest.Builder;
using Firebase.Messaging;
using FCMNotifications.Models;
using Realms;
using Newtonsoft.Json;
using FCMNotifications.Controllers;

namespace FCMNotifications
{
    [Service]
    public class MainService : Service
    {
        static readonly int NOTIFICATION_ID = 1000;
        static readonly string CHANNEL_ID = "location_notification";
        internal static readonly string COUNT_KEY = "count";
        /// <summary>
        /// Threshold compared against counter * 10 in Timer_Elapsed; static, so it is shared by
        /// every instance and reset on each start command.
        /// </summary>
        public static int timeForEachCall;
        public int counter = 0;
        string lat;
        string longt;
        int count;
        Timer timer;

        public override IBinder OnBind(Intent intent)
        {
            // Returning null means the service cannot be bound and is only used as a started
            // service.
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // With the value 5, every tick passes the check in Timer_Elapsed: counter 1 gives 10
            // >= 5.
            timeForEachCall = 5;
            // Repeated start commands reach this method again, and the null check keeps a second
            // timer from being created.
            if (timer == null)
            {
                timer = new Timer();
                //Set the interval of the timer
                timer.Interval = 10000;
                // Elapsed is raised on a thread-pool thread, so GetAnyMessage runs off the UI
                // thread.
                timer.Elapsed += Timer_Elapsed;
                //Let the timer know that we want to trigger it each time the timer reaches the specifed interval
                timer.Start();
            }
            GetLastLocale();

            CreateNotificationChannel();
            // Sticky asks Android to recreate the service after the system kills it.
            return StartCommandResult.Sticky;
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            counter++;
            // Ticks are counted until counter * 10 reaches timeForEachCall; then the counter
            // returns to zero and the stored list is checked.
            if ((counter * 10) >= timeForEachCall)
            {
                // After All we reset the counter and allow the system to keep counting from the begining
                counter = 0;
                GetAnyMessage();
            }
        }

        public override void OnDestroy()
        {
            // Disposing the timer stops further ticks once the service is destroyed.
            timer?.Dispose();
            base.OnDestroy();
        }

        private void CreateNotificationChannel()
        {
            // Notification channels exist only from API 26, and older versions post without one.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                string name = CHANNEL_ID;
                string description = CHANNEL_ID;
                NotificationChannel channel = new NotificationChannel(CHANNEL_ID, name,
                    NotificationImportance.Default)
                {
                    Description = description
                };
                var notificationManager = (NotificationManager)GetSystemService(NotificationService);
                notificationManager.CreateNotificationChannel(channel);
            }
        }


        private void GetAnyMessage()
        {

            try
            {
                var realm = Realm.GetInstance();
                var savedNotifications = realm.All<NotifyDB>();
                // Only the first NotifyDB record is read; SaveInDb keeps the store at one record.
                var saved = savedNotifications.FirstOrDefault();
                if (saved != null)
                {
                    AllNotifications rootObject = JsonConvert.DeserializeObject<AllNotifications>(saved.allMsg);
                    AllNotifications rootSaveObject = new AllNotifications();
                    rootSaveObject.notify = new List<Notify>();
                    if (rootObject != null && rootObject.notify != null)
                    {
                        foreach (var a in rootObject.notify)
                        {
                            if (a != null)
                            {
                                // If parsing fails, dt stays DateTime.MinValue, which is always <=
                                // Now, so such an entry counts as due.
                                DateTime.TryParse(a.dt, out DateTime dt);

                                // Both halves reduce to "due and areUsed is not "t"": null or
                                // blank values also differ from "t".
                                if (((dt <= DateTime.Now) && string.IsNullOrWhiteSpace(a.areUsed)) || ((dt <= DateTime.Now) && a.areUsed != "t"))
                                {
                                    
                                    // Marking the entry before saving means it is not shown again
                                    // on later ticks.
                                    a.areUsed = "t";
                                    SendNotification(a.tit, a.msg, " Internal");
                                }
                                // Every non-null entry is kept, used or not, so only null entries
                                // are dropped from the saved list.
                                rootSaveObject.notify.Add(a);
                            }

                        }

                        var allMsg = JsonConvert.SerializeObject(rootSaveObject);
                        SaveInDb(allMsg);

                    }


                }
            }
            catch (Exception b)
            {
                // Exceptions surface as a long toast with the stack trace, posted through
                // MainActivity.ctx onto its UI thread.
                MainActivity.ctx.RunOnUiThread(() =>
                {
                    Toast.MakeText(MainActivity.ctx, b.StackTrace + "  -  ", ToastLength.Long).Show();

                });
            }

        }

        public async void GetMessage()
        {
        }

        /// <summary>
        /// Removal and insertion run in one write transaction, so the store holds exactly the new
        /// record afterwards; any failure is silently ignored.
        /// </summary>
        private void SaveInDb(string fullMsgs)
        {
            try
            {
                var realm = Realm.GetInstance();
                realm.Write(() =>
                {
                    realm.RemoveAll<NotifyDB>();
                    NotifyDB notify = new NotifyDB { allMsg = fullMsgs };
                    realm.Add(notify);
                });
            }
            catch { }
        }

        /// <summary>
        /// Uses the first stored Locales row, or "0" for both values when none exists, and copies
        /// the pair into the static GeneralAppInfo fields before creating a GeneralAppInfo
        /// instance.
        /// </summary>
        private void GetLastLocale()
        {
            try
            {
                var realm = Realm.GetInstance();
                var allLocales = realm.All<Locales>();


                if (allLocales.FirstOrDefault() != null)
                {
                    lat = allLocales.FirstOrDefault().lat;
                    longt = allLocales.FirstOrDefault().longt;
                    GeneralAppInfo.lat = lat;
                    GeneralAppInfo.longt = longt;
                    new GeneralAppInfo();
                }
                else
                {
                    lat = "0";
                    longt = "0";
                    GeneralAppInfo.lat = lat;
                    GeneralAppInfo.longt = longt;
                    new GeneralAppInfo();
                }
            }
            catch { }
        }
       
        public void SendNotification(string tittle, string msg, string goinFrom)
        {
            // An empty title is replaced by a fixed text with goinFrom appended.
            if(string.IsNullOrEmpty(tittle))
            {
                tittle = "NOVA NOTIFICAÇÃO "+ goinFrom;
            }

            var notificationBuilder = new NotificationCompat.Builder(this, CHANNEL_ID)
                .SetSmallIcon(Resource.Drawable.my_sign)
                .SetContentTitle(tittle)
                .SetContentText(msg)
                .SetAutoCancel(true);
            // The fixed NOTIFICATION_ID means each new notification replaces the one shown before
            // it.
            NotificationManagerCompat.From(this).Notify(NOTIFICATION_ID, notificationBuilder.Build());
        }


    }
}
