/*
 * Runs the main screen of a logged-in user. OnCreate first calls areLogged, which reads the first
 * stored UserDB row from Realm into statics such as userId, prj and the Bluetooth settings; with
 * no row it sends the user to SignInAndLogin instead. When a user is found, ReturnOn turns the
 * cached events JSON into up to twelve buttons, and two System.Timers timers post work to the UI
 * thread: a 100 ms one for speed, the pending-request count and periodic event reloads, and a 1 s
 * one for Bluetooth weight reading and a random idle picture. Login, logout and weight calls go
 * through NetworkREST, and on an exception their URL is stored as a DBRequests row. areLogged must
 * run before SetToolBar, ReturnOn and SetLoginOn, which read what it fills.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using FCMNotifications.Controllers;
using FCMNotifications.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Timers;
using Xamarin.Essentials;
using Realms;
using Android.Gms.Common;

namespace FCMNotifications
{
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme.NoActionBar")]
    public class MainActivity : Activity
    {
        /// <summary>
        /// Channel ID that CreateNotificationChannel registers on Android 8.0 and later.
        /// </summary>
        internal static readonly string CHANNEL_ID = "my_notification_channel";
        internal static readonly int NOTIFICATION_ID = 100;
        static readonly string TAG = "MainActivity";
        public static AllEvents allEventsForUser;
        /// <summary>
        /// Starts as an empty AllEvents. Each ReturnOn replaces it with the project-filtered
        /// events, and GoToTheThread indexes its eventos list by button position.
        /// </summary>
        public static AllEvents allGettedEvents = new AllEvents();
        public static Quiz1 QuizAlternatives;
        public static Quiz2 Quiz2Listing;
        ProgressBar loadScreenWheel;
        LinearLayout popUpScreen;
        TextView textMessageSystem;
        Button btnPassMessage;
        List<Msg> allGetted = new List<Msg>();
        AllMsgs someMessages;

        /// <summary>
        /// ShowButtonLink holds the "MyData" intent extra. SetToolBar shows the settings button
        /// only when it equals "Verdadeiro".
        /// </summary>
        string passwordAt, ShowButtonLink;

        public string UsernameAt { get; private set; }

        /// <summary>
        /// Filled by areLogged from the first UserDB row. prj filters events in ReturnOn, and
        /// nameOfUser and prj form the toolbar title.
        /// </summary>
        public static String userId, nameOfUser, prj, lbl, urlOpen;
        /// <summary>
        /// Copied by areLogged from the stored user record.
        /// </summary>
        public static int timeMessageLimit, timeLimitURLSaves, timeToLogoff, timeToPush;
        /// <summary>
        /// Event id from the user record. When nonzero, ReturnOn keeps only the event whose id
        /// string equals it.
        /// </summary>
        public static int useridevento;

        public static string DeviceId;

        /// <summary>
        /// Set to this in OnCreate only when a user is logged in. Logout and the ReturnOn failure
        /// paths call FinishAndRemoveTask on it.
        /// </summary>
        public static Activity ctx;
        /// <summary>
        /// Set to true by every event button right before GoToTheThread, which does nothing while
        /// it is false.
        /// </summary>
        bool startEvent = false;
        GeolocationRequest request;
        public static Location location;

        /// <summary>
        /// Kept as strings. FindLocale writes the GPS fix, GetLastLocale writes the last cached
        /// Locales row, and "0" is used when neither exists.
        /// </summary>
        public static string lat;
        public static string longt;

        public static TextView lastEvent;

        public static MessageSetup setMessagesAtCurrentTime;

        /// <summary>
        /// 100 ms timer that drives Timer_Elapsed.
        /// </summary>
        System.Timers.Timer timer;

        public TextView KGtxt;

        ImageView bluetoothView;

        string data;

        int izc;

        Thread thread;

        /// <summary>
        /// Counts 100 ms ticks. When it equals SignInAndLogin.reloaderTime, events are reloaded and
        /// the count restarts.
        /// </summary>
        int countTimeReload = 0;

        /// <summary>
        /// OnResume reads these two flags to decide when to reset SignInAndLogin.GPSCountdown.
        /// OnCreate and GoToTheThread set them.
        /// </summary>
        public static bool areOpened, firstOpen;

        /// <summary>
        /// Advanced once per 100 ms tick. Every tenth value, about once a second, the
        /// queued-request count on screen is refreshed.
        /// </summary>
        int counterSpeed = 0;

        /// <summary>
        /// Advanced once per second by timmingWait. Bluetooth work runs only on ticks divisible by
        /// bluetoothTime; with bluetoothTime 5 that is ticks 5, 10, 15 and so on.
        /// </summary>
        int timeForBluetooth = 0;

        bool bluetoothCall = false;

        /// <summary>
        /// When true at the next focus change, OnWindowFocusChanged reloads the events and clears
        /// it.
        /// </summary>
        public static bool reloadChoices;

        /// <summary>
        /// 1 s timer that drives TimmingWait_Elapsed, both for Bluetooth and for the idle screen.
        /// </summary>
        System.Timers.Timer timmingWait;

        /// <summary>
        /// Seconds since the last touch or focus change. At SignInAndLogin.timeToWait or more, the
        /// idle screen appears.
        /// </summary>
        int waitTimeCount = 0;

        bool areWaiting = false;

        public static int compressNumber = 0;

        /// <summary>
        /// Period in seconds between Bluetooth attempts, from bt_delaying. It is used as a modulus,
        /// so 0 makes the modulo throw.
        /// </summary>
        int bluetoothTime;

        string macAddress, bt_Data;

        int bt_Endpacote, bt_Len;

        /// <summary>
        /// Two character indexes as "start,end", cut from each packet by CutWord. For example "2,5"
        /// on "ABCDEFGH" shows "CDEF".
        /// </summary>
        string bt_Peso;

        /// <summary>
        /// Set by areLogged when the user record has bt_connecting "true". It gates the Bluetooth
        /// icon and all reading in TimmingWait_Elapsed.
        /// </summary>
        bool tryBluetooth = false;

        /// <summary>
        /// When both are zero, the bt_Peso pair picks the displayed text. Otherwise they are passed
        /// to Substring as start and length.
        /// </summary>
        int indexStarter, indexFinaler;

        /// <summary>
        /// Created on the first due Bluetooth tick and reused afterwards.
        /// </summary>
        BluetoothManager manager;

        string lastKGSent;


        /// <summary>
        /// Twelve event buttons, matched by position to allGettedEvents.eventos indexes 0 to 11.
        /// </summary>
        Button btnThread1, btnThread2, btnThread3, btnThread4, btnThread5, btnThread6,  btnThread7, btnThread8, btnThread9,
            btnThread10, btnThread11, btnThread12;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Xamarin.Essentials must be initialised with this activity before FindLocale calls
            // Geolocation.
            Platform.Init(this, savedInstanceState);
            ZXing.Mobile.MobileBarcodeScanner.Initialize(Application); // inicia as configurações de leitura de código de barras

            Window.SetFlags(Android.Views.WindowManagerFlags.KeepScreenOn, Android.Views.WindowManagerFlags.KeepScreenOn);
            // The immersive flags are ORed into the current visibility, so existing flags stay.
            // ImmersiveSticky lets a swipe show the bars for a moment before they hide again.
            var uiOptions = (int)Window.DecorView.SystemUiVisibility;
            uiOptions |= (int)Android.Views.SystemUiFlags.LowProfile;
            uiOptions |= (int)Android.Views.SystemUiFlags.Fullscreen;
            uiOptions |= (int)Android.Views.SystemUiFlags.HideNavigation;
            uiOptions |= (int)Android.Views.SystemUiFlags.ImmersiveSticky;
            Window.DecorView.SystemUiVisibility = (Android.Views.StatusBarVisibility)uiOptions;

            if (Intent.Extras != null)
            {
                // Every extra is read with GetString and written to the debug log.
                foreach (var key in Intent.Extras.KeySet())
                {
                    var value = Intent.Extras.GetString(key);
                    Android.Util.Log.Debug(TAG, "Key: {0} Value: {1}", key, value);
                }
            }
            CreateNotificationChannel();
            // This may call Finish when the Play Services error cannot be resolved by the user,
            // but OnCreate still continues with the steps below.
            IsPlayServicesAvailable();

            // areLogged fills userId, prj, the Bluetooth settings and the toolbar texts that the
            // rest of this branch reads.
            if (areLogged())
            {

                // When the extra is missing, this default never equals "Verdadeiro", so the
                // settings button stays hidden.
                ShowButtonLink = Intent.GetStringExtra("MyData") ?? "Data not available";

                // Assigned before ReturnOn runs, because ReturnOn's failure path calls
                // ctx.FinishAndRemoveTask.
                ctx = this;
                SetContentView(Resource.Layout.activity_main);

                RelativeLayout nextEvent = FindViewById<RelativeLayout>(Resource.Id.EventoCelularTrigger);
                // Any touch on the event area restarts the idle count. A Down touch on the idle
                // screen itself also hides that screen.
                nextEvent.Touch += Screen_Touch;

                RelativeLayout waitScreen = FindViewById<RelativeLayout>(Resource.Id.relativeLayout3);
                waitScreen.Touch += IdleScreen_Touch;
                loadScreenWheel = FindViewById<ProgressBar>(Resource.Id.progressBar1);
                popUpScreen = FindViewById<LinearLayout>(Resource.Id.dialog_info_messages);  
                textMessageSystem = FindViewById<TextView>(Resource.Id.textView_info_messages) ;

                Button btnSetting = FindViewById<Button>(Resource.Id.btnSettings);

                ImageButton btnChangePassword = FindViewById<ImageButton>(Resource.Id.exit3);
                btnChangePassword.Click += ChangePassword_Click;

                ImageButton btnLogOut = FindViewById<ImageButton>(Resource.Id.helpOn);
                btnLogOut.Click += LogOut_Click;


                lastEvent = FindViewById<TextView>(Resource.Id.TextView);

                KGtxt = FindViewById<TextView>(Resource.Id.txt_peso);
                bluetoothView = FindViewById<ImageView>(Resource.Id.bluetoothConnected);

                btnThread1 = FindViewById<Button>(Resource.Id.Thread1);
                btnThread2 = FindViewById<Button>(Resource.Id.Thread2);
                btnThread3 = FindViewById<Button>(Resource.Id.Thread3);
                btnThread4 = FindViewById<Button>(Resource.Id.Thread4);
                btnThread5 = FindViewById<Button>(Resource.Id.Thread5);
                btnThread6 = FindViewById<Button>(Resource.Id.Thread6);
                btnThread7 = FindViewById<Button>(Resource.Id.Thread7);
                btnThread8 = FindViewById<Button>(Resource.Id.Thread8);
                btnThread9 = FindViewById<Button>(Resource.Id.Thread9);
                btnThread10 = FindViewById<Button>(Resource.Id.Thread10);
                btnThread11 = FindViewById<Button>(Resource.Id.Thread11);
                btnThread12 = FindViewById<Button>(Resource.Id.Thread12);

                btnThread1.Visibility = ViewStates.Invisible;
                btnThread2.Visibility = ViewStates.Invisible;
                btnThread3.Visibility = ViewStates.Invisible;
                btnThread4.Visibility = ViewStates.Invisible;
                btnThread5.Visibility = ViewStates.Invisible;
                btnThread6.Visibility = ViewStates.Invisible;
                btnThread7.Visibility = ViewStates.Invisible;
                btnThread8.Visibility = ViewStates.Invisible;
                btnThread9.Visibility = ViewStates.Invisible;
                btnThread10.Visibility = ViewStates.Invisible;
                btnThread11.Visibility = ViewStates.Invisible;
                btnThread12.Visibility = ViewStates.Invisible;

                // Each event button is 45% of the screen width, truncated to whole pixels. For
                // example 1080 px gives 486 px, so two buttons take 90% of the width.
                var width = (int)(Resources.DisplayMetrics.WidthPixels*0.45);
                var btThread1Layout = btnThread1.LayoutParameters;
             
                btThread1Layout.Width = width;
                btnThread1.LayoutParameters = btThread1Layout;


                var btThread2Layout = btnThread2.LayoutParameters;

                btThread2Layout.Width = width;
                btnThread2.LayoutParameters = btThread2Layout;


                var btThread3Layout = btnThread3.LayoutParameters;

                btThread3Layout.Width = width;
                btnThread3.LayoutParameters = btThread3Layout;

                var btThread4Layout = btnThread4.LayoutParameters;

                btThread4Layout.Width = width;
                btnThread4.LayoutParameters = btThread4Layout;

                var btThread5Layout = btnThread5.LayoutParameters;

                btThread5Layout.Width = width;
                btnThread5.LayoutParameters = btThread5Layout;

                var btThread6Layout = btnThread6.LayoutParameters;

                btThread6Layout.Width = width;
                btnThread6.LayoutParameters = btThread6Layout;

                var btThread7Layout = btnThread7.LayoutParameters;

                btThread7Layout.Width = width;
                btnThread7.LayoutParameters = btThread7Layout;

                var btThread8Layout = btnThread8.LayoutParameters;

                btThread8Layout.Width = width;
                btnThread8.LayoutParameters = btThread8Layout;

                var btThread9Layout = btnThread9.LayoutParameters;

                btThread9Layout.Width = width;
                btnThread9.LayoutParameters = btThread9Layout;

                var btThread10Layout = btnThread10.LayoutParameters;

                btThread10Layout.Width = width;
                btnThread10.LayoutParameters = btThread10Layout;

                var btThread11Layout = btnThread11.LayoutParameters;

                btThread11Layout.Width = width;
                btnThread11.LayoutParameters = btThread11Layout;

                var btThread12Layout = btnThread12.LayoutParameters;

                btThread12Layout.Width = width;
                btnThread12.LayoutParameters = btThread12Layout;

                // Button N opens event N-1. This matches UpdateEventsList, which fills btnThread1
                // with the first event.
                btnThread1.Click += delegate {
                    startEvent = true;
                    GoToTheThread(0);
                };

                btnThread2.Click += delegate {
                    startEvent = true;
                    GoToTheThread(1);
                };

                btnThread3.Click += delegate {
                    startEvent = true;
                    GoToTheThread(2);
                };

                btnThread4.Click += delegate {
                    startEvent = true;
                    GoToTheThread(3);
                };

                btnThread5.Click += delegate {
                    startEvent = true;
                    GoToTheThread(4);
                };

                btnThread6.Click += delegate {
                    startEvent = true;
                    GoToTheThread(5);
                };

                btnThread7.Click += delegate {
                    startEvent = true;
                    GoToTheThread(6);
                };

                btnThread8.Click += delegate {
                    startEvent = true;
                    GoToTheThread(7);
                };

                btnThread9.Click += delegate {
                    startEvent = true;
                    GoToTheThread(8);
                };

                btnThread10.Click += delegate {
                    startEvent = true;
                    GoToTheThread(9);
                };

                btnThread11.Click += delegate {
                    startEvent = true;
                    GoToTheThread(10);
                };

                btnThread12.Click += delegate {
                    startEvent = true;
                    GoToTheThread(11);
                };

                // The Bluetooth icon is shown only when the stored user has Bluetooth enabled.
                if (tryBluetooth)
                {
                    bluetoothView.Visibility = ViewStates.Visible;
                }

                if (timmingWait == null)
                {
                    timmingWait = new System.Timers.Timer();   
                   
                    // Ticks every 1000 ms. Each tick moves both the Bluetooth and the idle
                    // counters forward.
                    timmingWait.Interval = 1000;
                    timmingWait.Elapsed += TimmingWait_Elapsed;
                }
                timmingWait.Start();
                // FindLocale is async void and returns at its first await. The calls below
                // therefore run before a GPS fix arrives, using the cached coordinates.
                FindLocale();
                DeviceIdSet();
                // Besides drawing the buttons, this sends the user back to login when no events
                // cache exists or it cannot be read.
                ReturnOn(); // Carrega todos os eventos do dia

                new SaveRequests();
                SetToolBar();
                ShowMessagesNotifys();
                // Also async void, so OnCreate goes on while the login request is in flight.
                SetLoginOn();

                 

                // A static instance is created once with the arguments 5 and this. Every later
                // OnCreate only resets its FinishIt flag and currentTimeLogoff count.
                if (setMessagesAtCurrentTime == null)
                    setMessagesAtCurrentTime = new MessageSetup(5, this);

                if(setMessagesAtCurrentTime != null)
                {
                    setMessagesAtCurrentTime.FinishIt = false;
                    setMessagesAtCurrentTime.currentTimeLogoff = 0;
                }

                // The speed icon and text stay visible only when currentUser.showVel is exactly
                // "true". Any other value hides both.
                if (GeneralAppInfo.currentUser != null && !String.IsNullOrWhiteSpace(GeneralAppInfo.currentUser.showVel) && GeneralAppInfo.currentUser.showVel == "true")
                {
                    var speedNow = FindViewById<ImageView>(Resource.Id.speedGPS);
                    speedNow.Visibility = ViewStates.Visible;
                }
                else
                {
                    var speedNow = FindViewById<ImageView>(Resource.Id.speedGPS);
                    speedNow.Visibility = ViewStates.Invisible;

                    var speed = FindViewById<TextView>(Resource.Id.some);
                    speed.Visibility = ViewStates.Invisible;
                }

                if (timer == null)
                {
                    timer = new System.Timers.Timer();
                    // 100 ms period. Timer_Elapsed runs on a pool thread and posts its UI work
                    // with RunOnUiThread.
                    timer.Interval = 100;
                    timer.Elapsed += Timer_Elapsed;
                }
               
                timer.Start();

            }
            else
            {
                // With no stored user, any earlier main and login activities are closed (the
                // null-conditionals skip the ones that do not exist), then sign-in opens and this
                // activity finishes.
                ctx?.FinishAndRemoveTask();
                SignInAndLogin.login?.FinishAndRemoveTask();
                StartActivity(typeof(SignInAndLogin));
                Finish();
            }


             // These flags are set on both branches. OnResume reads them to decide when to reset
             // the GPS countdown.
             areOpened = true;
            firstOpen = true;
        }

        private void Timer_Elapsed(object? sender, ElapsedEventArgs e)
        {
            
            // Incremented on the timer thread before the UI work is posted. Views may only be
            // touched inside RunOnUiThread.
            counterSpeed++;
            RunOnUiThread(() =>
            {
                try
                {
                    if (!String.IsNullOrWhiteSpace(GeneralAppInfo.speedParameter))
                    {
                        var speed = FindViewById<TextView>(Resource.Id.some);

                        // GeneralAppInfo.speedParameter is written by FindLocale as "&vel=" plus
                        // Location.Speed. The "&vel=" prefix and any "(gs) " prefix are stripped,
                        // leaving only the number.
                        string val = GeneralAppInfo.speedParameter.Replace("&vel=", "");

                        string val2 = val.Replace("(gs) ", "");

                        speed.Text = val2;

                        // Location.Speed.ToString and float.Parse both use the current culture, so
                        // the text read back parses. A value of 60 or more turns red: "72.5" is
                        // red and "59.9" is white.
                        if (float.Parse(val2) >= 60)
                        {
                            speed.SetTextColor(Android.Graphics.Color.Red);
                        }
                        else
                        {
                            speed.SetTextColor(Android.Graphics.Color.White);
                        }
                    }

                    // With 100 ms ticks, every tenth tick means the count of queued DBRequests
                    // rows is shown about once a second.
                    if(counterSpeed%10 == 0)
                    {
                        var realm = Realms.Realm.GetInstance();
                       var requests = realm.All<DBRequests>();

                        FindViewById<TextView>(Resource.Id.saveCountTxt).Text = (requests.Count()).ToString();
                    }
                  

                }

                catch
                {

                }

               
                // This sits outside the try, so it runs even when the speed text fails to parse.
                // With reloaderTime 600 the events reload about every 60 s.
                if(SignInAndLogin.reloaderTime == countTimeReload)
                {
                    ReturnOn(); // Carrega todos os eventos do dia
                    
                    countTimeReload = 0;
                }
                countTimeReload++;
            });

        }


        /// <summary>
        /// Runs when focus is gained and when it is lost, whatever hasFocus says. Both cases hide
        /// the idle screen and restart its count.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            waitTimeCount = 0;
            var waitScreen = FindViewById<RelativeLayout>(Resource.Id.relativeLayout3);
            waitScreen.Visibility = ViewStates.Gone;
            areWaiting = false;

            if (reloadChoices)
            {
                ReturnOn();

                reloadChoices = false;
            }

            base.OnWindowFocusChanged(hasFocus);
        }


        private void IdleScreen_Touch(object sender, View.TouchEventArgs e)
        {
            // Only the Down action counts, so each gesture hides the idle screen once and not on
            // every Move event.
            if (e.Event.Action == Android.Views.MotionEventActions.Down)
            {
                waitTimeCount = 0;
                var waitScreen = FindViewById<RelativeLayout>(Resource.Id.relativeLayout3);
                waitScreen.Visibility = ViewStates.Gone;
                areWaiting = false;
            }
        }

        private void Screen_Touch(object sender, View.TouchEventArgs e)
        {
            // Every touch event on the event area restarts the idle count without changing what is
            // shown.
            waitTimeCount = 0;
        }

        private void TimmingWait_Elapsed(object? sender, ElapsedEventArgs e)
        {
            // Counted on the timer thread. The modulo below uses it to space Bluetooth attempts
            // bluetoothTime seconds apart.
            timeForBluetooth++;
            RunOnUiThread(() =>
            {
                try
                {
                    if (tryBluetooth)
                    {
                        // Tenta conectar no Bluetooth ou adquirir o valor do peso.
                        if (timeForBluetooth % bluetoothTime == 0)
                        {

                            // The first due tick only creates the manager and starts connecting.
                            // Reading starts on a later due tick, once the socket reports it is
                            // connected.
                            if (manager == null)
                            {
                                manager = new BluetoothManager(this, macAddress);
                                manager.ConnectTo();

                            }
                            else
                            {
                                if (manager.socketBluetooth != null && manager.socketBluetooth.IsConnected && !bluetoothCall)
                                {
                                    // Está conectado, vamos pegar o valor do peso.
                                    bluetoothView.SetImageResource(Resource.Drawable.bluetoothConnected);

                                    string buffer = "";
                                    string tmpValue = "";

                                    // One background loop, started on the first connected tick,
                                    // overwrites data only with non-empty readings, so data keeps
                                    // the last non-empty packet until it is cleared below.
                                    if (thread == null)
                                    {
                                        // The loop never ends. IsBackground means it does not keep
                                        // the process alive after the activity is gone.
                                        thread = new Thread(() =>
                                        {
                                            while (true)
                                            {

                                                tmpValue = manager.getDataFromDevice();

                                                if (!String.IsNullOrEmpty(tmpValue))
                                                    data = tmpValue;

                                            }
                                        });

                                        thread.IsBackground = true;
                                        thread.Start();
                                    }

                                    try
                                    {
                                        // With both fields zero, bt_Peso gives inclusive indexes
                                        // for CutWord. A short or empty packet throws, and the
                                        // inner catch leaves the label as it was.
                                        if (indexStarter == 0 && indexFinaler == 0)
                                        {
                                            try
                                            {
                                                int indexStartString = Convert.ToInt32(bt_Peso.Split(',')[0]);
                                                int indexEndString = Convert.ToInt32(bt_Peso.Split(',')[1]);

                                                string s = CutWord(indexStartString, indexEndString, data);

                                                KGtxt.Text = s;
                                            }
                                            catch
                                            {

                                            }
                                        }
                                        else
                                        {
                                            // Substring takes a start and a length, so
                                            // indexFinaler is a character count here and not an
                                            // end index.
                                            KGtxt.Text = data.Substring(indexStarter, indexFinaler);
                                        }
                                    }
                                    catch
                                    {
                                        // A failure in the Substring path clears the weight label.
                                        KGtxt.Text = "";
                                    }

                                    try
                                    {
                                        // The raw packet is stored and sent, not the cut text
                                        // shown on screen.
                                        SignInAndLogin.pesoSense = data;

                                        if (SignInAndLogin.pesoSense != null)
                                        {
                                            // Only packets longer than 3 characters are sent.
                                            // Clearing data and manager.v_pacotePronto first means
                                            // the next send waits for a new non-empty reading from
                                            // the loop.
                                            if (SignInAndLogin.pesoSense.Length > 3)
                                            {
                                                // DateTime.Now.ToString uses the current culture's
                                                // format. It is sent as the dt parameter exactly as
                                                // it is.
                                                string timming = DateTime.Now.ToString();

                                                manager.v_pacotePronto = ""; // Primeiro limpar, depois enviar caso o peso mude
                                                data = "";
                                                lastKGSent = buffer;
                                                SendYourLWeight(timming, SignInAndLogin.pesoSense);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // Any exception during the send step leaves pesoSense as
                                        // ".".
                                        SignInAndLogin.pesoSense = ".";
                                    }
                                }
                                else
                                {
                                    // When not connected, the disconnected icon is shown and a new
                                    // connection is tried on each due tick.
                                    bluetoothView.SetImageResource(Resource.Drawable.bluetoothOff);
                                    manager.ConnectTo();
                                    // Não tá conectado, iniciar connect nele novamente e mostrar na barra o simbolo de desconectado
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Erro no bluetooth, deixar passar
                }

                // Fazer aparecer os eventos aleatórios.
                waitTimeCount++;
                // The count moves once per second, so with timeToWait 120 the idle screen appears
                // after two minutes without a touch or focus change.
                if (waitTimeCount >= SignInAndLogin.timeToWait)
                {
                    try
                    {
                        // areWaiting holds the chosen picture for the whole idle period. Without
                        // it, a different random picture would be drawn every second. It is
                        // cleared by a Down touch on the idle screen or a focus change, which both
                        // hide it.
                        if (!areWaiting)
                        {
                            var waitScreen = FindViewById<RelativeLayout>(Resource.Id.relativeLayout3);
                            waitScreen.Visibility = ViewStates.Visible;
                            Random rnd = new Random();
                            int c = rnd.Next(1, 6); // creates a number between 1 and 5
                            var img1 = FindViewById<ImageView>(Resource.Id.img5);
                            var img2 = FindViewById<ImageView>(Resource.Id.img6);
                            var img3 = FindViewById<ImageView>(Resource.Id.img7);
                            var img4 = FindViewById<ImageView>(Resource.Id.img8);
                            var img5 = FindViewById<ImageView>(Resource.Id.img9);

                            // All five pictures are hidden first, so only the one picked below is
                            // visible.
                            img1.Visibility = ViewStates.Gone;
                            img2.Visibility = ViewStates.Gone;
                            img3.Visibility = ViewStates.Gone;
                            img4.Visibility = ViewStates.Gone;
                            img5.Visibility = ViewStates.Gone;

                            switch (c)
                            {
                                case 1:
                                    img1.Visibility = ViewStates.Visible;
                                    break;

                                case 2:
                                    img2.Visibility = ViewStates.Visible;
                                    break;

                                case 3:
                                    img3.Visibility = ViewStates.Visible;
                                    break;

                                case 4:
                                    img4.Visibility = ViewStates.Visible;
                                    break;

                                case 5:
                                    img5.Visibility = ViewStates.Visible;
                                    break;
                            }

                            areWaiting = true;
                        }
                    }
                    catch (System.Exception er)
                    {
                        // An error while building the idle screen is shown as a long toast.
                        Toast.MakeText(this, er.Message, ToastLength.Long).Show();
                    }
                }
            });
        }

        /// <summary>
        /// Joins the characters from index1 to index2, both inclusive. For example CutWord(2, 4,
        /// "ABCDEF") returns "CDE". When index2 is below index1 the result is empty, and an index
        /// past the end throws IndexOutOfRangeException to the caller.
        /// </summary>
        private string CutWord(int index1, int index2, string toCut)
        {
            var result = "";
            for (var v = index1; v <= index2; v++)
            {
                result += toCut[v].ToString();
            }
            return result;
        }

        /// <summary>
        /// Async void, so TimmingWait_Elapsed does not wait for it. The URL is ENDPOINT_SET_WEIGHT,
        /// then the packet, then "&amp;dt=" and the time, joined as they are. A success clears
        /// pesoSense. A non-success status leaves it unchanged.
        /// </summary>
        private async void SendYourLWeight(string timming, string peso)
        {
            NetworkREST net = new NetworkREST();

            string urlThis = GeneralAppInfo.ENDPOINT_SET_WEIGHT + peso + "&dt=" + timming;

            try
            {
                var sendLast = await net.GetFromServer("GET", urlThis,this);

                if (sendLast.IsSuccessStatusCode)
                {
                    if (!String.IsNullOrEmpty(peso))
                    {
                        SignInAndLogin.pesoSense = null;
                    }
                }

            }
            catch
            {
                // Erro ao enviar o último peso registrado - salvar mesmo assim no request
                try
                {

                    // When the call throws, the full URL is stored as a DBRequests row and
                    // pesoSense is cleared. The count in Timer_Elapsed then includes this row.
                    var realm = Realms.Realm.GetInstance();

                    realm.Write(() =>
                    {

                        DBRequests dbRequest = new DBRequests()
                        {
                            URLRequest = urlThis
                        };

                        realm.Add(dbRequest);


                    });

                    if (!String.IsNullOrEmpty(peso))
                    {
                        SignInAndLogin.pesoSense = null;
                    }

                }
                catch
                {

                }
            }
        }

        private void LogOut_Click(object sender, EventArgs e)
        {
            // SetLoginOut returns at its first await, so the teardown below runs while the logout
            // request is still in flight.
            SetLoginOut();
          
            ctx.FinishAndRemoveTask();
            SignInAndLogin.login.FinishAndRemoveTask();
            StartActivity(typeof(SignInAndLogin));
            Finish();
        }


        /// <summary>
        /// Does nothing unless startEvent is set. The chosen event goes to EventForm as JSON under
        /// "MyData" and its id under "EventId".
        /// </summary>
        void GoToTheThread(int eventIndex)
        {
            if (startEvent)
            {
                string json = JsonConvert.SerializeObject(allGettedEvents.eventos[eventIndex]);
                Intent i = new Intent(this, typeof(EventForm));
                i.PutExtra("MyData", json);
                i.PutExtra("EventId", allGettedEvents.eventos[eventIndex].id);
                StartActivity(i);
                // After EventForm returns, OnResume sees areOpened true and clears it. The resume
                // after that one resets the GPS countdown.
                areOpened = true;
                firstOpen = false;
            }
        }

        protected override void OnResume()
        {
            // After the first open, resumes alternate. One with areOpened false resets
            // SignInAndLogin.GPSCountdown and sets the flag, and the next one only clears it.
            // While firstOpen is true the countdown is never reset here.
            if (!firstOpen && !areOpened)
            {
                SignInAndLogin.GPSCountdown = 0;
                areOpened = true;
            }
            else
            {
                if (areOpened)
                {
                    areOpened = false;
                }
            }
            base.OnResume();
        }


        public override void Finish()
        {
            // Both timers are created in the same logged-in branch of OnCreate, so they are either
            // both present or both absent. On the not-logged-in path neither exists.
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();

                timmingWait.Stop();
                timmingWait.Dispose();
            }
            base.Finish();
        }

        void ShowMessagesNotifys()
        {
            var toast = "";
            try
            {

                // Uses only the first AllMsgsSave row. Its JSON is filtered to messages whose
                // iduser equals userId, and their texts go to MessageSystemsSet as one sequence.
                var realm = Realms.Realm.GetInstance();
                var selectSaves = realm.All<AllMsgsSave>();
                loadScreenWheel.Visibility = ViewStates.Gone;
                // With no saved row nothing is shown. With a row but no message for this user, a
                // toast says so.
                if (selectSaves.FirstOrDefault() != null)
                {
                    toast = "Existe no DB";
                    var savedJson = JsonConvert.DeserializeObject<AllMsgs>(selectSaves.FirstOrDefault().JSONSame);

                    IEnumerable<Msg> savedAllMessagesOfTheDay = savedJson.msg.Where(e => e.iduser == userId);

                    if (savedAllMessagesOfTheDay.FirstOrDefault() != null)
                    {
                        toast += " | encontrado para o user | ";

                        List<string> msgString = new List<string>();
                        foreach (Msg msg in savedAllMessagesOfTheDay)
                        {
                            toast += "msg ainda nao exibida";
                            msgString.Add(msg.msg);
                        }

                        MessageSystemsSet(msgString.ToArray());
                    }
                    else
                    {
                        Toast.MakeText(this, "Nenhuma mensagem encontrada", ToastLength.Long).Show();
                    }
                }
            }
            catch (System.Exception be)
            {
                // A read or parse failure shows the exception message and stack trace in a popup.
                FCMNotifications.Controllers.androidAllUseClass.showMessagePopUp(this, be.Message, be.StackTrace);
            }
        }

        void GetLastLocale()
        {
            try{
                // FindLocale keeps at most one Locales row, so the first row is the latest cached
                // fix. An exception leaves lat and longt as they were.
                var realm = Realms.Realm.GetInstance();
                var getLocales = realm.All<Locales>();
                if (getLocales.FirstOrDefault() != null)
                {
                    lat = getLocales.FirstOrDefault().lat;
                    longt = getLocales.FirstOrDefault().longt;
                }
                else
                {
                    lat = "0";
                    longt = "0";
                }
            }
            catch
            {
                
            }
        }

        void ChangePassword_Click(object sender, EventArgs e)
        {
            Intent i = new Intent(this, typeof(ResetPasswordActivity));
            // The stored username is passed to ResetPasswordActivity under "MyData".
            i.PutExtra("MyData", UsernameAt);
            StartActivity(i);
        }

        public void SetToolBar()
        {
            // Title is the full user name, two spaces, a dash and the project.
            FindViewById<TextView>(Resource.Id.top).Text = nameOfUser +"  - "+prj;

            Button setButton = FindViewById<Button>(Resource.Id.btnSettings);

            // Only "Verdadeiro" makes the button visible here. Otherwise its visibility stays as
            // the layout defines it.
            if (ShowButtonLink == "Verdadeiro")
            {
                setButton.Visibility = ViewStates.Visible;
            }
            setButton.Text = lbl;

            setButton.Click += BtnSetting_Click;
        }

        private void BtnSetting_Click(object sender, EventArgs e)
        {
            try
            {
                // The opened address is urlOpen, then "$", then GeneralAppInfo.DeviceId. A parse
                // failure or no app to handle the intent ends in the toast below.
                Android.Net.Uri uri = Android.Net.Uri.Parse(urlOpen + "$" + GeneralAppInfo.DeviceId);
                Intent intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            }
            catch
            {
                Toast.MakeText(this, "Ops não encontramos nada nesse caminho !", ToastLength.Long).Show();
            }
        }

        void QuizBtn_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(QuizActivity));
        }

        void CheckBtn_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(CheckListActivityActivity));
        }

        void DeviceIdSet()
        {
            try
            {
                var realm = Realms.Realm.GetInstance();
                var devices = realm.All<DeviceID>();
                // Shown when no DeviceID row exists. An exception leaves the label unchanged.
                DeviceId = "Não encontrado !";
                if (devices.FirstOrDefault() != null)
                {
                    DeviceId = devices.FirstOrDefault().idDev;
                }

                FindViewById<TextView>(Resource.Id.textViewDeviceID).Text = "ID DISPOSITIVO: " + DeviceId;
            }
            catch{

            }
        }

        /// <summary>
        /// Only the first 12 events get a button. Buttons beyond the list count are hidden, so a
        /// reload with fewer events leaves no stale button.
        /// </summary>
        void UpdateEventsList(List<Evento> eventos)
        {
            var index = 0;
            foreach (var button in new[] { btnThread1, btnThread2, btnThread3, btnThread4, btnThread5, btnThread6, btnThread7, btnThread8, btnThread9, btnThread10, btnThread11, btnThread12 })
            {
                button.Visibility = ViewStates.Invisible;
            }
            
            List<string> eventsNames = new List<string>();
            foreach(Evento d in eventos)
            {
                // The index is incremented before the switch, so the first event goes to case 1,
                // btnThread1, which opens index 0. Events after the twelfth match no case and get
                // no button.
                index++;
                switch (index)
                {
                    case 1:
                        btnThread1.Visibility = ViewStates.Visible;
                        btnThread1.Text = d.evento;
                        // d.color holds two colours split by "°", background first and text
                        // second. For example "#FF0000°#FFFFFF" gives a red button with white
                        // text. A missing part or bad colour throws up to ReturnOn's catch.
                        btnThread1.SetBackgroundColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[0]));
                        btnThread1.SetTextColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[1]));
                        break;

                    case 2:
                        btnThread2.Visibility = ViewStates.Visible;
                        btnThread2.Text = d.evento;
                        btnThread2.SetBackgroundColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[0]));
                        btnThread2.SetTextColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[1]));
                        break;

                    case 3:
                        btnThread3.Visibility = ViewStates.Visible;
                        btnThread3.Text = d.evento;
                        btnThread3.SetBackgroundColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[0]));
                        btnThread3.SetTextColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[1]));
                        break;

                    case 4:
                        btnThread4.Visibility = ViewStates.Visible;
                        btnThread4.Text = d.evento;
                        btnThread4.SetBackgroundColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[0]));
                        btnThread4.SetTextColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[1]));
                        break;

                    case 5:
                        btnThread5.Visibility = ViewStates.Visible;
                        btnThread5.Text = d.evento;
                        btnThread5.SetBackgroundColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[0]));
                        btnThread5.SetTextColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[1]));
                        break;

                    case 6:
                        btnThread6.Visibility = ViewStates.Visible;
                        btnThread6.Text = d.evento;
                        btnThread6.SetBackgroundColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[0]));
                        btnThread6.SetTextColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[1]));
                        break;

                    case 7:
                        btnThread7.Visibility = ViewStates.Visible;
                        btnThread7.Text = d.evento;
                        btnThread7.SetBackgroundColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[0]));
                        btnThread7.SetTextColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[1]));
                        break;

                    case 8:
                        btnThread8.Visibility = ViewStates.Visible;
                        btnThread8.Text = d.evento;
                        btnThread8.SetBackgroundColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[0]));
                        btnThread8.SetTextColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[1]));
                        break;

                    case 9:
                        btnThread9.Visibility = ViewStates.Visible;
                        btnThread9.Text = d.evento;
                        btnThread9.SetBackgroundColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[0]));
                        btnThread9.SetTextColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[1]));
                        break;

                    case 10:
                        btnThread10.Visibility = ViewStates.Visible;
                        btnThread10.Text = d.evento;
                        btnThread10.SetBackgroundColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[0]));
                        btnThread10.SetTextColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[1]));

                        break;

                    case 11:
                        btnThread11.Visibility = ViewStates.Visible;
                        btnThread11.Text = d.evento;
                        btnThread11.SetBackgroundColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[0]));
                        btnThread11.SetTextColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[1]));
                        break;

                    case 12:
                        btnThread12.Visibility = ViewStates.Visible;
                        btnThread12.Text = d.evento;
                        btnThread12.SetBackgroundColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[0]));
                        btnThread12.SetTextColor(Android.Graphics.Color.ParseColor(d.color.Split("°")[1]));
                        break;

                }
                eventsNames.Add(d.evento);

            }

        }

        bool msgExists(string msgStr)
        {
            var realm = Realms.Realm.GetInstance();
            var saved = realm.All<MsgsDBSaves>().Where(e => e.message == msgStr).FirstOrDefault();
            if (saved == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        async void FindLocale()
        {

            // Get cached location, else get real location.
            try
            {
                // Cached coordinates are loaded first, so lat and longt have a value while the GPS
                // request is awaited.
                GetLastLocale();
                request = new GeolocationRequest(GeolocationAccuracy.Medium);
                location = await Geolocation.GetLocationAsync(request);
                if (location != null)
                {
                    
                    try
                    {
                        // Speed is updated only when the fix has one. A fix without speed keeps
                        // the earlier speedParameter.
                        if(location.Speed != null)
                        {
                            GeneralAppInfo.speedParameter = "&vel=" + location.Speed.Value.ToString();
                        }
                    }catch{
                        
                    }


                    lat = location.Latitude.ToString();
                    longt = location.Longitude.ToString();
                    try
                    {

                        var realm = Realms.Realm.GetInstance();

                        // RemoveAll and Add run in one write transaction, so Locales holds exactly
                        // the newest fix afterwards.
                        realm.Write(() =>
                        {
                            // Clear the localdatabase due updates
                            realm.RemoveAll<Locales>();
                            Locales _locale = new Locales()
                            {
                                lat = location.Latitude.ToString(),
                                longt = location.Longitude.ToString()
                            };

                            realm.Add(_locale);
                        });
                    }
                    catch
                    {
                        // Manter a request mesmo sem internet no step anterior
                    }
                }
                else
                {
                    // With no fix, the cached or "0" coordinates are used again.
                    GetLastLocale();
                }
            }
            // Catch exceptions.
            catch (FeatureNotSupportedException)
            {
                // Não passou no teste
            }
            catch (FeatureNotEnabledException)
            {
                // Não passou no teste
            }
            catch (PermissionException)
            {
                // A denied location permission closes this activity and shows a toast. Unsupported
                // or disabled location keeps the cached coordinates without notice.
                Finish();
                Toast.MakeText(this, "VOCÊ NÃO PERMITIU O GPS SER UTILIZADO POR ESSA APLICAÇÃO ", ToastLength.Long).Show();
            
            }
            catch (Exception ex)
            {
            }

        }

        const string ENDPOINT_LOGIN = "login.asp?pwd=YOUR_PASSWORD";
        /// <summary>
        /// Sends a login=1 record with time, user, device and GeneralAppInfo coordinates, not this
        /// class's lat and longt. The loading wheel shows while the request is in flight.
        /// </summary>
        async void SetLoginOn()
        {
            NetworkREST net = new NetworkREST();

            string urlThis = ENDPOINT_LOGIN + "&dt=" + DateTime.Now.ToString() + "&iduser=" + userId + "&disp=" + GeneralAppInfo.DeviceId + "&login=1&lat=" + GeneralAppInfo.lat + "&lon=" + GeneralAppInfo.longt;
            loadScreenWheel.Visibility = ViewStates.Visible;

            var URLSet = GeneralAppInfo.baseNetwork_URL + urlThis;
            try
            {
                HttpResponseMessage response = await net.GetFromServer("GET", URLSet,this);
                if (response.IsSuccessStatusCode)
                {
                    string returnJson = await response.Content.ReadAsStringAsync();
                    loadScreenWheel.Visibility = ViewStates.Gone;
                }
                else
                {
                    loadScreenWheel.Visibility = ViewStates.Gone;
                    // A non-success body is read as MessageError and its error text is shown in a
                    // popup.
                    MessageError error = JsonConvert.DeserializeObject<MessageError>(await response.Content.ReadAsStringAsync());
                    androidAllUseClass.showMessagePopUp(this, "Erro ", error.error);
                }
              
            }
            catch (System.Exception) // No internet connection
            {
                // When the call throws, the whole URL is stored as a DBRequests row instead of
                // being dropped.
                loadScreenWheel.Visibility = ViewStates.Gone;
                try
                {

                    var realm = Realms.Realm.GetInstance();

                    realm.Write(() =>
                    {

                        DBRequests dbRequest = new DBRequests()
                        {
                            URLRequest = URLSet
                        };

                        realm.Add(dbRequest);

                    });

                }
                catch
                {
                    
                }
            }
        }

        /// <summary>
        /// Same request as SetLoginOn but with login=0. GeneralAppInfo.logLogin is switched to
        /// "&amp;loggeduser=0" before anything is sent.
        /// </summary>
        async void SetLoginOut()
        {
            GeneralAppInfo.logLogin = "&loggeduser=0";

            string urlThis = ENDPOINT_LOGIN + "&dt=" + DateTime.Now.ToString() + "&iduser=" + userId + "&disp=" + GeneralAppInfo.DeviceId + "&login=0&lat=" + GeneralAppInfo.lat + "&lon=" + GeneralAppInfo.longt;
            NetworkREST net = new NetworkREST();
            loadScreenWheel.Visibility = ViewStates.Visible;

            var URLSet = GeneralAppInfo.baseNetwork_URL + urlThis;
            try
            {
                HttpResponseMessage response = await net.GetFromServer("GET", URLSet,this);
                if (response.IsSuccessStatusCode)
                {
                    string returnJson = await response.Content.ReadAsStringAsync();
                    loadScreenWheel.Visibility = ViewStates.Gone;
                }
                else
                {
                    loadScreenWheel.Visibility = ViewStates.Gone;
                    MessageError error = JsonConvert.DeserializeObject<MessageError>(await response.Content.ReadAsStringAsync());
                    androidAllUseClass.showMessagePopUp(this, "Erro ", error.error);
                }
                // currentUser is cleared whenever a response arrives, success or not. When the
                // call throws, the request is stored and currentUser is left as it was.
                GeneralAppInfo.currentUser = null;
            }
            catch (System.Exception) // No internet connection
            {
                loadScreenWheel.Visibility = ViewStates.Gone;
                try
                {

                    var realm = Realms.Realm.GetInstance();

                    realm.Write(() =>
                    {

                        DBRequests dbRequest = new DBRequests()
                        {
                            URLRequest = URLSet
                        };

                        realm.Add(dbRequest);

                    });

                }
                catch
                {

                }

            }

        }

        /// <summary>
        /// Reads the first EventsSaves row, replaces allGettedEvents with it, keeps the events
        /// whose prj matches, and draws the buttons. Timer_Elapsed and OnWindowFocusChanged call it
        /// again, so a missing or unreadable cache at any reload sends the user back to login.
        /// </summary>
        void ReturnOn()
        {
            var realm = Realms.Realm.GetInstance();
            var selectSaves = realm.All<EventsSaves>();
            if (selectSaves.FirstOrDefault() != null)
            {
                
                try
                {
                    var savedJson = JsonConvert.DeserializeObject<AllEvents>(selectSaves.FirstOrDefault().JSONSave);
                    allGettedEvents = savedJson;
                    allGettedEvents.eventos = allGettedEvents.eventos.Where(e => e.prj == prj).ToList(); // Só aplica os meus projetos neste device
                   
                    if (useridevento != 0)
                    {
                        // useridevento is compared as text, so 42 keeps only the event whose id is
                        // "42".
                        allGettedEvents.eventos = allGettedEvents.eventos.Where(e => e.id == useridevento.ToString()).ToList();
                    }

                    UpdateEventsList(allGettedEvents.eventos); // Chamamos o método para atualizar os controles do layout-xml para eventos.
                }
                catch (System.Exception er)
                {
                    ctx.FinishAndRemoveTask();
                    SignInAndLogin.login.FinishAndRemoveTask();
                    StartActivity(typeof(SignInAndLogin));
                    Finish();
                }
            }
            else
            {
                ctx.FinishAndRemoveTask();
                SignInAndLogin.login.FinishAndRemoveTask();
                StartActivity(typeof(SignInAndLogin));
                Finish();
            }

        }

        void ReturnOnQuiz()
        {
            var realm = Realms.Realm.GetInstance();
            var selectSaves = realm.All<QuizSave>();
            if (selectSaves.FirstOrDefault() != null)
            {
                try
                {
                    var savedJson = JsonConvert.DeserializeObject<Quiz2List>(selectSaves.FirstOrDefault().JSONSave);
                    if(savedJson!= null)
                    {
                        Quiz2Listing = savedJson.quiz2.Where(e => e.prj == prj).FirstOrDefault();

                        ReturnOnCheckList();
                    }
                }
                catch (System.Exception er)
                {
                    ctx.FinishAndRemoveTask();
                    SignInAndLogin.login.FinishAndRemoveTask();
                    StartActivity(typeof(SignInAndLogin));
                    Finish();
                }
            }
            else
            {
                ctx.FinishAndRemoveTask();
                SignInAndLogin.login.FinishAndRemoveTask();
                StartActivity(typeof(SignInAndLogin));
                Finish();
            }

        }

        void ReturnOnCheckList()
        {
            var realm = Realms.Realm.GetInstance();
            var selectSaves = realm.All<CheckListingSave>();
            if (selectSaves.FirstOrDefault() != null)
            {
                try
                {
                    var savedJson = JsonConvert.DeserializeObject<Quiz1Alternatives>(selectSaves.FirstOrDefault().JSONSave);
                    if (savedJson != null)
                    {
                        QuizAlternatives = savedJson.quiz1.Where(e => e.prj == prj).FirstOrDefault();
                    }
                }
                catch (System.Exception er)
                {
                    ctx.FinishAndRemoveTask();
                    SignInAndLogin.login.FinishAndRemoveTask();
                    StartActivity(typeof(SignInAndLogin));
                    Finish();
                }
            }
            else
            {
                ctx.FinishAndRemoveTask();
                SignInAndLogin.login.FinishAndRemoveTask();
                StartActivity(typeof(SignInAndLogin));
                Finish();
            }

        }

        /// <summary>
        /// Shows the first message. The index is captured by the click handler, so each click moves
        /// to the next one and a click on the last hides the popup. With three messages, two clicks
        /// show the second and third, and the third click closes. An empty array shows nothing.
        /// </summary>
        void MessageSystemsSet(string[] messageStr)
        {
            if (messageStr.Count() > 0)
            {
                btnPassMessage = FindViewById<Button>(Resource.Id.button_pass);
                popUpScreen.Visibility = ViewStates.Visible;
                var index = 0;

                textMessageSystem.Text = messageStr[index];
                btnPassMessage.Click += delegate {

                    if(messageStr.Count() > index + 1)
                    {
                        index++;
                        textMessageSystem.Text = messageStr[index];
                    }
                    else
                    {
                        popUpScreen.Visibility = ViewStates.Gone;
                    }
                };
            }
        }

        /// <summary>
        /// Returns false when no UserDB row exists. Otherwise it copies the first row into fields
        /// and statics, and marks the user in GeneralAppInfo.logLogin.
        /// </summary>
        bool areLogged()
        {
            var realm = Realms.Realm.GetInstance();
            var users = realm.All<UserDB>();

            if (users.FirstOrDefault() == null)
            {
                return false;
            }

            userId = users.FirstOrDefault().idUser;
            timeMessageLimit = users.FirstOrDefault().intime;
            timeLimitURLSaves = users.FirstOrDefault().urltime;
            timeToLogoff = users.FirstOrDefault().logoffTime;
            timeToPush = users.FirstOrDefault().notificationTime;
            useridevento = users.FirstOrDefault().eventid;
            passwordAt = users.FirstOrDefault()._password;
            UsernameAt = users.FirstOrDefault()._username;
           // Bluetooth
            if(users.FirstOrDefault().bt_connecting == "true")
            {
                bluetoothTime = users.FirstOrDefault().bt_delaying;
                macAddress = users.FirstOrDefault().bt_macs;
                bt_Data = users.FirstOrDefault().bt_data;
                bt_Endpacote = users.FirstOrDefault().bt_endpacote;
                bt_Len = users.FirstOrDefault().bt_len;
                bt_Peso = users.FirstOrDefault().bt_peso;

                tryBluetooth = true;
            }

            GeneralAppInfo.logLogin = "&loggeduser=" + userId;

            var name = users.FirstOrDefault().name;
            compressNumber = users.FirstOrDefault().compressNumber;

            var shortName = "";

            for (int i = 0; i < name.Length; i++)
            {
                if (i < 7)
                {
                    shortName += name[i].ToString();
                }
            }
            nameOfUser = name;

            prj = users.FirstOrDefault().Project;
            lbl = users.FirstOrDefault().lblUser;
            urlOpen = users.FirstOrDefault().UserURL;

            new GeneralAppInfo();
            return true;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Passes the result to Xamarin.Essentials so its pending permission requests, such as
            // the one behind Geolocation, can finish.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public bool IsPlayServicesAvailable()
        {
            // On any result but Success this returns false. It also finishes the activity when the
            // user cannot resolve the error.
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (!GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    Finish();
                return false;
            }
            else
                return true;
        }


        void CreateNotificationChannel()
        {
            // Notification channels exist only from Android 8.0 (API 26). Older versions skip
            // this.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O) return;

            var channel = new NotificationChannel(CHANNEL_ID, "FCM Notifications", NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            // Registering a channel again with the same ID does not create a second channel.
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
