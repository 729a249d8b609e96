/*
 * Builds a data-entry form from an event description passed as JSON in the starting Intent, shows
 * only the fields that description enables, and submits the values as a GET query string plus up
 * to two base64 image uploads. If sending fails, the request and images go into Realm queues.
 * OnCreate deserializes the event, fills hints, labels and spinner options (ReturnOn), reads the
 * field values once (GetAllCamps), then shows or removes each field (OnlySetViews); that last step
 * may submit at once or jump to a checklist or quiz screen when no field is enabled. Most of the
 * work happens in fields shared between handlers: vs holds the 20 field views in field order,
 * camps holds their values at the same indexes, and the date, time and base64 image strings are
 * built up by pickers and activity results. GetAllCamps must run before POSTAll, because POSTAll
 * reads camps and the image names. A separate one-second timer counts idle seconds and shows a
 * full-screen overlay once the count reaches a threshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using FCMNotifications.Controllers;
using FCMNotifications.Models;

using Newtonsoft.Json;

using Realms;

using ZXing;
using ZXing.Mobile;

using static Android.App.ActionBar;

namespace FCMNotifications
{
    /// <summary>
    /// The activity reads the extras "EventId" and "MyData" from the Intent that starts it; the
    /// theme hides the action bar, and OnCreate also hides the system bars.
    /// </summary>
    [Activity(Label = "EventForm", Theme = "@style/AppTheme.NoActionBar")]
    public class EventForm : Activity
    {
        /// <summary>
        /// Comes from the "EventId" extra. It is sent as the evento query value, passed as "MyData"
        /// to the checklist and quiz activities, and stored as FormSave.Id on every auto-save.
        /// </summary>
        public string IdForm;
        /// <summary>
        /// Request code for the gallery chooser. OnActivityResult decodes an image only when the
        /// returned request code equals this value and the result is Ok.
        /// </summary>
        public static readonly int PickImageId = 1000;
        /// <summary>
        /// Static holders shared by every instance of this activity. bitmap carries a picked image
        /// from the decoding step to the step that shows it, and is reset to null right after use
        /// so it is not applied twice.
        /// </summary>
        public static class App
        {
            public static Java.IO.File _file;
            public static Java.IO.File _dir;
            public static Bitmap bitmap;
        }
        /// <summary>
        /// The eleven text inputs in a fixed order (edtText9, 10, 11, 12, 1, 2, 3, 5, 6, 8, 13).
        /// UpdateLabels assigns hints by this index, and SaveAllInformations saves texts in this
        /// order, so the order must match the label list built in UpdateLists.
        /// </summary>
        EditText[] textsLabels = new EditText[11];
        /// <summary>
        /// The nine spinners. Index i receives the i-th Drop built in ReturnOnDrops (drop3, drop6,
        /// drop7, drop8, drop9, drop13, drop16, drop19, drop20), so reordering this array changes
        /// which option list each spinner shows.
        /// </summary>
        Spinner[] dropDownMenus = new Spinner[9];
        AllLabels someLabels;
        /// <summary>
        /// Option strings for all nine spinners, set by ReturnOnDrops. Spi_ItemSelected reads
        /// entries 4 and 5 from it to filter the options of dependent spinners.
        /// </summary>
        All_Drops someDrops;
        /// <summary>
        /// Value of each form field, indexed like vs and filled by GetAllCamps. Hidden fields get
        /// "". POSTAll sends indexes 1 to 19 but sends image names in place of indexes 10 and 14.
        /// </summary>
        string[] camps = new string[20];
        /// <summary>
        /// The 20 field views in field order, filled by OnlySetViews: index k is field c(k+1). It
        /// mixes EditText and Spinner. Visibility == Visible marks a field as enabled, and
        /// GetAllCamps and POSTAll depend on that.
        /// </summary>
        List<View> vs = new List<View>();
        private Button btnGoToQuiz;
        /// <summary>
        /// Set by the date and time picker handlers. POSTAll rejects the form when exactly one of
        /// date and time has been set and the first field is visible.
        /// </summary>
        string date;
        string time;
        /// <summary>
        /// Becomes true as soon as OnlySetViews enables any field. If it stays false, the form is
        /// skipped and the event goes straight to checklist, quiz or submission.
        /// </summary>
        bool DirectSent = false;
        /// <summary>
        /// Image slot (1 or 2) that the next gallery result fills. The camera button handlers set
        /// it, and OnActivityResult reads it when the chooser returns.
        /// </summary>
        int imageNumber;
        /// <summary>
        /// Base64 text of the scaled image for slot one; Base64ImageTwo holds slot two. Null or
        /// empty means no image was picked. POSTAll uploads them or queues them in Realm.
        /// </summary>
        string Base64imageOne;
        string Base64ImageTwo;
        bool imgOneSet = false;
        bool ImgTwoSet = false;
        /// <summary>
        /// The UTC time at creation with '/', ':', spaces and AM/PM removed. It is sent as nid and
        /// passed as "outId" to the checklist and quiz screens, so all records of one submission
        /// share this key.
        /// </summary>
        public string ligationStr;
        /// <summary>
        /// Ensures SendToServer runs at most once per activity instance, even if POSTAll runs
        /// again, as it does from GoToQuiz and GoToCheckList.
        /// </summary>
        bool notSended = true;
        Button btnConfirmSobList;
        /// <summary>
        /// Index in dropDownMenus of the spinner whose multi-choice list is open. Spi_Touch sets
        /// it, and the list's item-click and confirm handlers write back to that spinner.
        /// </summary>
        int indexOfDropdown;
        ListView listSobPosted;
        MediaPlayer player;
        /// <summary>
        /// Seconds left before an open barcode scan is cancelled. ScanBarcode sets it to 9 and
        /// Timming_Elapsed counts it down.
        /// </summary>
        int countTimerSCan;
        /// <summary>
        /// Scanner currently open. It is kept in a field so OnBackPressed and the countdown timer
        /// can cancel it from outside ScanBarcode.
        /// </summary>
        MobileBarcodeScanner scanner;
        /// <summary>
        /// GetAllCamps builds a fresh time-based name on each call. URLImg1 reuses it and URLImage2
        /// adds the prefix "img2". These names are sent as c11 and c15 and are used as upload
        /// names, so both must come from the same call.
        /// </summary>
        string imageWithName;
        string URLImg1;
        string URLImage2;

        /// <summary>
        /// Placeholder items given to every spinner in OnCreate. UpdateAllDrops replaces them for
        /// each drop that has a non-empty option string.
        /// </summary>
        string[] defaultOptions = new string[] {
           "Op 1",
           "Op 2 ",
           "Op 3"
        };

        Evento fullEvent;

        /// <summary>
        /// Idle overlay state. waitTimeCount counts timer ticks since the last touch or focus
        /// change, and areWaiting is true while the overlay is shown, so each idle period picks its
        /// random image only once.
        /// </summary>
        bool areWaiting = false;
        int waitTimeCount = 0;
        System.Timers.Timer timmingWait;
        /// <summary>
        /// The order matters here. Views must be looked up before ReturnOn writes hints and
        /// adapters into them, ReturnOn must run before OnlySetViews overwrites spinner
        /// TransitionNames, and OnlySetViews may already submit or start another activity.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            MobileBarcodeScanner.Initialize(Application);

            // Missing extras become the literal text "Data not available" rather than null.
            IdForm = Intent.GetStringExtra("EventId") ?? "Data not available";
            string eventJson = Intent.GetStringExtra("MyData") ?? "Data not available";
            // Rewrites every occurrence of "True" and "False" in the raw JSON text, including
            // inside other string values. OnlySetViews and POSTAll compare the flags against
            // "Verdadeiro" and "Falso", so this step has to run before deserializing.
            eventJson = eventJson.Replace("True", "Verdadeiro");
            eventJson = eventJson.Replace("False", "Falso");

            // Keeps the screen on, then hides the status and navigation bars in sticky immersive
            // mode by OR-ing the UI flags onto the current visibility.
            Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
            int uiOptions = (int)Window.DecorView.SystemUiVisibility;

            uiOptions |= (int)SystemUiFlags.LowProfile;
            uiOptions |= (int)SystemUiFlags.Fullscreen;
            uiOptions |= (int)SystemUiFlags.HideNavigation;
            uiOptions |= (int)SystemUiFlags.ImmersiveSticky;

            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)uiOptions;


            SetContentView(Resource.Layout.eventFormsLayout);


            // Confirm button and list that act as the multi-choice overlay for spinners opened
            // through Spi_Touch. Both start hidden or shown according to the layout and are
            // toggled by the handlers.
            btnConfirmSobList = FindViewById<Button>(Resource.Id.btnSobList);
            btnConfirmSobList.Click += BtnConfirmSobList_Click;

            listSobPosted = FindViewById<ListView>(Resource.Id.listSobreposto);
            listSobPosted.ItemClick += ListSobPosted_ItemClick;

            // Each array slot is bound to a layout id in a fixed order that UpdateLabels and
            // UpdateAllDrops rely on. A missing view id leaves null here, which the loops below
            // skip.
            textsLabels[0] = FindViewById<EditText>(Resource.Id.edtText9);
            textsLabels[1] = FindViewById<EditText>(Resource.Id.edtText10);
            textsLabels[2] = FindViewById<EditText>(Resource.Id.edtText11);
            textsLabels[3] = FindViewById<EditText>(Resource.Id.edtText12);
            textsLabels[4] = FindViewById<EditText>(Resource.Id.edtText1);
            textsLabels[5] = FindViewById<EditText>(Resource.Id.edtText2);
            textsLabels[6] = FindViewById<EditText>(Resource.Id.edtText3);
            textsLabels[7] = FindViewById<EditText>(Resource.Id.edtText5);
            textsLabels[8] = FindViewById<EditText>(Resource.Id.edtText6);
            textsLabels[9] = FindViewById<EditText>(Resource.Id.edtText8);
            textsLabels[10] = FindViewById<EditText>(Resource.Id.edtText13);
            dropDownMenus[0] = FindViewById<Spinner>(Resource.Id.spnrTipos2);
            dropDownMenus[1] = FindViewById<Spinner>(Resource.Id.spnrTipos10);
            dropDownMenus[2] = FindViewById<Spinner>(Resource.Id.spnrTipos11);
            dropDownMenus[3] = FindViewById<Spinner>(Resource.Id.spnrTipos12);
            dropDownMenus[4] = FindViewById<Spinner>(Resource.Id.spnrTipos13);
            dropDownMenus[5] = FindViewById<Spinner>(Resource.Id.spnrTipos3);
            dropDownMenus[6] = FindViewById<Spinner>(Resource.Id.spnrTipos5);
            dropDownMenus[7] = FindViewById<Spinner>(Resource.Id.spnrTipos8);
            dropDownMenus[8] = FindViewById<Spinner>(Resource.Id.spnrTipos9);
            var ds = DateTime.UtcNow;
            // The format depends on the device culture, because DateTime.ToString() without a
            // format is used. Only '/', ':', spaces and AM/PM are stripped.
            ligationStr = ds.ToString().Replace("/", "").Replace(":", "").Replace(" ", "").Replace("PM", "").Replace("AM", "");

            // Every spinner gets the placeholder items and the ItemSelected handler that handles
            // saving and cascading.
            foreach (Spinner txt in dropDownMenus)
            {
                if (txt != null)
                {
                    var adapterThings = new ArrayAdapter<string>(this, Resource.Layout.spinner_item, defaultOptions);
                    txt.Adapter = adapterThings;
                    txt.ItemSelected += Spi_ItemSelected;
                }
            }

            // Every keystroke in any text field triggers SaveAllInformations, which writes to
            // Realm.
            foreach (EditText txt in textsLabels)
            {
                if (txt != null)
                {
                    txt.TextChanged += Text_TextChanged;
                }
            }

            btnGoToQuiz = FindViewById<Button>(Resource.Id.button2asupi);

            var btnSend = FindViewById<Button>(Resource.Id.button1);

            // The main send button reads all values and then submits; the order is required
            // because POSTAll reads camps.
            btnSend.Click += EventForm_Click;


            // fullEvent must exist before ReturnOn, GetAllCamps and OnlySetViews, since all three
            // read it. At this point GetAllCamps runs while vs is still empty, so it only clears
            // nothing and creates no image names.
            fullEvent = JsonConvert.DeserializeObject<Evento>(eventJson);
            ReturnOn();
            PutSavedForm();
            GetAllCamps();

            OnlySetViews(fullEvent);

            TableBottomBar();

            // The Elapsed event of System.Timers.Timer fires on a thread-pool thread, which is why
            // TimmingWait_Elapsed switches to the UI thread before touching views.
            timmingWait = new System.Timers.Timer();
            timmingWait.Interval = 1000;
            timmingWait.Elapsed += TimmingWait_Elapsed;
            timmingWait.Start();

            // Touching the main layout resets the idle count. Touching the overlay also hides it,
            // through IdleScreen_Touch.
            FindViewById<RelativeLayout>(Resource.Id.relativeLayout3).Touch += Screen_Touch;
            FindViewById<RelativeLayout>(Resource.Id.browserLorting).Touch += IdleScreen_Touch;

            player = MediaPlayer.Create(this, Resource.Raw.radar);
            // End of Oncreate
        }

        /// <summary>
        /// Closes the multi-choice list and stores the picks on the spinner as "v," plus the list's
        /// accumulated text. For example, picks A then B leave the list with ",A,B", so the spinner
        /// gets "v,,A,B"; GetAllCamps sends that value and QueryValue strips the prefix to "A,B".
        /// </summary>
        private void BtnConfirmSobList_Click(object sender, EventArgs e)
        {
            listSobPosted.Visibility = ViewStates.Invisible;
            btnConfirmSobList.Visibility = ViewStates.Invisible;
            dropDownMenus[indexOfDropdown].TransitionName = "v," + listSobPosted.TransitionName;
        }

        /// <summary>
        /// Runs on each touch event the spinner receives and opens a multi-choice copy of its
        /// items. Every run clears the list's accumulated picks and marks the spinner with "v", so
        /// GetAllCamps treats it as multi-select.
        /// </summary>
        private void Spi_Touch(object sender, View.TouchEventArgs e)
        {
            var dropletSelect = sender as Spinner;

            listSobPosted.TransitionName = "";
            dropletSelect.TransitionName = "v";

            // Finds the touched spinner's slot by comparing view ids. If ids repeat, the last
            // match wins.
            for (int i = 0; i < dropDownMenus.Count(); i++)
            {
                if (dropletSelect.Id == dropDownMenus[i].Id)
                {
                    indexOfDropdown = i;
                }
            }

            listSobPosted.Visibility = ViewStates.Visible;
            btnConfirmSobList.Visibility = ViewStates.Visible;

            // Copies every item, including the first one, which ListSobPosted_ItemClick ignores
            // when tapped.
            var mStrings = new string[dropletSelect.Count];
            for (int x = 0; x < mStrings.Length; x++)
                mStrings[x] = dropletSelect.GetItemAtPosition(x).ToString();

            var adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItemMultipleChoice, mStrings);
            listSobPosted.Adapter = adapter;

        }

        /// <summary>
        /// Toggles one item in the comma-separated pick list kept in the ListView's TransitionName,
        /// and highlights picked rows. Position 0 is ignored. For example, ",A" plus a tap on B
        /// gives ",A,B", and tapping A again gives ",B".
        /// </summary>
        private void ListSobPosted_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (e.Position > 0)
            {
                var sendersp = sender as ListView;
                // Temporarily sets the spinner's marker to the tapped item;
                // BtnConfirmSobList_Click overwrites it with the full pick list.
                dropDownMenus[indexOfDropdown].TransitionName = sendersp.GetItemAtPosition(e.Position).ToString();

                if (!string.IsNullOrEmpty(sendersp.TransitionName))
                {
                    // An item counts as already picked when one of the comma-separated parts
                    // equals it exactly. Removal deletes ",item" from the text.
                    if (sendersp.TransitionName.Split(',').Where(ek => ek == sendersp.GetItemAtPosition(e.Position).ToString()).Count() == 0)
                    {
                        sendersp.TransitionName = sendersp.TransitionName + "," + sendersp.GetItemAtPosition(e.Position).ToString();
                        e.View.SetBackgroundColor(Android.Graphics.Color.Yellow);
                    }
                    else
                    {
                        sendersp.TransitionName = sendersp.TransitionName.Replace("," + sendersp.GetItemAtPosition(e.Position).ToString(), "");
                        e.View.SetBackgroundColor(Android.Graphics.Color.White);
                    }
                }
                else
                {
                    sendersp.TransitionName = sendersp.TransitionName + "," + sendersp.GetItemAtPosition(e.Position).ToString();
                    e.View.SetBackgroundColor(Android.Graphics.Color.Yellow);
                }
            }
        }

        /// <summary>
        /// Cancels an open barcode scan before the normal back handling. Any error from cancelling
        /// is ignored, so back navigation still proceeds.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                if (scanner != null)
                {
                    scanner.Cancel();
                }
            } catch { }

            base.OnBackPressed();
        }

        /// <summary>
        /// Stops the idle timer so its Elapsed handler does not post more work to this finished
        /// activity.
        /// </summary>
        protected override void OnDestroy()
        {
            timmingWait.Stop();
            timmingWait.Dispose();
            base.OnDestroy();
        }

        /// <summary>
        /// Any gain or loss of window focus counts as activity: the idle count resets and the
        /// overlay hides.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            waitTimeCount = 0;
            FindViewById<RelativeLayout>(Resource.Id.browserLorting).Visibility = ViewStates.Gone;
            areWaiting = false;
            base.OnWindowFocusChanged(hasFocus);
        }

        /// <summary>
        /// Only the initial press counts, so the overlay is hidden once per touch and not again on
        /// each move event.
        /// </summary>
        private void IdleScreen_Touch(object sender, View.TouchEventArgs e)
        {
            if (e.Event.Action == MotionEventActions.Down)
            {
                waitTimeCount = 0;
                FindViewById<RelativeLayout>(Resource.Id.browserLorting).Visibility = ViewStates.Gone;
                areWaiting = false;
            }
        }

        /// <summary>
        /// Resets the idle count but does not hide an overlay that is already shown.
        /// </summary>
        private void Screen_Touch(object sender, View.TouchEventArgs e)
        {
            waitTimeCount = 0;
        }
        /// <summary>
        /// Runs once per second on a thread-pool thread. If the shared SignInAndLogin.timeToWait is
        /// below 5, it is raised to 5; for example, 3 becomes 5 and the overlay appears on the
        /// fifth tick. Once the count passes the threshold, every later tick posts work to the UI
        /// thread, but areWaiting lets only the first one show the overlay and pick an image.
        /// </summary>
        private void TimmingWait_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            waitTimeCount++;

            if (SignInAndLogin.timeToWait < 5)
            {
                SignInAndLogin.timeToWait = 5;
            }

            if (waitTimeCount >= SignInAndLogin.timeToWait)
            {
                RunOnUiThread(() =>
                {
                    if (!areWaiting)
                    {
                        FindViewById<RelativeLayout>(Resource.Id.browserLorting).Visibility = ViewStates.Visible;

                        // Random.Next(1, 6) returns 1 through 5 (the upper bound is excluded), so
                        // exactly one of the five images becomes visible after all are hidden.
                        int changeImageTo = new Random().Next(1, 6);

                        FindViewById<ImageView>(Resource.Id.ws1).Visibility = ViewStates.Gone;
                        FindViewById<ImageView>(Resource.Id.ws2).Visibility = ViewStates.Gone;
                        FindViewById<ImageView>(Resource.Id.ws3).Visibility = ViewStates.Gone;
                        FindViewById<ImageView>(Resource.Id.ws4).Visibility = ViewStates.Gone;
                        FindViewById<ImageView>(Resource.Id.ws5).Visibility = ViewStates.Gone;
                        switch (changeImageTo)
                        {
                            case 1:

                                FindViewById<ImageView>(Resource.Id.ws1).Visibility = ViewStates.Visible;
                                break;
                            case 2:
                                FindViewById<ImageView>(Resource.Id.ws2).Visibility = ViewStates.Visible;
                                break;
                            case 3:
                                FindViewById<ImageView>(Resource.Id.ws3).Visibility = ViewStates.Visible;
                                break;
                            case 4:
                                FindViewById<ImageView>(Resource.Id.ws4).Visibility = ViewStates.Visible;
                                break;
                            case 5:
                                FindViewById<ImageView>(Resource.Id.ws5).Visibility = ViewStates.Visible;
                                break;
                        }

                        areWaiting = true;
                    }
                });
            }
        }

        /// <summary>
        /// Wires the bottom bar: one button leaves the form, the other logs off.
        /// </summary>
        private void TableBottomBar()
        {
            FindViewById<ImageButton>(Resource.Id.refreshListBdState).Click += Return_Click;
            FindViewById<ImageButton>(Resource.Id.imageButton5).Click += LogOff_Click;
        }

        /// <summary>
        /// Finishes the login and main activities through their static references, removing their
        /// tasks, then starts a new login activity and closes this one.
        /// </summary>
        private void LogOff_Click(object sender, EventArgs e)
        {
            SignInAndLogin.login.FinishAndRemoveTask();
            MainActivity.ctx.FinishAndRemoveTask();

            StartActivity(typeof(SignInAndLogin));
            Finish();
        }

        private void Send_Click(object sender, EventArgs e)
        {
            GetAllCamps();
            POSTAll();
        }

        /// <summary>
        /// Leaves without sending. The values typed so far stay in Realm through the auto-save.
        /// </summary>
        private void Return_Click(object sender, EventArgs e)
        {
            Finish();
        }

        /// <summary>
        /// Values must be read into camps before POSTAll builds the request from them.
        /// </summary>
        private void EventForm_Click(object sender, EventArgs e)
        {
            GetAllCamps();
            POSTAll();
        }

        /// <summary>
        /// Turns the event description into the visible form. Each ev.cN value is split on '*'. A
        /// first part of "Verdadeiro" enables field N. The second part selects a variant: for text
        /// fields "n" means numeric input and "c" means long-press barcode scanning; for spinners
        /// it becomes the TransitionName marker (with "f" removed), and "v" makes the spinner open
        /// a multi-choice list. Disabled fields and their labels are removed from the layout.
        /// </summary>
        void OnlySetViews(Evento ev)
        {
            // Parent layout from which disabled fields are removed, so they take no space. Their
            // entries stay in vs but remain Invisible.
            LinearLayout lin = FindViewById<LinearLayout>(Resource.Id.linlay);

            //Setting views that will be used...
            vs.Add(FindViewById<EditText>(Resource.Id.edtText9));
            vs.Add(FindViewById<EditText>(Resource.Id.edtText10));
            vs.Add(FindViewById<Spinner>(Resource.Id.spnrTipos2));
            vs.Add(FindViewById<EditText>(Resource.Id.edtText11));
            vs.Add(FindViewById<EditText>(Resource.Id.edtText12));
            vs.Add(FindViewById<Spinner>(Resource.Id.spnrTipos10));
            vs.Add(FindViewById<Spinner>(Resource.Id.spnrTipos11));
            vs.Add(FindViewById<Spinner>(Resource.Id.spnrTipos12));
            vs.Add(FindViewById<Spinner>(Resource.Id.spnrTipos13));
            vs.Add(FindViewById<EditText>(Resource.Id.edtText1));
            vs.Add(FindViewById<EditText>(Resource.Id.edtText2));
            vs.Add(FindViewById<EditText>(Resource.Id.edtText3));
            vs.Add(FindViewById<Spinner>(Resource.Id.spnrTipos3));
            vs.Add(FindViewById<EditText>(Resource.Id.edtText5));
            vs.Add(FindViewById<EditText>(Resource.Id.edtText6));
            vs.Add(FindViewById<Spinner>(Resource.Id.spnrTipos5));
            vs.Add(FindViewById<EditText>(Resource.Id.edtText8));
            vs.Add(FindViewById<EditText>(Resource.Id.edtText13));
            vs.Add(FindViewById<Spinner>(Resource.Id.spnrTipos8));
            vs.Add(FindViewById<Spinner>(Resource.Id.spnrTipos9));

            // Everything starts hidden. From here on only enabled fields become Visible, and
            // GetAllCamps and POSTAll treat an invisible view as "not part of this event".
            foreach (var v in vs)
            {
                v.Visibility = ViewStates.Invisible;
            }

            DatePicker dp = FindViewById<DatePicker>(Resource.Id.DatePicker);
            TimePicker tp = FindViewById<TimePicker>(Resource.Id.timePicker);

            // The first field shows a date-time text prefilled with the local time and is editable
            // through the date and time pickers. The date and time fields stay null until a picker
            // changes, so an untouched pair passes POSTAll's check.
            if (ev.c1.Split('*')[0] == "Verdadeiro")
            {
                dp.DateTime = DateTime.Now;
                tp.Hour = DateTime.Now.Hour;
                tp.Minute = DateTime.Now.Minute;
                (vs[0] as EditText).Text = DateTime.Now.ToString();
                vs[0].Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.txvLab1).Visibility = ViewStates.Visible;
                dp.Visibility = ViewStates.Visible;
                tp.Visibility = ViewStates.Visible;
                dp.DateChanged += Daterizer_DateChanged;
                tp.TimeChanged += Timerizer_TimeChanged;
                DirectSent = true;
            }
            else
            {
                // Removing the view from the layout does not remove it from vs; it stays Invisible
                // there and is skipped everywhere later.
                lin.RemoveView(vs[0]);
                lin.RemoveView(dp);
                lin.RemoveView(tp);
                lin.RemoveView(FindViewById<TextView>(Resource.Id.txvLab1));
            }

            if (ev.c2.Split('*')[0] == "Verdadeiro")
            {
                FindViewById<TextView>(Resource.Id.txvLab2).Visibility = ViewStates.Visible;
                vs[1].Visibility = ViewStates.Visible;
                DirectSent = true;

                // Numeric input type only limits the keyboard. Range or list rules are checked
                // later in ValidateCampsListValues.
                if (ev.c2.Split('*')[1] == "n")
                {
                    (vs[1] as EditText).InputType = InputTypes.ClassNumber;
                }

                // A long press starts a barcode scan that fills this field; see
                // InputSet_LongClick.
                if (ev.c2.Split('*')[1] == "c")
                {
                    (vs[1] as EditText).LongClick += InputSet_LongClick;
                }

            }
            else
            {
                lin.RemoveView(vs[1]);
                lin.RemoveView(FindViewById<TextView>(Resource.Id.txvLab2));
            }

            if (ev.c3.Split('*')[0] == "Verdadeiro")
            {
                vs[2].Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.txtLab3).Visibility = ViewStates.Visible;
                DirectSent = true;
                // Stores the spinner marker. For example, a second part "v" stays "v" and also
                // attaches Spi_Touch, so the field sends its multi-choice picks; "f" becomes "",
                // so GetAllCamps sends the selected item.
                vs[2].TransitionName = ev.c3.Split('*')[1].Replace("f", "");

                if (ev.c3.Split('*')[1] == "v")
                {
                    (vs[2] as Spinner).Touch += Spi_Touch;
                }
            }
            else
            {
                lin.RemoveView(vs[2]);
                lin.RemoveView(FindViewById<TextView>(Resource.Id.txtLab3));
            }

            if (ev.c4.Split('*')[0] == "Verdadeiro")
            {
                vs[3].Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.txvLab4).Visibility = ViewStates.Visible;
                DirectSent = true;

                if (ev.c4.Split('*')[1] == "n")
                {
                    (vs[3] as EditText).InputType = InputTypes.ClassNumber;
                }

                if (ev.c4.Split('*')[1] == "c")
                {
                    (vs[3] as EditText).LongClick += InputSet_LongClick;
                }

            }
            else
            {
                lin.RemoveView(vs[3]);
                lin.RemoveView(FindViewById<TextView>(Resource.Id.txvLab4));
            }

            if (ev.c5.Split('*')[0] == "Verdadeiro")
            {
                vs[4].Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.txvLab5).Visibility = ViewStates.Visible;
                DirectSent = true;

                if (ev.c5.Split('*')[1] == "n")
                {
                    (vs[4] as EditText).InputType = InputTypes.ClassNumber;
                }

                if (ev.c5.Split('*')[1] == "c")
                {
                    (vs[4] as EditText).LongClick += InputSet_LongClick;
                }
            }
            else
            {
                lin.RemoveView(vs[4]);
                lin.RemoveView(FindViewById<TextView>(Resource.Id.txvLab5));
            }

            if (ev.c6.Split('*')[0] == "Verdadeiro")
            {
                vs[5].Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.txtLab6).Visibility = ViewStates.Visible;
                DirectSent = true;
                vs[5].TransitionName = ev.c6.Split('*')[1].Replace("f", "");


                if (ev.c6.Split('*')[1] == "v")
                {
                    (vs[5] as Spinner).Touch += Spi_Touch;
                }
            }
            else
            {
                lin.RemoveView(FindViewById<TextView>(Resource.Id.txtLab6));
                lin.RemoveView(vs[5]);
            }

            if (ev.c7.Split('*')[0] == "Verdadeiro")
            {
                vs[6].Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.txtLab7).Visibility = ViewStates.Visible;
                DirectSent = true;
                vs[6].TransitionName = ev.c7.Split('*')[1].Replace("f", "");

                if (ev.c7.Split('*')[1] == "v")
                {
                    (vs[6] as Spinner).Touch += Spi_Touch;
                }
            }
            else
            {
                lin.RemoveView(FindViewById<TextView>(Resource.Id.txtLab7));
                lin.RemoveView(vs[6]);
            }

            if (ev.c8.Split('*')[0] == "Verdadeiro")
            {
                DirectSent = true;
                vs[7].Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.txtLab8).Visibility = ViewStates.Visible;
                vs[7].TransitionName = ev.c8.Split('*')[1].Replace("f", "");

                if (ev.c8.Split('*')[1] == "v")
                {
                    (vs[7] as Spinner).Touch += Spi_Touch;
                }
            }
            else
            {
                lin.RemoveView(FindViewById<TextView>(Resource.Id.txtLab8));
                lin.RemoveView(vs[7]);
            }

            if (ev.c9.Split('*')[0] == "Verdadeiro")
            {
                vs[8].Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.txtLab9).Visibility = ViewStates.Visible;
                DirectSent = true;
                vs[8].TransitionName = ev.c9.Split('*')[1].Replace("f", "");

                if (ev.c9.Split('*')[1] == "v")
                {
                    (vs[8] as Spinner).Touch += Spi_Touch;
                }
            }
            else
            {
                lin.RemoveView(FindViewById<TextView>(Resource.Id.txtLab9));
                lin.RemoveView(vs[8]);
            }

            if (ev.c10.Split('*')[0] == "Verdadeiro")
            {
                vs[9].Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.txvLab10).Visibility = ViewStates.Visible;
                DirectSent = true;

                if (ev.c10.Split('*')[1] == "n")
                {
                    (vs[9] as EditText).InputType = InputTypes.ClassNumber;
                }

                if (ev.c10.Split('*')[1] == "c")
                {
                    (vs[9] as EditText).LongClick += InputSet_LongClick;
                }
            }
            else
            {
                lin.RemoveView(FindViewById<TextView>(Resource.Id.txvLab10));
                lin.RemoveView(vs[9]);
            }

            var colocImgOne = FindViewById<ImageButton>(Resource.Id.imageView6);
            // Image slot one. Its caption text box (vs[10]) is shown but is not sent as c11;
            // POSTAll sends the image name URLImg1 there and does not require the box to be
            // filled.
            if (ev.c11.Split('*')[0] == "Verdadeiro")
            {
                FindViewById<TextView>(Resource.Id.textView6).Visibility = ViewStates.Visible;
                colocImgOne.Visibility = ViewStates.Visible;
                vs[10].Visibility = ViewStates.Visible;
                DirectSent = true;


                // If both image slots are enabled, the later assignment for slot two wins until a
                // camera button sets imageNumber again.
                imageNumber = 1;
                colocImgOne.Click += BtnCamera_Click;
            }
            else
            {
                lin.RemoveView(colocImgOne);
                lin.RemoveView(vs[10]);
                lin.RemoveView(FindViewById<TextView>(Resource.Id.textView6));
            }

            if (ev.c12.Split('*')[0] == "Verdadeiro")
            {
                FindViewById<TextView>(Resource.Id.txvLab11).Visibility = ViewStates.Visible;
                vs[11].Visibility = ViewStates.Visible;
                DirectSent = true;


                if (ev.c12.Split('*')[1] == "n")
                {
                    (vs[11] as EditText).InputType = InputTypes.ClassNumber;
                }

                if (ev.c12.Split('*')[1] == "c")
                {
                    (vs[11] as EditText).LongClick += InputSet_LongClick;
                }
            }
            else
            {
                lin.RemoveView(vs[11]);
                lin.RemoveView(FindViewById<TextView>(Resource.Id.txvLab11));
            }

            if (ev.c13.Split('*')[0] == "Verdadeiro")
            {
                vs[12].Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.txtLab12).Visibility = ViewStates.Visible;
                DirectSent = true;
                vs[12].TransitionName = ev.c13.Split('*')[1].Replace("f", "");

                if (ev.c13.Split('*')[1] == "v")
                {
                    (vs[12] as Spinner).Touch += Spi_Touch;
                }
            }
            else
            {
                lin.RemoveView(vs[12]);
                lin.RemoveView(FindViewById<TextView>(Resource.Id.txtLab12));
            }

            if (ev.c14.Split('*')[0] == "Verdadeiro")
            {
                vs[13].Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.txvLab13).Visibility = ViewStates.Visible;
                DirectSent = true;

                if (ev.c14.Split('*')[1] == "n")
                {
                    (vs[13] as EditText).InputType = InputTypes.ClassNumber;
                }

                if (ev.c14.Split('*')[1] == "c")
                {
                    (vs[13] as EditText).LongClick += InputSet_LongClick;
                }
            }
            else
            {
                lin.RemoveView(vs[13]);
                lin.RemoveView(FindViewById<TextView>(Resource.Id.txvLab13));
            }

            var colocImgTwo = FindViewById<ImageButton>(Resource.Id.imageView7);
            // Image slot two works like slot one. Its text box vs[14] is likewise exempt from the
            // empty-field check, and URLImage2 is sent as c15.
            if (ev.c15.Split('*')[0] == "Verdadeiro")
            {
                FindViewById<TextView>(Resource.Id.textView8).Visibility = ViewStates.Visible;
                imageNumber = 2;
                vs[14].Visibility = ViewStates.Visible;
                DirectSent = true;

                colocImgTwo.Visibility = ViewStates.Visible;
                colocImgTwo.Click += BtnCamera2_Click;
            }
            else
            {
                lin.RemoveView(colocImgTwo);
                lin.RemoveView(vs[14]);
                lin.RemoveView(FindViewById<TextView>(Resource.Id.textView8));
            }

            if (ev.c16.Split('*')[0] == "Verdadeiro")
            {
                vs[15].Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.txtLab14).Visibility = ViewStates.Visible;
                DirectSent = true;
                vs[15].TransitionName = ev.c16.Split('*')[1].Replace("f", "");

                if (ev.c16.Split('*')[1] == "v")
                {
                    (vs[15] as Spinner).Touch += Spi_Touch;
                }
            }
            else
            {
                lin.RemoveView(vs[15]);
                lin.RemoveView(FindViewById<TextView>(Resource.Id.txtLab14));
            }

            if (ev.c17.Split('*')[0] == "Verdadeiro")
            {
                vs[16].Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.txvLab7).Visibility = ViewStates.Visible;
                DirectSent = true;

                if (ev.c17.Split('*')[1] == "n")
                {
                    (vs[16] as EditText).InputType = InputTypes.ClassNumber;
                }

                if (ev.c17.Split('*')[1] == "c")
                {
                    (vs[16] as EditText).LongClick += InputSet_LongClick;
                }
            }
            else
            {
                lin.RemoveView(vs[16]);
                lin.RemoveView(FindViewById<TextView>(Resource.Id.txvLab7));
            }

            if (ev.c18.Split('*')[0] == "Verdadeiro")
            {
                vs[17].Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.txvLab8).Visibility = ViewStates.Visible;
                DirectSent = true;

                if (ev.c18.Split('*')[1] == "n")
                {
                    (vs[17] as EditText).InputType = InputTypes.ClassNumber;
                }

                if (ev.c18.Split('*')[1] == "c")
                {
                    (vs[17] as EditText).LongClick += InputSet_LongClick;
                }
            }
            else
            {
                lin.RemoveView(vs[17]);
                lin.RemoveView(FindViewById<TextView>(Resource.Id.txvLab8));
            }

            if (ev.c19.Split('*')[0] == "Verdadeiro")
            {
                vs[18].Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.txvLab15).Visibility = ViewStates.Visible;
                DirectSent = true;
                vs[18].TransitionName = ev.c19.Split('*')[1].Replace("f", "");

                if (ev.c19.Split('*')[1] == "v")
                {
                    (vs[18] as Spinner).Touch += Spi_Touch;
                }
            }
            else
            {
                lin.RemoveView(vs[18]);
                lin.RemoveView(FindViewById<TextView>(Resource.Id.txvLab15));
            }

            if (ev.c20.Split('*')[0] == "Verdadeiro")
            {
                vs[19].Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.txtLab16).Visibility = ViewStates.Visible;
                DirectSent = true;
                vs[19].TransitionName = ev.c20.Split('*')[1].Replace("f", "");

                if (ev.c20.Split('*')[1] == "v")
                {
                    (vs[19] as Spinner).Touch += Spi_Touch;
                }
            }
            else
            {
                lin.RemoveView(vs[19]);
                lin.RemoveView(FindViewById<TextView>(Resource.Id.txtLab16));
            }

            // q1 "Verdadeiro" routes the buttons to the checklist, and q2 "Verdadeiro" routes them
            // to the quiz. When both are set, both handlers are attached and one click runs both.
            // When neither is set, imageView19 submits the form directly.
            bool cond = false;

            if (ev.q1 == "Verdadeiro")
            {
                cond = true;
                btnGoToQuiz.Visibility = ViewStates.Visible;
                btnGoToQuiz.Click += BtnGoToQuiz_Click;
                FindViewById<ImageButton>(Resource.Id.imageView19).Click += BtnGoToQuiz_Click;
            }

            if (ev.q2 == "Verdadeiro")
            {
                cond = true;
                btnGoToQuiz.Visibility = ViewStates.Visible;
                btnGoToQuiz.Click += BtnGoToQuiz_Click1;
                FindViewById<ImageButton>(Resource.Id.imageView19).Click += BtnGoToQuiz_Click1;
            }

            if (!cond)
            {
                FindViewById<ImageButton>(Resource.Id.imageView19).Click += EventForm_Click;
            }

            // The quiz button was made visible only if q1 or q2 enabled it. Otherwise it is
            // removed so it takes no layout space.
            if (btnGoToQuiz.Visibility != ViewStates.Visible)
            {
                lin.RemoveView(btnGoToQuiz);
            }

            // When the event enables no field, the form itself is skipped: it goes straight to the
            // checklist or quiz, or submits at once when both flags are "Falso".
            if (!DirectSent)
            {
                if (ev.q1 == "Verdadeiro")
                {
                    GoToCheckList();
                }

                if (ev.q2 == "Verdadeiro")
                {
                    GoToQuiz();
                }

                if (ev.q1 == "Falso" && ev.q2 == "Falso")
                {
                    GetAllCamps();
                    POSTAll();
                }
            }
        }

        /// <summary>
        /// Fills the long-pressed field with a scanned code; a cancelled scan gives "". The first
        /// up to six characters ("1234567890" becomes "123456", "42" stays "42") are matched
        /// against manual ids in the HTML JSON cached in Realm. On a match, the form is submitted
        /// and the manual's text opens in OpenHTML.
        /// </summary>
        async void InputSet_LongClick(object sender, View.LongClickEventArgs e)
        {
            var field = sender as EditText;
            // Setting Text also fires TextChanged, so the scanned value is auto-saved before the
            // lookup.
            field.Text = await ScanBarcode();

            string number = field.Text.Substring(0, Math.Min(6, field.Text.Length));

            var realm = Realm.GetInstance();
            var entry = realm.All<HTMLSaves>();
            if (entry.FirstOrDefault() != null)
            {
                var manuals = JsonConvert.DeserializeObject<allManual>(entry.FirstOrDefault().html);
                // Ids are compared as strings, so "00042" does not match an id of 42.
                Manuai manual = manuals.manuais.Where(ez => ez.id.ToString() == number).FirstOrDefault();

                if (manual != null)
                {
                    GetAllCamps();
                    POSTAll();
                    var i = new Intent(this, typeof(OpenHTML));
                    i.PutExtra("html", manual.text);
                    this.StartActivity(i);
                }
            }
        }

        string fillAway()
        {
            string restu = "";
            MobileBarcodeScanner scanner = new MobileBarcodeScanner();

            scanner.BottomText = "Fotografe a o código de barras";
            scanner.CancelButtonText = "Cancelar";

            scanner.Scan().ContinueWith(t =>
            {
                if (t.Result != null)
                {
                    restu = t.Result.Text;

                    try
                    {
                        androidAllUseClass.showMessagePopUp(this, "EXISTE HTMLS Salvos", "html");
                    }
                    catch
                    {

                    }
                    Toast.MakeText(this, "Status " + t.Status + " text: " + t.Result.Text, ToastLength.Long).Show();
                }
                else
                {
                    Toast.MakeText(this, "Status " + t.Status + " text: " + t.IsCompletedSuccessfully, ToastLength.Long).Show();
                }

            });

            return restu;
        }

        /// <summary>
        /// Opens the scanner with a 9-second limit. A one-second timer counts countTimerSCan down
        /// from 9 and cancels the scan at zero. A cancelled or timed-out scan returns "". A
        /// successful one plays the radar sound and returns the decoded text.
        /// </summary>
        async Task<string> ScanBarcode()
        {
            // Stored in a field rather than a local so Timming_Elapsed and OnBackPressed can
            // cancel this scan.
            scanner = new MobileBarcodeScanner();

            System.Timers.Timer scanTimer = new System.Timers.Timer();
            countTimerSCan = 9;

            scanTimer.Interval = 1000;
            scanTimer.Elapsed += Timming_Elapsed;
            scanTimer.Start();

            scanner.BottomText = "Mire a câmera no código de barras";
            scanner.CancelButtonText = "Cancelar";

            var result = await scanner.Scan();
            // The countdown timer is disposed as soon as the scan returns, so it cannot cancel a
            // later scan.
            scanTimer.Dispose();

            if (result != null)
            {
                player.Start();
                return result.Text;
            }
            return "";
        }

        /// <summary>
        /// Runs on a thread-pool thread. Cancel happens only when the count is exactly 0 and is
        /// marshalled to the UI thread. Ticks after that drive the count negative and do nothing.
        /// </summary>
        private void Timming_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            countTimerSCan--;
            if (countTimerSCan == 0 && scanner != null)
            {
                RunOnUiThread(() => { scanner.Cancel(); });
            }
        }

        /// <summary>
        /// Builds the time as hour:minute without padding, so 9:05 becomes "9:5". The first field
        /// shows "date - time"; before any date is picked, date is null and the text starts with "
        /// - ".
        /// </summary>
        private void Timerizer_TimeChanged(object sender, TimePicker.TimeChangedEventArgs e)
        {
            var thisText = vs[0] as EditText;
            time = e.HourOfDay.ToString() + ":" + e.Minute.ToString();
            Toast.MakeText(this, time, ToastLength.Short).Show();
            thisText.Text = date + " - " + time;
        }

        /// <summary>
        /// Android reports MonthOfYear starting at 0, hence the +1: index 0 is written as month 1.
        /// The date is written day/month/year without padding.
        /// </summary>
        private void Daterizer_DateChanged(object sender, DatePicker.DateChangedEventArgs e)
        {
            try
            {
                var thisText = vs[0] as EditText;
                date = e.DayOfMonth.ToString() + "/" + (e.MonthOfYear + 1) + "/" + e.Year;
                Toast.MakeText(this, date, ToastLength.Short).Show();
                thisText.Text = date + " - " + time;
            } catch { }
        }

        /// <summary>
        /// Replaces the activity's own Intent property with a get-content request for images, so
        /// the starting extras are no longer readable through Intent afterwards. The result comes
        /// back in OnActivityResult under PickImageId.
        /// </summary>
        void TakeAPicture(object sender, EventArgs eventArgs)
        {
            Intent = new Intent();
            Intent.SetType("image/*");
            Intent.SetAction(Intent.ActionGetContent);
            StartActivityForResult(Intent.CreateChooser(Intent, "Select Picture"), PickImageId);
        }


        /// <summary>
        /// Decodes a picked image into the shared bitmap, shows it in the slot chosen by
        /// imageNumber, and stores its base64 text for upload. A cancelled pick leaves the previous
        /// image and base64 text unchanged.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == PickImageId && resultCode == Android.App.Result.Ok && (data != null))
            {
                Android.Net.Uri uri = data.Data;
                App.bitmap = NGetBitmap(uri);
            }

            // Checked separately from the pick result, so a bitmap left from another path is
            // applied the same way. Clearing it afterwards prevents reuse.
            if (App.bitmap != null)
            {
                if (imageNumber == 1)
                {
                    FindViewById<ImageButton>(Resource.Id.imageView6).SetImageBitmap(App.bitmap);
                    Base64imageOne = ConvertOptions.ConvertToBase64(App.bitmap);
                }

                if (imageNumber == 2)
                {
                    FindViewById<ImageButton>(Resource.Id.imageView7).SetImageBitmap(App.bitmap);
                    Base64ImageTwo = ConvertOptions.ConvertToBase64(App.bitmap);
                }
                App.bitmap = null;
            }

            // Forces a garbage collection after every activity result, for any request code.
            GC.Collect();
        }

        /// <summary>
        /// Loads the full image through the content resolver, then scales it to exactly 300 by 300
        /// with filtering. The aspect ratio is not kept, so a 600 by 300 photo is squeezed
        /// horizontally.
        /// </summary>
        Bitmap NGetBitmap(Android.Net.Uri uriImage)
        {
            Bitmap bitmapImage = MediaStore.Images.Media.GetBitmap(this.ContentResolver, uriImage);
            Bitmap bitmapScaled = Bitmap.CreateScaledBitmap(bitmapImage, 300, 300, true);
            return bitmapScaled;

        }

        /// <summary>
        /// imageNumber is set after the chooser starts. That still works because the result only
        /// arrives later, in OnActivityResult.
        /// </summary>
        void BtnCamera_Click(object sender, EventArgs e)
        {
            TakeAPicture(sender, e);
            imageNumber = 1;
        }

        void BtnCamera2_Click(object sender, EventArgs e)
        {
            TakeAPicture(sender, e);
            imageNumber = 2;
        }

        /// <summary>
        /// GoToQuiz may finish the activity, and the main screen's last-event text is updated
        /// afterwards regardless of whether validation passed.
        /// </summary>
        private void BtnGoToQuiz_Click1(object sender, EventArgs e)
        {
            GoToQuiz();
            MainActivity.lastEvent.Text = fullEvent.evento + " Feito em: " + DateTime.Now.ToString();
        }

        /// <summary>
        /// Submits first, then opens the quiz only if the value rules pass, passing the event id,
        /// event name and ligationStr so quiz answers can be tied to this submission. POSTAll is
        /// async void and returns at its first await, so the rule check here runs independently of
        /// it.
        /// </summary>
        void GoToQuiz()
        {
            GetAllCamps();
            POSTAll();

            if (ValidateCampsListValues())
            {
                var f1 = new Intent(this, typeof(QuizActivity));

                f1.PutExtra("MyData", IdForm);
                f1.PutExtra("eventName", fullEvent.evento);
                f1.PutExtra("outId", ligationStr);
                this.StartActivity(f1);
                Finish();
            }
        }

        private void BtnGoToQuiz_Click(object sender, EventArgs e)
        {
            GoToCheckList();
        }

        /// <summary>
        /// Same flow as GoToQuiz, but opens the checklist activity.
        /// </summary>
        void GoToCheckList()
        {
            GetAllCamps();
            POSTAll();

            if (ValidateCampsListValues())
            {
                var f1 = new Intent(this, typeof(CheckListActivityActivity));
                f1.PutExtra("MyData", IdForm);
                f1.PutExtra("eventName", fullEvent.evento);
                f1.PutExtra("outId", ligationStr);
                this.StartActivity(f1);
                Finish();
            }
        }

        /// <summary>
        /// Reads each field of vs into camps at the same index. Hidden fields give "", text fields
        /// give their text, and spinners give either their multi-choice marker string or the
        /// selected item. New image names are made only once vs holds its views, and each call
        /// makes new ones, so read values just before building a request.
        /// </summary>
        void GetAllCamps()
        {
            if (vs != null && vs.Count > 14)
            {
                // Uses the local time with ':', '/' and spaces removed, so two calls within the
                // same second produce the same name.
                imageWithName = DateTime.Now.ToString().Replace(":", "").Replace("/", "").Replace(" ", "");
                URLImg1 = imageWithName;

                URLImage2 = "img2" + imageWithName;
            }

            int index = 0;
            foreach (var m in vs)
            {
                camps[index] = "";
                if (m.Visibility == ViewStates.Visible)
                {
                    try
                    {
                        // For a Spinner, the cast yields null and reading Text throws. The catch
                        // block relies on that exception to handle the view as a spinner.
                        var edt = m as EditText;

                        camps[index] = edt.Text;
                    }
                    catch
                    {
                        var spn = m as Spinner;

                        if (!string.IsNullOrEmpty(spn.TransitionName) && spn.TransitionName.Length > 0)
                        {
                            // A lowercase 'v' marks multi-select, and the whole marker text is
                            // sent, for example "v,,A,B". Any other marker, such as "V*" set on
                            // selection, sends the selected item instead.
                            if (spn.TransitionName[0] == 'v')
                            {
                                camps[index] = spn.TransitionName;
                            }
                            else
                            {
                                camps[index] = spn.GetItemAtPosition(spn.SelectedItemPosition).ToString();
                            }
                        }
                        else
                        {
                            camps[index] = spn.GetItemAtPosition(spn.SelectedItemPosition).ToString();
                        }
                    }
                }
                index = index + 1;
            }
        }

        /// <summary>
        /// Position 0 is the spinner's header option and is ignored. Otherwise the spinner is
        /// marked "V*" so its selected item is what gets sent, the form is auto-saved, and the
        /// dependent spinner's options are filtered.
        /// </summary>
        void Spi_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (e.Position > 0)
            {
                var sendersp = sender as Spinner;
                sendersp.TransitionName = "V*";
                Toast.MakeText(this, sendersp.GetItemAtPosition(e.Position).ToString(), ToastLength.Long).Show();

                SaveAllInformations();

                if (someDrops != null && someDrops.drops.Count > 0)
                {
                    // vs[7], vs[8] and vs[12] are the spinners at dropDownMenus 3, 4 and 5.
                    // Selecting in the first filters drop 4's options into the second, and
                    // selecting in the second filters drop 5's options into the third.
                    var s5 = vs[7] as Spinner;
                    var s6 = vs[8] as Spinner;
                    var s7 = vs[12] as Spinner;

                    if (sendersp == s5)
                    {
                        var WordGet = "(" + sendersp.GetItemAtPosition(e.Position).ToString() + ")";

                        // Keeps the '#'-separated options tagged with the chosen item in
                        // parentheses or with "(0)". For example, with "Pick(0)#X1(A)#X2(B)" and A
                        // chosen, the filtered options are "Pick" and "X1" once the tags are
                        // stripped in the loop below.
                        var Array1 = someDrops.drops[4].opt.Split("#").Where(s => s.Contains(WordGet) || s.Contains("(0)")).ToArray();
                        string itr = "";

                        foreach (var l in Array1)
                        {
                            itr += l + "|";
                        }

                        for (int i = 0; i < Array1.Length; i++)
                        {
                            if (i == 0) { Array1[0].Replace("(0)", ""); }
                            var ltr1 = Array1[i].Replace("(0)", "");
                            Array1[i] = ltr1.Replace(WordGet, "");
                        }

                        var adpte1 = new ArrayAdapter<string>(this, Resource.Layout.spinner_item, Array1);
                        s6.Adapter = adpte1;
                    }

                    // Second level of the cascade; the filtering and tag stripping are the same as
                    // for the first level.
                    if (sendersp == s6)
                    {
                        var WordGet = "(" + sendersp.GetItemAtPosition(e.Position).ToString() + ")";

                        var Array1 = someDrops.drops[5].opt.Split("#").Where(s => s.Contains(WordGet) || s.Contains("(0)")).ToArray();
                        for (int i = 0; i < Array1.Length; i++)
                        {
                            if (i == 0) { Array1[0].Replace("(0)", ""); }

                            var ltr1 = Array1[i].Replace("(0)", "");
                            Array1[i] = ltr1.Replace(WordGet, "");
                        }

                        var adpte1 = new ArrayAdapter<string>(this, Resource.Layout.spinner_item, Array1);
                        s7.Adapter = adpte1;
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the selected item in the comma-separated text stored in the spinner's
        /// TransitionName and highlights the row. When that text is empty, the else branch runs,
        /// and removing from empty text changes nothing.
        /// </summary>
        public void GetMultipleSelections(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var sendersp = sender as Spinner;

            Toast.MakeText(this, sendersp.TransitionName + "  -  - - - - - - ", ToastLength.Long).Show();
            if (!string.IsNullOrEmpty(sendersp.TransitionName) && sendersp.TransitionName.Split(',').Where(ek => ek == sendersp.GetItemAtPosition(e.Position).ToString()).Count() == 0)
            {
                sendersp.TransitionName = sendersp.TransitionName + "," + sendersp.GetItemAtPosition(e.Position).ToString();
                e.View.SetBackgroundColor(Android.Graphics.Color.Yellow);
            }
            else {

                sendersp.TransitionName = sendersp.TransitionName.Replace("," + sendersp.GetItemAtPosition(e.Position).ToString(), "");
                e.View.SetBackgroundColor(Android.Graphics.Color.White);
            }
        }

        void Sendersp_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            (sender as Spinner).RequestFocus();
        }

        /// <summary>
        /// Each text change stores a full snapshot of the form through SaveAllInformations.
        /// </summary>
        void Text_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            SaveAllInformations();
        }

        void Spi_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            SaveAllInformations();
        }

        /// <summary>
        /// Checks seven text fields against their rule strings (c2v, c4v, c5v, c10v, c12v, c14v,
        /// c18v), reading each EditText directly by id. It stops at the first failure, and
        /// ConfirmValue has already shown that failure's popup. An empty rule skips its field, and
        /// an empty field passes in ConfirmValue.
        /// </summary>
        bool ValidateCampsListValues()
        {
            if (!string.IsNullOrEmpty(fullEvent.c2v) && fullEvent.c2v != "" && !ConfirmValue(FindViewById<EditText>(Resource.Id.edtText10).Text, fullEvent.c2v, 2))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(fullEvent.c4v) && fullEvent.c4v != "" && !ConfirmValue(FindViewById<EditText>(Resource.Id.edtText11).Text, fullEvent.c4v, 4))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(fullEvent.c5v) && fullEvent.c5v != "" && !ConfirmValue(FindViewById<EditText>(Resource.Id.edtText12).Text, fullEvent.c5v, 5))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(fullEvent.c10v) && fullEvent.c10v != "" && !ConfirmValue(FindViewById<EditText>(Resource.Id.edtText1).Text, fullEvent.c10v, 10))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(fullEvent.c12v) && fullEvent.c12v != "" && !ConfirmValue(FindViewById<EditText>(Resource.Id.edtText3).Text, fullEvent.c12v, 12))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(fullEvent.c14v) && fullEvent.c14v != "" && !ConfirmValue(FindViewById<EditText>(Resource.Id.edtText5).Text, fullEvent.c14v, 14))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(fullEvent.c18v) && fullEvent.c18v != "" && !ConfirmValue(FindViewById<EditText>(Resource.Id.edtText13).Text, fullEvent.c18v, 18))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks one input against a rule whose message text follows the first '['. A rule
        /// starting with '$' is a '#'-separated list of allowed values. A rule starting with '§' is
        /// a numeric rule. Empty input, an empty rule, or any other prefix is accepted.
        /// </summary>
        bool ConfirmValue(string campString, string valStr, int campNumber)
        {
            if (!string.IsNullOrEmpty(campString) && campString.Length > 0)
            {
                if (!string.IsNullOrEmpty(valStr) && valStr.Length > 0)
                {
                    var msgerr = valStr.Split('[')[1];

                    if (valStr[0] == '$')
                    {
                        valStr = valStr.Replace("$", "");
                        // Only an exact match counts. For example, input "A" passes against
                        // "$A#B[..." because the first item is "A"; the failure popup shows the
                        // message followed by the whole rule.
                        int ab = valStr.Split('#').Where(e => e == campString).Count();

                        if (ab > 0)
                        {
                            return true;
                        }
                        else
                        {
                            androidAllUseClass.showMessagePopUp(this, "AVISO !", msgerr + valStr);
                            return false;
                        }
                    }

                    if (valStr[0] == '§')
                    {
                        try
                        {
                            // Commas become dots so "3,5" is read as "3.5". Non-numeric text does
                            // not reach the catch below; returnParsedStringToDouble turns it into
                            // 0.
                            campString = campString.Replace(",", ".");
                            var convrtCampStr = returnParsedStringToDouble(campString);

                            // Splits the part before '[' on '*'. Even-indexed tokens are
                            // conditions, and odd-indexed tokens are the connectors "||" or "&&"
                            // that follow them.
                            var splt = valStr.Replace("§", "").Split('[')[0].Split('*');
                            if (splt.Count() > 0)
                            {
                                bool returned = true;
                                int index = 0;
                                foreach (var val in splt)
                                {
                                    // Range token "lo-hi". If the input is in range and followed
                                    // by "||", it is accepted at once. If it is out of range and
                                    // followed by "&&", it is rejected with a popup showing the
                                    // bounds. If it is out of range and is the last token, the
                                    // missing connector throws and the input is rejected. For
                                    // example, "§1-5*||*10-20[..." accepts 3 and 12 but rejects 7.
                                    if (val.Count(e => e == '-') > 0)
                                    {
                                        var splt2 = val.Split('-');

                                        if (index % 2 == 0)
                                        {
                                            double val1 = 0;
                                            double val2 = 0;

                                            try
                                            {
                                                val1 = returnParsedStringToDouble(splt2[0]);
                                                val2 = returnParsedStringToDouble(splt2[1]);
                                            }
                                            catch
                                            {
                                            }

                                            if (convrtCampStr >= val1 && convrtCampStr <= val2)
                                            {
                                                try
                                                {
                                                    if (splt[index + 1] == "||")
                                                    {
                                                        returned = true;
                                                        break;
                                                    }
                                                }
                                                catch
                                                {
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    if (splt[index + 1] == "&&")
                                                    {
                                                        androidAllUseClass.showMessagePopUp(this, "AVISO 1!", msgerr + "   " + val1 + "  " + val2);
                                                        returned = false;

                                                        break;
                                                    }
                                                } catch {
                                                    androidAllUseClass.showMessagePopUp(this, "AVISO 2!", msgerr);
                                                    returned = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else if (index % 2 == 0)
                                    {

                                        // Threshold token: splitting on both '»' and '«' leaves
                                        // the bound in the second part. For example, "»10" gives
                                        // the bound 10, and the part before the marker parses to
                                        // 0.
                                        int charsec = val.Count();
                                        var splt2 = val.Split('»', '«');
                                        var dv = returnParsedStringToDouble(splt2[0]);
                                        var dV = returnParsedStringToDouble(splt2[1]);

                                        // '»' accepts input at or above the bound and raises the
                                        // stored rule to the input. For example, "§»10[..." with
                                        // input 12 is saved as "§»12[...", so 11 fails next time.
                                        // Every "10" in the rule text is replaced, and the change
                                        // goes into MainActivity.allGettedEvents, not into
                                        // fullEvent.
                                        if (val.Replace("»", "").Count() != charsec)
                                        {
                                            splt2 = val.Split('»');
                                            if (convrtCampStr >= dV)
                                            {
                                                switch (campNumber)
                                                {
                                                    case 2:
                                                        MainActivity.allGettedEvents.eventos.Where(e => e.id == this.fullEvent.id).FirstOrDefault().c2v = valStr.Replace(splt2[1], campString);
                                                        break;
                                                    case 4:
                                                        MainActivity.allGettedEvents.eventos.Where(e => e.id == this.fullEvent.id).FirstOrDefault().c4v = valStr.Replace(splt2[1], campString);
                                                        break;
                                                    case 5:
                                                        MainActivity.allGettedEvents.eventos.Where(e => e.id == this.fullEvent.id).FirstOrDefault().c5v = valStr.Replace(splt2[1], campString);
                                                        break;
                                                    case 10:
                                                        MainActivity.allGettedEvents.eventos.Where(e => e.id == this.fullEvent.id).FirstOrDefault().c10v = valStr.Replace(splt2[1], campString);
                                                        break;
                                                    case 12:
                                                        MainActivity.allGettedEvents.eventos.Where(e => e.id == this.fullEvent.id).FirstOrDefault().c12v = valStr.Replace(splt2[1], campString);
                                                        break;
                                                    case 14:
                                                        MainActivity.allGettedEvents.eventos.Where(e => e.id == this.fullEvent.id).FirstOrDefault().c14v = valStr.Replace(splt2[1], campString);
                                                        break;
                                                    case 18:
                                                        MainActivity.allGettedEvents.eventos.Where(e => e.id == this.fullEvent.id).FirstOrDefault().c18v = valStr.Replace(splt2[1], campString);

                                                        break;
                                                }
                                                SaveEventChanges();
                                                returned = true;
                                                break;
                                            }
                                        }
                                        // '«' is the mirror case: input at or below the bound is
                                        // accepted, and the stored bound is lowered to the input.
                                        if (val.Replace("«", "").Count() != charsec) {
                                            splt2 = val.Split('«');

                                            if (convrtCampStr <= dV)
                                            {
                                                switch (campNumber)
                                                {
                                                    case 2:
                                                        MainActivity.allGettedEvents.eventos.Where(e => e.id == this.fullEvent.id).FirstOrDefault().c2v = valStr.Replace(splt2[1], campString);
                                                        break;
                                                    case 4:
                                                        MainActivity.allGettedEvents.eventos.Where(e => e.id == this.fullEvent.id).FirstOrDefault().c4v = valStr.Replace(splt2[1], campString);
                                                        break;
                                                    case 5:
                                                        MainActivity.allGettedEvents.eventos.Where(e => e.id == this.fullEvent.id).FirstOrDefault().c5v = valStr.Replace(splt2[1], campString);
                                                        break;
                                                    case 10:
                                                        MainActivity.allGettedEvents.eventos.Where(e => e.id == this.fullEvent.id).FirstOrDefault().c10v = valStr.Replace(splt2[1], campString);
                                                        break;
                                                    case 12:
                                                        MainActivity.allGettedEvents.eventos.Where(e => e.id == this.fullEvent.id).FirstOrDefault().c12v = valStr.Replace(splt2[1], campString);
                                                        break;
                                                    case 14:
                                                        MainActivity.allGettedEvents.eventos.Where(e => e.id == this.fullEvent.id).FirstOrDefault().c14v = valStr.Replace(splt2[1], campString);
                                                        break;
                                                    case 18:
                                                        MainActivity.allGettedEvents.eventos.Where(e => e.id == this.fullEvent.id).FirstOrDefault().c18v = valStr.Replace(splt2[1], campString);

                                                        break;
                                                }

                                                SaveEventChanges();
                                                returned = true;
                                                break;
                                            }
                                        }
                                        // Reached when the threshold is not met. The message's "Ð"
                                        // placeholder is replaced with the bound before the popup
                                        // is shown.
                                        msgerr = msgerr.Replace("Ð", splt2[1]);

                                        androidAllUseClass.showMessagePopUp(this, "AVISO !", msgerr);

                                        return false;
                                    }
                                    index++;

                                }
                                return returned;
                            }

                        }
                        catch
                        {
                            androidAllUseClass.showMessagePopUp(this, "AVISO !", " insira um número válido !");
                            return false;
                        }
                    }



                }
            }

            return true;
        }

        /// <summary>
        /// Serializes all cached events, including any threshold rewritten by ConfirmValue, and
        /// replaces every EventsSaves row with a single new one in one write. Failures are silently
        /// ignored.
        /// </summary>
        void SaveEventChanges()
        {
            try
            {

                var respStr = JsonConvert.SerializeObject(MainActivity.allGettedEvents);

                var realm = Realm.GetInstance();
                realm.Write(() =>
                {
                    EventsSaves newEvents = new EventsSaves();
                    realm.RemoveAll<EventsSaves>();
                    newEvents.JSONSave = respStr;
                    realm.Add(newEvents);
                });
            }
            catch
            {

            }
        }

        /// <summary>
        /// Simpler form of ConfirmValue: empty input is rejected, and every even-indexed '§' token
        /// is treated as a "lo-hi" range. The first range the input misses rejects it at once; a
        /// hit followed by "||" accepts it.
        /// </summary>
        bool ConfirmValue2(string campString, string valStr)
        {
            if (!string.IsNullOrEmpty(campString) && campString.Length > 0)
            {
                if (!string.IsNullOrEmpty(valStr) && valStr.Length > 0)
                {
                    var msgerr = valStr.Split('[')[1];

                    if (valStr[0] == '$')
                    {
                        valStr = valStr.Replace("$", "");
                        int ab = valStr.Split('#').Where(e => e == campString).Count();

                        if (ab > 0)
                        {
                            return true;
                        }
                        else
                        {
                            androidAllUseClass.showMessagePopUp(this, "AVISO !", msgerr + valStr);
                            return false;
                        }
                    }

                    if (valStr[0] == '§')
                    {
                        try
                        {
                            campString = campString.Replace(",", ".");
                            var convrtCampStr = returnParsedStringToDouble(campString);

                            var splt = valStr.Replace("§", "").Split('*');
                            if (splt.Count() > 0)
                            {
                                bool returned = true;
                                int index = 0;
                                foreach (var val in splt)
                                {
                                    var splt2 = val.Split('-');

                                    if (index % 2 == 0)
                                    {
                                        double val1 = 0;
                                        double val2 = 0;

                                        try
                                        {
                                            val1 = returnParsedStringToDouble(splt2[0]);
                                            val2 = returnParsedStringToDouble(splt2[1]);
                                        }
                                        catch
                                        {
                                        }

                                        if (convrtCampStr >= val1 && convrtCampStr <= val2)
                                        {
                                            try
                                            {
                                                if (splt[index + 1] == "||")
                                                {
                                                    return true;
                                                }
                                            }
                                            catch
                                            {
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            androidAllUseClass.showMessagePopUp(this, "AVISO !", msgerr);
                                            return false;
                                        }
                                    }
                                    index = index + 1;

                                }
                                return returned;
                            }

                        }
                        catch
                        {
                            androidAllUseClass.showMessagePopUp(this, "Erro !", " insira um número válido !");
                            return false;


                        }
                    }



                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parses with NumberStyles.Any using a copy of the current culture whose currency decimal
        /// separator is '.'. Any parse error yields 0, so "abc" and "" both give 0.
        /// </summary>
        double returnParsedStringToDouble(string toParse)
        {
            double vl = 0;
            try
            {
                var culture = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
                culture.NumberFormat.CurrencyDecimalSeparator = ".";
                vl = double.Parse(toParse, System.Globalization.NumberStyles.Any, culture);
                return vl;
            }
            catch
            {
                return vl;
            }
        }

        /// <summary>
        /// Validates the form and sends it. Validation covers the date/time pair, image size, empty
        /// required fields and the value rules. Images are uploaded first, then the GET request
        /// goes out through SendToServer. If an upload throws, the request and images are stored in
        /// Realm queues instead and the activity closes. Validation failures only show a popup and
        /// keep the form open.
        /// </summary>
        async void POSTAll()
        {
            bool valido = true;
            // Resets the shared log-off counter, so submitting counts as activity.
            MainActivity.setMessagesAtCurrentTime.currentTimeLogoff = 0;


            try
            {
                if (vs[0].Visibility == ViewStates.Visible)
                {
                    if (!string.IsNullOrEmpty(this.date) && string.IsNullOrEmpty(this.time))
                    {
                        valido = false;
                    }

                    if (string.IsNullOrEmpty(this.date) && !string.IsNullOrEmpty(this.time))
                    {
                        valido = false;
                    }
                }
            }
            catch { }


            // 1,000,000 base64 characters are about 750,000 image bytes, since 4 characters encode
            // 3 bytes. Larger images block sending.
            if (!string.IsNullOrEmpty(Base64imageOne) && Base64imageOne.Length > 0 && Base64imageOne.Length > 1000000)
            {
                androidAllUseClass.showMessagePopUp(this, "Erro !", " Imagem muito grande");
                valido = false;
            }

            if (!string.IsNullOrEmpty(Base64ImageTwo) && Base64ImageTwo.Length > 0 && Base64ImageTwo.Length > 1000000)
            {
                androidAllUseClass.showMessagePopUp(this, "Erro !", " Imagem muito grande");
                valido = false;
            }

            // Every visible field must be filled. Exceptions are the two caption boxes next to the
            // images (vs[10], vs[14]) and multi-select spinners marked with 'v', which may stay at
            // position 0. The cast-then-throw trick from GetAllCamps tells text fields and
            // spinners apart.
            foreach (var v in vs)
            {
                if (v.Visibility == ViewStates.Visible)
                {
                    try
                    {
                        var edt = v as EditText;
                        if (string.IsNullOrEmpty(edt.Text))
                        {
                            if (v != vs[14] && v != vs[10])
                            {
                                valido = false;
                            }
                        }
                    }
                    catch
                    {
                        var spn = v as Spinner;
                        if (spn.SelectedItemPosition == 0)
                        {
                            if (!(spn.TransitionName.Length > 0 && spn.TransitionName[0] == 'v'))
                            {
                                valido = false;
                            }
                        }
                    }
                }
            }

            if (!valido)
            {
                androidAllUseClass.showMessagePopUp(this, "Ops !", "Preencha todos os campos antes de enviar !");
            }
            else if (ValidateCampsListValues())
            {
                var rest = new NetworkREST();

                // The first field's text becomes dt when it is shown; otherwise the current local
                // time is sent.
                var getTempoDate = vs[0] as EditText;
                string tempDT = "";
                if (getTempoDate.Visibility == ViewStates.Visible)
                {
                    tempDT = getTempoDate.Text;
                }
                else
                {
                    tempDT = DateTime.Now.ToString();
                }

                // Every value goes through QueryValue. c1 is not sent, since its value travels as
                // dt, and c11 and c15 carry the image names rather than field text. Because the
                // request string is stored whole when queued, its format is what the queue
                // replays.
                string urlRequest = "http://www.eventforms.example:80/app/insert.asp?pwd=YOUR_API_PASSWORD&iduser=" + QueryValue(MainActivity.userId) + "&disp=" + QueryValue(GeneralAppInfo.DeviceId) + "&dt=" + QueryValue(tempDT) + "&nid=" + QueryValue(ligationStr) + "&evento=" + QueryValue(IdForm) + "&c2=" + QueryValue(camps[1]) + "&c3=" + QueryValue(camps[2]) + "&c4=" + QueryValue(camps[3]) + "&c5=" + QueryValue(camps[4]) + "&c6=" + QueryValue(camps[5]) + "&c7=" + QueryValue(camps[6]) + "&c8=" + QueryValue(camps[7]) + "&c9=" + QueryValue(camps[8]) + "&c10=" + QueryValue(camps[9]) + "&c11=" + QueryValue(URLImg1) + "&c12=" + QueryValue(camps[11]) + "&c13=" + QueryValue(camps[12]) + "&c14=" + QueryValue(camps[13]) + "&c15=" + QueryValue(URLImage2) + "&c16=" + QueryValue(camps[15]) + "&c17=" + QueryValue(camps[16]) + "&c18=" + QueryValue(camps[17]) + "&C19=" + QueryValue(camps[18]) + "&c20=" + QueryValue(camps[19]) + "&lat=" + QueryValue(GeneralAppInfo.lat) + "&lon=" + QueryValue(GeneralAppInfo.longt);

                // The full request string is placed on the device clipboard before sending.
                await Xamarin.Essentials.Clipboard.SetTextAsync(urlRequest);

                // Only events without a follow-up checklist or quiz are marked done here; the quiz
                // path sets the last-event text in its own click handler.
                if (fullEvent.q1 != "Verdadeiro" && fullEvent.q2 != "Verdadeiro")
                {
                    MainActivity.lastEvent.Text = fullEvent.evento + "  Feito em: " + DateTime.Now.ToString();
                    SaveUser();
                }

                try
                {
                    if (!string.IsNullOrEmpty(Base64imageOne))
                    {
                        // Uploads image one under imageWithName, which also appears in the URL as
                        // c11. A rejected upload shows the server's response body in a popup, but
                        // sending continues.
                        var uploadOne = await rest.UploadUserPictureApiCommand(Base64imageOne, imageWithName, this);

                        if (uploadOne.IsSuccessStatusCode)
                        {
                            await uploadOne.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            var answer = await uploadOne.Content.ReadAsStringAsync();
                            androidAllUseClass.showMessagePopUp(this, "Erro !", answer);
                        }
                    }

                    if (!string.IsNullOrEmpty(Base64ImageTwo))
                    {
                        var uploadTwo = await rest.UploadUserPictureApiCommand(Base64ImageTwo, URLImage2, this);

                        if (!uploadTwo.IsSuccessStatusCode)
                        {
                            await uploadTwo.Content.ReadAsStringAsync();
                        }
                    }
                    // Hides the alternate send button so it cannot start another submission.
                    FindViewById<ImageButton>(Resource.Id.imageView19).Visibility = ViewStates.Gone;

                    // notSended limits the GET to one per activity instance. SendToServer is not
                    // awaited, so its own failures are handled inside it, not by the catch below.
                    if (notSended)
                    {
                        SendToServer(rest, urlRequest);
                    }
                    notSended = false;
                }
                catch (Exception)
                {
                    try
                    {
                        var realm = Realm.GetInstance();
                        realm.Write(() =>
                        {
                            DBRequests dbRequest = new DBRequests();
                            dbRequest.URLRequest = urlRequest;

                            realm.Add(dbRequest);
                        });

                        if (!string.IsNullOrEmpty(Base64imageOne))
                        {
                            realm.Write(() =>
                            {
                                ImageRequests imageRequest = new ImageRequests();
                                imageRequest.imageName = imageWithName;
                                imageRequest.imageArray = ConvertOptions.ConvertToByteArray(Base64imageOne);
                                imageRequest.FromCamp = 1;
                                imageRequest.base64Image = Base64imageOne;
                                realm.Add(imageRequest);
                            });
                        }

                        if (!string.IsNullOrEmpty(Base64ImageTwo))
                        {
                            realm.Write(() =>
                            {
                                ImageRequests imageRequest = new ImageRequests();
                                imageRequest.imageName = URLImage2;
                                imageRequest.imageArray = ConvertOptions.ConvertToByteArray(Base64ImageTwo);
                                imageRequest.FromCamp = 2;
                                imageRequest.base64Image = Base64ImageTwo;
                                realm.Add(imageRequest);
                            });
                        }
                    }
                    catch
                    {
                    }
                    Finish();
                }

            }
        }

        /// <summary>
        /// Turns a value into a URL-encoded query value. Null becomes "". Multi-select prefixes are
        /// removed, "v,," before "v,", so "v,,A,B" becomes "A,B", which is encoded as "A%2CB".
        /// </summary>
        private static string QueryValue(object value)
        {
            string text = Convert.ToString(value) ?? "";
            text = text.Replace("v,,", "").Replace("v,", "");
            return Uri.EscapeDataString(text);
        }

        /// <summary>
        /// Decodes image bytes, makes a thumbnail of the requested width and height, and returns it
        /// encoded as GIF.
        /// </summary>
        public byte[] ImageResizer(byte[] myBytes, int newWidth, int newHeight)
        {
            var image = System.Drawing.Image.FromStream(new System.IO.MemoryStream(myBytes)).GetThumbnailImage(newWidth, newHeight, null, IntPtr.Zero);

            //Save it to memory as gif
            var ms = new System.IO.MemoryStream();


            image.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);

            return ms.ToArray();
        }

        /// <summary>
        /// Finds the current user in the users JSON cached in Realm, sets its idevento to 0, sets
        /// the shared reload flag, and rewrites the cache as a single row. Removing and re-adding
        /// the user moves it to the end of the list.
        /// </summary>
        void SaveUser()
        {
            var realm = Realm.GetInstance();
            var allUsersSTR = realm.All<AllUsersSTRING>();
            if (allUsersSTR.FirstOrDefault() != null)
            {
                var allUsers = JsonConvert.DeserializeObject<AllUsersGet>(allUsersSTR.FirstOrDefault().AllJSON);

                var userLocated = allUsers.Users.Where(e => e.id == MainActivity.userId).FirstOrDefault();

                if (userLocated != null)
                {
                    realm = Realm.GetInstance();
                    realm.Write(() =>
                    {
                        allUsers.Users.Remove(userLocated);

                        userLocated.idevento = 0;
                        MainActivity.useridevento = 0;
                        MainActivity.reloadChoices = true;
                        allUsers.Users.Add(userLocated);

                        realm.RemoveAll<AllUsersSTRING>();
                        AllUsersSTRING usersSave = new AllUsersSTRING();
                        usersSave.AllJSON = JsonConvert.SerializeObject(allUsers);
                        realm.Add(usersSave);
                    });
                }
            }
        }

        /// <summary>
        /// Sends the GET and reads the reply body as a MessageError. A non-empty error other than
        /// "V" is shown in a dialog that finishes the activity when closed. Any other reply, or an
        /// unreadable body, finishes at once. If the request itself throws, the URL and images are
        /// queued in Realm as in POSTAll, and the activity closes.
        /// </summary>
        async void SendToServer(NetworkREST rest, string urlRequest)
        {
            try
            {
                var response = await rest.GetFromServer("GET", urlRequest, this);

                if (response.IsSuccessStatusCode)
                {
                    try
                    {
                        var responseStr = await response.Content.ReadAsStringAsync();
                        var messageError = JsonConvert.DeserializeObject<MessageError>(responseStr);

                        if (messageError != null && !string.IsNullOrEmpty(messageError.error) && messageError.error != "" && messageError.error != "V")
                        {
                            AlertDialog(messageError.error);
                        }
                        else
                        {
                            Finish();
                        }
                    }
                    catch
                    {
                        Finish();
                    }
                }
                else
                {
                    try
                    {
                        var responseStr = await response.Content.ReadAsStringAsync();
                        var messageError = JsonConvert.DeserializeObject<MessageError>(responseStr);

                        // On a failed status an unparseable or empty body makes messageError null,
                        // and reading its error field throws; the catch then simply finishes.
                        if (messageError.error != null && !string.IsNullOrEmpty(messageError.error) && messageError.error != "" && messageError.error != "V")
                        {
                            AlertDialog(messageError.error);
                        }
                        else
                        {
                            Finish();
                        }
                    }
                    catch
                    {
                        Finish();
                    }
                }
            }
            catch
            {
                try
                {
                    var realm = Realm.GetInstance();
                    realm.Write(() =>
                    {
                        DBRequests dbRequest = new DBRequests();
                        dbRequest.URLRequest = urlRequest;

                        realm.Add(dbRequest);
                    });

                    if (!string.IsNullOrEmpty(Base64imageOne))
                    {
                        realm.Write(() =>
                        {
                            ImageRequests imageRequest = new ImageRequests();
                            imageRequest.imageName = URLImg1;
                            imageRequest.imageArray = ConvertOptions.ConvertToByteArray(Base64imageOne);
                            imageRequest.base64Image = Base64imageOne;
                            imageRequest.FromCamp = 1;
                            realm.Add(imageRequest);
                        });
                    }

                    if (!string.IsNullOrEmpty(Base64ImageTwo))
                    {
                        realm.Write(() =>
                        {
                            ImageRequests imageRequest = new ImageRequests();
                            imageRequest.imageName = URLImage2;
                            imageRequest.imageArray = ConvertOptions.ConvertToByteArray(Base64ImageTwo);
                            imageRequest.base64Image = Base64ImageTwo;
                            imageRequest.FromCamp = 2;
                            realm.Add(imageRequest);
                        });
                    }
                }
                catch
                {

                }
                Finish();
            }
        }

        /// <summary>
        /// Shows the server's error message. Pressing OK, dismissing or cancelling all call Finish,
        /// so the form always closes after the message.
        /// </summary>
        void AlertDialog(string msg)
        {
            Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this);

            dialog.NothingSelected += Builder_NothingSelected;

            dialog.SetMessage(msg).SetPositiveButton("OK", delegate (object senderAlert, DialogClickEventArgs args)
            {
                Finish();
            });


            var alert = dialog.Create();
            alert.DismissEvent += Dialog_DismissEvent;
            alert.CancelEvent += Dialog_CancelEvent;
            alert.Show();
        }

        private void Builder_NothingSelected(object sender, AdapterView.NothingSelectedEventArgs e)
        {
            Finish();
        }

        private void Dialog_CancelEvent(object sender, EventArgs e)
        {
            Finish();
        }

        private void Dialog_DismissEvent(object sender, EventArgs e)
        {
            Finish();
        }

        /// <summary>
        /// Stores a snapshot: all eleven texts, each followed by a comma, and all nine spinner
        /// positions in the same style, such as "0,2,0,0,0,0,0,0,0,". Commas typed inside a text
        /// are not escaped.
        /// </summary>
        public void SaveAllInformations()
        {
            string strTexts = string.Empty;
            string strIndexs = string.Empty;

            foreach (var t in textsLabels)
            {
                strTexts = strTexts + t.Text + ",";
            }

            foreach (var s in dropDownMenus)
            {
                strIndexs = strIndexs + s.SelectedItemPosition.ToString() + ",";
            }

            ModifyDBEventsSavesForms(strTexts, strIndexs);
        }

        public void ModifyDBEventsSavesForms(string strSaveTexts, string strSavesIndexs)
        {
            CreateAEntry(strSaveTexts, strSavesIndexs);
        }

        /// <summary>
        /// Each call adds a new FormSave object whose Id is IdForm, inside its own write
        /// transaction.
        /// </summary>
        void CreateAEntry(string strSaveTexts, string strSavesIndexs)
        {
            var realm = Realm.GetInstance();
            realm.Write(() =>
            {
                FormSave formSave = new FormSave();
                formSave.Id = IdForm;
                formSave.ResponsesText = strSaveTexts;

                formSave.responseID = strSavesIndexs;

                realm.Add(formSave);
            });
        }

        public void PutSavedForm()
        {
        }

        /// <summary>
        /// Splits the event's labels on '*' into Label objects and hands them to UpdateLists, then
        /// loads the spinner options. When labels is empty, only a popup appears, and the spinners
        /// keep their placeholder options.
        /// </summary>
        void ReturnOn()
        {
            List<Label> lab = new List<Label>();

            AllLabels labs = new AllLabels();

            if (!string.IsNullOrEmpty(fullEvent.labels))
            {
                foreach (var gblabel in fullEvent.labels.Split("*").ToList())
                {
                    Label label = new Label();

                    label.desc = gblabel;

                    lab.Add(label);
                }

                labs.labels = lab;

                if (labs != null)
                {
                    UpdateLists(labs);
                    ReturnOnDrops();
                }
            }
            else
            {
                androidAllUseClass.showMessagePopUp(this, "Sem labels disponíveis", fullEvent.labels);
            }
        }

        /// <summary>
        /// Builds the nine option strings in the same order as dropDownMenus; UpdateAllDrops and
        /// Spi_ItemSelected depend on these positions.
        /// </summary>
        void ReturnOnDrops()
        {
            All_Drops drrs = new All_Drops();
            drrs.drops = new List<Drop>();

            Drop drp1 = new Drop();

            drp1.opt = fullEvent.drop3;

            drrs.drops.Add(drp1);

            Drop drp2 = new Drop();

            drp2.opt = fullEvent.drop6;


            drrs.drops.Add(drp2);

            Drop drp3 = new Drop();

            drp3.opt = fullEvent.drop7;


            drrs.drops.Add(drp3);

            Drop drp4 = new Drop();

            drp4.opt = fullEvent.drop8;


            drrs.drops.Add(drp4);

            Drop drp5 = new Drop();

            drp5.opt = fullEvent.drop9;


            drrs.drops.Add(drp5);

            Drop drp6 = new Drop();

            drp6.opt = fullEvent.drop13;


            drrs.drops.Add(drp6);

            Drop drp7 = new Drop();

            drp7.opt = fullEvent.drop16;


            drrs.drops.Add(drp7);

            Drop drp8 = new Drop();

            drp8.opt = fullEvent.drop19;



            drrs.drops.Add(drp8);

            Drop drp9 = new Drop();

            drp9.opt = fullEvent.drop20;

            drrs.drops.Add(drp9);


            if (drrs != null)
            {
                someDrops = drrs;
            }

            UpdateAllDrops(drrs);
        }

        /// <summary>
        /// Gives each spinner its options by splitting its string on '#' and cutting every option
        /// at the first '(', so "Item(12)" shows as "Item". The first option also becomes the
        /// spinner's caption text. index advances even for empty strings, so positions stay
        /// aligned. Any exception stops the loop silently, leaving the remaining spinners
        /// unchanged.
        /// </summary>
        void UpdateAllDrops(All_Drops drps)
        {
            int index = 0;
            try
            {
                foreach (var dr in drps.drops)
                {
                    if (!string.IsNullOrEmpty(dr.opt))
                    {
                        var thDrps = dr.opt.Split('#');

                        // Only the first drop is filtered per user: options tagged "(userId)" or
                        // "(0)" are kept. For example, with user 7, "A(0)#B(7)#C(9)" gives A and
                        // B.
                        if (index == 0)
                        {
                            var getWord = "(" + MainActivity.userId + ")";

                            thDrps = thDrps.Where(e => e.Contains(getWord) || e.Contains("(0)")).ToArray();

                            for (int i = 0; i < thDrps.Length; i++)
                            {
                                thDrps[i] = thDrps[i].Replace("(0)", "");
                                thDrps[i] = thDrps[i].Replace(getWord, "");
                            }
                        }

                        for (int i = 0; i < thDrps.Count(); i++)
                        {
                            try
                            {
                                thDrps[i] = thDrps[i].Split("(")[0];
                            }
                            catch
                            {
                                thDrps[i] = thDrps[i];
                            }
                        }

                        var someAdapter = new ArrayAdapter<string>(this, Resource.Layout.spinner_item, thDrps);
                        dropDownMenus[index].Adapter = someAdapter;

                        switch (index)
                        {
                            case 0:
                                FindViewById<TextView>(Resource.Id.txtLab3).Text = thDrps[0];
                                break;
                            case 1:
                                FindViewById<TextView>(Resource.Id.txtLab6).Text = thDrps[0];
                                break;
                            case 2:
                                FindViewById<TextView>(Resource.Id.txtLab7).Text = thDrps[0];
                                break;
                            case 3:
                                FindViewById<TextView>(Resource.Id.txtLab8).Text = thDrps[0];
                                break;
                            case 4:
                                FindViewById<TextView>(Resource.Id.txtLab9).Text = thDrps[0];
                                break;
                            case 5:
                                FindViewById<TextView>(Resource.Id.txtLab12).Text = thDrps[0];
                                break;
                            case 6:
                                FindViewById<TextView>(Resource.Id.txtLab14).Text = thDrps[0];
                                break;
                            case 7:
                                FindViewById<TextView>(Resource.Id.txvLab15).Text = thDrps[0];
                                break;
                            case 8:
                                FindViewById<TextView>(Resource.Id.txtLab16).Text = thDrps[0];
                                break;
                        }
                    }
                    index++;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Puts label texts into the text fields' hints in textsLabels order, and copies a hint to
        /// its caption view only if it is longer than 3 characters. Spinner TransitionNames receive
        /// the drop strings here; OnlySetViews later overwrites them for enabled spinners.
        /// </summary>
        void UpdateLabels(List<Label> lbls, List<Label> dropDownLbls)
        {
            int count = 0;

            int drpcount = 0;
            foreach (var lb in lbls)
            {
                textsLabels[count].Hint = lb.desc;

                if (!string.IsNullOrEmpty(textsLabels[count].Hint) && textsLabels[count].Hint.Length > 3)
                {
                    switch (count)
                    {
                        case 0:
                            FindViewById<TextView>(Resource.Id.txvLab1).Text = textsLabels[count].Hint;
                            break;
                        case 1:
                            FindViewById<TextView>(Resource.Id.txvLab2).Text = textsLabels[count].Hint;
                            break;
                        case 2:
                            FindViewById<TextView>(Resource.Id.txvLab4).Text = textsLabels[count].Hint;
                            break;
                        case 3:
                            FindViewById<TextView>(Resource.Id.txvLab5).Text = textsLabels[count].Hint;
                            break;
                        case 4:
                            FindViewById<TextView>(Resource.Id.txvLab10).Text = textsLabels[count].Hint;
                            break;
                        case 5:
                            FindViewById<TextView>(Resource.Id.textView6).Text = textsLabels[count].Hint;
                            break;
                        case 6:
                            FindViewById<TextView>(Resource.Id.txvLab11).Text = textsLabels[count].Hint;
                            break;
                        case 7:
                            FindViewById<TextView>(Resource.Id.txvLab13).Text = textsLabels[count].Hint;
                            break;
                        case 8:
                            FindViewById<TextView>(Resource.Id.textView8).Text = textsLabels[count].Hint;
                            break;
                        case 9:
                            FindViewById<TextView>(Resource.Id.txvLab7).Text = textsLabels[count].Hint;
                            break;
                        case 10:
                            FindViewById<TextView>(Resource.Id.txvLab8).Text = textsLabels[count].Hint;
                            break;

                    }
                }

                count++;
            }

            foreach (var lb2 in dropDownLbls)
            {
                dropDownMenus[drpcount].TransitionName = lb2.desc;

                drpcount++;
            }
        }

        /// <summary>
        /// Needs at least 20 labels, one per field. Positions 0, 1, 3, 4, 9, 10, 11, 13, 14, 16 and
        /// 17 are text fields, in textsLabels order. Positions 2, 5, 6, 7, 8, 12, 15, 18 and 19 are
        /// spinners, whose descriptions are replaced by the matching drop strings. With fewer
        /// labels, a popup shows the count and nothing is applied.
        /// </summary>
        void UpdateLists(AllLabels lbls)
        {
            if (lbls.labels.Count() > 19)
            {
                List<Label> lbLista = new List<Label>();
                List<Label> lbDropList = new List<Label>();

                lbLista.Add(lbls.labels[0]);
                lbLista.Add(lbls.labels[1]);
                lbLista.Add(lbls.labels[3]);
                lbLista.Add(lbls.labels[4]);
                lbLista.Add(lbls.labels[9]);
                lbLista.Add(lbls.labels[10]);
                lbLista.Add(lbls.labels[11]);
                lbLista.Add(lbls.labels[13]);
                lbLista.Add(lbls.labels[14]);
                lbLista.Add(lbls.labels[16]);
                lbLista.Add(lbls.labels[17]);



                lbls.labels[2].desc = fullEvent.drop3;
                lbls.labels[5].desc = fullEvent.drop6;
                lbls.labels[6].desc = fullEvent.drop7;
                lbls.labels[7].desc = fullEvent.drop8;
                lbls.labels[8].desc = fullEvent.drop9;
                lbls.labels[12].desc = fullEvent.drop13;
                lbls.labels[15].desc = fullEvent.drop16;
                lbls.labels[18].desc = fullEvent.drop19;
                lbls.labels[19].desc = fullEvent.drop20;

                lbDropList.Add(lbls.labels[2]);
                lbDropList.Add(lbls.labels[5]);
                lbDropList.Add(lbls.labels[6]);
                lbDropList.Add(lbls.labels[7]);
                lbDropList.Add(lbls.labels[8]);
                lbDropList.Add(lbls.labels[12]);
                lbDropList.Add(lbls.labels[15]);
                lbDropList.Add(lbls.labels[18]);
                lbDropList.Add(lbls.labels[19]);

                UpdateLabels(lbLista, lbDropList);
            }
            else
            {
                androidAllUseClass.showMessagePopUp(this, "Nao foi encontrado 20 parametros ", lbls.labels.Count.ToString());
            }
        }
    }
}
