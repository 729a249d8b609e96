/*
 * Shows a checklist of quiz items for one event, sends the answers to the server as one GET query,
 * and covers the screen with a random image after an idle period. OnCreate reads the event id,
 * name and link id from the intent, then loads the button labels and the items from Realm
 * (ReturnOnQuiz calls ReturnOn, which calls UpdateList), and starts a one-second timer. The timer
 * counts idle seconds, which touches and focus changes reset; once the count reaches
 * SignInAndLogin.timeToWait it shows the overlay. Sending clears the user's stored event, then
 * finishes, shows the server's error, or stores the URL in Realm when the request throws.
 */
using Android.App;
using Android.OS;
using Xamarin.Essentials;
using Android.Views;
using System;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;
using Realms;
using FCMNotifications.Models;
using Newtonsoft.Json;
using FCMNotifications.Controllers;
using System.Net.Http;
using System.Timers;
using Android.Content;
using System.Net.Sockets;

namespace FCMNotifications
{
    [Activity(Label = "CheckListActivityActivity", Theme = "@style/AppTheme.NoActionBar")]
    public class CheckListActivityActivity : Activity
    {
        /// <summary>
        /// Answers in the same order as the items shown; SendQuiz pairs the answer at position n
        /// with the item id at position n of someLabels.quiz1.
        /// </summary>
        public static List<QuizReaction> quizQuestion;
        public static string savedFormsOptions;
        /// <summary>
        /// Set to false after the first press, so one screen sends at most once.
        /// </summary>
        bool notSended = true;
        /// <summary>
        /// Button labels of the current project; UpdateList reads it to size the label array, so it
        /// must be loaded before the items.
        /// </summary>
        lblsQuiz quizOptionsFromBtns;
        private ListView lstQuizCheckList;
        /// <summary>
        /// Checklist items of the current project; SendQuiz takes their ids by position.
        /// </summary>
        Quiz1Alternatives someLabels;

        private string eventId;
        private string eventName;
        private string ligationStr;
        public static bool reloadChoices = false;
        System.Timers.Timer timmingWait;
        /// <summary>
        /// Seconds since the last touch or focus change; the timer raises it and the input handlers
        /// set it back to 0.
        /// </summary>
        int waitTimeCount;
        /// <summary>
        /// True while the overlay is up, so later ticks don't pick a new image every second.
        /// </summary>
        bool areWaiting;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Missing extras fall back to a fixed text, which SendQuiz then puts into the URL.
            eventId = Intent.GetStringExtra("MyData") ?? "Data not available";
            eventName = Intent.GetStringExtra("eventName") ?? "Data not available";
            ligationStr = Intent.GetStringExtra("outId") ?? "Data not available";

            // Keeps the screen on; the sticky immersive flags let the system bars show only
            // briefly after a swipe.
            Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);

            var visibility = (int)Window.DecorView.SystemUiVisibility;
            visibility |= (int)SystemUiFlags.LowProfile;
            visibility |= (int)SystemUiFlags.Fullscreen;
            visibility |= (int)SystemUiFlags.HideNavigation;
            visibility |= (int)SystemUiFlags.ImmersiveSticky;
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)visibility;
            SetContentView(Resource.Layout.activity_check_list);
            quizQuestion = new List<QuizReaction>();
            lstQuizCheckList = FindViewById<ListView>(Resource.Id.listViewCheckList);
            // Labels must be loaded before ReturnOn builds the adapter, which is why the item load
            // is chained inside ReturnOnQuiz.
            ReturnOnQuiz();
            TableBottomBar();
            savedFormsOptions = "";
            // System.Timers.Timer raises Elapsed on a pool thread, so the handler touches views
            // only through RunOnUiThread.
            timmingWait = new System.Timers.Timer();
            timmingWait.Interval = 1000;
            timmingWait.Elapsed += TimmingWait_Elapsed;
            timmingWait.Start();
            // A touch on the main area only resets the count, while a touch on the overlay also
            // hides it.
            FindViewById<RelativeLayout>(Resource.Id.btnScreenDeselecteByUser).Touch += Screen_Touch;
            FindViewById<RelativeLayout>(Resource.Id.btnScreenImages).Touch += IdleScreen_Touch;
        }

        protected override void OnDestroy()
        {
            // Stopping the timer here keeps Elapsed from running against the views of a destroyed
            // activity.
            timmingWait.Stop();
            timmingWait.Dispose();
            base.OnDestroy();
        }

        /// <summary>
        /// Any focus change counts as activity: it resets the idle counter and hides the
        /// screensaver overlay, which the timer may then show again.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            waitTimeCount = 0;
            FindViewById<RelativeLayout>(Resource.Id.btnScreenImages).Visibility = ViewStates.Gone;
            areWaiting = false;
            // Another screen sets this static flag; only the items are reloaded, the button labels
            // stay as loaded in OnCreate.
            if (reloadChoices == true)
            {
                ReturnOn();
                reloadChoices = false;
            }
            base.OnWindowFocusChanged(hasFocus);
        }

        private void IdleScreen_Touch(object sender, View.TouchEventArgs e)
        {
            
            // Only the Down action counts, so one tap hides the overlay once instead of once per
            // move event.
            if (e.Event.Action == MotionEventActions.Down)
            {
                 waitTimeCount = 0;
                FindViewById<RelativeLayout>(Resource.Id.btnScreenImages).Visibility = ViewStates.Gone;
                areWaiting = false;
            }
        }

        private void Screen_Touch(object sender, View.TouchEventArgs e)
        {
            waitTimeCount = 0;
        }

        private void TimmingWait_Elapsed(object sender, ElapsedEventArgs e)
        {
            waitTimeCount++;
            // The shared setting is raised to at least 5 seconds and written back; with timeToWait
            // 3 it becomes 5 and the overlay shows on the fifth tick.
            if (SignInAndLogin.timeToWait < 5)
            {
                SignInAndLogin.timeToWait = 5;
            }
            // Every tick past the threshold enters here; areWaiting keeps the overlay from being
            // redrawn.
            if (waitTimeCount >= SignInAndLogin.timeToWait)
            {
                RunOnUiThread(() =>
                {
                    if (areWaiting == false)
                    {
                        FindViewById<RelativeLayout>(Resource.Id.btnScreenImages).Visibility = ViewStates.Visible;
                        Random random = new Random();
                        // Next(1, 6) excludes 6, so the value is 1 to 5 and the default case is
                        // not reached.
                        int randomValue = random.Next(1, 6);
                        // All five images are hidden first, so exactly one is visible after the
                        // switch.
                        FindViewById<ImageView>(Resource.Id.btnScreen1).Visibility = ViewStates.Gone;
                        FindViewById<ImageView>(Resource.Id.btnScreen2).Visibility = ViewStates.Gone;
                        FindViewById<ImageView>(Resource.Id.btnScreen3).Visibility = ViewStates.Gone;
                        FindViewById<ImageView>(Resource.Id.btnScreen4).Visibility = ViewStates.Gone;
                        FindViewById<ImageView>(Resource.Id.btnScreen5).Visibility = ViewStates.Gone;
                        switch (randomValue)
                        {
                            case 1:
                                FindViewById<ImageView>(Resource.Id.btnScreen1).Visibility = ViewStates.Visible;
                                break;
                            case 2:
                                FindViewById<ImageView>(Resource.Id.btnScreen2).Visibility = ViewStates.Visible;
                                break;
                            case 3:
                                FindViewById<ImageView>(Resource.Id.btnScreen3).Visibility = ViewStates.Visible;
                                break;
                            case 4:
                                FindViewById<ImageView>(Resource.Id.btnScreen4).Visibility = ViewStates.Visible;
                                break;
                            case 5:
                                FindViewById<ImageView>(Resource.Id.btnScreen5).Visibility = ViewStates.Visible;
                                break;
                            default:
                                break;
                        }
                        areWaiting = true;
                    }
                });
            }
        }

        private void TableBottomBar()
        {
            FindViewById<ImageButton>(Resource.Id.btnReturn).Click += Return_Click;
            FindViewById<ImageButton>(Resource.Id.btnSend).Click += Send_Click;
            FindViewById<ImageButton>(Resource.Id.btnLogOff).Click += LogOff_Click;
        }

        private void LogOff_Click(object sender, EventArgs e)
        {
            // Closes the main and sign-in tasks and opens a fresh sign-in screen.
            MainActivity.ctx.FinishAndRemoveTask();
            SignInAndLogin.login.FinishAndRemoveTask();
            StartActivity(typeof(SignInAndLogin));
            Finish();
        }

        private void Send_Click(object sender, EventArgs e)
        {
            // The button disappears at once, so it can't be pressed again while the request is
            // running.
            FindViewById<ImageButton>(Resource.Id.btnSend).Visibility = ViewStates.Gone;
            if (notSended)
            {
                SendQuiz();
            }
            notSended = false;
        }

        private void Return_Click(object sender, EventArgs e)
        {
            Finish();
        }

        /// <summary>
        /// Clears the current user's event in the user list, which Realm holds as one JSON string
        /// in a single AllUsersSTRING row. The user is removed and added again, so it moves to the
        /// end of the list. The write replaces the whole row. Nothing happens when no JSON is
        /// stored or the user is not in it. MainActivity.useridevento is set to 0 and
        /// MainActivity.reloadChoices to true.
        /// </summary>
        private void SaveUser() {
            Realm _realm = Realm.GetInstance();
            var stringForSave = _realm.All<AllUsersSTRING>();
            if (stringForSave.FirstOrDefault() != null)
            {
                var obj = JsonConvert.DeserializeObject<AllUsersGet>(stringForSave.FirstOrDefault().AllJSON);
                var lookForUserToChangeDevice = obj.Users.Where(e => e.id == MainActivity.userId).FirstOrDefault();
                if (lookForUserToChangeDevice != null)
                {
                    _realm = Realm.GetInstance();
                    _realm.Write(() =>
                    {
                        obj.Users.Remove(lookForUserToChangeDevice);
                        lookForUserToChangeDevice.idevento = 0;
                        MainActivity.useridevento = 0;
                        MainActivity.reloadChoices = true;
                        obj.Users.Add(lookForUserToChangeDevice);
                        // RemoveAll followed by Add leaves exactly one AllUsersSTRING row.
                        _realm.RemoveAll<AllUsersSTRING>();
                        var someObj = new AllUsersSTRING { AllJSON = JsonConvert.SerializeObject(obj) };
                        _realm.Add(someObj, false);
                    });
                }
            }
        }

        private async void SendQuiz()
        {
            NetworkREST networkREST = new NetworkREST();
            // The shared logoff counter is set to zero before the request.
            MainActivity.setMessagesAtCurrentTime.currentTimeLogoff = 0;
            // The date is written in the current culture's format and escaped; the user id, device
            // id and coordinates are added unescaped.
            string Url = "insert.asp?pwd=YOUR_API_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + GeneralAppInfo.DeviceId + "&dt=" + Uri.EscapeDataString(DateTime.Now.ToString()) + "&evento=" + Uri.EscapeDataString(eventId) + "&lat=" + GeneralAppInfo.lat + "&lon=" + GeneralAppInfo.longt + "&nid=" + Uri.EscapeDataString(ligationStr) + "&quiz1_id=";
            string id_quizes = "";
            string id_quizes_op = "";
            int count = 0;
            // Answers beyond the item count are skipped: with 3 answers and 2 items the lists
            // become "id0*id1*" and "a0*a1*".
            foreach (var a in quizQuestion)
            {
                if (count < someLabels.quiz1.Count)
                {
                    id_quizes += someLabels.quiz1[count].id + "*";
                    id_quizes_op += a.QuestionAnswer.ToString() + "*";
                }
                count++;
            }

            // The text box content is escaped and appended to quiz1_id after a '+', while the
            // '*'-joined lists are added raw.
            Url += id_quizes + "+" + Uri.EscapeDataString(FindViewById<TextView>(Resource.Id.txtBox).Text ?? string.Empty) + "&quiz1_op=" + id_quizes_op;
            // MainActivity's last-event label is updated before the server answers.
            MainActivity.lastEvent.Text = eventName + "  Feito em: " + DateTime.Now.ToString();
            try
            {
                // This runs before the request, so the event is cleared even when the send fails;
                // a Realm error here also lands in the outer catch and queues the URL.
                SaveUser();
                HttpResponseMessage responseFromAPI = await networkREST.GetFromServer("GET", Url, this);
                if (responseFromAPI.IsSuccessStatusCode)
                {
                    try
                    {
                       
                        var messageError = JsonConvert.DeserializeObject<MessageError>(await responseFromAPI.Content.ReadAsStringAsync());
                        // An error text of "V" counts as no error; any other non-empty text is
                        // shown, and the screen closes with the dialog.
                        if (messageError != null && messageError.error != null && (!String.IsNullOrEmpty(messageError.error)
                            && messageError.error != "" && messageError.error != "V"))
                        {
                            AlertDialog(messageError.error);
                            return;
                        }
                        Finish();
                    }
                    catch
                    {
                        // A body that doesn't parse as MessageError is treated as success.
                        Finish();
                    }
                }
                else
                {                    
                    try
                    {
                        // A null result throws on the next line and lands in the catch, which only
                        // finishes.
                        var messageError = JsonConvert.DeserializeObject<MessageError>(await responseFromAPI.Content.ReadAsStringAsync());
                        if (messageError.error != null && (!String.IsNullOrEmpty(messageError.error)
                            && messageError.error != "" && messageError.error != "V"))
                        {
                            AlertDialog(messageError.error);
                            return;
                        }
                        Finish();
                    }
                    catch
                    { Finish(); }
                }
            }
            catch (Exception)
            { 
                // When the request throws, the full URL is stored as a DBRequests row; a failure
                // to store is ignored, and the screen closes either way.
                try
                {

                    Realm _realm = Realm.GetInstance();
                    _realm.Write(() =>
                    {
                        var DbRequest = new DBRequests { URLRequest = Url };
                        _realm.Add(DbRequest, false);
                    });
                }
                catch { }
                Finish();
            }
        }

        private void AlertDialog(string msg)
        {
            // Each way out of the dialog (OK, dismiss or cancel) finishes the activity.
            var builder = new Android.App.AlertDialog.Builder(this);
            builder.NothingSelected += Builder_NothingSelected;
            builder.SetMessage(msg).SetPositiveButton("OK", (senderAlert, args) =>
            { Finish();
            });
            var dialog = builder.Create();
            dialog.DismissEvent += Dialog_DismissEvent;
            dialog.CancelEvent += Dialog_CancelEvent;
            dialog.Show();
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

        private void ReturnOn()
        {
            // Reads the stored checklist JSON, keeps the items whose prj matches MainActivity.prj
            // and rebuilds the adapter; parse errors are swallowed and leave the list as it was.
            Realm rrm = Realm.GetInstance();
            var stringJSON = rrm.All<CheckListingSave>();
            if (stringJSON.FirstOrDefault() != null)
            {
                try
                {
                    someLabels = JsonConvert.DeserializeObject<Quiz1Alternatives>(stringJSON.FirstOrDefault().JSONSave);
                    someLabels.quiz1 = someLabels.quiz1.Where(e => e.prj == MainActivity.prj).ToList();
                    if (someLabels != null)
                    {
                        UpdateList(someLabels);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Joins the answers as "answer+box,"; answers (1,"x") and (2,"") give "1+x,2+,".
        /// </summary>
        public static void SaveSequences()
        {
            string saveForms = string.Empty;
            foreach (QuizReaction q in quizQuestion) {
                saveForms += q.QuestionAnswer + "+" + q.QuestionBox + ",";
            }
            ModifyDBEventsSavesForms(saveForms);
        }

        public static void ModifyDBEventsSavesForms(string strSaveTexts)
        {
        }

        public static void CreateAEntry(string strSaveTexts)
        {
        }

        private void PutSaved()
        {
        }

        private void ReturnOnQuiz()
        {
            // The items are loaded only after the labels parse, so without stored labels the list
            // stays empty.
            Realm rrm = Realm.GetInstance();
            var stringJSON = rrm.All<SaveLabelsQuiz>();
            if (stringJSON.FirstOrDefault() != null)
            {
                try
                {
                    quizOptionsFromBtns = JsonConvert.DeserializeObject<lblsQuiz>(stringJSON.FirstOrDefault().JSONSave);
                    quizOptionsFromBtns.labelsq1 = quizOptionsFromBtns.labelsq1.Where(e => e.prj == MainActivity.prj).ToList();
                    if (quizOptionsFromBtns != null)
                    {
                        ReturnOn();
                    }
                }
                catch { }
            }
        }

        private void UpdateList(Quiz1Alternatives quizzes)
        {
            // Both arrays are sized exactly to their lists; button labels are passed to
            // CellAdapterCheckList first and item texts second.
            string[] saveLabels = new string[quizzes.quiz1.Count];
            string[] saveLabelsBtn = new string[quizOptionsFromBtns.labelsq1.Count];
            // If copying the labels fails partway, the remaining entries stay null and the adapter
            // is still built.
            try
            {
                int t = 0;
                foreach (Labelsq1 l in quizOptionsFromBtns.labelsq1)
                {
                    saveLabelsBtn[t] = l.desc;
                    t++;
                }
            }
            catch { }
            int count = 0;
            foreach (Quiz1 q in quizzes.quiz1)
            {
                saveLabels[count] = q.desc;
                count++;
            }
            CellAdapterCheckList cellAdapterCheckList = new CellAdapterCheckList(this, saveLabelsBtn, saveLabels);

            lstQuizCheckList.Adapter = cellAdapterCheckList;
        }
    }
    
}
