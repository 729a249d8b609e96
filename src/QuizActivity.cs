/*
 * Runs a multiple-choice quiz that is loaded from a locally stored JSON record. It shows one
 * question at a time in a WebView with up to three visible choices, then submits all answers in
 * one GET request at the end. ReturnOn parses and filters the quiz, and UpdateList copies it into
 * parallel arrays. SetOptions then steps through those arrays, gated by CanPASS, which a choice
 * click sets and each advance clears. Chosen options build up in positionOption until SendQuiz
 * sends the request, resets the user's stored event and closes the activity, while a one-second
 * timer shows a random overlay image after enough idle seconds.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using FCMNotifications.Controllers;
using FCMNotifications.Models;
using Newtonsoft.Json;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Timers;

namespace FCMNotifications
{
    [Activity(Label = "QuizActivity", Theme = "@style/AppTheme.NoActionBar")]
    public class QuizActivity : Activity
    {
        /// <summary>
        /// Five choice buttons. Only the first three get text and are made visible by
        /// StartNewQuestion.
        /// </summary>
        public RadioButton btnChoiceOne;
        public RadioButton btnChoiceTwo;
        public RadioButton btnChoiceThree;
        public RadioButton btnChoiceFour;
        public RadioButton btnChoiceFive;
        /// <summary>
        /// Number of the last clicked choice, 1 to 5. It stays 0 until a choice is clicked, and
        /// that 0 is what SetOptions records when the first question is shown.
        /// </summary>
        public int choosedOption;

        public WebView QuestionAsk { get; private set; }

        /// <summary>
        /// Parallel arrays filled by UpdateList, one slot per quiz question: the question HTML and
        /// its three option texts.
        /// </summary>
        string[] strDesc;
        string[] strOpt;
        string[] strOpt2;
        string[] strOpt3;
        /// <summary>
        /// Index of the next question to show, which equals the number already shown.
        /// </summary>
        int currentQuestionIndex;
        /// <summary>
        /// Gate for advancing. ReturnOn sets it after loading a quiz, and clicks on choices one to
        /// three set it. Each advance clears it, and so do the Next and refresh handlers.
        /// </summary>
        bool CanPASS = false;

        /// <summary>
        /// Choice recorded at each advance, one entry per question shown. The first entry is the 0
        /// recorded when question 0 is displayed, so each later entry answers the question before
        /// it.
        /// </summary>
        public List<int> positionOption = new List<int>();

        public string eventId;
        string ligationStr = "";
        string eventName = "";

        public Quiz2List QuizTotal { get; private set; }
        /// <summary>
        /// Static so that the static Realm helpers can use it. ReturnOn sets it to the id of the
        /// first filtered question.
        /// </summary>
        public static string IdQuiz { get; private set; }

        /// <summary>
        /// Static flag read on a focus change. When set, the quiz is reloaded and the flag is
        /// cleared.
        /// </summary>
        public static bool reloadChoices = false;

        /// <summary>
        /// Idle timer state. waitTimeCount counts seconds since the last touch or focus change, and
        /// areWaiting marks that the overlay is already showing, so a new image is not picked every
        /// tick.
        /// </summary>
        System.Timers.Timer timmingWait;
        int waitTimeCount = 0;
        bool areWaiting = false;

        /// <summary>
        /// Ensures SendQuiz runs at most once, even if Next is pressed again after the last
        /// question.
        /// </summary>
        bool haveSent = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A missing extra falls back to a placeholder text. eventId and ligationStr are then
            // sent as they are in the quiz request, and eventName is shown on the main screen.
            eventId = Intent.GetStringExtra("MyData") ?? "Data not available";
            ligationStr = Intent.GetStringExtra("outId") ?? "Data not available";
            eventName = Intent.GetStringExtra("eventName") ?? "Data not available";

            // Keeps the screen on and hides the system bars in sticky immersive mode, so the bars
            // reappear only briefly after a swipe.
            Window.SetFlags(Android.Views.WindowManagerFlags.KeepScreenOn,
                    Android.Views.WindowManagerFlags.KeepScreenOn);

            var uiOptions = (int)Window.DecorView.SystemUiVisibility;
            uiOptions |= (int)Android.Views.SystemUiFlags.LowProfile;
            uiOptions |= (int)Android.Views.SystemUiFlags.Fullscreen;
            uiOptions |= (int)Android.Views.SystemUiFlags.HideNavigation;
            uiOptions |= (int)Android.Views.SystemUiFlags.ImmersiveSticky;
            Window.DecorView.SystemUiVisibility = (Android.Views.StatusBarVisibility)uiOptions;

            SetContentView(Resource.Layout.activity_Quiz);

            QuestionAsk = FindViewById<WebView>(Resource.Id.Question);

            btnChoiceOne = FindViewById<RadioButton>(Resource.Id.btnChoiceOne);
            btnChoiceTwo = FindViewById<RadioButton>(Resource.Id.btnChoiceTwo);
            btnChoiceThree = FindViewById<RadioButton>(Resource.Id.btnChoiceThree);
            btnChoiceFour = FindViewById<RadioButton>(Resource.Id.btnChoiceFour);
            btnChoiceFive = FindViewById<RadioButton>(Resource.Id.btnChoiceFive);

            Button btnNext = FindViewById<Button>(Resource.Id.btnNext);
            btnNext.Click += BtnNext_Click;
            btnChoiceOne.Click += BtnChoiceOne_Click;
            btnChoiceTwo.Click += BtnChoiceTwo_Click;
            btnChoiceThree.Click += BtnChoiceThree_Click;
            btnChoiceFour.Click += BtnChoiceFour_Click;
            btnChoiceFive.Click += BtnChoiceFive_Click;

            // Loads the quiz before the timer starts. Through UpdateList this also shows the first
            // question.
            ReturnOn();

            TableBottomBar();

            // Elapsed fires on a thread-pool thread every second, so the handler switches to the
            // UI thread before touching views.
            timmingWait = new System.Timers.Timer();
            timmingWait.Interval = 1000;
            timmingWait.Elapsed += TimmingWait_Elapsed;
            timmingWait.Start();

            // Touches on the main layout only reset the idle count, while touches on the overlay
            // also hide it.
            RelativeLayout activityMainLayout = FindViewById<RelativeLayout>(Resource.Id.SignInRe);
            activityMainLayout.Touch += Screen_Touch;

            RelativeLayout adRelative = FindViewById<RelativeLayout>(Resource.Id.ADRelative);
            adRelative.Touch += IdleScreen_Touch;
        }

        protected override void OnDestroy()
        {
            // Stops the timer so that Elapsed no longer posts UI work for a destroyed activity.
            timmingWait.Stop();
            timmingWait.Dispose();
            base.OnDestroy();
        }

        /// <summary>
        /// Any focus change, gained or lost, counts as activity: it resets the idle count and hides
        /// the overlay. It also reloads the quiz when another screen has set reloadChoices.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            waitTimeCount = 0;

            FindViewById<RelativeLayout>(Resource.Id.ADRelative).Visibility = Android.Views.ViewStates.Gone;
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
            // Only the press counts, so one gesture resets the idle state once.
            if (e.Event.Action == Android.Views.MotionEventActions.Down)
            {
                waitTimeCount = 0;
                FindViewById<RelativeLayout>(Resource.Id.ADRelative).Visibility = Android.Views.ViewStates.Gone;
                areWaiting = false;
            }
        }

        private void Screen_Touch(object sender, View.TouchEventArgs e)
        {
            waitTimeCount = 0;
        }

        /// <summary>
        /// Runs once per second off the UI thread. The shared timeToWait is raised to at least 5,
        /// so the overlay appears after 5 idle seconds at the earliest. With timeToWait at 10, it
        /// appears on the tenth tick.
        /// </summary>
        private void TimmingWait_Elapsed(object sender, ElapsedEventArgs e)
        {
            waitTimeCount++;

            if (SignInAndLogin.timeToWait < 5)
                SignInAndLogin.timeToWait = 5;

            if (waitTimeCount >= SignInAndLogin.timeToWait)
            {
                RunOnUiThread(() =>
                {
                    if (!areWaiting)
                    {
                        FindViewById<RelativeLayout>(Resource.Id.ADRelative).Visibility = Android.Views.ViewStates.Visible;

                        Random rnd = new Random();
                        // Next's upper bound is exclusive, so answerR is 1 to 5, one case per
                        // image. All five images are hidden first, so only the picked one shows.
                        int answerR = rnd.Next(1, 6);

                        FindViewById<ImageView>(Resource.Id.ADASolvono).Visibility = Android.Views.ViewStates.Gone;
                        FindViewById<ImageView>(Resource.Id.ADMarco).Visibility = Android.Views.ViewStates.Gone;
                        FindViewById<ImageView>(Resource.Id.ADMarco1).Visibility = Android.Views.ViewStates.Gone;
                        FindViewById<ImageView>(Resource.Id.ADMarco2).Visibility = Android.Views.ViewStates.Gone;
                        FindViewById<ImageView>(Resource.Id.ADWatts).Visibility = Android.Views.ViewStates.Gone;

                        switch (answerR)
                        {
                            case 1:
                                FindViewById<ImageView>(Resource.Id.ADASolvono).Visibility = Android.Views.ViewStates.Visible;
                                break;
                            case 2:
                                FindViewById<ImageView>(Resource.Id.ADMarco).Visibility = Android.Views.ViewStates.Visible;
                                break;
                            case 3:
                                FindViewById<ImageView>(Resource.Id.ADMarco1).Visibility = Android.Views.ViewStates.Visible;
                                break;
                            case 4:
                                FindViewById<ImageView>(Resource.Id.ADMarco2).Visibility = Android.Views.ViewStates.Visible;
                                break;
                            case 5:
                                FindViewById<ImageView>(Resource.Id.ADWatts).Visibility = Android.Views.ViewStates.Visible;
                                break;
                        }
                        // Later ticks keep counting but skip this block until a touch or focus
                        // change clears areWaiting.
                        areWaiting = true;
                    }
                });
            }
        }

        void TableBottomBar()
        {
            FindViewById<ImageButton>(Resource.Id.menu).Click += Menu_Click;
            FindViewById<ImageButton>(Resource.Id.refreshEvent).Click += RefreshEvent_Click;
            FindViewById<ImageButton>(Resource.Id.buttonLogout2).Click += LogOff_Click;
        }

        /// <summary>
        /// Closes the main and sign-in tasks, then opens a fresh sign-in screen and closes this
        /// one. Both static references must be set, or this throws.
        /// </summary>
        private void LogOff_Click(object sender, EventArgs e)
        {
            MainActivity.ctx.FinishAndRemoveTask();
            SignInAndLogin.login.FinishAndRemoveTask();
            StartActivity(typeof(SignInAndLogin));
            Finish();
        }

        /// <summary>
        /// Does the same as Next: it advances if a choice was made, or shows the prompt otherwise.
        /// It then clears the gate and all checks.
        /// </summary>
        private void RefreshEvent_Click(object sender, EventArgs e)
        {
            SetOptions();
            CanPASS = false;
            UpdateChecks(null);
        }

        private void Menu_Click(object sender, EventArgs e)
        {
            Finish();
            MainActivity.ctx.FinishAndRemoveTask();
            StartActivity(typeof(MainActivity));
        }

        /// <summary>
        /// CanPASS and the checks are cleared after SetOptions, so the next question needs a fresh
        /// click even when SetOptions only showed the prompt.
        /// </summary>
        private void BtnNext_Click(object sender, EventArgs e)
        {
            SetOptions();
            CanPASS = false;
            UpdateChecks(null);
        }

        /// <summary>
        /// When CanPASS is set, shows question currentQuestionIndex and records choosedOption for
        /// the previous one; past the last question, it sends the answers once. Example with 3
        /// questions: the call from UpdateList shows question 0 and records 0, clicks then advance
        /// to questions 1 and 2, and the next press after question 2 calls SendQuiz. Without
        /// CanPASS it only shows a popup asking for a choice.
        /// </summary>
        void SetOptions()
        {
            if (CanPASS)
            {
                if (currentQuestionIndex < strDesc.Length)
                {
                    string[] strOps = { strOpt[currentQuestionIndex], strOpt2[currentQuestionIndex], strOpt3[currentQuestionIndex] };
                    StartNewQuestion(strOps);
                    QuestionAsk.LoadData(strDesc[currentQuestionIndex], "text/html", null);
                    currentQuestionIndex += 1;
                    CanPASS = false;
                    // Recorded after the move, so this is the answer to the question that was just
                    // replaced.
                    positionOption.Add(choosedOption);
                }
                else if (!haveSent)
                {
                    SendQuiz();
                    haveSent = true;
                }
            }
            else
            {
                androidAllUseClass.showMessagePopUp(this, "Ops !", "Escolha uma das alternativas");
            }
        }


        /// <summary>
        /// Shows one button per option text, by position. Buttons four and five are not touched
        /// here and keep the visibility the layout gives them.
        /// </summary>
        void StartNewQuestion(string[] Questions)
        {
            for (int i = 0; i < Questions.Length; i++)
            {
                switch (i)
                {
                    case 0:
                        {
                            btnChoiceOne.Visibility = Android.Views.ViewStates.Visible;
                            btnChoiceOne.Text = Questions[i];
                            break;
                        }
                    case 1:
                        {
                            btnChoiceTwo.Visibility = Android.Views.ViewStates.Visible;
                            btnChoiceTwo.Text = Questions[i];
                            break;
                        }
                    case 2:
                        {
                            btnChoiceThree.Visibility = Android.Views.ViewStates.Visible;
                            btnChoiceThree.Text = Questions[i];
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Stores the answer text on the Quiz row whose Id is IdQuiz. When no row matches, First
        /// throws and the catch creates a new row through CreateAEntry. Any other failure also ends
        /// in CreateAEntry.
        /// </summary>
        public static void ModifyDBEventsSavesForms(string strSaveTexts)
        {
            try
            {
                Realm _realm = Realm.GetInstance();
                var AllEvent = _realm.All<Quiz>();
                var theForm = AllEvent.Where(d => d.Id == IdQuiz).First();


                if (theForm == null)
                {
                    CreateAEntry(strSaveTexts);
                }
                else
                {
                    _realm.Write(() =>
                    {
                        theForm.QuestionAnswers = strSaveTexts;
                    });
                }
            }
            catch
            {
                CreateAEntry(strSaveTexts);
            }
        }

        /// <summary>
        /// Adds a Quiz row keyed by the static IdQuiz, inside a write transaction as Realm requires
        /// for adds.
        /// </summary>
        public static void CreateAEntry(string strSaveTexts)
        {
            Realm _realm = Realm.GetInstance();
            _realm.Write(() =>
            {
                var item_master = new Quiz() { Id = IdQuiz, QuestionAnswers = strSaveTexts };
                _realm.Add(item_master, false);
            });
        }

        /// <summary>
        /// Reads the first stored QuizSave row, parses its JSON and keeps only the questions whose
        /// prj equals MainActivity.prj. If the filtered list is empty, quiz2[0] throws, and a parse
        /// error also lands in the catch. Either way CanPASS stays false and no question is shown.
        /// With no stored row, nothing changes.
        /// </summary>
        void ReturnOn()
        {
            Realm _realm = Realm.GetInstance();
            var formQ = _realm.All<QuizSave>();

            if (formQ.FirstOrDefault() != null)
            {
                try
                {
                    QuizTotal = JsonConvert.DeserializeObject<Quiz2List>(formQ.FirstOrDefault().JSONSave);
                    QuizTotal.quiz2 = QuizTotal.quiz2.Where(e => e.prj == MainActivity.prj).ToList();

                    if (QuizTotal != null)
                    {
                        // Lets the SetOptions call inside UpdateList show the first question
                        // without a click.
                        CanPASS = true;
                    }
                    IdQuiz = QuizTotal.quiz2[0].id;
                    UpdateList(QuizTotal);
                }
                catch
                {
                    CanPASS = false;
                }
            }
        }

        /// <summary>
        /// Copies each question into the same index of the four arrays, then calls SetOptions to
        /// show question 0.
        /// </summary>
        void UpdateList(Quiz2List qList)
        {
            strDesc = new string[qList.quiz2.Count()];
            strOpt = new string[qList.quiz2.Count()];
            strOpt2 = new string[qList.quiz2.Count()];
            strOpt3 = new string[qList.quiz2.Count()];

            int i = 0;
            foreach (Quiz2 q in qList.quiz2)
            {
                strDesc[i] = q.desc;
                strOpt[i] = q.op1;
                strOpt2[i] = q.op2;
                strOpt3[i] = q.op3;
                i++;
            }

            SetOptions();
        }

        /// <summary>
        /// Builds one GET with the user, device, time, event and all answers, sends it, and closes
        /// the activity once done. It is async void, so SetOptions returns before the request
        /// completes.
        /// </summary>
        async void SendQuiz()
        {
            MainActivity.setMessagesAtCurrentTime.currentTime = 0;
            NetworkREST NetWork = new NetworkREST();
            string Url = "insert.asp?pwd=YOUR_API_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + GeneralAppInfo.DeviceId + "&dt=" + Uri.EscapeDataString(DateTime.Now.ToString()) + "&evento=" + Uri.EscapeDataString(eventId) + "&quiz2_id=";
            try
            {
                MainActivity.lastEvent.Text = eventName + " Feito em: " + DateTime.Now.ToString();
                string strId = "";
                string strChc = "";
                int i = 0;

                SaveUser();
                // Pairs each recorded choice with the question at the same index, each value
                // followed by '*'. Since positionOption has one entry per shown question, every
                // question id is listed.
                foreach (int ch in positionOption)
                {
                    if (i < QuizTotal.quiz2.Count)
                    {
                        strId = strId + QuizTotal.quiz2[i].id + "*";
                        strChc = strChc + ch + "*";
                    }
                    i++;
                }
                // Drops the 0 recorded when the first question was shown, then appends the last
                // choice, which was never recorded. Example with 3 questions and choices 2, 1, 3:
                // positionOption is 0,2,1, so strChc is "0*2*1*", which becomes "2*1*", and the
                // URL gets "2*1*3*".
                strChc = strChc.Replace("0*", "");

                Url = Url + strId + "&quiz2_op=" + strChc + choosedOption + "*&lat=" + GeneralAppInfo.lat + "&lon=" + GeneralAppInfo.longt + "&nid=" + Uri.EscapeDataString(ligationStr);

                var response = await NetWork.GetFromServer("GET", Url, this);
                if (response.IsSuccessStatusCode == true)
                {
                    try
                    {
                        // The body is parsed as a MessageError. An error other than empty or "V"
                        // is shown in a dialog that closes the activity. Every other outcome,
                        // including a parse failure, closes the activity directly.
                        string returnR = await response.Content.ReadAsStringAsync();
                        var messageError = JsonConvert.DeserializeObject<MessageError>(returnR);
                        if (messageError != null)
                        {
                            if (!string.IsNullOrEmpty(messageError.error))
                            {
                                if (messageError.error != "" && messageError.error != "V")
                                {
                                    AlertDialog(messageError.error);
                                }
                                else
                                {
                                    Finish();
                                }
                            }
                            else
                            {
                                Finish();
                            }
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
                    // A failure status is handled the same way as a success, by parsing the body
                    // as a MessageError.
                    try
                    {
                        string returnR = await response.Content.ReadAsStringAsync();
                        var messageError = JsonConvert.DeserializeObject<MessageError>(returnR);
                        if (messageError.error != null)
                        {
                            if (!string.IsNullOrEmpty(messageError.error))
                            {
                                if (messageError.error != "" && messageError.error != "V")
                                {
                                    AlertDialog(messageError.error);
                                }
                                else
                                {
                                    Finish();
                                }
                            }
                            else
                            {
                                Finish();
                            }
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
            catch (Exception)
            {
                // On any exception, the request URL is saved as a DBRequests row, storage errors
                // are ignored, and the activity still closes.
                try
                {
                    Realm _realm = Realm.GetInstance();
                    _realm.Write(() =>
                    {
                        var item_master = new DBRequests() { URLRequest = Url };
                        _realm.Add<DBRequests>(item_master);
                    });
                }
                catch
                {
                }

                Finish();
            }
        }

        /// <summary>
        /// Finds the current user in the JSON user list stored in AllUsersSTRING and sets their
        /// idevento to 0. It writes the whole list back as the only row, which moves that user to
        /// the end of the list. It also zeroes MainActivity.useridevento and sets
        /// MainActivity.reloadChoices. Nothing happens when no list is stored or the user is not in
        /// it.
        /// </summary>
        void SaveUser()
        {
            Realm _realm = Realm.GetInstance();
            var formQ = _realm.All<AllUsersSTRING>();

            if (formQ.FirstOrDefault() != null)
            {
                AllUsersGet allUsers = JsonConvert.DeserializeObject<AllUsersGet>(formQ.FirstOrDefault().AllJSON);
                User u = allUsers.Users.Where(e => e.id == MainActivity.userId).FirstOrDefault();

                if (u != null)
                {
                    _realm = Realm.GetInstance();
                    _realm.Write(() =>
                    {
                        allUsers.Users.Remove(u);
                        u.idevento = 0;
                        MainActivity.useridevento = 0;
                        MainActivity.reloadChoices = true;
                        allUsers.Users.Add(u);

                        _realm.RemoveAll<AllUsersSTRING>();

                        var item_master = new AllUsersSTRING() { AllJSON = JsonConvert.SerializeObject(allUsers) };
                        _realm.Add(item_master, false);
                    });
                }
            }
        }

        /// <summary>
        /// Every way out of the dialog, whether OK, dismiss or cancel, calls Finish, so the
        /// activity closes once the message has been seen.
        /// </summary>
        void AlertDialog(string msg)
        {
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
            builder.NothingSelected += Builder_NothingSelected;
            builder.SetMessage(msg)
            .SetPositiveButton("OK", (senderAlert, args) =>
            {
                Finish();
            });
            Android.App.Dialog dialog = builder.Create();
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

        #region Checks OPTIONS
        /// <summary>
        /// Choices four and five record their number but, unlike choices one to three, do not set
        /// CanPASS. Clicking them alone does not allow advancing.
        /// </summary>
        private void BtnChoiceFive_Click(object sender, EventArgs e)
        {
            choosedOption = 5;
            var checkedBtn = sender as RadioButton;
            UpdateChecks(checkedBtn);
        }

        private void BtnChoiceFour_Click(object sender, EventArgs e)
        {
            choosedOption = 4;
            var checkedBtn = sender as RadioButton;
            UpdateChecks(checkedBtn);
        }

        private void BtnChoiceThree_Click(object sender, EventArgs e)
        {
            choosedOption = 3;
            var checkedBtn = sender as RadioButton;
            UpdateChecks(checkedBtn);
            CanPASS = true;
        }

        private void BtnChoiceTwo_Click(object sender, EventArgs e)
        {
            choosedOption = 2;
            var checkedBtn = sender as RadioButton;
            UpdateChecks(checkedBtn);
            CanPASS = true;
        }

        private void BtnChoiceOne_Click(object sender, EventArgs e)
        {
            choosedOption = 1;
            var checkedBtn = sender as RadioButton;
            UpdateChecks(checkedBtn);
            CanPASS = true;
        }

        /// <summary>
        /// Makes the five choices act as one group by unchecking all of them and checking only the
        /// clicked one. Passing null leaves all unchecked, which is how it is used after each
        /// advance.
        /// </summary>
        void UpdateChecks(RadioButton checkedBtn)
        {
            btnChoiceOne.Checked = false;
            btnChoiceTwo.Checked = false;
            btnChoiceThree.Checked = false;
            btnChoiceFour.Checked = false;
            btnChoiceFive.Checked = false;

            if (checkedBtn != null)
            {
                checkedBtn.Checked = true;
            }
        }
        #endregion
    }
}
