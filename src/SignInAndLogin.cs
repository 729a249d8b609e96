/*
 * Runs the app's launcher screen. It checks that the device is set up, downloads configuration and
 * reference data into a local Realm cache, and signs users in offline against the cached user list
 * before opening the main or password-reset screen. Three System.Timers timers drive the
 * background work: a 100 ms tick schedules GPS reads and the draining of queued requests, a
 * one-second tick counts idle time for a screensaver overlay, and a reload timer reruns the
 * download chain. Each download is an async void call that caches its JSON under its own Realm
 * type, replacing the previous row, and on success starts the next call. Location fixes become
 * speed readings and queued URLs in DBRequests, which SendRequests later replays in order. Static
 * fields share the device id, coordinates and timing values with other screens.
 */
using System;
using System.Linq;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Util;
using Android.Runtime;
using Xamarin.Essentials;
using System.Collections.Generic;
using System.Timers;
using FCMNotifications.Controllers;
using FCMNotifications.Models;
using Newtonsoft.Json;
using Android.Content.PM;
using System.Threading;

using Android.Net;
using Android.Graphics;

namespace FCMNotifications
{
    /// <summary>
    /// Launcher activity. OnCreate keeps it on screen and full screen, and it never shows an action
    /// bar.
    /// </summary>
    [Activity(Label = "BridaNex", MainLauncher = true, Theme = ("@style/AppTheme.NoActionBar"), Logo = "@drawable/finallogo")]
    public class SignInAndLogin : Activity
    {
        /// <summary>
        /// Log tag for this activity.
        /// </summary>
        static readonly string TAG = "SignInAndLogin";
        /// <summary>
        /// Id of the notification channel that CreateNotificationChannel registers on API 26 and
        /// above.
        /// </summary>
        internal static readonly string CHANNEL_ID = "my_notification_channel";
        internal static readonly int NOTIFICATION_ID = 100;
        /// <summary>
        /// Set from the stored DeviceID row in DevicingIdSet. It stays null until then, and is "Não
        /// encontrado !" when the lookup runs but finds no row.
        /// </summary>
        public static string DeviceId { get; private set; }
        private ProgressBar loadScreenWheel;
        public TextView LoginLog;
        private EditText textUsername;
        private EditText textPassword;

        /// <summary>
        /// Main 100 ms tick, so ten ticks make roughly one second. It is static, so it outlives any
        /// single instance of this activity.
        /// </summary>
        public static System.Timers.Timer timer;
        /// <summary>
        /// One-second tick that drives the idle overlay and GPSCountdown.
        /// </summary>
        public static System.Timers.Timer timmingWait;
        /// <summary>
        /// Reruns GetEvents, every 10 s by default or at the interval the server configures in
        /// GetTimInstanceForGps.
        /// </summary>
        public static System.Timers.Timer timerReload;

        /// <summary>
        /// Latitude text from the last GPS fix, from the cached Locales row, or "0" when neither
        /// exists.
        /// </summary>
        public static string lat;
        public static string longt;

        GeolocationRequest request;
        Location location;
        bool activateIs;

        /// <summary>
        /// Incremented once per second by TimmingWait_Elapsed and reset to 0 in OnResume.
        /// </summary>
        public static int GPSCountdown;
        private RelativeLayout containerCountdownGPS;
        /// <summary>
        /// Counts 100 ms ticks since SendRequests was last called.
        /// </summary>
        private int countageRequestSend;

        /// <summary>
        /// Number of ticks between SendRequests calls, set to timesenddata * 10000. It is 0 until
        /// GetDispImage succeeds, so until then every tick calls SendRequests.
        /// </summary>
        private int timeRequestSent;

        /// <summary>
        /// Static handle to the most recently created instance of this activity.
        /// </summary>
        public static SignInAndLogin login;

        /// <summary>
        /// Seconds since the last touch or focus change. The idle overlay appears once this reaches
        /// timeToWait.
        /// </summary>
        private int waitTimeCount;
        /// <summary>
        /// True while the idle overlay is showing, so the overlay image is chosen only once per
        /// idle period.
        /// </summary>
        private bool areWaiting;
        /// <summary>
        /// Idle seconds before the overlay is shown. It comes from the server image config and is
        /// raised to at least 5.
        /// </summary>
        public static int timeToWait;
        /// <summary>
        /// Counts FindLocale calls. A fix is stored and queued only once this reaches timeGps * 10.
        /// </summary>
        public static int gpsCount;
        /// <summary>
        /// Passed along to SendYourLocalization with each queued location.
        /// </summary>
        public static string pesoSense;
        /// <summary>
        /// Seconds between GPS reads: 30 by default, then the server or cached value. A value of 0
        /// stops the timer from calling FindLocale.
        /// </summary>
        private int timeGps;
        /// <summary>
        /// Time zone value taken from the server config or its cached copy.
        /// </summary>
        private int finalTime;

        /// <summary>
        /// Comma-prefixed list of whole km/h readings gathered since the last queued location, for
        /// example ",36,40".
        /// </summary>
        public static string allVels;

        /// <summary>
        /// Reload interval in seconds as last received from the server.
        /// </summary>
        public static int reloaderTime;

        /// <summary>
        /// Cleared in OnPause and set again by OnCreate and by each FindLocale call.
        /// </summary>
        public static bool gpsUpdated;
        private string dataBluetooth;
        /// <summary>
        /// Counts 100 ms ticks toward the next GPS read.
        /// </summary>
        private int countToGPSUpdate;
        /// <summary>
        /// Counts SendRequests calls. Real work happens only on every 301st call.
        /// </summary>
        private int countageRequests;

        /// <summary>
        /// Last accepted speed in km/h, reused when a reading is missing or out of range.
        /// </summary>
        float lastVel;
        /// <summary>
        /// Flag text from the server image config. Only the exact value "True" triggers
        /// GethtmlsSources.
        /// </summary>
        string atualizateHTMLs;

        /// <summary>
        /// Created on the first SendBluetoothData call. Later calls start a polling thread.
        /// </summary>
        private BluetoothManager manager;
        private Thread thread;

        /// <summary>
        /// Sets up the full-screen kiosk-style window and loads the device id and server data. If
        /// automatic date and time is enabled, it also wires the buttons, touch handlers and the
        /// three timers.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Xamarin.Essentials needs this before Geolocation or its permission requests are
            // used.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            

            // Keeps the display awake while this screen is visible.
            this.Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);

            // ORs hide-navigation and fullscreen into the current decor flags, so flags already
            // set are kept.
            int uiOptions = (int)Window.DecorView.SystemUiVisibility;
            uiOptions |= (int)SystemUiFlags.HideNavigation;
            uiOptions |= (int)SystemUiFlags.Fullscreen;
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)uiOptions;


            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.content_sign_in_and_login);
            // Reads the global automatic-time setting. The default 0 means that off and unreadable
            // both count as disabled.
            var autoTime = Android.Provider.Settings.Global.GetInt(ContentResolver,
                        Android.Provider.Settings.Global.AutoTime, 0);
            // Default GPS interval, used until GetTimInstanceForGps or its cache supplies one.
            timeGps = 30;
            login = this;


            loadScreenWheel = FindViewById<ProgressBar>(Resource.Id.loadSrc);
            var btnLogin = FindViewById<Button>(Resource.Id.btnLogin);
            textUsername = FindViewById<EditText>(Resource.Id.User);
            textPassword = FindViewById<EditText>(Resource.Id.Passw);
            var btnMore = FindViewById<ImageButton>(Resource.Id.btnMore);

            // When no DeviceID is stored, this finishes the activity and opens DeviceIdSettings.
            // Otherwise it starts the download chain through GetEvents.
            DeviceIdSet();
            MainActivity.timeMessageLimit = 0;
            IsPlayServicesAvailable();

            CreateNotificationChannel();
            GetDispImage();

            activateIs = true;
            // With automatic time off, the method returns here after the popup. The device id and
            // display image are already loaded, but no buttons, touch handlers or timers are set
            // up.
            if (autoTime == 0)
            {
                androidAllUseClass.showMessagePopUp(this, " AVISO !", "Ops, data e hora automáticas não estão ativas. Ajuste e reinicie o APP.");
                return;
            }
            btnLogin.Click += BtnLogin_Click;

            btnMore.Click += BtnMore_Click;

            // The reload timer is started below with a 10 s interval. GetTimInstanceForGps may
            // replace the interval once its request completes.
            timerReload = new System.Timers.Timer();
            timerReload.Interval = 10000d;
            timerReload.Elapsed -= TimerReload_Elapsed;
            timerReload.Elapsed += TimerReload_Elapsed;
            // The timer field is static and survives a recreated activity, so the previous timer
            // is disposed before a new one is created.
            if (timer != null)
            {
                timer.Dispose();
            }
            timer = new System.Timers.Timer();
            timer.Interval = 100d;
            timer.Elapsed += Timer_Elapsed;
            // Fire-and-forget config load. timeGps and timerReload.Interval may change after the
            // timers are already running.
            GetTimInstanceForGps();

            timer.Start();
            timerReload.Start();

            // One-second idle counter. Its handler marshals view changes to the UI thread.
            timmingWait = new System.Timers.Timer();
            timmingWait.Interval = 1000d;
            timmingWait.Elapsed -= TimmingWait_Elapsed;
            timmingWait.Elapsed += TimmingWait_Elapsed;
            timmingWait.Start();

            var container = FindViewById<RelativeLayout>(Resource.Id.ImgdispContainer);

            // Touching the image container resets the idle count without hiding the overlay.
            container.Touch += Screen_Touch;

            var idleScreen = FindViewById<RelativeLayout>(Resource.Id.dialogdimss);
            idleScreen.Touch += IdleScreen_Touch;
            var clearDeviceId = FindViewById<ImageButton>(Resource.Id.delDevBtn);
            clearDeviceId.Click += clearDeviceIdEvent;

            gpsUpdated = true;

            containerCountdownGPS = FindViewById<RelativeLayout>(Resource.Id.containerCountdownGPS);
            containerCountdownGPS.Touch += ContainerCountdownGPS_Touch;

            // Marks no user as logged in for other parts of the app that read logLogin.
            GeneralAppInfo.logLogin = "&loggeduser=0";



            // DeviceId can be null here, and Split would then throw. The catch keeps startup going
            // and leaves the button hidden. The button appears only when the segment before the
            // first '&' equals the fixed value.
            try
            {
                if (SignInAndLogin.DeviceId.Split('&')[0] == "HJhds2031a")
                {
                    var serviceButton = FindViewById<Button>(Resource.Id.um);
                    serviceButton.Visibility = ViewStates.Visible;
                    serviceButton.Click += ServiceButton_Click;
                }
            }
            catch
            { }

        }

        /// <summary>
        /// Finishes this screen and opens DeviceIdSettings to change the stored device id.
        /// </summary>
        private void clearDeviceIdEvent(object sender, EventArgs e)
        {
            Finish();
            StartActivity(typeof(DeviceIdSettings));
        }

        private void ContainerCountdownGPS_Touch(object sender, View.TouchEventArgs e)
        {
        }

        /// <summary>
        /// Marks the GPS state as stale while the activity is paused. FindLocale sets it again.
        /// </summary>
        protected override void OnPause()
        {
            gpsUpdated = false;
            base.OnPause();
        }

        /// <summary>
        /// The first call creates the Bluetooth manager and connects to the given address. Every
        /// later call starts a new background thread that keeps polling the device and stores each
        /// non-empty reading in dataBluetooth. Any exception is swallowed.
        /// </summary>
        private void SendBluetoothData(string macAdress)
        {
            try
            {
                if (manager == null)
                {
                    manager = new BluetoothManager(this, macAdress);
                    manager.ConnectTo();

                } else
                {
                    var tmpValue = "";
                    thread = new Thread(() =>
                    {

                        while (true)
                        {
                            tmpValue = manager.getDataFromDevice();
                            if (!string.IsNullOrEmpty(tmpValue))
                            {
                                dataBluetooth = tmpValue;

                            }


                        }
                    });

                    // A background thread does not keep the process alive once the app's
                    // foreground threads end.
                    thread.IsBackground = true;
                    thread.Start();
                }

            }
            catch { }
        }

        /// <summary>
        /// Runs on a timer thread, so GetEvents is posted to the UI thread because it touches
        /// views.
        /// </summary>
        private void TimerReload_Elapsed(object sender, ElapsedEventArgs e)
        {
            RunOnUiThread(() =>
            {
                GetEvents();
            });
        }

        /// <summary>
        /// Any focus gain or loss resets the idle count, hides the overlay and marks no user as
        /// logged in.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            waitTimeCount = 0;
            GeneralAppInfo.logLogin = "&loggeduser=0";
            FindViewById<RelativeLayout>(Resource.Id.dialogdimss).Visibility = ViewStates.Gone;
            areWaiting = false;
            activateIs = true;

            base.OnWindowFocusChanged(hasFocus);
        }

        /// <summary>
        /// Only the initial touch-down dismisses the overlay. Later move and up events on it do
        /// nothing.
        /// </summary>
        private void IdleScreen_Touch(object sender, View.TouchEventArgs e)
        {
            if (e.Event.Action == MotionEventActions.Down)
            {
                waitTimeCount = 0;
                FindViewById<RelativeLayout>(Resource.Id.dialogdimss).Visibility = ViewStates.Gone;
                areWaiting = false;
            }
        }

        /// <summary>
        /// Any touch event restarts the idle countdown.
        /// </summary>
        private void Screen_Touch(object sender, View.TouchEventArgs e)
        {
            waitTimeCount = 0;

        }

        /// <summary>
        /// Counts idle seconds on the timer thread. Once the count reaches timeToWait, it shows the
        /// overlay with one of five images picked at random. The overlay stays up until a touch or
        /// focus change clears areWaiting.
        /// </summary>
        private void TimmingWait_Elapsed(object sender, ElapsedEventArgs e)
        {
            waitTimeCount++;
            GPSCountdown++;
            // Enforces the 5 s minimum even when timeToWait was set by other code after the config
            // load.
            if (timeToWait < 5)
            {
                timeToWait = 5;
            }
            if (waitTimeCount >= (timeToWait))
            {
                RunOnUiThread(() =>
                {
                    // Without this check, the overlay image would be picked again every second
                    // while idle.
                    if (!areWaiting)
                    {
                        FindViewById<RelativeLayout>(Resource.Id.dialogdimss).Visibility = ViewStates.Visible;
                        Random random = new Random();
                        // Next(1, 6) returns 1 through 5, one value per image view below.
                        int i = random.Next(1, 6);
                        FindViewById<ImageView>(Resource.Id.img1).Visibility = ViewStates.Gone;
                        FindViewById<ImageView>(Resource.Id.img2).Visibility = ViewStates.Gone;
                        FindViewById<ImageView>(Resource.Id.img3).Visibility = ViewStates.Gone;
                        FindViewById<ImageView>(Resource.Id.img4).Visibility = ViewStates.Gone;
                        FindViewById<ImageView>(Resource.Id.img5).Visibility = ViewStates.Gone;
                        switch (i)
                        {
                            case 1:
                                FindViewById<ImageView>(Resource.Id.img1).Visibility = ViewStates.Visible;
                                break;
                            case 2:
                                FindViewById<ImageView>(Resource.Id.img2).Visibility = ViewStates.Visible;
                                break;
                            case 3:
                                FindViewById<ImageView>(Resource.Id.img3).Visibility = ViewStates.Visible;
                                break;
                            case 4:
                                FindViewById<ImageView>(Resource.Id.img4).Visibility = ViewStates.Visible;
                                break;
                            case 5:
                                FindViewById<ImageView>(Resource.Id.img5).Visibility = ViewStates.Visible;
                                break;
                        }
                        areWaiting = true;
                    }
                });
            }
        }

        /// <summary>
        /// Runs every 100 ms. It advances both tick counters, then on the UI thread starts a GPS
        /// read and a send pass when their thresholds are reached.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            countageRequestSend++;
            countToGPSUpdate++;
            RunOnUiThread(() =>
            {
                // Ticks divided by 10 gives seconds. With timeGps = 30, FindLocale runs once
                // countToGPSUpdate reaches 300, about every 30 s.
                if (timeGps != 0 && countToGPSUpdate / 10 >= timeGps)
                {
                    FindLocale();
                    
                    countToGPSUpdate = 0;
                }
                // With timeRequestSent = 10000, a send pass starts about every 1000 s. With 0, one
                // starts on every tick.
                if (countageRequestSend >= timeRequestSent)
                {
                    countageRequestSend = 0;
                    SendRequests();
                }
            });
        }

        /// <summary>
        /// Notifies the server with state 1 and deletes the stored user whenever this screen stops,
        /// including when it opens another activity.
        /// </summary>
        protected override void OnStop()
        {
            SendAppClose(1);
            clearUser();

            base.OnStop();
        }

        /// <summary>
        /// Reports close state 2, clears the user, and stops and disposes all three static timers
        /// so they no longer fire into this instance.
        /// </summary>
        protected override void OnDestroy()
        {

            SendAppClose(2);
            clearUser();
            timer?.Stop();
            timer?.Dispose();
            timmingWait?.Stop();
            timmingWait?.Dispose();

            timerReload?.Stop();
            timerReload?.Dispose();
            base.OnDestroy();
        }
        public override void Finish()
        {
            base.Finish();
        }
        /// <summary>
        /// Deletes every UserDB row in one Realm write and clears the in-memory current user.
        /// Failures are ignored.
        /// </summary>
        void clearUser()
        {
            try
            {
                var _realm = Realms.Realm.GetInstance();
                _realm.Write(() =>
                {
                    _realm.RemoveAll<UserDB>();
                });


                GeneralAppInfo.currentUser = null;
            }
            catch
            {

            }
        }
        /// <summary>
        /// Fire-and-forget GET to the app-close endpoint. The response is discarded and errors are
        /// swallowed.
        /// </summary>
        private async void SendAppClose(int stateInt)
        {
            NetworkREST rest = new NetworkREST();
            string urlThis = GeneralAppInfo.ENDPOINT_SET_APP_CLOSE;
            try
            {
                HttpResponseMessage response = await rest.GetFromServer("GET", urlThis, this);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replays queued work when the call count passes 300. It first uploads the stored images,
        /// then GETs the queued URLs. Each item is removed from Realm once the server accepts it.
        /// The first failure stops all remaining sends in both queues until the next pass.
        /// </summary>
        public async void SendRequests()
        {
            countageRequests++;
            // Only every 301st call continues. With the 100 ms tick and timeRequestSent = 0, that
            // is about every 30 s.
            if (countageRequests > 300)
            {
                countageRequests = 0;
                // This flag is shared by both loops, so a failed image upload also skips every
                // queued URL in this pass.
                var breakSequence = false;
                NetworkREST rest = new NetworkREST();


                try
                {
                    Realms.Realm _realm = Realms.Realm.GetInstance();
                    var allRequestImages = _realm.All<ImageRequests>();
                    // The image queue is handled only when at least one row exists.
                    if (allRequestImages.FirstOrDefault() != null)
                    {
                        int requestCounts = allRequestImages.Count();
                        foreach (ImageRequests item in allRequestImages)
                        {
                            if (!breakSequence)
                            {
                                // Shows the length of the base64 payload as a toast before each
                                // upload.
                                Android.Widget.Toast.MakeText(this, item.base64Image.Length.ToString(), ToastLength.Long).Show();
                                var responseUploadImagePicture = await rest.UploadUserPictureApiCommand(item.base64Image, item.imageName, this);
                                if (responseUploadImagePicture.IsSuccessStatusCode)
                                {
                                    requestCounts--;
                                    _realm.Write(() =>
                                    {
                                        _realm.Remove(item);
                                    });
                                }
                                else
                                {
                                    breakSequence = true;
                                }
                            }

                        }
                        // When every image was uploaded, all ImageRequests rows are wiped as well.
                        if (requestCounts == 0)
                        {
                            _realm.Write(() =>
                            {
                                _realm.RemoveAll<ImageRequests>();
                            });
                        }
                    }
                    // Tracks URLs already sent in this pass, so duplicate queued URLs are not
                    // requested twice.
                    List<string> listSent = new List<string>();


                    var all = _realm.All<DBRequests>();
                    if (all.FirstOrDefault() != null && all.Count() > 0)
                    {
                        var allRequests = "";
                        int requestCounts = all.Count();

                        var allUrl = "";
                        foreach (DBRequests item in all)
                        {
                            // Identical queued URLs are matched by exact string.
                            var sent = listSent.Where(e => e == item.URLRequest);
                            if (sent == null || sent.Count() == 0)
                            {
                                try
                                {
                                    allUrl += item.URLRequest;
                                }
                                catch
                                {

                                }
                                if (!breakSequence)
                                {
                                    // Each queued URL is sent with "&new=yes" appended.
                                    var responses = await rest.GetFromServer("GET", item.URLRequest + "&new=yes", this);
                                    if (responses.IsSuccessStatusCode)
                                    {
                                        listSent.Add(item.URLRequest);
                                        requestCounts--;
                                        _realm.Write(() =>
                                        {
                                            _realm.Remove(item);
                                        });
                                    }
                                    else
                                    {
                                        breakSequence = true;
                                    }
                                    // This string is only built here. It is not read anywhere in
                                    // this class.
                                    allRequests += "   ||  " + item;
                                }
                            }
                            else
                            {
                                // A duplicate of a URL already sent counts as done but is not
                                // removed individually. The RemoveAll below clears it when the
                                // count reaches zero.
                                requestCounts--;
                            }
                        }
                        // Sent plus duplicate rows equal the total, so every remaining DBRequests
                        // row, including duplicates, is deleted.
                        if (requestCounts == 0)
                        {
                            _realm.Write(() =>
                            {
                                _realm.RemoveAll<DBRequests>();
                            });
                        }
                    }
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Reads one high-accuracy GPS fix and turns its speed into km/h, applying the current
        /// user's calibration and a sanity range. The result is published as
        /// GeneralAppInfo.speedParameter. Every timeGps * 10 calls, it also stores the fix in Realm
        /// and queues it for the server. Without a fix, it falls back to the cached location.
        /// </summary>
        public async void FindLocale()
        {
            gpsCount++;
            try
            {
                request = new GeolocationRequest(GeolocationAccuracy.Best);
                location = await Geolocation.GetLocationAsync(request);
                // Set as soon as the call returns, even when no fix was obtained.
                gpsUpdated = true;


                if (location != null)
                {
                    // Parses a fixed text and shows an error toast if that parse fails under the
                    // current culture.
                    try { double.Parse("0,0"); } catch { Android.Widget.Toast.MakeText(this, "ERRADOOOOOOOOOOOOOOO", ToastLength.Short).Show(); }


                    double appVel = 0;
                    if (location.Speed != null)
                    {
                        try
                        {
                            // Essentials reports speed in m/s. Multiplying by 3.6 gives km/h, so
                            // 10 m/s becomes 36 km/h.
                            appVel = location.Speed.Value * 3.6;

                            try
                            {
                                // Calibration applies only above 5 km/h and only when the user has
                                // a calibragem value. A malformed value is skipped silently by the
                                // catch below.
                                if (GeneralAppInfo.currentUser != null && !string.IsNullOrWhiteSpace(GeneralAppInfo.currentUser.calibragem) && appVel > 5)
                                {
                                    // The first character picks the operation: "-3" turns 36 into
                                    // 33, "+2" turns it into 38, and "*1.1" turns it into about
                                    // 39.6. Any other first character leaves the speed unchanged.
                                    // double.Parse uses the current culture's decimal separator.
                                    switch (GeneralAppInfo.currentUser.calibragem[0])
                                    {
                                        case ('-'):
                                            var decrease = double.Parse(GeneralAppInfo.currentUser.calibragem.Replace("-", ""));
                                            appVel = appVel - decrease;
                                            break;
                                        case ('+'):
                                            var increase = double.Parse(GeneralAppInfo.currentUser.calibragem.Replace("+", ""));
                                            appVel = appVel + increase;
                                            break;
                                        case ('*'):
                                            var factor = double.Parse(GeneralAppInfo.currentUser.calibragem.Replace("*", ""));
                                            appVel = appVel * factor;
                                            break;



                                    }
                                }

                            }
                            catch
                            {

                            }

                            // Readings of 150 km/h or more, or of 0 and below, are replaced by the
                            // last accepted speed. Only a reading strictly between 0 and 150
                            // updates lastVel.
                            if (appVel >= 150)
                            {
                                appVel = lastVel;
                            }
                            if (appVel <= 0)
                            {
                                appVel = lastVel;
                            }
                            else
                            {
                                lastVel = (float)appVel;
                            }

                            // The "(gs)" marker distinguishes a live GPS speed from the fallback
                            // forms below, which send lastVel without it.
                            GeneralAppInfo.speedParameter = "&vel=(gs) " + ((int)(appVel)).ToString();
                        }
                        catch (Exception e)
                        {
                            GeneralAppInfo.speedParameter = "&vel=" + ((int)(lastVel)).ToString();

                        }

                    }
                    else
                    {
                        GeneralAppInfo.speedParameter = "&vel=" + ((int)(lastVel)).ToString();
                    }

                    // When the fix had no speed, appVel is still 0 here, so ",0" is appended.
                    allVels += "," + ((int)(appVel)).ToString();

                    lat = location.Latitude.ToString();
                    longt = location.Longitude.ToString();
                    try {


                        // With timeGps = 30 the threshold is 300 calls, so a fix is stored and
                        // queued about every 300 × 30 s = 9000 s. OnResume sets gpsCount to 10000,
                        // so the first fix after resuming passes immediately.
                        if (gpsCount >= (timeGps * 10)) {
                            gpsCount = 0;
                            // Keeps exactly one Locales row, replaced by the newest fix.
                            // GetLastLocale reads it back.
                            var _realm = Realms.Realm.GetInstance();
                            _realm.Write(() =>
                            {
                                _realm.RemoveAll<Locales>();
                                var lt = new Locales() { lat = location.Latitude.ToString(), longt = location.Longitude.ToString() };
                                _realm.Add(lt, false);
                            });
                            GeneralAppInfo.longt = location.Longitude.ToString();
                            GeneralAppInfo.lat = location.Latitude.ToString();
                            // The timestamp and the collected speeds travel together in the dt
                            // parameter, then the speed list starts again empty.
                            SendYourLocalization(location.Latitude.ToString(), location.Longitude.ToString(), DateTime.Now.ToString() + "&allvels=" + allVels, pesoSense);
                            allVels = "";
                        }
                    } catch
                    {
                        // If storing or queueing fails, the speed list and the counter are reset
                        // anyway, so the next attempt waits a full period.
                        allVels = "";
                        gpsCount = 0;
                    }
                }
                else
                {
                    // No fix: the coordinates fall back to the stored Locales row, or to "0" and
                    // "0".
                    GetLastLocale();
                }

            }
            catch (PermissionException pEx)
            {
                // Shown when location permission was refused.
                Android.Widget.Toast.MakeText(this, "VOCÊ NÃO PERMITIU O GPS SER UTILIZADO POR ESSA APLICAÇÃO ", ToastLength.Long).Show();
            }
            catch (Exception ex)
            {
            }
        }

        
        /// <summary>
        /// Forwards permission results to Xamarin.Essentials so its pending Geolocation permission
        /// requests can complete.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);


            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Does not contact the server. It builds the location URL, updates the shared coordinates
        /// and appends the URL as a DBRequests row for SendRequests to send later.
        /// </summary>
        private void SendYourLocalization(string localLat, string localLongt, string timming, string peso)
        {
            NetworkREST rest = new NetworkREST();

            // Produces the endpoint followed by "&lat=…&lon=…&dt=…". The dt value already carries
            // the "&allvels=" segment built by FindLocale.
            string urlThis = GeneralAppInfo.ENDPOINT_SET_LOCALIZATION_ON + "&lat=" + localLat + "&lon=" + localLongt + "&dt=" + timming;
            GeneralAppInfo.lat = localLat;
            GeneralAppInfo.longt = localLongt;

            try
            {
                Realms.Realm _realm = Realms.Realm.GetInstance();


                _realm.Write(() =>
                {
                    var dbRequest = new DBRequests()
                    {
                        URLRequest = urlThis
                    };
                    _realm.Add(dbRequest, false);
                });


            }
            catch (Exception e)
            {
                // A failed write shows the exception's stack trace in a popup.
                androidAllUseClass.showMessagePopUp(this, " AVISO !", e.StackTrace.ToString());
            }
        }
               
        
        /// <summary>
        /// Loads the GPS and reload timing from the server and caches it in Realm. If the server is
        /// unreachable, it uses the cached copy. When the server asks for it, it also restarts
        /// DependentService.
        /// </summary>
        private async void GetTimInstanceForGps()
        {
            NetworkREST rest = new NetworkREST();
            try
            {
                HttpResponseMessage response = await rest.GetFromServer("GET", GeneralAppInfo.ENDPOINT_SET_LOCALIZATION_INFO,this);

                if (response.IsSuccessStatusCode)
                {

                    string responseStr = await response.Content.ReadAsStringAsync();
                    Secounds time = JsonConvert.DeserializeObject<FCMNotifications.Controllers.Secounds>(responseStr);
                    // Server seconds between GPS reads. Timer_Elapsed picks the new value up on
                    // its next tick.
                    timeGps = time.second;
                    finalTime = time.timeZone;
                    // With serviceOn == 1 the service is stopped and then started, so a running
                    // instance is restarted. Errors from either call are ignored.
                    if (time.serviceOn == 1)
                    {
                        Intent mServiceIntent = new Intent(this, typeof(DependentService));
                        try
                        {
                            this.StopService(mServiceIntent);
                        }
                        catch
                        {

                        }
                        try
                        {
                            this.StartService(mServiceIntent);
                        }
                        catch
                        {

                        }

                    }

                    // Server value in seconds, so 30 becomes a 30000 ms interval. A value of 0 or
                    // below keeps the current interval.
                    if (time.timeReaload > 0)
                    {
                        timerReload.Interval = time.timeReaload * 1000;
                        reloaderTime = time.timeReaload;
                    }

                    try
                    {
                        Realms.Realm _realm = Realms.Realm.GetInstance();


                        _realm.Write(() =>
                        {
                            _realm.RemoveAll<TimeForGeolocalizationSends>();
                            // Replaces the single cache row. timeReload is stored already
                            // converted to milliseconds, so the fallback can assign it directly.
                            var times = new TimeForGeolocalizationSends
                            {
                                timeDB = time.second,
                                timeReload = time.timeReaload * 1000,
                                timeZone = time.timeZone
                            };
                            _realm.Add(times, false);
                        });
                    }
                    catch
                    {

                    }


                }
            }
            catch (Exception e)
            {
                //Get From Localdb
                try
                {
                    // This fallback runs only when the request or parsing throws. A non-success
                    // status leaves the current values unchanged.
                    Realms.Realm _realm = Realms.Realm.GetInstance();
                    var all = _realm.All<TimeForGeolocalizationSends>();
                    if (all.FirstOrDefault() != null)
                    {
                        int timeR = all.FirstOrDefault().timeDB;
                        // A cached interval of 0 or less resets timeGps to the 30 s default, and
                        // the cached reload interval is not applied.
                        if (timeR > 0)
                        {
                            timeGps = timeR;
                            timerReload.Interval = all.FirstOrDefault().timeReload;
                            finalTime = all.FirstOrDefault().timeZone;
                            
                        }
                        else
                        {
                            timeGps = 30;
                        }
                    }
                }
                catch
                { }
            }
        }
        /// <summary>
        /// Downloads the idle-screen image config. It sets the displayed image, the HTML-refresh
        /// flag, the idle timeout and the send interval, and caches the raw JSON. On failure, the
        /// cached copy restores only the image and the idle timeout.
        /// </summary>
        async void GetDispImage()
        {
            NetworkREST rest = new NetworkREST();
            try
            {
                HttpResponseMessage response = await rest.GetFromServer("GET",GeneralAppInfo.ENDPOINT_GET_IMAGE_RESOURCE, this);

                if (response.IsSuccessStatusCode)
                {

                    string responseStr = await response.Content.ReadAsStringAsync();

                    ImgSource item = JsonConvert.DeserializeObject<ImgSource>(responseStr);
                    SetOnImageView(item.img);
                    atualizateHTMLs = item.atualizarhtml;
                    timeToWait = item.timebackground;
                    // timesenddata counts units of 10000 ticks, so timesenddata = 3 gives 30000
                    // ticks of 100 ms, about 3000 s between send passes.
                    timeRequestSent = item.timesenddata * 10000;
                    Realms.Realm _realm = Realms.Realm.GetInstance();

                    _realm.Write(() =>
                    {
                        _realm.RemoveAll<ImageSaves>();
                        var eventSave = new ImageSaves
                        {
                            saveStrBASE = responseStr
                        };
                        _realm.Add(eventSave, false);
                    });

                }
            }
            catch (Exception e)
            {
                //Get From Localdb
                try
                {
                    // The cached fallback does not restore timeRequestSent or atualizateHTMLs, so
                    // those keep their current values.
                    Realms.Realm _realm = Realms.Realm.GetInstance();
                    var all = _realm.All<ImageSaves>();
                    if (all.FirstOrDefault() != null)
                    {
                        ImgSource item = JsonConvert.DeserializeObject<ImgSource>(all.FirstOrDefault().saveStrBASE);


                        SetOnImageView(item.img);
                        timeToWait = item.timebackground;
                        if (timeToWait < 5)
                        {
                            timeToWait = 5;
                        }
                            
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Decodes the base64 image and shows it in the idle-overlay image view.
        /// </summary>
        private void SetOnImageView(string imageStr)
        {
            var image = FindViewById<ImageView>(Resource.Id.ImgdispContainer2);
            image.SetImageBitmap(Base64ToBitmap(imageStr));
        }

        /// <summary>
        /// Decodes standard base64 and builds a bitmap from the bytes. BitmapFactory returns null
        /// when the bytes are not a decodable image.
        /// </summary>
        public Bitmap Base64ToBitmap(string base64String)
        {
            byte[] decodedString = Base64.Decode(base64String, Base64Flags.Default);
            Bitmap bitmap = BitmapFactory.DecodeByteArray(decodedString, 0, decodedString.Length);
            return bitmap;
        }


        /// <summary>
        /// Forces the next successful fix to be stored and queued at once, as long as timeGps * 10
        /// is at most 10000, and restarts the GPS countdown.
        /// </summary>
        protected override void OnResume()
        {
            gpsCount = 10000;
            GPSCountdown = 0;
            base.OnResume();
        }

        /// <summary>
        /// Returns whether Google Play services are usable. When the problem cannot be resolved by
        /// the user, it also finishes this activity.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            int resultCode = Android.Gms.Common.GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != Android.Gms.Common.ConnectionResult.Success)
            {
                if (!Android.Gms.Common.GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    Finish();
                }
                return false;
            }
            else
            {
                return true;
            }
        }
        void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            // Registers the channel under CHANNEL_ID with default importance. Creating a channel
            // that already exists again is harmless on Android.
            var channel = new NotificationChannel(CHANNEL_ID,
                                                  "FCM Notifications",
                                                  NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
        /// <summary>
        /// Checks the current hour against the schedule in timeStr. The schedule is a list
        /// separated by '@', where each entry has the form "day*start-end". It returns true on any
        /// match and shows a "no authorization" popup otherwise.
        /// </summary>
        public bool VerifyTime(string timeStr)
        {

            var allTimes = timeStr.Split('@');
            var dayIs = DateTime.Now.DayOfWeek.ToString();
            var day = 0;
            // Every branch assigns 0, so only entries whose day field is "0" can match.
            switch (dayIs)
            {
                case "Sunday":
                    day = 0;
                    break;
                case "Monday":
                    day = 0;
                    break;
                case "Tuesday":
                    day = 0;
                    break;
                case "Wednesday":
                    day = 0;
                    break;
                case "Thursday":
                    day = 0;
                    break;
                case "Friday":
                    day = 0;
                    break;
                case "Saturday":
                    day = 0;
                    break;
            }
            var hora = DateTime.Now.Hour;
            // Both bounds are inclusive. With "0*8-18" at hour 12 or hour 18 it matches, and at
            // hour 19 it does not. A malformed entry makes Split or Convert throw, and that
            // exception reaches the caller.
            var sucessTime = allTimes.Where(e => e.Split('*')[0] == day.ToString() && Convert.ToInt32(e.Split('*')[1].Split('-')[0]) <= hora && !(Convert.ToInt32(e.Split('*')[1].Split('-')[1]) < hora));
            if (sucessTime.Count() > 0)
            {
                return true;
            }
            else
            {
                androidAllUseClass.showMessagePopUp(this, " AVISO !", " Sem autorização de horário. ");
                return false;
            }
        }

        /// <summary>
        /// Opens the reset-password confirmation dialog.
        /// </summary>
        private void BtnMore_Click(object sender, EventArgs e)
        {
            AlertDialog();
        }

        /// <summary>
        /// With no DeviceID row stored, this finishes the activity and opens DeviceIdSettings.
        /// Otherwise it loads the id and coordinates, then starts the download chain. Exceptions
        /// are swallowed.
        /// </summary>
        private void DeviceIdSet()
        {
            try
            {
                var _realm = Realms.Realm.GetInstance();

                var currentDev = _realm.All<DeviceID>();
                if (currentDev.FirstOrDefault() == null)
                {
                    Finish();
                    StartActivity(typeof(DeviceIdSettings));
                }
                else
                {
                    DevicingIdSet();
                    GetEvents();
                    // Creates a MessageSetup with 5 and this activity, then sets its FinishIt
                    // flag.
                    new MessageSetup(5, this).FinishIt = true;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Login checks the typed credentials against the cached user list, with no network call.
        /// </summary>
        private void BtnLogin_Click(object sender, EventArgs e)
        {
            GetUsers(textUsername.Text, textPassword.Text);
        }

        /// <summary>
        /// First step of the download chain, run at startup and on every reload tick. It refreshes
        /// the device id and cached location, caches the events JSON, then continues with
        /// GetQuizzes.
        /// </summary>
        private async void GetEvents()
        {

            DevicingIdSet();
            NetworkREST rest = new NetworkREST();
            // The spinner is hidden on every outcome of the request.
            loadScreenWheel.Visibility = ViewStates.Visible;
            try
            {
                HttpResponseMessage response = await rest.GetFromServer("GET", GeneralAppInfo.ENDPOINT_GET_EVENTS, this);
                if (response.IsSuccessStatusCode)
                {

                    string responseStr = await response.Content.ReadAsStringAsync();
                    loadScreenWheel.Visibility = ViewStates.Gone;
                    // An empty body is not cached, but the chain still continues.
                    if (!string.IsNullOrEmpty(responseStr))
                    {
                        try
                        {
                            Realms.Realm _realm = Realms.Realm.GetInstance();


                            _realm.Write(() =>
                            {
                                _realm.RemoveAll<EventsSaves>();
                                var eventSave = new EventsSaves
                                {
                                    JSONSave = responseStr
                                };
                                _realm.Add(eventSave, false);
                            });
                        }
                        catch
                        {

                        }
                    }
                    // The next step starts without being awaited. Each step continues the chain
                    // from its own success branch.
                    GetQuizzes();
                    return;
                }
                else
                {

                    loadScreenWheel.Visibility = ViewStates.Gone;
                    var responses = await response.Content.ReadAsStringAsync();
                    // The error body is parsed as a MessageError. If it is not valid JSON, the
                    // throw lands in the catch below and only the spinner is hidden.
                    var msgError = JsonConvert.DeserializeObject<MessageError>(responses);
                    androidAllUseClass.showMessagePopUp(this, "Erro ", msgError.error);
                }
            }
            catch (Exception e)
            {
                loadScreenWheel.Visibility = ViewStates.Gone;
            }
        }


        /// <summary>
        /// Second step: caches the quiz JSON when it parses to a non-null object, then continues
        /// with GetCheckList. Any exception shows a connectivity popup and ends the chain.
        /// </summary>
        private async void GetQuizzes()
        {
            NetworkREST rest = new NetworkREST();
            try
            {
                HttpResponseMessage response = await rest.GetFromServer("GET", GeneralAppInfo.ENDPOINT_GET_QUIZ_LABELS_GAME_QUIZ, this);
                if (response.IsSuccessStatusCode)
                {

                    string responseStr = await response.Content.ReadAsStringAsync();

                    Quiz2List item = JsonConvert.DeserializeObject<FCMNotifications.Controllers.Quiz2List>(responseStr);
                    if (item != null)
                    {
                        try
                        {
                            Realms.Realm _realm = Realms.Realm.GetInstance();


                            _realm.Write(() =>
                            {
                                _realm.RemoveAll<QuizSave>();
                                var eventSave = new QuizSave
                                {
                                    JSONSave = responseStr
                                };
                                _realm.Add(eventSave, false);
                            });
                        }
                        catch
                        {

                        }
                    }
                    // GetCheckList runs even when the body parsed to null and nothing was cached.
                    GetCheckList();
                    return;
                }
                else
                {

                    var responses = await response.Content.ReadAsStringAsync();
                    var msgError = JsonConvert.DeserializeObject<MessageError>(responses);
                    androidAllUseClass.showMessagePopUp(this, "Erro ", msgError.error);
                }
            }
            catch (Exception e)
            {
                androidAllUseClass.showMessagePopUp(this, "Erro de connectividade GQ", "Tente novamente mais tarde");
            }
        }


        /// <summary>
        /// Third step: caches the checklist JSON and continues with GetLabelsOfEvents. It shows the
        /// spinner for its own request.
        /// </summary>
        private async void GetCheckList()
        {
            NetworkREST rest = new NetworkREST();
            loadScreenWheel.Visibility = ViewStates.Visible;
            try
            {
                HttpResponseMessage response = await rest.GetFromServer("GET", GeneralAppInfo.ENDPOINT_GET_QUIZ_LABELS_ENUNCIATEDS, this);
                if (response.IsSuccessStatusCode)
                {
                    loadScreenWheel.Visibility = ViewStates.Gone;
                    string responseStr = await response.Content.ReadAsStringAsync();

                    Quiz1Alternatives item = JsonConvert.DeserializeObject<FCMNotifications.Controllers.Quiz1Alternatives>(responseStr);
                    if (item != null)
                    {
                        try
                        {
                            Realms.Realm _realm = Realms.Realm.GetInstance();


                            _realm.Write(() =>
                            {
                                _realm.RemoveAll<CheckListingSave>();
                                var eventSave = new CheckListingSave
                                {
                                    JSONSave = responseStr
                                };
                                _realm.Add(eventSave, false);
                            });
                        }
                        catch
                        {

                        }
                    }
                    // The chain continues on every successful status, whether or not caching
                    // worked.
                    GetLabelsOfEvents();
                    return;
                }
                else
                {
                    var responses = await response.Content.ReadAsStringAsync();
                    loadScreenWheel.Visibility = ViewStates.Gone;
                    var msgError = JsonConvert.DeserializeObject<MessageError>(responses);
                    androidAllUseClass.showMessagePopUp(this, "Erro ", msgError.error);
                }
            }
            catch (Exception e)
            {
                loadScreenWheel.Visibility = ViewStates.Gone;
                androidAllUseClass.showMessagePopUp(this, "Erro de conexão GCL !", "Tente novamente mais tarde");
            }
        }

        /// <summary>
        /// Fourth step: caches the event labels and continues with GetDropDowns. A non-success
        /// status ends the chain without a message.
        /// </summary>
        private async void GetLabelsOfEvents()
        {
            NetworkREST rest = new NetworkREST();
            try
            {
                HttpResponseMessage response = await rest.GetFromServer("GET", GeneralAppInfo.ENDPOINT_GET_LABELS, this);
                if (response.IsSuccessStatusCode)
                {

                    string responseStr = await response.Content.ReadAsStringAsync();

                    FCMNotifications.Controllers.AllLabels item = JsonConvert.DeserializeObject<FCMNotifications.Controllers.AllLabels>(responseStr);
                    if (item != null)
                    {
                        try
                        {
                            Realms.Realm _realm = Realms.Realm.GetInstance();


                            _realm.Write(() =>
                            {
                                _realm.RemoveAll<SaveLabelsEvents>();
                                var eventSave = new SaveLabelsEvents
                                {
                                    JSONSave = responseStr
                                };
                                _realm.Add(eventSave, false);
                            });
                        }
                        catch
                        {

                        }
                    }
                    GetDropDowns();

                }
            }
            catch (Exception e)
            {
                androidAllUseClass.showMessagePopUp(this, "Erro de connectividade GLE ", "Tente novamente mais tarde");
            }
        }

        /// <summary>
        /// Fifth step: starts GetOptionsQuiz only when the body parses to a non-null object, but
        /// caches the raw JSON either way.
        /// </summary>
        private async void GetDropDowns()
        {
            NetworkREST rest = new NetworkREST();
            try
            {
                HttpResponseMessage response = await rest.GetFromServer("GET", GeneralAppInfo.ENDPOINT_GET_ALL_DROPS, this);
                if (response.IsSuccessStatusCode)
                {

                    string responseStr = await response.Content.ReadAsStringAsync();

                    FCMNotifications.Controllers.All_Drops item = JsonConvert.DeserializeObject<FCMNotifications.Controllers.All_Drops>(responseStr);
                    if (item != null)
                    {
                        // Called before the cache write below, so the next request is already
                        // running while this one saves.
                        GetOptionsQuiz();
                    }
                    try
                    {
                        Realms.Realm _realm = Realms.Realm.GetInstance();


                        _realm.Write(() =>
                        {
                            _realm.RemoveAll<DropDownsOptions>();
                            var eventSave = new DropDownsOptions
                            {
                                JSONSave = responseStr
                            };
                            _realm.Add(eventSave, false);
                        });
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                androidAllUseClass.showMessagePopUp(this, "Erro de connectividade DROPDOWNS ", "Tente novamente mais tarde");
            }
        }

        /// <summary>
        /// Sixth step: may trigger GethtmlsSources, continues with GetMsg when the body parses to a
        /// non-null object, and caches the option labels.
        /// </summary>
        private async void GetOptionsQuiz()
        {
            NetworkREST rest = new NetworkREST();
            try
            {
                HttpResponseMessage response = await rest.GetFromServer("GET", GeneralAppInfo.ENDPOINT_GET_QUIZ_LABELS_BUTTONS, this);
                if (response.IsSuccessStatusCode)
                {

                    string responseStr = await response.Content.ReadAsStringAsync();

                    FCMNotifications.Controllers.lblsQuiz item = JsonConvert.DeserializeObject<FCMNotifications.Controllers.lblsQuiz>(responseStr);
                    // atualizateHTMLs comes from GetDispImage. It is null if that request has not
                    // finished or failed, and the HTML refresh is then skipped.
                    if(atualizateHTMLs == "True")
                    {
                        GethtmlsSources();
                    }
                    if (item != null)
                    {
                        GetMsg();
                    }
                    try
                    {
                        Realms.Realm _realm = Realms.Realm.GetInstance();


                        _realm.Write(() =>
                        {
                            _realm.RemoveAll<SaveLabelsQuiz>();
                            var eventSave = new SaveLabelsQuiz
                            {
                                JSONSave = responseStr
                            };
                            _realm.Add(eventSave, false);
                        });
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                androidAllUseClass.showMessagePopUp(this, "Erro de connectividade  OPTIONS QUIZ", "Tente novamente mais tarde");
            }
        }

        /// <summary>
        /// Side branch of the chain. It downloads the HTML content and caches it as a single
        /// HTMLSaves row. Every failure is silent.
        /// </summary>
        private async void GethtmlsSources()
        {
            NetworkREST rest = new NetworkREST();
            try
            {

                HttpResponseMessage response = await rest.GetFromServer("GET", GeneralAppInfo.ENDPOINT_SET_MANUAIS_ON, this);


                if (response.IsSuccessStatusCode)
                {

                    string responseStr = await response.Content.ReadAsStringAsync();
                    try
                    {
                        Realms.Realm _realm = Realms.Realm.GetInstance();


                        _realm.Write(() =>
                        {
                            _realm.RemoveAll<HTMLSaves>();
                            var eventSave = new HTMLSaves
                            {
                                html = responseStr
                            };
                            _realm.Add(eventSave, false);
                        });
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                
            }
        }
        /// <summary>
        /// Seventh step: caches the system messages and continues with GetallUsers. A failed save
        /// or request shows a popup with the stack trace and ends the chain.
        /// </summary>
        private async void GetMsg()
        {
            NetworkREST rest = new NetworkREST();

            loadScreenWheel.Visibility = ViewStates.Visible;

            try
            {
                HttpResponseMessage response = await rest.GetFromServer("GET", GeneralAppInfo.ENDPOINT_MSG_SYSTEM, this);
                if (response.IsSuccessStatusCode)
                {

                    string responseStr = await response.Content.ReadAsStringAsync();
                    try
                    {
                        // The parsed result is discarded and a parse failure is ignored, so the
                        // raw text is cached either way.
                        JsonConvert.DeserializeObject<AllMsgs>(responseStr);
                    } catch
                    { }
                    loadScreenWheel.Visibility = ViewStates.Gone;
                    try
                    {
                        Realms.Realm _realm = Realms.Realm.GetInstance();


                        _realm.Write(() =>
                        {
                            _realm.RemoveAll<AllMsgsSave>();
                            var eventSave = new AllMsgsSave
                            {
                                JSONSame = responseStr
                            };
                            _realm.Add(eventSave, false);
                        });
                        // Reached only after the write succeeds. A failed save stops the chain
                        // before users are loaded.
                        GetallUsers();
                        return;
                    }
                    catch (Exception e)
                    {
                        androidAllUseClass.showMessagePopUp(this, "Erro de save", e.StackTrace);
                    }
                }
                else
                {

                    loadScreenWheel.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception eo)
            {
                loadScreenWheel.Visibility = ViewStates.Gone;
                androidAllUseClass.showMessagePopUp(this, eo.Message , eo.StackTrace);
            }
        }

        /// <summary>
        /// Final step: downloads the user list that GetUsers checks logins against. It then starts
        /// GetMessage and GetToken and replaces the cached user JSON.
        /// </summary>
        private async void GetallUsers()
        {
            NetworkREST rest = new NetworkREST();

            loadScreenWheel.Visibility = ViewStates.Visible;
            try
            {

                HttpResponseMessage response = await rest.GetFromServer("GET", GeneralAppInfo.ENDPOINT_GET_USUARIO, this);


                if (response.IsSuccessStatusCode)
                {

                    string responseStr = await response.Content.ReadAsStringAsync();

                    // Parsing happens before anything is cached. Invalid JSON throws into the
                    // catch below, which also clears the login fields.
                    AllUsersGet allUsers = JsonConvert.DeserializeObject<AllUsersGet>(responseStr);
                    loadScreenWheel.Visibility = ViewStates.Gone;
                    GetMessage();

                    GetToken();
                        try
                    {
                        Realms.Realm _realm = Realms.Realm.GetInstance();


                        _realm.Write(() =>
                        {
                            _realm.RemoveAll<AllUsersSTRING>();
                            var eventSave = new AllUsersSTRING
                            {
                                AllJSON = responseStr
                            };
                            _realm.Add(eventSave, false);
                        });
                    }
                    catch
                    {

                    }
                }
                else
                {

                    var responses = await response.Content.ReadAsStringAsync();
                    var msgError = JsonConvert.DeserializeObject<MessageError>(responses);
                    androidAllUseClass.showMessagePopUp(this, "Erro ", msgError.error);
                    loadScreenWheel.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception e)
            {
                androidAllUseClass.showMessagePopUp(this, "Erro de connectividade ", "Tente novamente mais tarde");
                loadScreenWheel.Visibility = ViewStates.Gone;
                textUsername.Text = "";
                textPassword.Text = "";
            }
        }

        /// <summary>
        /// Sends the stored Firebase token once both a token and a device id exist. The token is
        /// deleted after a successful send, so it is sent only once.
        /// </summary>
        public async void GetToken()
        {
            try
            {
                Realms.Realm _realm = Realms.Realm.GetInstance();
                var tokens = _realm.All<TokenFirebase>();
                var dev = _realm.All<DeviceID>();
                if (tokens.FirstOrDefault() != null && dev.FirstOrDefault() != null)
                {
                    string token = tokens.FirstOrDefault().TokenFirebases;
                    NetworkREST rest = new NetworkREST();

                    // The endpoint takes the raw token appended directly, and the request is made
                    // with no context.
                    var response = await rest.GetFromServer("GET",GeneralAppInfo.ENDPOINT_SET_TOKEN_ON + token, null);
                    if (response.IsSuccessStatusCode)
                    {
                        _realm.Write(() =>
                        {
                            _realm.RemoveAll<TokenFirebase>();
                        });
                    }
                }
            }
            catch
            {

            }

        }
        /// <summary>
        /// Downloads the current notifications for the shared coordinates and merges them with the
        /// stored copy. Any notification whose Id was already marked used ("t") keeps that mark.
        /// The result is then saved through SaveInDb.
        /// </summary>
        public async void GetMessage()
        {
            NetworkREST rest = new NetworkREST();
            
            try
            {
                HttpResponseMessage response = await rest.GetFromServer("GET", GeneralAppInfo.ENDPOINT_GET_CURRENTTIME_NOTIFICATION + "&lat=" + lat + "&lon=" + longt, null);

                if (response.IsSuccessStatusCode)
                {

                    string responseStr = await response.Content.ReadAsStringAsync();
                    AllNotifications allMsgs = JsonConvert.DeserializeObject<AllNotifications>(responseStr);

                    string newAll = "";
                    try
                    {
                        var _realm = Realms.Realm.GetInstance();

                        var all = _realm.All<NotifyDB>();
                        if (all.FirstOrDefault() != null)
                        {
                            var allMsg = JsonConvert.DeserializeObject<AllNotifications>(all.FirstOrDefault().allMsg);
                            var myCustomMsg = new AllNotifications();
                            myCustomMsg.notify = new List<Notify>();
                            // Every server notification is kept. Only the areUsed flag is copied
                            // from a matching stored item.
                            foreach (Notify notfItem in allMsgs.notify)
                            {
                                var used = allMsg.notify.Where(e => e != null && e.Id == notfItem.Id && !string.IsNullOrWhiteSpace(e.areUsed) && e.areUsed == "t");
                                if (used == null || used.Count() == 0)
                                {
                                    myCustomMsg.notify.Add(notfItem);
                                }
                                else
                                {
                                    notfItem.areUsed = "t";
                                    myCustomMsg.notify.Add(notfItem);
                                }
                            }
                            newAll = JsonConvert.SerializeObject(myCustomMsg);
                        }
                        else
                        {
                            newAll = responseStr;
                        }
                    }
                    catch(Exception e)
                    {

                    }
                    // If the merge threw and left newAll empty, the raw server response is saved
                    // instead.
                    if (string.IsNullOrWhiteSpace(newAll) || newAll == "")
                    {
                        newAll = responseStr;
                    }
                    SaveInDb(newAll);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Replaces the single NotifyDB row with the given JSON. Failures are ignored.
        /// </summary>
        private void SaveInDb(string fullMsgs)
        {
            try
            {
                Realms.Realm _realm = Realms.Realm.GetInstance();
                _realm.Write(() =>
                {
                    _realm.RemoveAll<NotifyDB>();

                    var msgDB = new NotifyDB
                    {
                        allMsg = fullMsgs
                    };
                    _realm.Add(msgDB, false);
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Offline login. It finds the user whose chave and pass exactly match the typed username
        /// and password in the cached list, stores that user as the only UserDB row and opens the
        /// next screen. That screen is the reset screen when resetpass is "Verdadeiro", otherwise
        /// MainActivity, and only inside the allowed hours.
        /// </summary>
        private void GetUsers(string username, string password)
        {
            loadScreenWheel.Visibility = ViewStates.Visible;
            try
            {
                Realms.Realm _realm = Realms.Realm.GetInstance();
                var all = _realm.All<AllUsersSTRING>();
                if (all.FirstOrDefault() != null)
                {
                    AllUsersGet resultItem = JsonConvert.DeserializeObject<AllUsersGet>(all.FirstOrDefault().AllJSON);
                    // The first exact match wins. Both comparisons are case-sensitive.
                    var user = resultItem.Users.Where(e => e.pass == password && e.chave == username).FirstOrDefault();
                    loadScreenWheel.Visibility = ViewStates.Gone;
                    if (user != null)
                    {
                        try
                        {
                            _realm.Write(() =>
                            {
                                _realm.RemoveAll<UserDB>();
                                var eventSave = new UserDB
                                {
                                    idUser = user.id.ToString(),
                                    _username = username,
                                    _password = password,
                                    UserURL = user.url,
                                    Project = user.prj,
                                    name = user.nome,
                                    lblUser = user.label,
                                    intime = user.intime,
                                    urltime = user.urltime,
                                    logoffTime = user.logoffTime,
                                    notificationTime = user.notificationTime,
                                    eventid = user.idevento,
                                    compressNumber = user.compressNumber,
                                    bt_connecting = user.bt_connection,
                                    bt_delaying = user.bt_delay,
                                    bt_macs = user.bt_mac,
                                    bt_data = user.bt_data,
                                    bt_peso = user.bt_peso,
                                    bt_len = user.bt_len,
                                    bt_endpacote = user.bt_endpacote,
                                    timeZone = user.timeZone

                                };
                                _realm.Add(eventSave, false);
                            });
                            // The in-memory current user is set only when the Realm write
                            // succeeds.
                            GeneralAppInfo.currentUser = user;
                        }
                        catch
                        {

                        }
                        if (user.resetpass == "Verdadeiro")
                        {

                            // Outside the allowed hours, VerifyTime shows its popup and nothing
                            // opens. The stored user remains.
                            if (VerifyTime(user.horario))
                            {
                                Intent intentThis = new Intent(this, typeof(ResetPasswordActivity));
                                // The reset screen receives the typed username under "MyData".
                                intentThis.PutExtra("MyData", textUsername.Text);
                                StartActivity(intentThis);
                                activateIs = false;
                            }

                        }
                        else
                        {
                            if (VerifyTime(user.horario))
                            {
                                Intent intentThis = new Intent(this, typeof(MainActivity));
                                // MainActivity receives the user's exibebtn value under the same
                                // "MyData" key.
                                intentThis.PutExtra("MyData", user.exibebtn);
                                StartActivity(intentThis);
                                activateIs = false;
                             }
                        }
                    }
                    else
                    {
                        androidAllUseClass.showMessagePopUp(this, "Erro ", "Senha ou id de usuário incorretos ");
                    }
                }
                else
                {
                    // No cached user list yet means the download chain has not completed on this
                    // device.
                    androidAllUseClass.showMessagePopUp(this, "Conecte-se !", "Não há dados no dispositivo");
                    loadScreenWheel.Visibility = ViewStates.Gone;
                }

            }
            catch (Exception e)
            {

                androidAllUseClass.showMessagePopUp(this,  e.Message +"Erro de connectividade ", e.StackTrace + "Tente novamente mais tarde");
                loadScreenWheel.Visibility = ViewStates.Gone;
                textUsername.Text = "";
                textPassword.Text = "";
            }
        }

        /// <summary>
        /// Copies the stored coordinates into the shared fields, or "0" and "0" when none are
        /// stored, and then constructs a GeneralAppInfo. Exceptions are ignored.
        /// </summary>
        private void GetLastLocale()
        {
            try
            {
                Realms.Realm _realm = Realms.Realm.GetInstance();

                var all = _realm.All<Locales>();
                if (all.FirstOrDefault() != null)
                {
                    lat = all.FirstOrDefault().lat;
                    longt = all.FirstOrDefault().longt;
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
            catch
            {

            }
        }
        /// <summary>
        /// Loads the cached coordinates and the stored device id into the shared fields. It shows
        /// the part of the id before the first '&amp;' in the counter text.
        /// </summary>
        private void DevicingIdSet()
        {
            try
            {
                GetLastLocale();
                Realms.Realm _realm = Realms.Realm.GetInstance();
                var all = _realm.All<DeviceID>();
                // Default value when no DeviceID row exists. In that case the text view and
                // GeneralAppInfo.DeviceId are left unchanged.
                DeviceId = "Não encontrado !";
                if (all.FirstOrDefault() != null)
                {
                    DeviceId = all.FirstOrDefault().idDev;
                    FindViewById<TextView>(Resource.Id.txtCounterGPS).Text = DeviceId;
                    try
                    {
                        // Overwrites the full id just shown with only its first '&' segment.
                        FindViewById<TextView>(Resource.Id.txtCounterGPS).Text = DeviceId.Split('&')[0];
                    }
                    catch
                    {

                    }
                    GeneralAppInfo.DeviceId = DeviceId;
                    new GeneralAppInfo();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Shows the current GPS interval and NetworkREST's request counter, then opens
        /// ActivityURLView.
        /// </summary>
        private void ServiceButton_Click(object sender, EventArgs e)
        {
            androidAllUseClass.showMessagePopUp(this, " AVISO !", " INTERVAL: " + timeGps.ToString() + " CONTADOR: " + NetworkREST.numberRequisitions.ToString());
           
            this.StartActivity(typeof(ActivityURLView));
        }

        /// <summary>
        /// Sends a reset request for the typed username. On success it reloads the user list
        /// through GetallUsers and shows the server's message. On a failed request it shows an
        /// error popup.
        /// </summary>
        private async void ResetPassword(string username)
        {

            DevicingIdSet();
            NetworkREST rest = new NetworkREST();
            loadScreenWheel.Visibility = ViewStates.Visible;
            try
            {
                // The typed username is URL-escaped, while the device id and coordinates are
                // appended as they are.
                HttpResponseMessage response = await rest.GetFromServer("GET", "http://www.app-server.example:80/app/reset.asp?pwd=RESET_KEY_PLACEHOLDER&iduser=" + System.Uri.EscapeDataString(textUsername.Text ?? "") + "&disp=" + DeviceId + "&lat=" + lat + "&lon=" + longt, this);


                if (response.IsSuccessStatusCode)
                {

                    string responseStr = await response.Content.ReadAsStringAsync();

                    FCMNotifications.Controllers.ResetPassword resetAnswer = JsonConvert.DeserializeObject<FCMNotifications.Controllers.ResetPassword>(responseStr);
                    // Reloads the cached users so the next login checks against the updated data.
                    // That call also hides the spinner.
                    GetallUsers();
                    androidAllUseClass.showMessagePopUp(this, "Sucesso !", resetAnswer.msg);


                }
                else
                {

                    var responses = await response.Content.ReadAsStringAsync();
                    var msgError = JsonConvert.DeserializeObject<MessageError>(responses);
                    androidAllUseClass.showMessagePopUp(this, "Erro ", msgError.error);
                    loadScreenWheel.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception e)
            {
                androidAllUseClass.showMessagePopUp(this, "Erro de connectividade ", "Tente novamente mais tarde");
                loadScreenWheel.Visibility = ViewStates.Gone;
                textUsername.Text = "";
                textPassword.Text = "";
            }

        }

        /// <summary>
        /// Asks for confirmation. "Sim" starts ResetPassword for the typed username, and "Não" only
        /// shows a cancel toast.
        /// </summary>
        private void AlertDialog()
        {
            var builder = new Android.App.AlertDialog.Builder(this);
            builder.SetMessage("Deseja resetar sua senha ?")
                .SetPositiveButton("Sim", (senderAlert, args) =>
                {
                    ResetPassword(textUsername.Text);
                })
                .SetNegativeButton("Não", (senderAlert, args) =>
                {
                    Toast.MakeText(this, "Cancelado !", ToastLength.Short).Show();
                });
            //Creating dialog box  
            var dialog = builder.Create();
            dialog.Show();
        }
    }


}
