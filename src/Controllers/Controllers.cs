/*
 * Plain data classes whose property names act as JSON keys when Json.NET deserializes server
 * replies, matched without regard to case by default; MessageSetup.GetMessage reads MessageError
 * this way. Each list class wraps one list under a single key, so a reply has to be an object such
 * as {"drops":[...]} rather than a bare array, and an absent key leaves the list null.
 * androidAllUseClass adds one helper that shows a modal alert on a given activity.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Realms;

namespace FCMNotifications.Controllers
{
    public class androidAllUseClass
    {
        /// <summary>
        /// Builds and shows an alert with the given title, the platform warning icon and the
        /// message. It must be called on the activity's UI thread, as Android requires for showing
        /// dialogs. Nothing inside is awaited, so the whole call runs synchronously.
        /// </summary>
        public async static void showMessagePopUp(Activity act, String tittle, String messageSend)
        {
            AlertDialog alert = new AlertDialog.Builder(act).Create();
            alert.SetTitle(tittle);
            alert.SetIcon(Android.Resource.Drawable.IcDialogAlert);
            alert.SetMessage(messageSend);
            // The OK handler only shows a short toast; pressing the button also dismisses the
            // dialog, as Android does for dialog buttons by default.
            alert.SetButton("OK", (s, ev) =>
            {
                Toast.MakeText(act, "OK !", ToastLength.Short).Show();
            });
            alert.Show();
        }
    }
    public class Manuai
    {
        public String id { get; set; }
        public String text { get; set; }
    }

    public class allManual
    {
       public List<Manuai> manuais { get; set; }
    }

    public class Secounds
    {
        /// <summary>
        /// All four values must be JSON numbers or numeric strings; a null or non-numeric value
        /// makes Json.NET throw rather than leave zero.
        /// </summary>
        public int second { get; set; }
        public int timeReaload { get; set; }
        public int serviceOn { get; set; }
        public int timeZone { get; set; }
    }
    /// <summary>
    /// Integer properties such as intime, logoffTime and bt_delay follow the same rule as Secounds.
    /// The String ones take any text, including values that look like numbers, without conversion.
    /// </summary>
    public class User
    {
        public String prj { get; set; }
        public String chave { get; set; }
        public String pass { get; set; }
        public String id { get; set; }
        public String nome { get; set; }
        public String resetpass { get; set; }
        public String exibebtn { get; set; }
        public String label { get; set; }
        public String showVel { get; set; }
        public String url { get; set; }
        public int intime { get; set; }
        public int urltime { get; set; }
        public String horario { get; set; }
        public int logoffTime { get; set; }
        public int notificationTime { get; set; }
        public String calibragem { get; set; }
        public int idevento { get; set; }
        public int compressNumber { get; set; }
        public String bt_connection { get; set; }
        public int bt_delay { get; set; }
        public String bt_mac { get; set; }
        public String bt_peso { get; set; }
        public String bt_data { get; set; }
        public int timeZone { get; set; }
        public int bt_len { get; set; }
        public int bt_endpacote { get; set; }
    }

    public class AllUsersGet
    {
       public List<User> Users { get; set; }
    }

    public class Drop
    {
        public String drop { get; set; }
        public String prj { get; set; }
        public String label { get; set; }
        public String opt { get; set; }
    }
    public class ImgSource
    {
        public String img { get; set; }
        public int timebackground { get; set; }
        public int timesenddata { get; set; }
        public String atualizarhtml { get; set; }
        public String token { get; set; }
    }
    public class idDevs
    {
        public String lista { get; set; }
    }

    public class All_Drops
    {
       public List<Drop> drops { get; set; }
    }

    public class Labelsq1
    {
        public String prj { get; set; }
        public String id { get; set; }
        public String desc { get; set; }
    }

    public class lblsQuiz
    {
       public List<Labelsq1> labelsq1 { get; set; }
    }

    public class Quiz1
    {
        public String prj { get; set; }
        public String id { get; set; }
        public String desc { get; set; }
    }

    public class Quiz1Alternatives
    {
        public List<Quiz1> quiz1 { get; set; }
    }

    /// <summary>
    /// Unlike the other classes here it uses PascalCase names; Json.NET's case-insensitive matching
    /// still lets a key like questionnumber fill QuestionNumber.
    /// </summary>
    public class QuizReaction
    {
        public int QuestionNumber { get; set; }
        public int QuestionAnswer { get; set; }
        public String QuestionBox { get; set; }
    }

    public class Label
    {
        public String prj { get; set; }
        public String id { get; set; }
        public String desc { get; set; }
    }


    public class AllLabels
    {
       public List<Label> labels { get; set; }
    }

    public class Msg
    {
        public String iduser { get; set; }
        public String msg { get; set; }
    }

    public class AllMsgs
    {
       public List<Msg> msg { get; set; }
    }

    /// <summary>
    /// GetMessage shows error in a dialog only when it is non-blank and not exactly "V"; a missing
    /// key leaves it null, and then nothing is shown.
    /// </summary>
    public class MessageError
    {
        public String error { get; set; }
    }

    /// <summary>
    /// Every column is a string, so numeric or empty values in the reply arrive as text, and keys
    /// absent from the JSON leave their property null.
    /// </summary>
    public class Evento
    {
        public String prj { get; set; }
        public String id { get; set; }
        public String evento { get; set; }
        public String c1 { get; set; }
        public String c2 { get; set; }
        public String c3 { get; set; }
        public String c4 { get; set; }
        public String c5 { get; set; }
        public String c6 { get; set; }
        public String c7 { get; set; }
        public String c8 { get; set; }
        public String c9 { get; set; }
        public String c10 { get; set; }
        public String c11 { get; set; }
        public String c12 { get; set; }
        public String c13 { get; set; }
        public String c14 { get; set; }
        public String c15 { get; set; }
        public String c16 { get; set; }
        public String c17 { get; set; }
        public String c18 { get; set; }
        public String c19 { get; set; }
        public String c20 { get; set; }
        public String q1 { get; set; }
        public String q2 { get; set; }
        public String labels { get; set; }
        public String drop3 { get; set; }
        public String drop6 { get; set; }
        public String drop7 { get; set; }
        public String drop8 { get; set; }
        public String drop9 { get; set; }
        public String drop13 { get; set; }
        public String drop16 { get; set; }
        public String drop19 { get; set; }
        public String drop20 { get; set; }
        public String c2v { get; set; }
        public String c4v { get; set; }
        public String c5v { get; set; }
        public String c10v { get; set; }
        public String c12v { get; set; }
        public String c14v { get; set; }
        public String c17v { get; set; }
        public String c18v { get; set; }
        public String color { get; set; }
    }

    public class ResetPassword
    {
        /// <summary>
        /// Bound to the JSON key spelled sucess; a reply that uses another spelling leaves it null.
        /// </summary>
        public String sucess { get; set; }
        public String msg { get; set; }
    }
    public class AllEvents
    {
       public List<Evento> eventos { get; set; }
    }

    public class Quiz2
    {
        public String prj { get; set; }
        public String id { get; set; }
        public String desc { get; set; }
        public String op1 { get; set; }
        public String op2 { get; set; }
        public String op3 { get; set; }
    }

    public class Quiz2List
    {
       public List<Quiz2> quiz2 { get; set; }
    }

}
