/*
 * Holds the shared request URLs and a one-second scheduler that drives polling, replay and logoff.
 * GeneralAppInfo keeps static query strings built from DeviceId, MainActivity.userId, lat, longt,
 * speedParameter and logLogin. Creating an instance rebuilds them from the values at that moment,
 * so it has to run after those are set and again after they change. MessageSetup counts seconds on
 * a timer and logs the user off once, polls ENDPOINT_GET_CURRENTTIME_MESSAGE and shows any
 * returned error text, and resends work queued in Realm, halting at the first failure.
 */
using System;
using System.Linq;
using System.Timers;
using Android.App;
using Android.Views;
using Android.Widget;
using FCMNotifications.Controllers;
using Newtonsoft.Json;
using Realms;

namespace FCMNotifications.Controllers
{
    /// <summary>
    /// Only the static fields carry state; an instance is made just to run the constructor, and its
    /// changes are seen by every reader of these fields.
    /// </summary>
    class GeneralAppInfo
    {
        /// <summary>
        /// DeviceId, lat and longt are read only when the endpoint strings are built, so assigning
        /// them later changes nothing until the constructor runs again.
        /// </summary>
        public static String DeviceId;
        public static String lat;
        public static String longt;
        public static String   baseNetwork_URL         = "http://www.portal.example:80/app/";
        public static String   verifyCodeHeader        = "";                  
        public static User currentUser;
        /// <summary>
        /// Appended by the constructor to the two localization endpoints only.
        /// </summary>
        public static String   logLogin                = "&loggeduser=0";
        public static int      messageTimeLimit;
        public static String   speed;
        /// <summary>
        /// The constructor splices this in as it stands. With the default value each query carries
        /// an empty vel parameter, so a speed must be written into this field itself before an
        /// instance is created.
        /// </summary>
        public static String   speedParameter          = "&vel=";                                  
        /// <summary>
        /// The constructor leaves this one alone, so it keeps its initial text for the life of the
        /// process.
        /// </summary>
        public static String   ENDPOINT_GET_DISPS      = "getdisp.asp?pwd=YOUR_DISP_PASSWORD&vnum=10.59";
        /// <summary>
        /// Static initializers run once, top to bottom, when the class is first used. DeviceId, lat
        /// and longt have no value at that point, and null concatenates as empty text, so these
        /// first strings lack them until the constructor replaces them. MainActivity.userId is read
        /// at that same moment.
        /// </summary>
        public static String   ENDPOINT_SET_MANUAIS_ON = "manuais.asp?pwd=YOUR_PASSWORD&disp=" + DeviceId + "&vnum=10.59";
        public static String   ENDPOINT_SET_GET_TIMESCREEN_ON             = "disp.asp?pwd=YOUR_PASSWORD&disp=" + DeviceId;
        public static String   ENDPOINT_SET_LOCALIZATION_ON   = "localizationsave.asp?pwd=YOUR_PASSWORD&disp=" + DeviceId + "&vnum=10.59";
        public static String   ENDPOINT_SET_LOCALIZATION_INFO = "localization.asp?pwd=YOUR_PASSWORD&disp=" + DeviceId + "&vnum=10.59";
        public static String   ENDPOINT_SET_TOKEN_ON          = "intimemsg.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&vnum=10.59&token=";
        /// <summary>
        /// DateTime.Now is evaluated when the string is built, so dt records that moment, formatted
        /// by the current culture, rather than the time of sending.
        /// </summary>
        public static String   ENDPOINT_SET_LOGIN_ON          = "login.asp?pwd=YOUR_PASSWORD&dt=" + DateTime.Now.ToString() + "&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&login=1&lat=" + lat + "&lon=" + longt + "&vnum=10.59";
        public static String   ENDPOINT_SET_LOGIN_OUT         = "login.asp?pwd=YOUR_PASSWORD&dt=" + DateTime.Now.ToString() + "&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&login=0&lat=" + lat + "&lon=" + longt + "&vnum=10.59";
        public static String   ENDPOINT_SET_APP_CLOSE         = "login.asp?pwd=YOUR_PASSWORD&dt=" + DateTime.Now.ToString() + "&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&close=1&lat=" + lat + "&lon=" + longt + "&vnum=10.59";
        public static String   ENDPOINT_MSG_SYSTEM            = "msg.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&vnum=10.59";
        public static String   ENDPOINT_GET_USUARIO           = "user.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&vnum=10.59";
        public static String   ENDPOINT_GET_LABELS            = "labels.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&vnum=10.59";
        public static String   ENDPOINT_GET_QUIZ_LABELS_BUTTONS = "labelsq.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&vnum=10.59";
        public static String   ENDPOINT_GET_QUIZ_LABELS_ENUNCIATEDS = "quiz1.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&vnum=10.59";
        public static String   ENDPOINT_GET_QUIZ_LABELS_GAME_QUIZ = "quiz2.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&vnum=10.59";
        public static String   ENDPOINT_POST_USUARIO          = "/api/Users";
        public static String   ENDPOINT_GET_EVENTS            = "eventos.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&vnum=10.59";
        public static String   ENDPOINT_POST_FORM             = "/api/MsgChats?iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&vnum=10.59";
        public static String   ENDPOINT_GET_FORM              = "/api/Requests?iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&vnum=10.59";
        public static String   ENDPOINT_GET_CURRENTTIME_MESSAGE      = "intimemsg.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&vnum=10.59";
        public static String   ENDPOINT_GET_CURRENTTIME_NOTIFICATION = "notify.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&vnum=10.59";
        public static String   ENDPOINT_GET_ALL_DROPS         = "dropsall.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&vnum=10.59";
        public static String   ENDPOINT_GET_REEINSERT_PASSWORD = "/api/MsgChats?iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&vnum=10.59";

        public static String   ENDPOINT_GET_IMAGE_RESOURCE = "disp.asp?pwd=YOUR_PASSWORD&disp=" + DeviceId + "&vnum=10.59";
        public static String   ENDPOINT_SET_WEIGHT         = "/api/MsgChats?iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&vnum=10.59";

        /// <summary>
        /// Rebuilds every endpoint except ENDPOINT_GET_DISPS from the current static values, adding
        /// lat, lon and speedParameter to most of them. The new URLs apply to all callers at once,
        /// but a string a caller read earlier keeps its old values.
        /// </summary>
        public GeneralAppInfo()
        {
            ENDPOINT_SET_LOCALIZATION_ON   = "localizationsave.asp?pwd=YOUR_PASSWORD&disp=" + DeviceId + "&vnum=10.59" + speedParameter + logLogin;
            ENDPOINT_SET_LOCALIZATION_INFO = "localization.asp?pwd=YOUR_PASSWORD&disp=" + DeviceId + "&vnum=10.59" +  speedParameter + logLogin;
            // The query ends in "&token=", so the token value goes right after it; here
            // speedParameter sits before vnum instead of at the end.
            ENDPOINT_SET_TOKEN_ON          = "intimemsg.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId +  speedParameter + "&vnum=10.59&token=";
            // The login, logout and close strings freeze the current time and coordinates here, so
            // a fresh timestamp needs a new instance.
            ENDPOINT_SET_LOGIN_ON          = "login.asp?pwd=YOUR_PASSWORD&dt=" + DateTime.Now.ToString() + "&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&login=1&lat=" + lat + "&lon=" + longt + "&vnum=10.59" +  speedParameter;
            ENDPOINT_SET_LOGIN_OUT         = "login.asp?pwd=YOUR_PASSWORD&dt=" + DateTime.Now.ToString() + "&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&login=0&lat=" + lat + "&lon=" + longt + "&vnum=10.59" +  speedParameter;
            ENDPOINT_MSG_SYSTEM            = "msg.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&lat=" + lat + "&lon=" + longt + "&vnum=10.59" +  speedParameter;
            ENDPOINT_GET_USUARIO           = "user.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&lat=" + lat + "&lon=" + longt + "&vnum=10.59" +  speedParameter;
            ENDPOINT_GET_LABELS            = "labels.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&lat=" + lat + "&lon=" + longt + "&vnum=10.59" +  speedParameter;
            ENDPOINT_GET_QUIZ_LABELS_BUTTONS = "labelsq.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&lat=" + lat + "&lon=" + longt + "&vnum=10.59" + speedParameter;
            ENDPOINT_GET_QUIZ_LABELS_ENUNCIATEDS = "quiz1.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&lat=" + lat + "&lon=" + longt + "&vnum=10.59" + speedParameter;
            ENDPOINT_GET_QUIZ_LABELS_GAME_QUIZ = "quiz2.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&lat=" + lat + "&lon=" + longt + "&vnum=10.59" +  speedParameter;
            ENDPOINT_POST_USUARIO          = "/api/Users";
            ENDPOINT_GET_EVENTS            = "eventos.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&lat=" + lat + "&lon=" + longt + "&vnum=10.59" +  speedParameter;
            ENDPOINT_POST_FORM             = "/api/MsgChats?iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&lat=" + lat + "&lon=" + longt + "&vnum=10.59" +  speedParameter;
            ENDPOINT_GET_FORM              = "/api/Requests?iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&lat=" + lat + "&lon=" + longt + "&vnum=10.59" +  speedParameter;
            ENDPOINT_GET_CURRENTTIME_MESSAGE = "intimemsg.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&lat=" + lat + "&lon=" + longt + "&vnum=10.59" +  speedParameter;
            ENDPOINT_GET_CURRENTTIME_NOTIFICATION = "notify.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&vnum=10.59" +  speedParameter;
            ENDPOINT_GET_ALL_DROPS         = "dropsall.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&lat=" + lat + "&lon=" + longt + "&vnum=10.59" +  speedParameter;
            ENDPOINT_GET_REEINSERT_PASSWORD = "/api/MsgChats?iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&lat=" + lat + "&lon=" + longt + "&vnum=10.59" +  speedParameter;
            ENDPOINT_GET_IMAGE_RESOURCE     = "disp.asp?pwd=YOUR_PASSWORD&disp=" + DeviceId + "&vnum=10.59" +  speedParameter;
            ENDPOINT_SET_GET_TIMESCREEN_ON   = "disp.asp?pwd=YOUR_PASSWORD&disp=" + DeviceId;
            ENDPOINT_SET_APP_CLOSE         = "login.asp?pwd=YOUR_PASSWORD&dt=" + DateTime.Now.ToString() + "&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&close=1&lat=" + lat + "&lon=" + longt + "&vnum=10.59" +  speedParameter;
            // Replaces the initial ENDPOINT_SET_WEIGHT with a peso query ending in "&peso=", so
            // the weight value must be appended. Unlike most of the others, it gets no
            // speedParameter.
            ENDPOINT_SET_WEIGHT             = "peso.asp?pwd=YOUR_PASSWORD&iduser=" + MainActivity.userId + "&disp=" + DeviceId + "&lat=" + lat + "&lon=" + longt + "&vnum=10.59&peso=";
            ENDPOINT_SET_MANUAIS_ON        = "manuais.asp?pwd=YOUR_PASSWORD&disp=" + DeviceId + "&vnum=10.59";
        }
    }

    /// <summary>
    /// One instance per activity, owning a timer and three second counters. The counters all rise
    /// together on each tick and are reset independently when their task fires.
    /// </summary>
    public class MessageSetup
    {
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why polling and
        /// replay are posted back with RunOnUiThread.
        /// </summary>
        public System.Timers.Timer timer;
        /// <summary>
        /// Limits in seconds, copied from MainActivity at construction; zero turns the matching
        /// task off.
        /// </summary>
        public int timeLimiter;
        public int timeLimiterRequestsSaveds;
        public int timeLimitLogoff;
        public int currentTime;
        public int currentTimeRequest;
        public int currentTimeLogoff;
        /// <summary>
        /// Used for dialogs, toasts, view lookups and UI-thread posting, so every UI effect of this
        /// class lands on this activity.
        /// </summary>
        public Activity activityIni;
        /// <summary>
        /// True while a message dialog is open; it blocks further polls so that dialogs do not
        /// stack.
        /// </summary>
        public Boolean AreShowing;
        /// <summary>
        /// Set when logoff fires, so that branch runs only once.
        /// </summary>
        public Boolean FinishIt;
        Xamarin.Essentials.GeolocationRequest request;
        Xamarin.Essentials.Location location;
        String lat;
        String longt;

        /// <summary>
        /// Reads the limits from MainActivity statics now, so later changes there do not reach this
        /// instance. It then starts the one-second timer at once.
        /// </summary>
        public MessageSetup(int limitTime, Activity act)
        {
               activityIni = act;
               timeLimiter = MainActivity.timeMessageLimit;
               timeLimiterRequestsSaveds = MainActivity.timeLimitURLSaves;
               timeLimitLogoff = MainActivity.timeToLogoff;
               timer = new System.Timers.Timer();
               timer.Interval = 1000;
               timer.Elapsed += Timer_Elapsed;
               timer.Start();
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            currentTime++;
            currentTimeRequest++;
            currentTimeLogoff++;
            // Logoff fires on the first tick where the counter passes a positive limit; with
            // timeToLogoff at 600, that is the 601st tick. It closes both activities, opens
            // SignInAndLogin and stops the timer, so polling and replay end with it.
            if (!FinishIt && currentTimeLogoff > timeLimitLogoff && timeLimitLogoff > 0)
            {
                currentTimeLogoff = 0;
                FinishIt = true;
                // Clearing MainActivity.timeToLogoff means a MessageSetup built afterwards has
                // logoff turned off until that value is set again.
                MainActivity.timeToLogoff = 0;
                MainActivity.ctx.FinishAndRemoveTask();
                SignInAndLogin.login.FinishAndRemoveTask();
                activityIni.StartActivity(typeof(SignInAndLogin));
                timeLimitLogoff = 0;
                timer.Stop();
                MainActivity.setMessagesAtCurrentTime = null;
            }
            // The counter keeps rising while a dialog is open, so the poll runs on the first tick
            // after the dialog closes. Otherwise, with a limit of 30, polls come every 31 ticks,
            // because the counter restarts at zero and must exceed 30.
            if (currentTime > timeLimiter && timeLimiter != 0 && !AreShowing)
            {
                currentTime = 0;
                activityIni.RunOnUiThread(() =>
                {
                    GetMessage();
                });
            }
            if (currentTimeRequest > timeLimiterRequestsSaveds && timeLimiterRequestsSaveds != 0)
            {
                currentTimeRequest = 0;
                activityIni.RunOnUiThread(() =>
                {
                    SendRequests();
                });
            }
        }

        /// <summary>
        /// Sends a GET to ENDPOINT_GET_CURRENTTIME_MESSAGE. A successful reply is read as
        /// MessageError and may open a dialog, and the two connection icons then show the result. A
        /// reply with a non-success status leaves both icons as they were.
        /// </summary>
        public async void GetMessage()
        {
            NetworkREST rest = new NetworkREST();
            try
            {
                FindLocale();
                var json = await rest.GetFromServer("GET", GeneralAppInfo.ENDPOINT_GET_CURRENTTIME_MESSAGE, activityIni);

                if (json.IsSuccessStatusCode)
                {
                    MessageError errorMsg = JsonConvert.DeserializeObject<MessageError>(await json.Content.ReadAsStringAsync());
                    // Error text that is blank or exactly "V" opens no dialog. AreShowing is set
                    // before the dialog opens, so the timer holds off further polls.
                    if (errorMsg != null && !string.IsNullOrWhiteSpace(errorMsg.error) && errorMsg.error != "" && errorMsg.error != "V")
                    {
                        AreShowing = true;
                        AlertDialog(errorMsg.error);
                    }
                    // Success hides imgConnRed and shows imageView5. Any exception from these
                    // lookups, such as a null view when the current layout lacks those ids, is
                    // dropped.
                    try
                    {
                        activityIni.FindViewById<ImageView>(Resource.Id.imgConnRed).Visibility = ViewStates.Invisible;
                        activityIni.FindViewById<ImageView>(Resource.Id.imageView5).Visibility = ViewStates.Visible;
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            catch
            {
                // Reached when the request, the read or the JSON parse throws; the icons are then
                // set the other way round.
                try
                {
                    activityIni.FindViewById<ImageView>(Resource.Id.imgConnRed).Visibility = ViewStates.Visible;
                    activityIni.FindViewById<ImageView>(Resource.Id.imageView5).Visibility = ViewStates.Invisible;
                }
                catch (Exception ex)
                {
                }
            }
        }
        /// <summary>
        /// Every way the dialog can close, whether OK, dismiss or cancel, clears AreShowing so that
        /// polling resumes. Pressing OK also dismisses the dialog, which runs the dismiss handler
        /// and its toast.
        /// </summary>
        private void AlertDialog(String msg)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(activityIni);
            alert.NothingSelected += Builder_NothingSelected;
            alert.SetMessage(msg).SetPositiveButton("OK", (senderAlert, args) =>
            {
                AreShowing = false;
            });
            Dialog dialog = alert.Create();
            dialog.CancelEvent += Dialog_CancelEvent;
            dialog.DismissEvent += Dialog_DismissEvent;
            dialog.Show();
        }

        /// <summary>
        /// Resends queued work in two phases, image uploads first and then stored GET requests, one
        /// at a time. Each success deletes its row at once. The first failure sets breakSequence,
        /// which skips every later item in both phases, so a failed image also holds back all
        /// stored requests until the next run. Any exception ends the run silently, and rows not
        /// yet removed stay for later.
        /// </summary>
        public async void SendRequests()
        {
            Boolean breakSequence = false;
            NetworkREST rest = new NetworkREST();
            try
            {
                // A Realm instance is tied to the thread that opens it. This method is started on
                // the UI thread and its awaits resume there, so the writes after each await stay
                // on that thread.
                Realm _realm = Realm.GetInstance();

                var images = _realm.All<Models.ImageRequests>();

                if (images.FirstOrDefault() != null)
                {
                    int requestCounts = images.Count();
                    foreach (var image in images)
                    {
                        if (!breakSequence)
                        {
                            var jsonUpload = await rest.UploadUserPictureApiCommand(image.base64Image, image.imageName, activityIni);
                            if (jsonUpload.IsSuccessStatusCode)
                            {
                                requestCounts = requestCounts - 1;
                                _realm.Write(() => _realm.Remove(image));
                            }
                            else
                            {
                                breakSequence = true;
                            }
                        }
                    }

                    // Take three images where the second fails: the first is removed and the count
                    // drops to 2, then the third is skipped. The count stays above zero, so
                    // neither the bulk clear nor the toast follows.
                    if (requestCounts == 0)
                    {
                        _realm.Write(() =>
                        {
                            _realm.RemoveAll<Models.ImageRequests>();
                        });
                        Toast.MakeText(activityIni, "Algumas imagens foram enviados com sucesso !", ToastLength.Long).Show();
                    }
                }

                var request = _realm.All<Models.DBRequests>();

                if (request.FirstOrDefault() != null)
                {
                    String allRequests = "";
                    int requestCounts = request.Count();
                    foreach (var item in request)
                    {
                        if (!breakSequence)
                        {
                            // Each stored URL gets "&new=yes" appended before it is sent, so a
                            // stored URL has to contain a query string already.
                            var json = await rest.GetFromServer("GET", item.URLRequest + "&new=yes", activityIni);

                            if (json.IsSuccessStatusCode)
                            {
                                requestCounts = requestCounts - 1;
                                _realm.Write(() => _realm.Remove(item));
                            }
                            else
                            {
                                breakSequence = true;
                            }

                            allRequests = allRequests + "   ||  " + item?.ToString();
                        }
                    }

                    if (requestCounts == 0)
                    {
                        _realm.Write(() =>
                        {
                            _realm.RemoveAll<Models.DBRequests>();
                        });
                    }
                    Toast.MakeText(activityIni, "Alguns formulários foram enviados com sucesso !", ToastLength.Long).Show();
                }
            }
            catch(System.Exception ex)
            {

            }
        }

        private async void FindLocale()
        {
            
        }

        private void Builder_NothingSelected(object sender, AdapterView.NothingSelectedEventArgs e)
        {
            Toast.MakeText(activityIni, "MENSAGEM OCULTADA !", ToastLength.Long).Show();
            AreShowing = false;
        }
        private void Dialog_DismissEvent(object sender, EventArgs e)
        {
            Toast.MakeText(activityIni, "MENSAGEM OCULTADA !", ToastLength.Long).Show();
            AreShowing = false;
        }

        private void Dialog_CancelEvent(object sender, EventArgs e)
        {
            Toast.MakeText(activityIni, "MENSAGEM OCULTADA !", ToastLength.Long).Show();
            AreShowing = false;
        }
    }

}
